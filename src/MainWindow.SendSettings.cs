using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace WirelessMBusGUI
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Sends the key and encryption mode together. The key is hex text of up to 32 characters,
        /// padded on the left to 32 and stored as 16 bytes at offsets 8 to 23; byte 24 holds the
        /// mode.
        /// </summary>
        private void button19_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int flag = 0;
            if (textBox_Key.Text != "")
            {
                try
                {
                    // 32 hex characters make 16 bytes. The length is checked only when the box
                    // holds text, and a character that is not hex lands in the catch.
                    foreach (char c in textBox_Key.Text) Convert.ToInt32(c.ToString(), 16);
                    if (textBox_Key.Text.Length > 32)
                    {
                        MessageBox.Show("Encryption Key must be of 16 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag++;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Enter Valid Encryption Key (HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag++;
                }
            }

            if (flag == 0)
            {
                UInt32 ulReturn = 0;
                byte[] machtdat = new byte[64];
                string data = "";
                string k = "";
                UInt32 i = 0;
                string key1 = "";

                k = textBox_Key.Text;
                // Left-pads with '0' to exactly 32 characters. For example "ABC" becomes 29 zeros
                // followed by "ABC".
                if (textBox_Key.Text.Length < 32)
                {
                    for (int a = 1; a <= (32 - textBox_Key.Text.Length); a++)
                    {
                        k = "0" + k;
                    }
                }

                // key1 is read in two-character slices up to offset 30. The returned string must
                // therefore have at least 32 characters, each pair hex digits, as checked above.
                data = encryption_full(k);
                key1 = data;
                // Each pair is parsed as base 16, and the round trip through a decimal string
                // keeps the same number, e.g. "1F" becomes 31. Pair n lands at machtdat[8 + n],
                // filling bytes 8 to 23.
                data = Convert.ToString(Convert.ToInt32(key1.Substring(0, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[8] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(2, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[9] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(4, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[10] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(6, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[11] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(8, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[12] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(10, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[13] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(12, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[14] = (byte)i;


                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(14, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[15] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(16, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[16] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(18, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[17] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(20, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[18] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(22, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[19] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(24, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[20] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(26, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[21] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(28, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[22] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(key1.Substring(30, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                machtdat[23] = (byte)i;


                // Byte 24 is the encryption mode: 0 for none, 1 for the default key, 2 for the
                // entered key. If none of the three is checked, it stays 0.
                if (radioButton_no_encryption.IsChecked == true)
                {
                    machtdat[24] = 0;
                }

                if (radioButton_Default_Key.IsChecked == true)
                {
                    machtdat[24] = 1;
                }

                if (radioButton_Encryption.IsChecked == true)
                {
                    machtdat[24] = 2;
                }


                // A zero result means success. Any other value goes through disconnect().
                ulReturn = WMBusSDKInterface.WMBUSAPI_SetEncryptKey(machtdat);
                if (0 == ulReturn)
                {
                    label_Status.Content = "Encryption Key Set with Success";
                }
                else
                {
                    disconnect();
                }
            }
        }

        /// <summary>
        /// Reads the key from bytes 8 to 23 and the encryption mode from byte 24. A nonzero result
        /// shows "Error" and calls disconnect().
        /// </summary>
        private void button18_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[64];
            string key = "";

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetEncryptKey(machtdat);
            if (0 == ulReturn)
            {
                // Bytes 8..23 hold the 16 key bytes, two hex digits each.
                for (int i = 8; i < 24; i++)
                {
                    key += machtdat[i].ToString("X2");
                }
                textBox_Key.Text = key;

         

                
                // Values other than 0, 1 and 2 leave all three radio buttons as they were.
                if (machtdat[24] == 0)
                {
                    radioButton_no_encryption.IsChecked = true;
                }

                if (machtdat[24] == 1)
                {
                    radioButton_Default_Key.IsChecked = true;
                }

                if (machtdat[24] == 2)
                {
                    radioButton_Encryption.IsChecked = true;
                }

                label_Status.Content = "Encryption Key Received with Success";
            }
            else
            {
                label_Status.Content = "Error";
               
                disconnect();
            }


        }




        /// <summary>
        /// Sends the baud rate in bytes 0 to 3, the flow-control code in byte 4 and the parity code
        /// in byte 5. Nothing is sent if the baud-rate check fails.
        /// </summary>
        private void button_AT_Command_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int flag = 0;
            uint ulReturn = 0;
            byte[] machtdat = new byte[64];
            UInt64 j=0;
            try
            {
                j = Convert.ToUInt64(comboBox_BaudRate.Text);
                // Convert.ToUInt64 already throws for negative or non-numeric text, which lands in
                // the catch with the same message. The upper limit 4294967295 is UInt32.MaxValue,
                // the largest value the four bytes can hold.
                if ((Convert.ToInt64(comboBox_BaudRate.Text) < 0) || (Convert.ToInt64(comboBox_BaudRate.Text) > 4294967295))
                {
                    flag++;
                    MessageBox.Show("Baud Rate cannot be more than 4 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                flag++;
                MessageBox.Show("Baud Rate cannot be more than 4 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Flow control and parity go out as their list indices, so each needs a selection.
            if (comboBox_flowControl.SelectedIndex == -1 || comboBox_Parity.SelectedIndex == -1)
            {
                flag++;
                MessageBox.Show("Select Flow Control and Parity.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (flag == 0)
            {
                // The baud rate goes out as four bytes, least significant first. For example
                // 115200 = 0x0001C200 gives 0x00, 0xC2, 0x01, 0x00.
                machtdat[0] = (byte)j;
                j >>= 8;
                machtdat[1] = (byte)j;
                j >>= 8;
                machtdat[2] = (byte)j;
                j >>= 8;
                machtdat[3] = (byte)j;
                // The selected index itself is sent as the code, so the item order in the
                // flow-control and parity lists must match the module's numbering. An empty
                // selection (-1) was refused above.
                machtdat[4] = (byte)Convert.ToUInt32(comboBox_flowControl.SelectedIndex);
                machtdat[5] = (byte)Convert.ToUInt32(comboBox_Parity.SelectedIndex);
                ulReturn = WMBusSDKInterface.WMBUSAPI_SetSerialPortParam(machtdat);
                if (0 == ulReturn)
                {
                    label_Status.Content = "Serial Port Parameters Set with Success";
                }
                else
                {
                    label_Status.Content = "Error";
               
                disconnect();
                }
            }
        }

        /// <summary>
        /// Reads serial settings in the same layout the send handler writes.
        /// </summary>
        private void button_AT_Command_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[64];
            ulReturn = WMBusSDKInterface.WMBUSAPI_GetSerialPortParam(machtdat);
            if (0 == ulReturn)
            {
                // Reassembles the four baud-rate bytes with byte 3 as the most significant, the
                // reverse of the send order.
                UInt32 BaudRate = 0;
                BaudRate |= machtdat[3];
                BaudRate <<= 8;
                BaudRate |= machtdat[2];
                BaudRate <<= 8;
                BaudRate |= machtdat[1];
                BaudRate <<= 8;
                BaudRate |= machtdat[0];

                comboBox_BaudRate.Text = BaudRate.ToString();
                // The received bytes are used directly as list indices, so they must be within
                // each list's item count.
                comboBox_flowControl.SelectedIndex = Convert.ToInt32(machtdat[4]);
                comboBox_Parity.SelectedIndex = Convert.ToInt32(machtdat[5]);
                label_Status.Content = "Serial Port Param Received with Success";
            }
            else
            {
                label_Status.Content = "Error";
               
                disconnect();
            }

        }

        /// <summary>
        /// Byte 0 is 1 for install mode and 0 for data communication mode. If neither is checked it
        /// stays 0.
        /// </summary>
        private void button_DeviceMode_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[5];

            if (radioButton_InstallMode.IsChecked == true)
            {
                machtdat[0] = 1;
            }

            if (radioButton_DataCommMode.IsChecked == true)
            {
                machtdat[0] = 0;
            }

            ulReturn = WMBusSDKInterface.WMBUSAPI_SetWMBusDeviceMode(machtdat);
            if (0 == ulReturn)
            {
                label_Status.Content = "Device Mode Sent Successfully";
            }
            else
            {
                label_Status.Content = "Unable to send Device Mode";
               
                disconnect();
            }
        }

        /// <summary>
        /// Byte 0 is the mode code: S1 0, S1-m 1, S2 2, T1 3, T2 4, R2 5, N1 7, N2 8; this handler
        /// never sends 6. Byte 1 is a channel, set only for R2, N1 and N2, and otherwise left at 0.
        /// </summary>
        private void button_WMBusMode_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];

            if (radioButton_S1.IsChecked == true)
            {
                machtdat[0] = 0;
            }

            if (radioButton_S1_m.IsChecked == true)
            {
                machtdat[0] = 1;
            }
            if (radioButton_S2.IsChecked == true)
            {
                machtdat[0] = 2;
            }
            if (radioButton_t1.IsChecked == true)
            {
                machtdat[0] = 3;
            }
            if (radioButton_t2.IsChecked == true)
            {
                machtdat[0] = 4;
            }
            if (radioButton_R2.IsChecked == true)
            {
                machtdat[0] = 5;
                // The channel code equals the list index. R2 accepts indices 0 to 9; any other
                // index, including -1 with nothing selected, leaves byte 1 at 0.
                switch (comboBox_ChannelSelect.SelectedIndex)
                {
                    case 0:
                        {
                            machtdat[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            machtdat[1] = 1;
                            break;
                        }
                    case 2:
                        {
                            machtdat[1] = 2;
                            break;
                        }
                    case 3:
                        {
                            machtdat[1] = 3;
                            break;
                        }
                    case 4:
                        {
                            machtdat[1] = 4;
                            break;
                        }
                    case 5:
                        {
                            machtdat[1] = 5;
                            break;
                        }
                    case 6:
                        {
                            machtdat[1] = 6;
                            break;
                        }

                    case 7:
                        {
                            machtdat[1] = 7;
                            break;
                        }
                    case 8:
                        {
                            machtdat[1] = 8;
                            break;
                        }
                    case 9:
                        {
                            machtdat[1] = 9;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

            }
            if (radioButton_N1.IsChecked == true)
            {
                machtdat[0] = 7;
                // N1 and N2 accept only indices 0 to 5. A higher index leaves byte 1 at 0.
                switch (comboBox_ChannelSelect.SelectedIndex)
                {
                    case 0:
                        {
                            machtdat[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            machtdat[1] = 1;
                            break;
                        }
                    case 2:
                        {
                            machtdat[1] = 2;
                            break;
                        }
                    case 3:
                        {
                            machtdat[1] = 3;
                            break;
                        }
                    case 4:
                        {
                            machtdat[1] = 4;
                            break;
                        }
                    case 5:
                        {
                            machtdat[1] = 5;
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }

            }
            if (radioButton_N2.IsChecked == true)
            {
                machtdat[0] = 8;
                switch (comboBox_ChannelSelect.SelectedIndex)
                {
                    case 0:
                        {
                            machtdat[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            machtdat[1] = 1;
                            break;
                        }
                    case 2:
                        {
                            machtdat[1] = 2;
                            break;
                        }
                    case 3:
                        {
                            machtdat[1] = 3;
                            break;
                        }
                    case 4:
                        {
                            machtdat[1] = 4;
                            break;
                        }
                    case 5:
                        {
                            machtdat[1] = 5;
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }
       


            ulReturn = WMBusSDKInterface.WMBUSAPI_SetWMBusMode(machtdat);
            if (0 == ulReturn)
            {
                label_Status.Content = "WM-Bus Mode Sent Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Send WM-Bus Mode";
               
                disconnect();
            }

        }

        private void button_AutoSleep_Send_Click(object sender, RoutedEventArgs e)
        {

            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];

            machtdat[0] = 0;
            machtdat[0] = 1;
            machtdat[0] = 2;

            ulReturn = WMBusSDKInterface.WMBUSAPI_SetSleepModeConfig(machtdat);
            if (0 == ulReturn)
            {
                label_Status.Content = "Auto Sleep sent successfully";
            }
            else
            {
                label_Status.Content = "Error";
               
                disconnect();
            }

        }


        /// <summary>
        /// Reads the mode currently set in the module and checks the preamble box against that
        /// mode's minimum. S1 needs 576, S1-m, S2, T1 and T2 need 48, R2 needs 96, and every
        /// checked mode caps at 65535. Each failure adds to flag_preamble and flag_send_all.
        /// </summary>
        private void validation_check()
        {
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[64];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(machtdat);

            if (ulReturn == 0)
            {

                if (machtdat[0] == 0)
                {
                    // An empty box is not checked here. Non-numeric text throws inside the try and
                    // is counted the same way as an out-of-range value.
                    if (textBox_Preamble.Text != "")
                    {
                        try
                        {
                            if (!(Convert.ToInt64(textBox_Preamble.Text) >= 576 && Convert.ToInt64(textBox_Preamble.Text) <= 65535))
                            {
                                MessageBox.Show("In S1 Mode :- Premable Range :- MIN-576 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                flag_preamble++;
                                flag_send_all++;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("In S1 Mode :- Premable Range :- MIN-576 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            flag_preamble++;
                            flag_send_all++;
                        }
                    }


                }
                if (machtdat[0] == 1)
                {
                    if (textBox_Preamble.Text != "")
                    {
                        try
                        {
                            if (!(Convert.ToInt64(textBox_Preamble.Text) >= 48 && Convert.ToInt64(textBox_Preamble.Text) <= 65535))
                            {
                                MessageBox.Show("In S1-M Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                flag_preamble++;
                                flag_send_all++;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("In S1-M Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            flag_preamble++;
                            flag_send_all++;
                        }
                    }
                }
                if (machtdat[0] == 2)
                {
                    if (textBox_Preamble.Text != "")
                    {

                        try
                        {
                            if (!(Convert.ToInt64(textBox_Preamble.Text) >= 48 && Convert.ToInt64(textBox_Preamble.Text) <= 65535))
                            {
                                MessageBox.Show("In S2 Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                flag_preamble++;
                                flag_send_all++;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("In S2 Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            flag_preamble++;
                            flag_send_all++;
                        }
                    }
                }
                if (machtdat[0] == 3)
                {
                    if (textBox_Preamble.Text != "")
                    {

                        try
                        {
                            if (!(Convert.ToInt64(textBox_Preamble.Text) >= 48 && Convert.ToInt64(textBox_Preamble.Text) <= 65535))
                            {
                                MessageBox.Show("In T1 Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                flag_preamble++;
                                flag_send_all++;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("In T1 Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            flag_preamble++;
                            flag_send_all++;
                        }
                    }
                }
                if (machtdat[0] == 4)
                {
                    if (textBox_Preamble.Text != "")
                    {
                        try
                        {
                            if (!(Convert.ToInt64(textBox_Preamble.Text) >= 48 && Convert.ToInt64(textBox_Preamble.Text) <= 65535))
                            {
                                MessageBox.Show("In T2 Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                flag_preamble++;
                                flag_send_all++;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("In T2 Mode :- Premable Range :- MIN-48 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            flag_preamble++;
                            flag_send_all++;
                        }
                    }
                }
                if (machtdat[0] == 5)
                {
                    if (textBox_Preamble.Text != "")
                    {
                        try
                        {
                            if (!(Convert.ToInt64(textBox_Preamble.Text) >= 96 && Convert.ToInt64(textBox_Preamble.Text) <= 65535))
                            {
                                MessageBox.Show("In R2 Mode :- Premable Range :- MIN-96 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                                flag_preamble++;
                                flag_send_all++;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("In R2 Mode :- Premable Range :- MIN-96 MAX-65535", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            flag_preamble++;
                            flag_send_all++;
                        }
                    }
                }
                // Mode 6, and codes such as 7 and 8 with no branch, get no preamble check.
                if (machtdat[0] == 6)
                {
                    //Nothing TO be Done
                }
            }
            else
            {
                // A failed read adds to neither flag, so the caller's send is not blocked by it.
                label_Status.Content = "Unable to Receive WM-Bus Mode";
               
                disconnect();
            }
        }

        private void button_WMBusHeader_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            flag_preamble = 0;
            // An empty field is reported and counted here, which stops the send further down.
            if ((textBox_Preamble.Text == "") || (textBox_PostAmble.Text == ""))
            {
                MessageBox.Show("Enter Valid Values to Send", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                flag_preamble++;
            }

            // This block runs when either field has text. An empty post-amble then fails
            // Convert.ToInt32 and is counted by the catch.
            if ((textBox_Preamble.Text != "") || (textBox_PostAmble.Text != ""))
            {
                try
                {
                    if ((Convert.ToInt32(textBox_PostAmble.Text) < 0) || (Convert.ToInt32(textBox_PostAmble.Text) > 16))
                    {
                        flag_preamble++;
                        MessageBox.Show("Invalid Value.Post-Amble MIN: 0  MAX: 16", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    flag_preamble++;
                    MessageBox.Show("Invalid Value.Post-Amble MIN: 0  MAX: 16", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The preamble is two bytes in every mode, including those validation_check
                // does not check and a mode that could not be read.
                try
                {
                    if (textBox_Preamble.Text != "")
                        Convert.ToUInt16(textBox_Preamble.Text);
                }
                catch (Exception ex)
                {
                    flag_preamble++;
                    MessageBox.Show("Invalid Value.[MAX: 2 Byte]", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // The preamble is range-checked only against the module's current mode, read
                // inside validation_check.
                validation_check();
            }


            if (flag_preamble == 0)
            {
                UInt32 ulReturn = 0;
                byte[] machtdat = new byte[10];

                // Bytes 0 and 1 are read back from the module at send time, not taken from the
                // window. A failed device type read stops the send.
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Unable to Send WM-Bus Header";
                    disconnect();
                    return;
                }
                machtdat[0] = (byte)Convert.ToInt32(device_type);
                machtdat[1] = (byte)WM_Bus_Mode_GET();
                // The preamble goes out as two bytes, least significant first. For example 576 =
                // 0x0240 gives 0x40 then 0x02. Values above 65535 were refused above.
                UInt32 k = Convert.ToUInt32(textBox_Preamble.Text);
                machtdat[2] = (byte)k;
                k >>= 8;
                machtdat[3] = (byte)k;
                // The post-amble is one byte, range 0 to 16 as checked above.
                machtdat[4] = (byte)Convert.ToInt32(textBox_PostAmble.Text);
                ulReturn = WMBusSDKInterface.WMBUSAPI_SetPrePostAmble_Length(machtdat);
                if (0 == ulReturn)
                {
                    label_Status.Content = "WM-Bus Header was sent successfully";
                }
                else
                {
                    label_Status.Content = "Unable to Send WM-Bus Header";
               
                disconnect();
                }
            }
        }

        /// <summary>
        /// Returns byte 0 of the device-type reply as decimal text.
        /// </summary>
        private string Device_Type_GET()
        {
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];
            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusDeviceType(machtdat);
            if (0 == ulReturn)
            {
                return machtdat[0].ToString();
            }
            else
            {
                // Returns an empty string when the read fails. Callers stop their send and
                // disconnect in that case.
                return "";
            }
        }

        private int WM_Bus_Mode_GET()
        {
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(machtdat);
            if (ulReturn == 0)
            {
                return Convert.ToInt32(machtdat[0]);
            }
            else
            {
                // The fallback 7 is returned as if it were a mode code. It equals the value the
                // mode send handler writes for N1, so callers cannot tell the two apart.
                return 7;
            }
        }

        private int WM_Bus_Device_Mode_GET()
        {
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusDeviceMode(machtdat);

            if (ulReturn == 0)
            {
                return Convert.ToInt32(machtdat[0]);
            }
            else
            {
                // The fallback 2 is outside the 0 and 1 that WM_Bus_Device_Mode_SET_GUI handles,
                // so passing it there leaves the window unchanged.
                return 2;
            }

        }
        /// <summary>
        /// Maps 1 to meter, 2 to concentrator, 3 to router and 4 to sniffer. Any other value leaves
        /// the selection unchanged.
        /// </summary>
        private void Device_Type_SET_GUI(byte bData)
        {
            int x = Convert.ToInt32(bData);
            switch (x)
            {
                case 1:
                    {
                        radioButton_Meter.IsChecked = true;
                        break;
                    }
                case 2:
                    {
                        radioButton_Concentrator.IsChecked = true;
                        break;
                    }
                case 3:
                    {
                        radioButton_Router.IsChecked = true;
                        break;
                    }
                case 4:
                    {
                        radioButton_sniffer.IsChecked = true;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Only codes 0 to 5 select a button. 6, and codes such as 7 and 8 for N1 and N2, leave the
        /// selection unchanged.
        /// </summary>
        private void WM_Bus_Mode_SET_GUI(byte bData)
        {
            int y = Convert.ToInt32(bData);
            switch (y)
            {
                case 0:
                    {
                        radioButton_S1.IsChecked = true;
                        break;
                    }
                case 1:
                    {
                        radioButton_S1_m.IsChecked = true;
                        break;
                    }
                case 2:
                    {
                        radioButton_S2.IsChecked = true;
                        break;
                    }
                case 3:
                    {
                        radioButton_t1.IsChecked = true;
                        break;
                    }
                case 4:
                    {
                        radioButton_t2.IsChecked = true;
                        break;
                    }
                case 5:
                    {
                        radioButton_R2.IsChecked = true;
                        break;
                    }
                case 6:
                    { break; }
            }


        }


        /// <summary>
        /// Maps 0 to data communication mode and 1 to install mode. Other values change nothing.
        /// </summary>
        private void WM_Bus_Device_Mode_SET_GUI(byte bData)
        {
            int z = Convert.ToInt32(bData);
            switch (z)
            {
                case 0:
                    {
                        radioButton_DataCommMode.IsChecked = true;
                        break;
                    }
                case 1:
                    {
                        radioButton_InstallMode.IsChecked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// The reply layout is byte 0 device type, byte 1 mode, bytes 2 and 3 preamble, low byte
        /// first, and byte 4 post-amble.
        /// </summary>
        private void button_WMBusHeader_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetPrePostAmble_Length(machtdat);
            if (ulReturn == 0)
            {


                Device_Type_SET_GUI(machtdat[0]);
                WM_Bus_Mode_SET_GUI(machtdat[1]);

                // Rebuilds the preamble from bytes 2 and 3, with byte 3 as the high byte,
                // mirroring the send handler.
                UInt32 k = 0;
                k |= machtdat[3];
                k <<= 8;
                k |= machtdat[2];

                textBox_Preamble.Text = k.ToString();
                textBox_PostAmble.Text = machtdat[4].ToString();
                label_Status.Content = "WM-Bus Header was Received Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Receive WM-Bus Header";
                disconnect();
            }
        }

        /// <summary>
        /// Sends device type, mode and the power in tenths. Sending stops if the text has more than
        /// one decimal digit or is outside -36 to 11.
        /// </summary>
        private void button_Power_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int flag = 0;
            // An empty box returns before any parsing.
            if (textBox_RF_Output_Power.Text == "")
            {
                MessageBox.Show("Enter Valid Value for Field", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];
            double j;
            string x = "";
            string y = "";
            x = textBox_RF_Output_Power.Text;
            int index = 0;
            index = x.IndexOf('.');
            // Only the digits after the first '.' are counted. More than one digit would be lost
            // when the value is scaled to whole tenths below.
            if (index != -1)
            {
                y = x.Substring(index + 1);
            }
            if (y.Length > 1)
            {
                MessageBox.Show("Enter value upto one Decimal Place", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                flag++;
            }

            // The range -36 to 11 becomes -360 to 110 tenths once scaled. Text that is not a
            // number, such as a lone '-', is refused the same way.
            try
            {
                if ((Convert.ToDouble(textBox_RF_Output_Power.Text) < -36) || (Convert.ToDouble(textBox_RF_Output_Power.Text) > 11))
                {
                    MessageBox.Show("Rf Output Power Range  MIN:-36 MAX :11", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag++;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Rf Output Power Range  MIN:-36 MAX :11", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                flag++;
            }
            if (flag == 0)
            {
                // Bytes 0 and 1 come from the module, as in the header send.
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Unable to Send RF Power";
                    disconnect();
                    return;
                }
                machtdat[0] = (byte)Convert.ToInt32(device_type);
                machtdat[1] = (byte)WM_Bus_Mode_GET();
                // The power is sent as a signed count of tenths. The text is multiplied by 10 and
                // rounded to the nearest integer, so binary fraction error such as 1.1 * 10 giving
                // 11.000000000000002 still lands on 11.
                j = Convert.ToDouble(textBox_RF_Output_Power.Text);
                j = j * 10;
                int i = Convert.ToInt32(j);
                // The four bytes go out least significant first, in two's complement. For example
                // -12.5 becomes -125, sent as 0x83, 0xFF, 0xFF, 0xFF. Right shift on an int is
                // arithmetic, so the upper bytes of a negative value stay 0xFF.
                machtdat[2] = (byte)i;
                i >>= 8;
                machtdat[3] = (byte)i;
                i >>= 8;
                machtdat[4] = (byte)i;
                i >>= 8;
                machtdat[5] = (byte)i;

                ulReturn = WMBusSDKInterface.WMBUSAPI_SetWmBusRfPower(machtdat);
                if (0 == ulReturn)
                {
                    label_Status.Content = "RF Power was sent Successfully";
                }
                else
                {
                    label_Status.Content = "Unable to Send RF Power";
                    disconnect();
                }
            }
        }

        /// <summary>
        /// Reply layout is byte 0 device type, byte 1 mode, and bytes 2 to 5 the signed power in
        /// tenths.
        /// </summary>
        private void button_Power_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];
            int l;
            double m = 0;

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWmBusRfPower(machtdat);
            if (0 == ulReturn)
            {
                Device_Type_SET_GUI(machtdat[0]);
                WM_Bus_Mode_SET_GUI(machtdat[1]);

                // Rebuilds the signed tenths value from bytes 2 to 5, least significant first.
                // Byte 5 ends up in the top eight bits of an int, so 0x83, 0xFF, 0xFF, 0xFF reads
                // back as -125 and shows as -12.5.
                l = 0;
                l |= machtdat[5];
                l <<= 8;
                l |= machtdat[4];
                l <<= 8;
                l |= machtdat[3];
                l <<= 8;
                l |= machtdat[2];

                m = l * 0.1;


                textBox_RF_Output_Power.Text = m.ToString();

                label_Status.Content = "RF Power was Recived Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Recieve RF Power";
                disconnect();
            }
        }

        /// <summary>
        /// Packs the RSSI, LED and type options into a single byte and sends it as byte 0.
        /// </summary>
        private void button_Settings_Send_Click(object sender, RoutedEventArgs e)
        {

            disable_thread();
            string rssi;
            string led_control;
            string clear_inst;
            string rssi_format;
            string end_device;

            UInt32 ulReturn = 0;
            byte[] machtdat = new byte[10];

            if (checkBox_enable_RSSI.IsChecked == true)
            {
                rssi = "1";
            }
            else
            {
                rssi = "0";
            }
            if (checkBox_Clear_Installed.IsChecked == true)
            {
                clear_inst = "1";
            }
            else
            {
                clear_inst = "0";
            }
            if (checkBox_Enable_LED_Control.IsChecked == true)
            {
                led_control = "1";
            }
            else
            {
                led_control = "0";
            }

            if (radioButtonTypeA.IsChecked == true)
            {
                rssi_format = "1";
            }
            else
            {
                rssi_format = "0";
            }
            if (radioButtonTypeB.IsChecked == true)
            {
                end_device = "1";
            }
            else
            {
                end_device = "0";
            }

            byte j;
            j = 0;
            // The eight characters are read as a binary number, most significant bit first. Bit 7
            // comes from radioButtonTypeB, bit 6 from radioButtonTypeA, bits 5 to 3 are always
            // zero, bit 2 is LED control, bit 1 is clear installed and bit 0 is RSSI. For example,
            // TypeA with LED control and RSSI gives "01000101", which is 69 (0x45).
            string data = end_device + rssi_format + "000" + led_control + clear_inst + rssi;
            // The largest string this can build is "11000111", which is 199, so the result always
            // fits in the single byte sent.
            data = Convert.ToString(Convert.ToInt32(data, 2), 10);
            j = (byte)Convert.ToInt32(data);
            machtdat[0] = j;

            ulReturn = WMBusSDKInterface.WMBUSAPI_SetBoardLEDRSSIConfig(machtdat);
            if (0 == ulReturn)
            {
                label_Status.Content = "LED RSSI Settings sent Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Send Settings";
                disconnect();
            }
        }
    }
}
