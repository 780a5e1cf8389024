namespace WirelessMBusGUI
{
    using Microsoft.Windows.Controls;
    using Microsoft.Win32;
    using System;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Threading;

    public partial class MainWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Validates the form, packs one meter into a 64-byte record and passes it to
        /// WMBUSAPI_AddUpdateMeter. num counts failed checks, and the record is sent only while it
        /// stays 0.
        /// </summary>
        private void button_Add_Click(object sender, RoutedEventArgs e)
        {
            this.disable_thread();
            int num = 0;
            // Any empty field counts as an error. The checks below still run when at least one
            // field has text, so one click can show several messages.
            if (((this.textBox_Add_MeterID.Text == "") || (this.textBox_add_identification.Text == "")) || ((this.textBox_add_version.Text == "") || (this.textBox_GroupID.Text == "")) || (this.textBox_EncryptionKey.Text == ""))
            {
                MessageBox.Show("Enter Valid Values for Meter to Add", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                num++;
            }
            if (((this.textBox_Add_MeterID.Text != "") || (this.textBox_add_identification.Text != "")) || ((this.textBox_add_version.Text != "") || (this.textBox_GroupID.Text != "")) || (this.textBox_EncryptionKey.Text != ""))
            {
                string str = "";
                try
                {
                    // Converting the hex text to a decimal string and parsing it again amounts to
                    // a hex parse. Text that is not hex lands in the catch and counts as an error.
                    str = Convert.ToString(Convert.ToInt64(this.textBox_Add_MeterID.Text, 0x10), 10);
                }
                catch (Exception)
                {
                    MessageBox.Show("Mfr ID cannot be greater than 2 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    num++;
                }
                if (str != "")
                {
                    try
                    {
                        // The manufacturer ID must fit 2 bytes: "FFFF" passes and "10000" fails.
                        if (Convert.ToInt64(str) > 0xffffL)
                        {
                            MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            num++;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        num++;
                    }
                }
                if (this.textBox_add_identification.Text != "")
                {
                    try
                    {
                        // Length is counted in hex characters, so 8 characters make 4 bytes. A
                        // character that is not hex lands in the catch.
                        foreach (char c in this.textBox_add_identification.Text) Convert.ToInt32(c.ToString(), 0x10);
                        if (this.textBox_add_identification.Text.Length > 8)
                        {
                            MessageBox.Show("Identification Number cannot be greater than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            num++;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Identification Number cannot be greater than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        num++;
                    }
                }
                string str2 = "";
                try
                {
                    str2 = Convert.ToString(Convert.ToInt64(this.textBox_add_version.Text, 0x10), 10);
                }
                catch (Exception)
                {
                    MessageBox.Show("Version Number cannot be greater than 1 byte long.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    num++;
                }
                if (str2 != "")
                {
                    try
                    {
                        if (Convert.ToInt32(str2) > 0xff)
                        {
                            MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            num++;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        num++;
                    }
                }
                if (this.textBox_GroupID.Text != "")
                {
                    string str3 = "";
                    try
                    {
                        if (this.textBox_GroupID.Text != "")
                        {
                            str3 = Convert.ToString(Convert.ToInt32(this.textBox_GroupID.Text, 0x10), 10);
                            // The bound 0x63 applies to the hex-parsed value, so the largest
                            // accepted entry is "63" (decimal 99).
                            if ((Convert.ToInt32(str3) < 0) || (Convert.ToInt32(str3) > 0x63))
                            {
                                MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                num++;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        num++;
                    }
                }
                // 32 hex characters fill the 16 key bytes at buffer[11] to buffer[26].
                if (this.textBox_EncryptionKey.Text.Length > 0x20)
                {
                    MessageBox.Show("Encryption Key cannot be more than 16 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    num++;
                }
                try
                {
                    foreach (char c in this.textBox_EncryptionKey.Text) Convert.ToInt32(c.ToString(), 0x10);
                }
                catch (Exception)
                {
                    MessageBox.Show("Enter Valid Encryption Key (HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    num++;
                }
            }
            if (num == 0)
            {
                uint num2 = 0;
                // Record layout: [0] is 0, [1] group, [2] and [10] meter type, [3] version, [4–7]
                // identification, [8–9] manufacturer ID, [11–26] key and [27] key type. All other
                // bytes stay 0.
                byte[] buffer = new byte[0x40];
                buffer[0] = 0;
                string str4 = Convert.ToString(Convert.ToInt64(this.textBox_Add_MeterID.Text, 0x10), 10);
                long num3 = Convert.ToInt64(str4);
                // The manufacturer ID is stored low byte first: "1A2B" gives [8]=0x2B and
                // [9]=0x1A.
                buffer[8] = (byte) num3;
                num3 = num3 >> 8;
                buffer[9] = (byte) num3;
                string str5 = "";
                uint num4 = 0;
                string str6 = "";
                // The identification is stored byte-reversed: "12345678" gives [7]=0x12, [6]=0x34,
                // [5]=0x56 and [4]=0x78.
                str6 = this.identificaton_full(this.textBox_add_identification.Text);
                str5 = Convert.ToString(Convert.ToInt32(str6.Substring(0, 2), 0x10), 10);
                num4 = Convert.ToUInt32(str5);
                buffer[7] = (byte) num4;
                str5 = "";
                num4 = 0;
                str5 = Convert.ToString(Convert.ToInt32(str6.Substring(2, 2), 0x10), 10);
                num4 = Convert.ToUInt32(str5);
                buffer[6] = (byte) num4;
                str5 = "";
                num4 = 0;
                str5 = Convert.ToString(Convert.ToInt32(str6.Substring(4, 2), 0x10), 10);
                num4 = Convert.ToUInt32(str5);
                buffer[5] = (byte) num4;
                str5 = "";
                num4 = 0;
                str5 = Convert.ToString(Convert.ToInt32(str6.Substring(6, 2), 0x10), 10);
                num4 = Convert.ToUInt32(str5);
                buffer[4] = (byte) num4;
                str4 = Convert.ToString(Convert.ToInt64(this.textBox_add_version.Text, 0x10), 10);
                num3 = Convert.ToInt64(str4);
                buffer[3] = (byte) num3;
                int selectedIndex = this.comboBox_DeviceType.SelectedIndex;
                // The meter type sent is the code returned by meter_type_reverse, not the combo
                // index itself.
                str4 = Convert.ToString(Convert.ToInt64(this.meter_type_reverse(selectedIndex), 0x10), 10);
                num3 = Convert.ToInt64(str4);
                buffer[2] = (byte) num3;
                string str7 = "";
                str7 = Convert.ToString(Convert.ToInt64(this.textBox_GroupID.Text, 0x10), 10);
                buffer[1] = (byte) Convert.ToInt32(str7);
                selectedIndex = this.comboBox_DeviceType.SelectedIndex;
                string str8 = "";
                str8 = Convert.ToString(Convert.ToInt64(this.meter_type_reverse(selectedIndex), 0x10), 10);
                buffer[10] = (byte) Convert.ToInt32(str8);
                string str9 = "";
                uint num5 = 0;
                string str10 = "";
                // Key bytes keep the entered order, two hex characters per byte: "0A1B…" gives
                // [11]=0x0A and [12]=0x1B.
                str10 = this.encryption_full(this.textBox_EncryptionKey.Text);
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[11] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(2, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[12] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(4, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[13] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(6, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[14] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(8, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[15] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(10, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x10] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(12, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x11] = (byte) num5;
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(14, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x12] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0x10, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x13] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0x12, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[20] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(20, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x15] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0x16, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x16] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0x18, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x17] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0x1a, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x18] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(0x1c, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x19] = (byte) num5;
                str9 = "";
                num5 = 0;
                str9 = Convert.ToString(Convert.ToInt32(str10.Substring(30, 2), 0x10), 10);
                num5 = Convert.ToUInt32(str9);
                buffer[0x1a] = (byte) num5;
                buffer[0x1b] = (byte) this.comboBox_KeyType.SelectedIndex;
                // Zero means the module accepted the record, and the meter list is reloaded. Any
                // other result disconnects.
                num2 = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(buffer);
                if (num2 == 0)
                {
                    this.refresh_meter();
                }
                else
                {
                    this.disconnect();
                }
            }
        }

        /// <summary>
        /// Right-pads with '0' to 8 characters so the four Substring calls in button_Add_Click
        /// never run short. "1234" becomes "12340000", so short input fills the high bytes. Text of
        /// 8 or more characters is returned unchanged.
        /// </summary>
        private string identificaton_full(string identification_no)
        {
            string str = "";
            str = identification_no;
            switch (identification_no.Length)
            {
                case 0:
                    str = "00000000";
                    break;

                case 1:
                    str = identification_no + "0000000";
                    break;

                case 2:
                    str = identification_no + "000000";
                    break;

                case 3:
                    str = identification_no + "00000";
                    break;

                case 4:
                    str = identification_no + "0000";
                    break;

                case 5:
                    str = identification_no + "000";
                    break;

                case 6:
                    str = identification_no + "00";
                    break;

                case 7:
                    str = identification_no + "0";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Right-pads with '0' to 32 characters so the sixteen two-character Substring calls in
        /// button_Add_Click never run short. Text of 32 or more characters is returned unchanged.
        /// </summary>
        private string encryption_full(string encrypt_enter)
        {
            string str = "";
            str = encrypt_enter;
            switch (encrypt_enter.Length)
            {
                case 0:
                    str = "00000000000000000000000000000000";
                    break;

                case 1:
                    str = encrypt_enter + "0000000000000000000000000000000";
                    break;

                case 2:
                    str = encrypt_enter + "000000000000000000000000000000";
                    break;

                case 3:
                    str = encrypt_enter + "00000000000000000000000000000";
                    break;

                case 4:
                    str = encrypt_enter + "0000000000000000000000000000";
                    break;

                case 5:
                    str = encrypt_enter + "000000000000000000000000000";
                    break;

                case 6:
                    str = encrypt_enter + "00000000000000000000000000";
                    break;

                case 7:
                    str = encrypt_enter + "0000000000000000000000000";
                    break;

                case 8:
                    str = encrypt_enter + "000000000000000000000000";
                    break;

                case 9:
                    str = encrypt_enter + "00000000000000000000000";
                    break;

                case 10:
                    str = encrypt_enter + "0000000000000000000000";
                    break;

                case 11:
                    str = encrypt_enter + "000000000000000000000";
                    break;

                case 12:
                    str = encrypt_enter + "00000000000000000000";
                    break;

                case 13:
                    str = encrypt_enter + "0000000000000000000";
                    break;

                case 14:
                    str = encrypt_enter + "000000000000000000";
                    break;

                case 15:
                    str = encrypt_enter + "00000000000000000";
                    break;

                case 0x10:
                    str = encrypt_enter + "0000000000000000";
                    break;

                case 0x11:
                    str = encrypt_enter + "000000000000000";
                    break;

                case 0x12:
                    str = encrypt_enter + "00000000000000";
                    break;

                case 0x13:
                    str = encrypt_enter + "0000000000000";
                    break;

                case 20:
                    str = encrypt_enter + "000000000000";
                    break;

                case 0x15:
                    str = encrypt_enter + "00000000000";
                    break;

                case 0x16:
                    str = encrypt_enter + "0000000000";
                    break;

                case 0x17:
                    str = encrypt_enter + "000000000";
                    break;

                case 0x18:
                    str = encrypt_enter + "00000000";
                    break;

                case 0x19:
                    str = encrypt_enter + "0000000";
                    break;

                case 0x1a:
                    str = encrypt_enter + "000000";
                    break;

                case 0x1b:
                    str = encrypt_enter + "00000";
                    break;

                case 0x1c:
                    str = encrypt_enter + "0000";
                    break;

                case 0x1d:
                    str = encrypt_enter + "000";
                    break;

                case 30:
                    str = encrypt_enter + "00";
                    break;

                case 0x1f:
                    str = encrypt_enter + "0";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Maps the combo index to the hex text of the device-type code. Indices 0–16 map to the
        /// same value ("A" for 10, "10" for 16), while 17–21 map to 0x15–0x19, so codes 0x11–0x14
        /// are never produced. Any other index, including -1 when nothing is selected, yields "0".
        /// </summary>
        private string meter_type_reverse(int index)
        {
            string str = "0";
            switch (index)
            {
                case 0:
                    str = "0";
                    break;

                case 1:
                    str = "1";
                    break;

                case 2:
                    str = "2";
                    break;

                case 3:
                    str = "3";
                    break;

                case 4:
                    str = "4";
                    break;

                case 5:
                    str = "5";
                    break;

                case 6:
                    str = "6";
                    break;

                case 7:
                    str = "7";
                    break;

                case 8:
                    str = "8";
                    break;

                case 9:
                    str = "9";
                    break;

                case 10:
                    str = "A";
                    break;

                case 11:
                    str = "B";
                    break;

                case 12:
                    str = "C";
                    break;

                case 13:
                    str = "D";
                    break;

                case 14:
                    str = "E";
                    break;

                case 15:
                    str = "F";
                    break;

                case 0x10:
                    str = "10";
                    break;

                case 0x11:
                    str = "15";
                    break;

                case 0x12:
                    str = "16";
                    break;

                case 0x13:
                    str = "17";
                    break;

                case 20:
                    str = "18";
                    break;

                case 0x15:
                    str = "19";
                    break;
            }
            return str;
        }

        private void someEventHandler(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// This is the capture loop that runs on the thread started by
        /// button_Refresh_Sniffer_Click. Each received frame is stored in table sniffer as one
        /// header row plus one row per block, and the grid is then refreshed.
        /// </summary>
        private void sniffer_get_data()
        {
            int num3 = 12;
            uint num4 = 0;
            byte[] buffer = new byte[0xc8];
            uint num5 = 0;
            double num6 = 0.0;
            string str = "";
            string str2 = "";
            string str3 = "";
            while (this.IsRunning)
            {
                // Controls may only be touched on the UI thread, so this goes through the
                // dispatcher. Invoke blocks the loop until the UI thread has run it.
                base.Dispatcher.Invoke(new UpdateValue(() =>
                {
                    button_Sniffer_Export.IsEnabled = true;
                }
                ));
                num4 = 0;
                // A fresh 200-byte buffer is used for each poll so no bytes from the previous
                // frame remain.
                buffer = new byte[200];
                num5 = 0;
                num6 = 0.0;
                str = "";
                str2 = "";
                // A non-zero result from polling or from reading the frame disconnects. The loop
                // itself ends only when IsRunning is false.
                num4 = WMBusSDKInterface.WMBUSAPI_PollForEvent(buffer);
                if (num4 == 0)
                {
                    uint num7 = buffer[0];
                    int index = buffer[1];
                    // buffer[0] is the event type and buffer[1] the frame length. A frame is read
                    // only for type 2, when the length leaves room for the header block and the 7
                    // trailing bytes (at least 19) and fits the 200-byte buffer.
                    if (((num7 == 2) && (index >= (num3 + 7))) && (index <= buffer.Length))
                    {
                        // The frame is read into the same buffer, overwriting the polled event.
                        num4 = WMBusSDKInterface.WMBUSAPI_GetWMBusFrame(buffer, index);
                        if (num4 == 0)
                        {
                            num5 = 0;
                            str3 = "";
                            uint num8 = buffer[0];
                            string str5 = num8.ToString("X");
                            uint num9 = buffer[1];
                            string str6 = num9.ToString("X");
                            // ToString("X") does not pad, so byte 0x05 gives "5", and concatenated
                            // fields such as M and A have no fixed width.
                            string str7 = buffer[2].ToString("X") + buffer[3].ToString("X");
                            string[] strArray = new string[] { buffer[4].ToString("X"), buffer[5].ToString("X"), buffer[6].ToString("X"), buffer[7].ToString("X"), buffer[8].ToString("X"), buffer[9].ToString("X") };
                            string str8 = string.Concat(strArray);
                            string str9 = buffer[10].ToString("X") + buffer[11].ToString("X");
                            // The final byte of the frame is stored as RSSI on the row that closes
                            // the frame.
                            string str10 = buffer[index - 1].ToString("X");
                            // The six bytes from index-7 to index-2 are joined as a date and time
                            // in the order written here.
                            object[] args = new object[] { buffer[index - 6], "/", buffer[index - 7], "/", buffer[index - 5], " ", buffer[index - 2], ":", buffer[index - 3], ":", buffer[index - 4] };
                            string str11 = string.Concat(args);
                            // This is the header row with L, C, M, A and CRC. CI, Data, RSSI and
                            // TimeStamp are empty because str3 is "" at this point.
                            SqlCeCommand command7 = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values(@L,@C,@M,@A,@CI,@Data,@CRC,@RSSI,@TimeStamp)", conn);
                            command7.Parameters.AddWithValue("@L", str5);
                            command7.Parameters.AddWithValue("@C", str6);
                            command7.Parameters.AddWithValue("@M", str7);
                            command7.Parameters.AddWithValue("@A", str8);
                            command7.Parameters.AddWithValue("@CI", str3);
                            command7.Parameters.AddWithValue("@Data", str3);
                            command7.Parameters.AddWithValue("@CRC", str9);
                            command7.Parameters.AddWithValue("@RSSI", str3);
                            command7.Parameters.AddWithValue("@TimeStamp", str3);
                            command7.ExecuteNonQuery();
                            // Counts the bytes between the 12-byte header block (L, C, M, A, CRC)
                            // and the 7 trailing bytes. These bytes are stored as rows of 18-byte
                            // blocks. For example, index 59 gives 40.
                            int num10 = index - (num3 + 7);
                            // The block count is the quotient rounded up. For example, 40 / 18 =
                            // 2.22…, so there are 3 blocks.
                            int num12 = (num10 + 17) / 18;
                            int num13 = num12;
                            for (int i = 1; i <= num13; i++)
                            {
                                // In the single-block case, CI is byte 12 and Data runs from byte
                                // 13 up to the block CRC at index-9 and index-8, which the 7
                                // trailing bytes follow. For example, index 30 gives Data at 13–20
                                // and CRC at 21–22.
                                if ((i == 1) && (num10 <= 0x12))
                                {
                                    str3 = "";
                                    str2 = "";
                                    num8 = buffer[12];
                                    str3 = num8.ToString("X");
                                    int num15 = ((index - 13) - 2) - 7;
                                    str9 = buffer[(index - 2) - 7].ToString("X") + buffer[(index - 7) - 1].ToString("X");
                                    for (int k = 13; k <= (13 + num15) - 1; k++)
                                    {
                                        str2 = str2 + buffer[k].ToString("X");
                                    }
                                    SqlCeCommand command = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values( '','' ,'' ,'' ,@CI,@Data,@CRC, @RSSI,@TimeStamp )", conn);
                                    command.Parameters.AddWithValue("@CI", str3);
                                    command.Parameters.AddWithValue("@Data", str2);
                                    command.Parameters.AddWithValue("@CRC", str9);
                                    command.Parameters.AddWithValue("@RSSI", str10);
                                    command.Parameters.AddWithValue("@TimeStamp", str11);
                                    command.ExecuteNonQuery();
                                }
                                // When there are several blocks, the first one occupies bytes
                                // 12–29: CI at 12, 15 data bytes at 13–27 and the CRC at 28–29.
                                if ((i == 1) && (num10 > 0x12))
                                {
                                    str9 = "";
                                    str2 = "";
                                    num8 = buffer[12];
                                    str3 = num8.ToString("X");
                                    str9 = buffer[(11 + (0x12 * i)) - 1].ToString("X") + buffer[11 + (0x12 * i)].ToString("X");
                                    string[] textArray2 = new string[] { 
                                        buffer[((12 + (0x12 * i)) - 0x10) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 15) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 14) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 13) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 12) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 11) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 10) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 9) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 8) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 7) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 6) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 5) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 4) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 3) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 2) - 1].ToString("X")
                                     };
                                    str2 = string.Concat(textArray2);
                                    SqlCeCommand command2 = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values( '','' ,'' , '',@CI,@Data,@CRC,'' ,'')", conn);
                                    command2.Parameters.AddWithValue("@CI", str3);
                                    command2.Parameters.AddWithValue("@Data", str2);
                                    command2.Parameters.AddWithValue("@CRC", str9);
                                    command2.ExecuteNonQuery();
                                }
                                // Middle block i holds 16 data bytes at 18*i-6 to 18*i+9 and its
                                // CRC at 18*i+10 and 18*i+11. For i = 2 that is data at 30–45 and
                                // CRC at 46–47. Only the first block's row carries CI.
                                if (((i > 1) && (num10 > 0x12)) && (i < num13))
                                {
                                    str9 = "";
                                    str2 = "";
                                    str3 = "";
                                    str9 = buffer[(11 + (0x12 * i)) - 1].ToString("X") + buffer[11 + (0x12 * i)].ToString("X");
                                    string[] textArray3 = new string[] { 
                                        buffer[((12 + (0x12 * i)) - 0x11) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 0x10) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 15) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 14) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 13) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 12) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 11) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 10) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 9) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 8) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 7) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 6) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 5) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 4) - 1].ToString("X"), buffer[((12 + (0x12 * i)) - 3) - 1].ToString("X"), 
                                        buffer[((12 + (0x12 * i)) - 2) - 1].ToString("X")
                                     };
                                    str2 = string.Concat(textArray3);
                                    SqlCeCommand command3 = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values('', '', '', '' ,'',@Data,@CRC,'' ,'')", conn);
                                    command3.Parameters.AddWithValue("@Data", str2);
                                    command3.Parameters.AddWithValue("@CRC", str9);
                                    command3.ExecuteNonQuery();
                                }
                                // The last block starts right after block i-1, at 12 + 18*(i-1).
                                // Data is built by prepending, so the text keeps buffer order.
                                // Only this row and the single-block row carry RSSI and TimeStamp.
                                if (((i > 1) && (i == num13)) && (num10 > 0x12))
                                {
                                    str2 = "";
                                    str9 = "";
                                    str9 = buffer[(index - 2) - 7].ToString("X") + buffer[(index - 1) - 7].ToString("X");
                                    int num16 = 10;
                                    while ((index - num16) > (11 + (0x12 * (i - 1))))
                                    {
                                        str2 = buffer[index - num16].ToString("X") + str2;
                                        num16++;
                                    }
                                    SqlCeCommand command4 = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values('', '', '', '' ,'',@Data,@CRC,@RSSI,@TimeStamp)", conn);
                                    command4.Parameters.AddWithValue("@Data", str2);
                                    command4.Parameters.AddWithValue("@CRC", str9);
                                    command4.Parameters.AddWithValue("@RSSI", str10);
                                    command4.Parameters.AddWithValue("@TimeStamp", str11);
                                    command4.ExecuteNonQuery();
                                }
                            }
                        }
                        else
                        {
                            this.disconnect();
                        }
                    }
                    // After every successful poll the whole table is reloaded into the grid on the
                    // UI thread, whether or not a frame was stored.
                    base.Dispatcher.Invoke(new UpdateValue(() =>
                    {
                        SqlCeDataAdapter selectCommand = new SqlCeDataAdapter("select * from sniffer", conn);
                        DataSet dataSet = new DataSet();
                        selectCommand.Fill(dataSet, "sniffer");
                        sniffer.ItemsSource = dataSet.Tables[0].DefaultView;
                        sniffer.Items.Refresh();
                    }
                    ));
                }
                else
                {
                    this.disconnect();
                }
                // Gives up the processor between polls so the loop does not spin continuously.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Starts capture. Stop and Export stay enabled and the module command buttons are disabled
        /// while the loop polls the module. sniffer_get_data then runs on a new thread.
        /// </summary>
        private void button_Refresh_Sniffer_Click(object sender, RoutedEventArgs e)
        {
            this.disable_thread();
            this.button_Sniffer_Export.IsEnabled = true;
            this.button_Stop.IsEnabled = true;
            this.button_Refresh_Sniffer.IsEnabled = false;
            this.Start.IsEnabled = false;
            this.Receive.IsEnabled = false;
            this.button_devicetype_send.IsEnabled = false;
            this.button_devicetype_receive.IsEnabled = false;
            this.button_WMBusMode_Send.IsEnabled = false;
            this.button_WMBusMode_receive.IsEnabled = false;
            this.button_WMBusHeader_Send.IsEnabled = false;
            this.button_WMBusHeader_Receive.IsEnabled = false;
            this.button_DeviceID_Send.IsEnabled = false;
            this.button_DeviceID_Receive.IsEnabled = false;
            this.button_DeviceMode_Send.IsEnabled = false;
            this.button_DeviceMode_Receive.IsEnabled = false;
            this.button_Power_Send.IsEnabled = false;
            this.button_Power_Receive.IsEnabled = false;
            this.button19.IsEnabled = false;
            this.button18.IsEnabled = false;
            this.button4.IsEnabled = false;
            this.button5.IsEnabled = false;
            this.button_AT_Command_Send.IsEnabled = false;
            this.button_AT_Command_Receive.IsEnabled = false;
            this.button_ResponseDelay_Send.IsEnabled = false;
            this.button_ResponseDelay_Receive.IsEnabled = false;
            this.button_Settings_Send.IsEnabled = false;
            this.button_Settings_Receive.IsEnabled = false;
            this.button_MeterReading_Send.IsEnabled = false;
            this.button_MeterReading_Receive.IsEnabled = false;
            // IsRunning must be true before the thread starts, or the loop in sniffer_get_data
            // exits at once.
            this.IsRunning = true;
            this.thread = new Thread(delegate() {
                this.sniffer_get_data();
            });
            this.thread.Start();
            // A background thread does not keep the process alive after the foreground threads
            // end.
            this.thread.IsBackground = true;
        }
    }
}
