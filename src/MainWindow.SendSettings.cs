/*
 * Moves configuration between the main window's controls and a wireless M-Bus module through
 * WMBusSDKInterface calls. Each Send handler checks its inputs, packs them into a zeroed byte
 * buffer at fixed offsets and passes the buffer to a Set call. Each Receive handler calls the
 * matching Get call, unpacks the same offsets and writes the values back into the controls.
 * Numbers wider than one byte travel least significant byte first. Most handlers start with
 * disable_thread, and a nonzero return from their SDK call is treated as failure, after which the
 * handler calls disconnect. The preamble and RF power sends first read the device type and WM-Bus
 * mode back from the module, then place them in bytes 0 and 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace WirelessMBusGUI
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Checks the hex key text and left-pads it to 32 characters. It then passes the key
        /// through encryption_full and sends the resulting 16 bytes at offsets 8 to 23, with the
        /// key type at offset 24, through WMBUSAPI_SetEncryptKey. Bytes 0 to 7 and 25 to 63 stay
        /// zero from the array's initialisation.
        /// </summary>
        private void button19_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            // flag counts the validation messages shown. The key is sent only if it is still 0
            // afterwards.
            int flag = 0;
            // When the box is empty, the hex and length checks are skipped and the code goes
            // straight to padding.
            if (textBox_Key.Text != "")
            {
                try
                {
                    // 32 hex characters make 16 bytes. The length is checked only when the box
                    // holds text, and a character that is not hex lands in the catch.
                    foreach (char c in textBox_Key.Text) Convert.ToInt32(c.ToString(), 16);
                    // A key shorter than 32 characters passes here and is padded below.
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
                byte[] board_data = new byte[64];
                string data = "";
                string padded_key = "";
                UInt32 i = 0;
                string full_key = "";

                padded_key = textBox_Key.Text;
                // Zeros are added in front of the text, one per loop pass, until it reaches 32
                // characters. For example "ABC" becomes twenty-nine zeros followed by "ABC", so
                // the typed digits land in the last bytes of the key.
                if (textBox_Key.Text.Length < 32)
                {
                    for (int a = 1; a <= (32 - textBox_Key.Text.Length); a++)
                    {
                        padded_key = "0" + padded_key;
                    }
                }

                // full_key is read in two-character slices up to offset 30. The returned string
                // must therefore have at least 32 characters, each pair hex digits, as checked
                // above.
                data = encryption_full(padded_key);
                // data is reused from here on as scratch space for each two-character slice, and
                // full_key keeps the whole string.
                full_key = data;
                // Each pair is parsed as base 16, and the round trip through a decimal string
                // keeps the same number, e.g. "1F" becomes 31. Pair n lands at board_data[8 + n],
                // filling bytes 8 to 23.
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(0, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[8] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(2, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[9] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(4, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[10] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(6, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[11] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(8, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[12] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(10, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[13] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(12, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[14] = (byte)i;


                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(14, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[15] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(16, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[16] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(18, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[17] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(20, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[18] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(22, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[19] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(24, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[20] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(26, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[21] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(28, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[22] = (byte)i;

                data = "";
                i = 0;
                data = Convert.ToString(Convert.ToInt32(full_key.Substring(30, 2), 16), 10);
                i = System.Convert.ToUInt32(data);
                board_data[23] = (byte)i;


                // The three radio checks are separate ifs. With none checked, byte 24 stays 0.
                if (radioButton_no_encryption.IsChecked == true)
                {
                    board_data[24] = WMBusSDKInterface.WMBUS_KEY_TYPE_NONE;
                }

                if (radioButton_Default_Key.IsChecked == true)
                {
                    board_data[24] = WMBusSDKInterface.WMBUS_KEY_TYPE_DEFAULT;
                }

                if (radioButton_Encryption.IsChecked == true)
                {
                    board_data[24] = WMBusSDKInterface.WMBUS_KEY_TYPE_USER;
                }


                // A return of 0 counts as success. Any other value drops the connection through
                // disconnect.
                ulReturn = WMBusSDKInterface.WMBUSAPI_SetEncryptKey(board_data);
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
        /// Reads the key and key type from the module through WMBUSAPI_GetEncryptKey and shows
        /// them. This uses the same offsets that button19_Click sends: bytes 8 to 23 for the key
        /// and byte 24 for the type.
        /// </summary>
        private void button18_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[64];
            string key = "";

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetEncryptKey(board_data);
            if (0 == ulReturn)
            {
                // Bytes 8..23 hold the 16 key bytes, two hex digits each.
                for (int i = 8; i < 24; i++)
                {
                    // The "X2" format gives two uppercase digits with a leading zero, so 0x0A
                    // shows as "0A" and the box always ends up with exactly 32 characters.
                    key += board_data[i].ToString("X2");
                }
                textBox_Key.Text = key;

         

                
                // A key type byte that matches none of the three constants leaves the radio
                // buttons as they were.
                if (board_data[24] == WMBusSDKInterface.WMBUS_KEY_TYPE_NONE)
                {
                    radioButton_no_encryption.IsChecked = true;
                }

                if (board_data[24] == WMBusSDKInterface.WMBUS_KEY_TYPE_DEFAULT)
                {
                    radioButton_Default_Key.IsChecked = true;
                }

                if (board_data[24] == WMBusSDKInterface.WMBUS_KEY_TYPE_USER)
                {
                    radioButton_Encryption.IsChecked = true;
                }

                label_Status.Content = "Encryption Key Received with Success";
            }
            else
            {
                // On failure the key box and radio buttons keep their previous contents.
                label_Status.Content = "Error";
               
                disconnect();
            }


        }




        /// <summary>
        /// Sends the serial port settings through WMBUSAPI_SetSerialPortParam. The baud rate goes
        /// in bytes 0 to 3, the flow-control list index in byte 4 and the parity list index in byte
        /// 5.
        /// </summary>
        private void button_AT_Command_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int flag = 0;
            uint ulReturn = 0;
            byte[] board_data = new byte[64];
            UInt64 baud_rate=0;
            try
            {
                // Negative or non-numeric text makes ToUInt64 throw, and the catch shows the same
                // message. Text above Int64's range but within UInt64's parses here, then throws
                // at the ToInt64 calls on the next line.
                baud_rate = Convert.ToUInt64(comboBox_BaudRate.Text);
                // 4294967295 is the largest value four bytes can hold, the UInt32 maximum. For
                // example 5000000000 parses but is refused here.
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
                // Each byte takes the low eight bits before the value is shifted right. For
                // example 115200 = 0x0001C200 gives bytes 0x00, 0xC2, 0x01, 0x00.
                board_data[0] = (byte)baud_rate;
                baud_rate >>= 8;
                board_data[1] = (byte)baud_rate;
                baud_rate >>= 8;
                board_data[2] = (byte)baud_rate;
                baud_rate >>= 8;
                board_data[3] = (byte)baud_rate;
                // The selected index itself is sent as the code, so the item order in the
                // flow-control and parity lists must match the module's numbering. An empty
                // selection (-1) was refused above.
                board_data[4] = (byte)Convert.ToUInt32(comboBox_flowControl.SelectedIndex);
                board_data[5] = (byte)Convert.ToUInt32(comboBox_Parity.SelectedIndex);
                // Bytes 6 to 63 of the buffer are left at zero.
                ulReturn = WMBusSDKInterface.WMBUSAPI_SetSerialPortParam(board_data);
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
        /// Reads the serial port settings back and reverses the packing of
        /// button_AT_Command_Send_Click.
        /// </summary>
        private void button_AT_Command_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[64];
            ulReturn = WMBusSDKInterface.WMBUSAPI_GetSerialPortParam(board_data);
            if (0 == ulReturn)
            {
                // Bytes are OR'd in from 3 down to 0, with a shift of eight before each one. So
                // 0x00, 0xC2, 0x01, 0x00 rebuilds 0x0001C200 = 115200.
                UInt32 BaudRate = 0;
                BaudRate |= board_data[3];
                BaudRate <<= 8;
                BaudRate |= board_data[2];
                BaudRate <<= 8;
                BaudRate |= board_data[1];
                BaudRate <<= 8;
                BaudRate |= board_data[0];

                comboBox_BaudRate.Text = BaudRate.ToString();
                // The received bytes are used directly as list indices, so they rely on the same
                // item order as the send side.
                comboBox_flowControl.SelectedIndex = Convert.ToInt32(board_data[4]);
                comboBox_Parity.SelectedIndex = Convert.ToInt32(board_data[5]);
                label_Status.Content = "Serial Port Param Received with Success";
            }
            else
            {
                label_Status.Content = "Error";
               
                disconnect();
            }

        }

        /// <summary>
        /// Sends the device mode in byte 0: WMBUS_MODE_INSTALL for install mode, or 0 for data
        /// communication mode. If neither radio button is checked, byte 0 also stays 0. Bytes 1 to
        /// 4 are always zero.
        /// </summary>
        private void button_DeviceMode_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[5];

            if (radioButton_InstallMode.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_MODE_INSTALL;
            }

            if (radioButton_DataCommMode.IsChecked == true)
            {
                board_data[0] = 0;
            }

            ulReturn = WMBusSDKInterface.WMBUSAPI_SetWMBusDeviceMode(board_data);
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
        /// Sends the selected channel mode constant in byte 0. For R2, N1 and N2 it also sends the
        /// channel list index in byte 1, and for the other modes byte 1 stays 0.
        /// </summary>
        private void button_WMBusMode_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];

            // Each radio button is tested in its own if, so a later match would overwrite byte 0.
            // With none checked, byte 0 stays 0.
            if (radioButton_S1.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1;
            }

            if (radioButton_S1_m.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M;
            }
            if (radioButton_S2.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2;
            }
            if (radioButton_t1.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1;
            }
            if (radioButton_t2.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2;
            }
            if (radioButton_R2.IsChecked == true)
            {
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10;
                // For R2, indices 0 to 9 are copied as the same number. Any other index, including
                // -1 for no selection, leaves byte 1 at 0.
                switch (comboBox_ChannelSelect.SelectedIndex)
                {
                    case 0:
                        {
                            board_data[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            board_data[1] = 1;
                            break;
                        }
                    case 2:
                        {
                            board_data[1] = 2;
                            break;
                        }
                    case 3:
                        {
                            board_data[1] = 3;
                            break;
                        }
                    case 4:
                        {
                            board_data[1] = 4;
                            break;
                        }
                    case 5:
                        {
                            board_data[1] = 5;
                            break;
                        }
                    case 6:
                        {
                            board_data[1] = 6;
                            break;
                        }

                    case 7:
                        {
                            board_data[1] = 7;
                            break;
                        }
                    case 8:
                        {
                            board_data[1] = 8;
                            break;
                        }
                    case 9:
                        {
                            board_data[1] = 9;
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
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N1_A;
                // For N1, only indices 0 to 5 are copied. An index of 6 or more, or -1, leaves
                // byte 1 at 0.
                switch (comboBox_ChannelSelect.SelectedIndex)
                {
                    case 0:
                        {
                            board_data[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            board_data[1] = 1;
                            break;
                        }
                    case 2:
                        {
                            board_data[1] = 2;
                            break;
                        }
                    case 3:
                        {
                            board_data[1] = 3;
                            break;
                        }
                    case 4:
                        {
                            board_data[1] = 4;
                            break;
                        }
                    case 5:
                        {
                            board_data[1] = 5;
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
                // N2 uses the same 0 to 5 channel mapping as N1.
                board_data[0] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N2_A;
                switch (comboBox_ChannelSelect.SelectedIndex)
                {
                    case 0:
                        {
                            board_data[1] = 0;
                            break;
                        }
                    case 1:
                        {
                            board_data[1] = 1;
                            break;
                        }
                    case 2:
                        {
                            board_data[1] = 2;
                            break;
                        }
                    case 3:
                        {
                            board_data[1] = 3;
                            break;
                        }
                    case 4:
                        {
                            board_data[1] = 4;
                            break;
                        }
                    case 5:
                        {
                            board_data[1] = 5;
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }
       


            // Bytes 2 to 9 are always zero.
            ulReturn = WMBusSDKInterface.WMBUSAPI_SetWMBusMode(board_data);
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

        /// <summary>
        /// Sends a sleep configuration buffer through WMBUSAPI_SetSleepModeConfig. Unlike the other
        /// handlers here, it does not call disable_thread first.
        /// </summary>
        private void button_AutoSleep_Send_Click(object sender, RoutedEventArgs e)
        {

            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];

            // Only the last of these three assignments stays, so byte 0 is sent as 2. Bytes 1 to 9
            // are zero.
            board_data[0] = 0;
            board_data[0] = 1;
            board_data[0] = 2;

            ulReturn = WMBusSDKInterface.WMBUSAPI_SetSleepModeConfig(board_data);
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
        /// Reads the current WM-Bus mode from the module and checks the preamble text against that
        /// mode's minimum; the maximum is 65535 in every checked mode. Each failure shows a message
        /// and raises both flag_preamble and flag_send_all. The method returns nothing, so callers
        /// read the flags. Empty preamble text is never checked here.
        /// </summary>
        private void validation_check()
        {
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[64];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(board_data);

            if (ulReturn == 0)
            {

                // In S1 mode the preamble must be from 576 to 65535.
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1)
                {
                    if (textBox_Preamble.Text != "")
                    {
                        try
                        {
                            // Text that is not an integer, or is outside Int64's range, throws
                            // here and lands in the catch, which shows the same range message.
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
                // S1-M, S2, T1 and T2 share a minimum of 48.
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M)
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
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2)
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
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1)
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
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2)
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
                // In R2 mode (the R2_10 constant) the minimum is 96.
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10)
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
                // For R2_20, and for any mode value not tested above, no range check runs here.
                if (board_data[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_20)
                {
                    //Nothing TO be Done
                }
            }
            else
            {
                // If the mode cannot be read, the flags are left unchanged, so whether the caller
                // sends depends only on its own checks.
                label_Status.Content = "Unable to Receive WM-Bus Mode";
               
                disconnect();
            }
        }

        /// <summary>
        /// Checks the preamble and post-amble and sends them through
        /// WMBUSAPI_SetPrePostAmble_Length. Byte 0 holds the device type and byte 1 the mode, both
        /// read from the module. Bytes 2 and 3 hold the preamble and byte 4 the post-amble.
        /// </summary>
        private void button_WMBusHeader_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            // flag_preamble is a field, so it is reset on each click before this method and
            // validation_check add to it. flag_send_all is not reset here.
            flag_preamble = 0;
            // Both boxes must be filled. An empty post-amble also fails the ToInt32 parse below
            // and shows a second message, while an empty preamble is skipped by the checks below.
            if ((textBox_Preamble.Text == "") || (textBox_PostAmble.Text == ""))
            {
                MessageBox.Show("Enter Valid Values to Send", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                flag_preamble++;
            }

            if ((textBox_Preamble.Text != "") || (textBox_PostAmble.Text != ""))
            {
                try
                {
                    // The post-amble must be from 0 to 16, which fits the single byte it is sent
                    // in.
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
                // validation_check runs even when the checks above already failed, so one click
                // can show several messages.
                validation_check();
            }


            if (flag_preamble == 0)
            {
                UInt32 ulReturn = 0;
                byte[] board_data = new byte[10];

                // Bytes 0 and 1 are read back from the module at send time, not taken from the
                // window. A failed device type read stops the send.
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Unable to Send WM-Bus Header";
                    disconnect();
                    return;
                }
                // Device_Type_GET returns the type as a decimal string, which is turned back into
                // its byte. For example "3" gives 3.
                board_data[0] = (byte)Convert.ToInt32(device_type);
                // When the mode read fails, WM_Bus_Mode_GET returns 7, and that value is sent as
                // byte 1.
                board_data[1] = (byte)WM_Bus_Mode_GET();
                // The preamble goes out as two bytes, least significant first. For example 576 =
                // 0x0240 gives 0x40 then 0x02. Values above 65535 were refused above.
                UInt32 preamble_length = Convert.ToUInt32(textBox_Preamble.Text);
                board_data[2] = (byte)preamble_length;
                preamble_length >>= 8;
                board_data[3] = (byte)preamble_length;
                // Bytes 5 to 9 stay zero.
                board_data[4] = (byte)Convert.ToInt32(textBox_PostAmble.Text);
                ulReturn = WMBusSDKInterface.WMBUSAPI_SetPrePostAmble_Length(board_data);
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
        /// Reads the device type with WMBUSAPI_GetWMBusDeviceType and returns byte 0 as a decimal
        /// string. For example a byte of 2 gives "2".
        /// </summary>
        private string Device_Type_GET()
        {
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];
            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusDeviceType(board_data);
            if (0 == ulReturn)
            {
                return board_data[0].ToString();
            }
            else
            {
                // Returns an empty string when the read fails. Callers stop their send and
                // disconnect in that case.
                return "";
            }
        }

        /// <summary>
        /// Reads the WM-Bus mode and returns byte 0 as an int. When the read fails, it returns the
        /// fixed value 7 and does not call disconnect.
        /// </summary>
        private int WM_Bus_Mode_GET()
        {
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(board_data);
            if (ulReturn == 0)
            {
                return Convert.ToInt32(board_data[0]);
            }
            else
            {
                return 7;
            }
        }

        /// <summary>
        /// Reads the device mode and returns byte 0 as an int. When the read fails, it returns the
        /// fixed value 2 and does not call disconnect.
        /// </summary>
        private int WM_Bus_Device_Mode_GET()
        {
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWMBusDeviceMode(board_data);

            if (ulReturn == 0)
            {
                return Convert.ToInt32(board_data[0]);
            }
            else
            {
                return 2;
            }

        }
        /// <summary>
        /// Checks the radio button that matches a device type byte. Any other value leaves all four
        /// radio buttons as they were.
        /// </summary>
        private void Device_Type_SET_GUI(byte bData)
        {
            switch (bData)
            {
                case WMBusSDKInterface.WMBUS_DEVTYPE_METER:
                    {
                        radioButton_Meter.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR:
                    {
                        radioButton_Concentrator.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER:
                    {
                        radioButton_Router.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER:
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
        /// Checks the radio button that matches a channel mode byte. R2_20 has no radio button, so
        /// it, like any value not listed, leaves the selection unchanged.
        /// </summary>
        private void WM_Bus_Mode_SET_GUI(byte bData)
        {
            switch (bData)
            {
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1:
                    {
                        radioButton_S1.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M:
                    {
                        radioButton_S1_m.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2:
                    {
                        radioButton_S2.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1:
                    {
                        radioButton_t1.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2:
                    {
                        radioButton_t2.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10:
                    {
                        radioButton_R2.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_20:
                    { break; }
            }


        }


        /// <summary>
        /// A byte of 0 selects data communication mode and WMBUS_MODE_INSTALL selects install mode.
        /// Any other value changes nothing.
        /// </summary>
        private void WM_Bus_Device_Mode_SET_GUI(byte bData)
        {
            switch (bData)
            {
                case 0:
                    {
                        radioButton_DataCommMode.IsChecked = true;
                        break;
                    }
                case WMBusSDKInterface.WMBUS_MODE_INSTALL:
                    {
                        radioButton_InstallMode.IsChecked = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads the preamble and post-amble back using the same layout that
        /// button_WMBusHeader_Send_Click sends. It also updates the device type and mode radio
        /// buttons from bytes 0 and 1.
        /// </summary>
        private void button_WMBusHeader_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetPrePostAmble_Length(board_data);
            if (ulReturn == 0)
            {


                Device_Type_SET_GUI(board_data[0]);
                WM_Bus_Mode_SET_GUI(board_data[1]);

                // Byte 3 is the high byte and byte 2 the low byte. For example 0x40 then 0x02
                // gives 0x0240 = 576.
                UInt32 preamble_length = 0;
                preamble_length |= board_data[3];
                preamble_length <<= 8;
                preamble_length |= board_data[2];

                textBox_Preamble.Text = preamble_length.ToString();
                // The post-amble is a single byte, shown in decimal.
                textBox_PostAmble.Text = board_data[4].ToString();
                label_Status.Content = "WM-Bus Header was Received Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Receive WM-Bus Header";
                disconnect();
            }
        }

        /// <summary>
        /// Checks the RF output power text, which must be from -36 to 11 with at most one decimal
        /// place. It then sends the power in tenths as a four-byte signed value in bytes 2 to 5.
        /// Bytes 0 and 1 hold the device type and mode, read from the module.
        /// </summary>
        private void button_Power_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int flag = 0;
            // An empty box returns at once with only this message.
            if (textBox_RF_Output_Power.Text == "")
            {
                MessageBox.Show("Enter Valid Value for Field", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];
            double power_value;
            string power_text = "";
            string power_decimals = "";
            power_text = textBox_RF_Output_Power.Text;
            int index = 0;
            // Only '.' is looked for when counting decimal places.
            index = power_text.IndexOf('.');
            if (index != -1)
            {
                power_decimals = power_text.Substring(index + 1);
            }
            // "12.34" gives "34", two digits, and is refused. "12." gives an empty string and
            // passes this test.
            if (power_decimals.Length > 1)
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
            // The device type and mode are read only after every check has passed.
            if (flag == 0)
            {
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Unable to Send RF Power";
                    disconnect();
                    return;
                }
                board_data[0] = (byte)Convert.ToInt32(device_type);
                board_data[1] = (byte)WM_Bus_Mode_GET();
                power_value = Convert.ToDouble(textBox_RF_Output_Power.Text);
                power_value = power_value * 10;
                // Convert.ToInt32 rounds the double to the nearest integer, which removes small
                // binary error from the multiplication. For example -12.5 becomes -125.
                int power_tenths = Convert.ToInt32(power_value);
                // Shifting an int right keeps its sign, so negative values are sent in two's
                // complement. For example -125 = 0xFFFFFF83 goes out as 0x83, 0xFF, 0xFF, 0xFF.
                board_data[2] = (byte)power_tenths;
                power_tenths >>= 8;
                board_data[3] = (byte)power_tenths;
                power_tenths >>= 8;
                board_data[4] = (byte)power_tenths;
                power_tenths >>= 8;
                board_data[5] = (byte)power_tenths;

                ulReturn = WMBusSDKInterface.WMBUSAPI_SetWmBusRfPower(board_data);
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
        /// Reads the RF power back. It updates the device type and mode radio buttons from bytes 0
        /// and 1, then shows the power rebuilt from bytes 2 to 5.
        /// </summary>
        private void button_Power_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];
            int power_tenths;
            double power_value = 0;

            ulReturn = WMBusSDKInterface.WMBUSAPI_GetWmBusRfPower(board_data);
            if (0 == ulReturn)
            {
                Device_Type_SET_GUI(board_data[0]);
                WM_Bus_Mode_SET_GUI(board_data[1]);

                // Byte 5 ends up in the top eight bits, so the sign comes back. 0x83, 0xFF, 0xFF,
                // 0xFF rebuilds -125.
                power_tenths = 0;
                power_tenths |= board_data[5];
                power_tenths <<= 8;
                power_tenths |= board_data[4];
                power_tenths <<= 8;
                power_tenths |= board_data[3];
                power_tenths <<= 8;
                power_tenths |= board_data[2];

                // Multiplying by 0.1 turns tenths back into the value typed on the send side, so
                // -125 shows as about -12.5.
                power_value = power_tenths * 0.1;


                textBox_RF_Output_Power.Text = power_value.ToString();

                label_Status.Content = "RF Power was Recived Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Recieve RF Power";
                disconnect();
            }
        }

        /// <summary>
        /// Packs five control states into the single settings byte at offset 0 and sends it through
        /// WMBUSAPI_SetBoardLEDRSSIConfig.
        /// </summary>
        private void button_Settings_Send_Click(object sender, RoutedEventArgs e)
        {

            disable_thread();
            string rssi;
            string led_control;
            string clear_inst;
            string frame_type_a;
            string frame_type_b;

            UInt32 ulReturn = 0;
            byte[] board_data = new byte[10];

            // Each state becomes a "1" or "0" character so the eight-character binary string below
            // can be built.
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

            // TypeA and TypeB are tested separately. If neither is checked, both bits are 0.
            if (radioButtonTypeA.IsChecked == true)
            {
                frame_type_a = "1";
            }
            else
            {
                frame_type_a = "0";
            }
            if (radioButtonTypeB.IsChecked == true)
            {
                frame_type_b = "1";
            }
            else
            {
                frame_type_b = "0";
            }

            byte settings_byte;
            settings_byte = 0;
            // The eight characters are read as a binary number, most significant bit first. Bit 7
            // comes from radioButtonTypeB, bit 6 from radioButtonTypeA, bits 5 to 3 are always
            // zero, bit 2 is LED control, bit 1 is clear installed and bit 0 is RSSI. For example,
            // TypeA with LED control and RSSI gives "01000101", which is 69 (0x45).
            string data = frame_type_b + frame_type_a + "000" + led_control + clear_inst + rssi;
            // Parses the string in base 2. The largest possible value is "11000111" = 199, which
            // fits the byte.
            data = Convert.ToString(Convert.ToInt32(data, 2), 10);
            settings_byte = (byte)Convert.ToInt32(data);
            board_data[0] = settings_byte;

            // Bytes 1 to 9 are always zero.
            ulReturn = WMBusSDKInterface.WMBUSAPI_SetBoardLEDRSSIConfig(board_data);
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
