/*
 * Handles two actions of the main window: registering a meter with the wireless M-Bus SDK, and
 * running a sniffer that stores received frames in a local SQL Server Compact table. The add path
 * checks the hex text boxes and pads the identification and key with trailing zeros through
 * identificaton_full and encryption_full. It maps the device-type combo index through
 * meter_type_reverse, packs a 64-byte record and hands it to WMBUSAPI_AddUpdateMeter. The sniffer
 * path starts in button_Refresh_Sniffer_Click, which sets IsRunning and starts a thread running
 * sniffer_get_data. That loop polls the SDK, reads each frame, splits it into a header row and
 * 18-byte block rows written through the shared conn connection, and reloads the grid on the UI
 * thread. Both paths call disable_thread first, and a non-zero SDK result leads to disconnect.
 */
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
    using System.Windows.Threading;

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Validates the form, packs one meter into a 64-byte record and passes it to
        /// WMBUSAPI_AddUpdateMeter. error_count counts failed checks, and the record is sent only
        /// while it stays 0.
        /// </summary>
        private void button_Add_Click(object sender, RoutedEventArgs e)
        {
            this.disable_thread();
            int error_count = 0;
            // One message and one count cover all five boxes at once. The check does not return,
            // so the field checks below still run whenever at least one box has text.
            if (((this.textBox_Add_MeterID.Text == "") || (this.textBox_add_identification.Text == "")) || ((this.textBox_add_version.Text == "") || (this.textBox_GroupID.Text == "")) || (this.textBox_EncryptionKey.Text == ""))
            {
                MessageBox.Show("Enter Valid Values for Meter to Add", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                error_count++;
            }
            // The body runs when any box has text, so a partly filled form gets the empty-box
            // message plus one message for each field check that fails. Only a form with all five
            // boxes empty skips the per-field checks.
            if (((this.textBox_Add_MeterID.Text != "") || (this.textBox_add_identification.Text != "")) || ((this.textBox_add_version.Text != "") || (this.textBox_GroupID.Text != "")) || (this.textBox_EncryptionKey.Text != ""))
            {
                string mfr_id_dec = "";
                try
                {
                    // Parses the text as hexadecimal and turns it back into a decimal string,
                    // which the range check below reads again. For example, "1A2B" becomes "6699".
                    // A parse failure leaves mfr_id_dec empty, so the range check is skipped.
                    mfr_id_dec = Convert.ToString(Convert.ToInt64(this.textBox_Add_MeterID.Text, 16), 10);
                }
                catch (Exception)
                {
                    MessageBox.Show("Mfr ID cannot be greater than 2 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    error_count++;
                }
                if (mfr_id_dec != "")
                {
                    try
                    {
                        // Two bytes allow up to 0xFFFF, which is 65535. The entry "10000" parses
                        // to 65536 and is rejected here.
                        if (Convert.ToInt64(mfr_id_dec) > 0xFFFF)
                        {
                            MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            error_count++;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error_count++;
                    }
                }
                if (this.textBox_add_identification.Text != "")
                {
                    try
                    {
                        // Length is counted in hex characters, so 8 characters make 4 bytes. A
                        // character that is not hex lands in the catch.
                        foreach (char c in this.textBox_add_identification.Text) Convert.ToInt32(c.ToString(), 16);
                        // The per-character loop runs first, so a non-hex entry throws before this
                        // length test and produces its single message from the catch.
                        if (this.textBox_add_identification.Text.Length > 8)
                        {
                            MessageBox.Show("Identification Number cannot be greater than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            error_count++;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Identification Number cannot be greater than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error_count++;
                    }
                }
                string version_dec = "";
                try
                {
                    // This uses the same hex-to-decimal round trip as the Mfr ID. On failure
                    // version_dec stays empty and the range check is skipped.
                    version_dec = Convert.ToString(Convert.ToInt64(this.textBox_add_version.Text, 16), 10);
                }
                catch (Exception)
                {
                    MessageBox.Show("Version Number cannot be greater than 1 byte long.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    error_count++;
                }
                if (version_dec != "")
                {
                    try
                    {
                        // The largest accepted entry is "FF", which is 255. The entry "100" gives
                        // 256 and fails.
                        if (Convert.ToInt32(version_dec) > 0xFF)
                        {
                            MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            error_count++;
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error_count++;
                    }
                }
                if (this.textBox_GroupID.Text != "")
                {
                    string group_dec = "";
                    try
                    {
                        if (this.textBox_GroupID.Text != "")
                        {
                            group_dec = Convert.ToString(Convert.ToInt32(this.textBox_GroupID.Text, 16), 10);
                            // The bound applies to the hex-parsed value, so the largest
                            // accepted entry is "63" (decimal 99).
                            if ((Convert.ToInt32(group_dec) < 0) || (Convert.ToInt32(group_dec) > 99))
                            {
                                MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                error_count++;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error_count++;
                    }
                }
                // Thirty-two hex characters make 16 bytes. Shorter keys pass here and are later
                // padded with trailing zeros by encryption_full.
                if (this.textBox_EncryptionKey.Text.Length > 32)
                {
                    MessageBox.Show("Encryption Key cannot be more than 16 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    error_count++;
                }
                try
                {
                    // Each character is parsed on its own as one hex digit, so any non-hex
                    // character throws and lands in the catch. An empty key passes this loop, but
                    // the empty-box check has already counted it.
                    foreach (char c in this.textBox_EncryptionKey.Text) Convert.ToInt32(c.ToString(), 16);
                }
                catch (Exception)
                {
                    MessageBox.Show("Enter Valid Encryption Key (HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    error_count++;
                }
            }
            // Packing runs only when every check above passed, so the parses below work on text
            // already accepted as hex. Bytes 0 to 27 are filled, and bytes 28 to 63 stay zero from
            // the array allocation.
            if (error_count == 0)
            {
                uint add_result = 0;
                byte[] buffer = new byte[64];
                buffer[0] = 0;
                // The Mfr ID goes into bytes 8 and 9, low byte first. For example, 0x1A2B gives
                // buffer[8] = 0x2B and, after the shift by 8, buffer[9] = 0x1A. Each byte cast
                // keeps only the low 8 bits.
                string dec_text = Convert.ToString(Convert.ToInt64(this.textBox_Add_MeterID.Text, 16), 10);
                long dec_value = Convert.ToInt64(dec_text);
                buffer[8] = (byte) dec_value;
                dec_value = dec_value >> 8;
                buffer[9] = (byte) dec_value;
                string id_byte_text = "";
                uint id_byte = 0;
                string full_identification = "";
                // The padded identification is read as four hex pairs, written in reverse order
                // into bytes 7 down to 4. For example, "12345678" gives buffer[7] = 0x12,
                // buffer[6] = 0x34, buffer[5] = 0x56 and buffer[4] = 0x78. The padding adds zeros
                // on the right, so "123" becomes "12300000" and gives 0x12, 0x30, 0x00 and 0x00.
                full_identification = this.identificaton_full(this.textBox_add_identification.Text);
                id_byte_text = Convert.ToString(Convert.ToInt32(full_identification.Substring(0, 2), 16), 10);
                id_byte = Convert.ToUInt32(id_byte_text);
                buffer[7] = (byte) id_byte;
                id_byte_text = "";
                id_byte = 0;
                id_byte_text = Convert.ToString(Convert.ToInt32(full_identification.Substring(2, 2), 16), 10);
                id_byte = Convert.ToUInt32(id_byte_text);
                buffer[6] = (byte) id_byte;
                id_byte_text = "";
                id_byte = 0;
                id_byte_text = Convert.ToString(Convert.ToInt32(full_identification.Substring(4, 2), 16), 10);
                id_byte = Convert.ToUInt32(id_byte_text);
                buffer[5] = (byte) id_byte;
                id_byte_text = "";
                id_byte = 0;
                id_byte_text = Convert.ToString(Convert.ToInt32(full_identification.Substring(6, 2), 16), 10);
                id_byte = Convert.ToUInt32(id_byte_text);
                buffer[4] = (byte) id_byte;
                // The version goes to byte 3. The check above limits it to 0 to 255, so the byte
                // cast keeps the whole value.
                dec_text = Convert.ToString(Convert.ToInt64(this.textBox_add_version.Text, 16), 10);
                dec_value = Convert.ToInt64(dec_text);
                buffer[3] = (byte) dec_value;
                // The device-type combo index is mapped to hex text by meter_type_reverse and
                // parsed back. For example, index 17 gives "15", which is 0x15 = 21, and 21 is
                // stored in byte 2.
                int selectedIndex = this.comboBox_DeviceType.SelectedIndex;
                dec_text = Convert.ToString(Convert.ToInt64(this.meter_type_reverse(selectedIndex), 16), 10);
                dec_value = Convert.ToInt64(dec_text);
                buffer[2] = (byte) dec_value;
                string group_dec = "";
                // The Group ID is read as hex, as in the check above, and goes to byte 1. For
                // example, "63" stores 99.
                group_dec = Convert.ToString(Convert.ToInt64(this.textBox_GroupID.Text, 16), 10);
                buffer[1] = (byte) Convert.ToInt32(group_dec);
                // The same device-type value is written a second time, this time into byte 10.
                selectedIndex = this.comboBox_DeviceType.SelectedIndex;
                string type_dec = "";
                type_dec = Convert.ToString(Convert.ToInt64(this.meter_type_reverse(selectedIndex), 16), 10);
                buffer[10] = (byte) Convert.ToInt32(type_dec);
                string key_byte_text = "";
                uint key_byte = 0;
                string full_key = "";
                // The key is padded to 32 hex characters and stored as 16 bytes in reading order
                // at bytes 11 to 26. Characters 0 and 1 go to byte 11, characters 2 and 3 to byte
                // 12, and so on up to characters 30 and 31 at byte 26. For example, the key "AB"
                // becomes AB followed by thirty zeros, so byte 11 is 0xAB and bytes 12 to 26 are
                // 0.
                full_key = this.encryption_full(this.textBox_EncryptionKey.Text);
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(0, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[11] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(2, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[12] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(4, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[13] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(6, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[14] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(8, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[15] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(10, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[16] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(12, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[17] = (byte) key_byte;
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(14, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[18] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(16, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[19] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(18, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[20] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(20, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[21] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(22, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[22] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(24, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[23] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(26, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[24] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(28, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[25] = (byte) key_byte;
                key_byte_text = "";
                key_byte = 0;
                key_byte_text = Convert.ToString(Convert.ToInt32(full_key.Substring(30, 2), 16), 10);
                key_byte = Convert.ToUInt32(key_byte_text);
                buffer[26] = (byte) key_byte;
                // Byte 27 takes the selected index of the key-type combo as it is, with no
                // mapping.
                buffer[27] = (byte) this.comboBox_KeyType.SelectedIndex;
                add_result = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(buffer);
                // A result of 0 refreshes the meter list, and any other result calls disconnect.
                if (add_result == 0)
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
        /// Pads an identification string on the right with '0' to eight characters, and returns a
        /// string of eight or more characters unchanged. In button_Add_Click the text is already
        /// limited to at most 8 hex characters, so the result there has exactly eight and the four
        /// Substring calls stay in range.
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
        /// Works like identificaton_full but pads to 32 characters: lengths 0 to 31 get trailing
        /// zeros, and longer input is returned as it is. The 32-character limit checked in
        /// button_Add_Click keeps the sixteen Substring calls in range.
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

                case 16:
                    str = encrypt_enter + "0000000000000000";
                    break;

                case 17:
                    str = encrypt_enter + "000000000000000";
                    break;

                case 18:
                    str = encrypt_enter + "00000000000000";
                    break;

                case 19:
                    str = encrypt_enter + "0000000000000";
                    break;

                case 20:
                    str = encrypt_enter + "000000000000";
                    break;

                case 21:
                    str = encrypt_enter + "00000000000";
                    break;

                case 22:
                    str = encrypt_enter + "0000000000";
                    break;

                case 23:
                    str = encrypt_enter + "000000000";
                    break;

                case 24:
                    str = encrypt_enter + "00000000";
                    break;

                case 25:
                    str = encrypt_enter + "0000000";
                    break;

                case 26:
                    str = encrypt_enter + "000000";
                    break;

                case 27:
                    str = encrypt_enter + "00000";
                    break;

                case 28:
                    str = encrypt_enter + "0000";
                    break;

                case 29:
                    str = encrypt_enter + "000";
                    break;

                case 30:
                    str = encrypt_enter + "00";
                    break;

                case 31:
                    str = encrypt_enter + "0";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Maps a device-type combo index to the hex text that button_Add_Click parses into the
        /// type byte. Indexes 0 to 15 map to the digit of the same value, and 16 maps to "10",
        /// which is 16. Indexes 17 to 21 map to "15" to "19", which parse to 21 to 25, so the
        /// values 17 to 20 are never produced. Any other index, including -1 when nothing is
        /// selected, falls through to "0".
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

                case 16:
                    str = "10";
                    break;

                case 17:
                    str = "15";
                    break;

                case 18:
                    str = "16";
                    break;

                case 19:
                    str = "17";
                    break;

                case 20:
                    str = "18";
                    break;

                case 21:
                    str = "19";
                    break;
            }
            return str;
        }

        private void someEventHandler(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Runs on the thread started by button_Refresh_Sniffer_Click and keeps polling while
        /// IsRunning is true. Each frame event is split into rows of the sniffer table: one header
        /// row, then one row per 18-byte block, with RSSI and TimeStamp only on the last block row.
        /// UI changes go through Dispatcher.Invoke, which blocks this thread until the UI thread
        /// has run them.
        /// </summary>
        private void sniffer_get_data()
        {
            // The 12 header bytes are L at 0, C at 1, M at 2 and 3, A at 4 to 9, and CRC at 10 and
            // 11. Together with the 7 trailing bytes, this sets the minimum frame length to 19.
            int header_length = 12;
            uint poll_result = 0;
            // The buffer length of 200 is also the upper limit for frame_length in the check
            // below.
            byte[] buffer = new byte[200];
            string data_text = "";
            string ci_text = "";
            while (this.IsRunning)
            {
                // This call runs on every pass of the loop, even when no frame arrives.
                base.Dispatcher.Invoke(new UpdateValue(() =>
                {
                    button_Sniffer_Export.IsEnabled = true;
                }
                ));
                poll_result = 0;
                // A fresh zeroed buffer on each pass keeps bytes of the previous frame out of this
                // one.
                buffer = new byte[200];
                data_text = "";
                // A result of 0 means the poll worked. In that case byte 0 holds the event type
                // and byte 1 the frame length.
                poll_result = WMBusSDKInterface.WMBUSAPI_PollForEvent(buffer);
                if (poll_result == 0)
                {
                    uint event_type = buffer[0];
                    int frame_length = buffer[1];
                    // Only event type 2 is processed, and only when the length covers the 19
                    // header and trailer bytes and fits the 200-byte buffer. Other events go
                    // straight to the grid reload.
                    if (((event_type == 2) && (frame_length >= (header_length + 7))) && (frame_length <= buffer.Length))
                    {
                        // The frame is read into the same buffer, and from here on the fields are
                        // taken from it starting at byte 0.
                        poll_result = WMBusSDKInterface.WMBUSAPI_GetWMBusFrame(buffer, frame_length);
                        if (poll_result == 0)
                        {
                            ci_text = "";
                            uint field_byte = buffer[0];
                            // ToString("X") writes bytes without zero padding, so 0x05 becomes
                            // "5". The joined M, A and CRC strings can therefore have fewer than
                            // two digits for some bytes.
                            string l_text = field_byte.ToString("X");
                            uint c_byte = buffer[1];
                            string c_text = c_byte.ToString("X");
                            string m_text = buffer[2].ToString("X") + buffer[3].ToString("X");
                            string[] address_bytes = new string[] { buffer[4].ToString("X"), buffer[5].ToString("X"), buffer[6].ToString("X"), buffer[7].ToString("X"), buffer[8].ToString("X"), buffer[9].ToString("X") };
                            string a_text = string.Concat(address_bytes);
                            string crc_text = buffer[10].ToString("X") + buffer[11].ToString("X");
                            // The RSSI is the last byte of the frame, after the six time bytes.
                            string rssi_text = buffer[frame_length - 1].ToString("X");
                            // The six bytes from frame_length-7 to frame_length-2 are joined as a
                            // date and time in the order written here.
                            object[] time_parts = new object[] { buffer[frame_length - 6], "/", buffer[frame_length - 7], "/", buffer[frame_length - 5], " ", buffer[frame_length - 2], ":", buffer[frame_length - 3], ":", buffer[frame_length - 4] };
                            string time_text = string.Concat(time_parts);
                            // This is the header row with L, C, M, A and CRC. CI, Data, RSSI and
                            // TimeStamp are empty because ci_text is "" at this point.
                            SqlCeCommand insert_header = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values(@L,@C,@M,@A,@CI,@Data,@CRC,@RSSI,@TimeStamp)", conn);
                            insert_header.Parameters.AddWithValue("@L", l_text);
                            insert_header.Parameters.AddWithValue("@C", c_text);
                            insert_header.Parameters.AddWithValue("@M", m_text);
                            insert_header.Parameters.AddWithValue("@A", a_text);
                            insert_header.Parameters.AddWithValue("@CI", ci_text);
                            insert_header.Parameters.AddWithValue("@Data", ci_text);
                            insert_header.Parameters.AddWithValue("@CRC", crc_text);
                            insert_header.Parameters.AddWithValue("@RSSI", ci_text);
                            insert_header.Parameters.AddWithValue("@TimeStamp", ci_text);
                            insert_header.ExecuteNonQuery();
                            // Counts the bytes between the 12-byte header block (L, C, M, A, CRC)
                            // and the 7 trailing bytes. These bytes are stored as rows of 18-byte
                            // blocks. For example, frame_length 59 gives 40.
                            int payload_length = frame_length - (header_length + 7);
                            // The block count is the quotient rounded up. For example, 40 / 18 =
                            // 2.22…, so there are 3 blocks.
                            int block_count = (payload_length + 17) / 18;
                            // With payload_length 0, which means frame_length 19, block_count is
                            // 0. The loop then does not run, and only the header row is stored.
                            for (int i = 1; i <= block_count; i++)
                            {
                                // In the single-block case, CI is byte 12 and Data runs from byte
                                // 13 up to the block CRC at frame_length-9 and frame_length-8,
                                // which the 7 trailing bytes follow. For example, frame_length 30
                                // gives Data at 13–20 and CRC at 21–22.
                                if ((i == 1) && (payload_length <= 18))
                                {
                                    ci_text = "";
                                    data_text = "";
                                    field_byte = buffer[12];
                                    ci_text = field_byte.ToString("X");
                                    // The data length is frame_length - 22, because 12 header
                                    // bytes, the CI byte, two CRC bytes and 7 trailing bytes are
                                    // not data.
                                    int data_length = ((frame_length - 13) - 2) - 7;
                                    crc_text = buffer[(frame_length - 2) - 7].ToString("X") + buffer[(frame_length - 7) - 1].ToString("X");
                                    for (int k = 13; k <= (13 + data_length) - 1; k++)
                                    {
                                        data_text = data_text + buffer[k].ToString("X");
                                    }
                                    // The single-block row leaves L, C, M and A empty as literals.
                                    // It carries RSSI and TimeStamp because it is the frame's last
                                    // row.
                                    SqlCeCommand insert_single = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values( '','' ,'' ,'' ,@CI,@Data,@CRC, @RSSI,@TimeStamp )", conn);
                                    insert_single.Parameters.AddWithValue("@CI", ci_text);
                                    insert_single.Parameters.AddWithValue("@Data", data_text);
                                    insert_single.Parameters.AddWithValue("@CRC", crc_text);
                                    insert_single.Parameters.AddWithValue("@RSSI", rssi_text);
                                    insert_single.Parameters.AddWithValue("@TimeStamp", time_text);
                                    insert_single.ExecuteNonQuery();
                                }
                                // This is the first row of a multi-block frame. Block 1 spans
                                // bytes 12 to 29, with CI at 12, 15 data bytes at 13 to 27 and its
                                // CRC at 28 and 29. With i = 1, 11 + 18*i is 29, the second CRC
                                // byte.
                                if ((i == 1) && (payload_length > 18))
                                {
                                    crc_text = "";
                                    data_text = "";
                                    field_byte = buffer[12];
                                    ci_text = field_byte.ToString("X");
                                    crc_text = buffer[(11 + (18 * i)) - 1].ToString("X") + buffer[11 + (18 * i)].ToString("X");
                                    string[] first_block_bytes = new string[] { 
                                        buffer[((12 + (18 * i)) - 16) - 1].ToString("X"), buffer[((12 + (18 * i)) - 15) - 1].ToString("X"), buffer[((12 + (18 * i)) - 14) - 1].ToString("X"), buffer[((12 + (18 * i)) - 13) - 1].ToString("X"), buffer[((12 + (18 * i)) - 12) - 1].ToString("X"), buffer[((12 + (18 * i)) - 11) - 1].ToString("X"), buffer[((12 + (18 * i)) - 10) - 1].ToString("X"), buffer[((12 + (18 * i)) - 9) - 1].ToString("X"), buffer[((12 + (18 * i)) - 8) - 1].ToString("X"), buffer[((12 + (18 * i)) - 7) - 1].ToString("X"), buffer[((12 + (18 * i)) - 6) - 1].ToString("X"), buffer[((12 + (18 * i)) - 5) - 1].ToString("X"), buffer[((12 + (18 * i)) - 4) - 1].ToString("X"), buffer[((12 + (18 * i)) - 3) - 1].ToString("X"), buffer[((12 + (18 * i)) - 2) - 1].ToString("X")
                                     };
                                    data_text = string.Concat(first_block_bytes);
                                    // This row carries CI, Data and CRC. RSSI and TimeStamp are
                                    // left empty because more blocks follow.
                                    SqlCeCommand insert_first = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values( '','' ,'' , '',@CI,@Data,@CRC,'' ,'')", conn);
                                    insert_first.Parameters.AddWithValue("@CI", ci_text);
                                    insert_first.Parameters.AddWithValue("@Data", data_text);
                                    insert_first.Parameters.AddWithValue("@CRC", crc_text);
                                    insert_first.ExecuteNonQuery();
                                }
                                // Middle blocks hold 16 data bytes and a 2-byte CRC, 18 bytes in
                                // all, with no CI. For block i the data runs from 18*i - 6 to 18*i
                                // + 9, and the CRC sits at 18*i + 10 and 18*i + 11. For example,
                                // block 2 has data at 30 to 45 and CRC at 46 and 47. The i <
                                // block_count test leaves the final block to the next branch.
                                if (((i > 1) && (payload_length > 18)) && (i < block_count))
                                {
                                    crc_text = "";
                                    data_text = "";
                                    ci_text = "";
                                    crc_text = buffer[(11 + (18 * i)) - 1].ToString("X") + buffer[11 + (18 * i)].ToString("X");
                                    string[] block_bytes = new string[] { 
                                        buffer[((12 + (18 * i)) - 17) - 1].ToString("X"), buffer[((12 + (18 * i)) - 16) - 1].ToString("X"), buffer[((12 + (18 * i)) - 15) - 1].ToString("X"), buffer[((12 + (18 * i)) - 14) - 1].ToString("X"), buffer[((12 + (18 * i)) - 13) - 1].ToString("X"), buffer[((12 + (18 * i)) - 12) - 1].ToString("X"), buffer[((12 + (18 * i)) - 11) - 1].ToString("X"), buffer[((12 + (18 * i)) - 10) - 1].ToString("X"), buffer[((12 + (18 * i)) - 9) - 1].ToString("X"), buffer[((12 + (18 * i)) - 8) - 1].ToString("X"), buffer[((12 + (18 * i)) - 7) - 1].ToString("X"), buffer[((12 + (18 * i)) - 6) - 1].ToString("X"), buffer[((12 + (18 * i)) - 5) - 1].ToString("X"), buffer[((12 + (18 * i)) - 4) - 1].ToString("X"), buffer[((12 + (18 * i)) - 3) - 1].ToString("X"), 
                                        buffer[((12 + (18 * i)) - 2) - 1].ToString("X")
                                     };
                                    data_text = string.Concat(block_bytes);
                                    SqlCeCommand insert_middle = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values('', '', '', '' ,'',@Data,@CRC,'' ,'')", conn);
                                    insert_middle.Parameters.AddWithValue("@Data", data_text);
                                    insert_middle.Parameters.AddWithValue("@CRC", crc_text);
                                    insert_middle.ExecuteNonQuery();
                                }
                                // The last block takes its CRC from frame_length-9 and
                                // frame_length-8, just before the 7 trailing bytes. It collects
                                // data backwards from frame_length-10 down to the byte after the
                                // previous block's end at 11 + 18*(i-1), and prepending keeps the
                                // bytes in frame order. For example, with frame_length 59, block 3
                                // has data at 48 and 49 and CRC at 50 and 51.
                                if (((i > 1) && (i == block_count)) && (payload_length > 18))
                                {
                                    data_text = "";
                                    crc_text = "";
                                    crc_text = buffer[(frame_length - 2) - 7].ToString("X") + buffer[(frame_length - 1) - 7].ToString("X");
                                    int data_offset = 10;
                                    while ((frame_length - data_offset) > (11 + (18 * (i - 1))))
                                    {
                                        data_text = buffer[frame_length - data_offset].ToString("X") + data_text;
                                        data_offset++;
                                    }
                                    // As the frame's final row, this row is the one that carries
                                    // RSSI and TimeStamp.
                                    SqlCeCommand insert_last = new SqlCeCommand("insert into sniffer(L,C,M,A,CI,Data,CRC,RSSI,TimeStamp)values('', '', '', '' ,'',@Data,@CRC,@RSSI,@TimeStamp)", conn);
                                    insert_last.Parameters.AddWithValue("@Data", data_text);
                                    insert_last.Parameters.AddWithValue("@CRC", crc_text);
                                    insert_last.Parameters.AddWithValue("@RSSI", rssi_text);
                                    insert_last.Parameters.AddWithValue("@TimeStamp", time_text);
                                    insert_last.ExecuteNonQuery();
                                }
                            }
                        }
                        else
                        {
                            // A failed frame read calls disconnect, and the grid reload below
                            // still runs for this pass.
                            this.disconnect();
                        }
                    }
                    // Runs after every successful poll, with or without a frame. It reloads the
                    // whole sniffer table into the grid, so the grid shows every row stored so
                    // far.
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
                    // A failed poll calls disconnect, and the loop then tests IsRunning again.
                    this.disconnect();
                }
                // The 1 ms sleep pauses the thread between polls.
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Starts sniffing. It disables the other send and receive buttons and the refresh button
        /// itself, leaves Stop and Export enabled, and then starts the polling thread.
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
            // IsRunning must be true before the thread starts, because sniffer_get_data leaves its
            // loop at once when the flag is false.
            this.IsRunning = true;
            this.thread = new Thread(delegate() {
                this.sniffer_get_data();
            });
            this.thread.Start();
            // Setting IsBackground after Start still applies to the running thread. It lets the
            // process end without waiting for the polling loop.
            this.thread.IsBackground = true;
        }
    }
}
