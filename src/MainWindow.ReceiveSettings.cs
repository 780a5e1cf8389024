/*
 * Reads configuration from the board through WMBusSDKInterface calls, writes the device ID
 * settings back to it, and shows the results in the window's controls. Each board call fills a
 * zeroed byte buffer and returns a status code that is compared with WMBUS_RF_STATUS_SUCCESS. On
 * failure most handlers call disconnect(). Values wider than a byte are rebuilt from little-endian
 * byte runs, except the manufacturer ID, which is stored high byte first. Flag bits are read by
 * padding a byte's binary text to eight characters. Hex codes are mapped to combo indexes and
 * names. The handlers share window fields such as flag_device, Meter_IDDetails and the database
 * connection conn, which the CSV export reads through.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.IO;
using System.Threading;

using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Timers;

namespace WirelessMBusGUI
{
    public partial class MainWindow : Window
    {
        // This method is called when "Receive" button under "LED and RSSI Settings" is clicked. This function is used to receive the LED and RSSI settings from the board.
        private void button_Settings_Receive_Click(object sender, RoutedEventArgs e)
        {
            // The board request is made only after disable_thread() has run; the same order is
            // used in most of the handlers here that talk to the board.
            disable_thread();
            uint flag = 0;
            byte[] bDataBuffer = new byte[10];
            // Only byte 0 of the reply is used. The status is checked only after the three check
            // boxes have been set, so they are updated even when the call fails. If the buffer is
            // left as allocated, byte 0 is zero and all three boxes end up unchecked.
            flag = WMBusSDKInterface.WMBUSAPI_GetBoardLEDRSSIConfig(bDataBuffer);

            // Convert.ToString(byte, 2) drops leading zeros, so 5 gives "101" and 0 gives "0".
            string mbinary = Convert.ToString(bDataBuffer[0], 2);

            // Left-pads the text to eight characters, so index 7 is always bit 0 and index 0 is
            // bit 7. A byte that already has eight digits (128 or more) matches no case and is
            // left as it is. Example: 5 becomes "00000101", so the RSSI box and the LED control
            // box are checked and the clear-installed box is not.
            switch (mbinary.Length)
            {
                case 0: mbinary = "00000000"; break;
                case 1: mbinary = "0000000" + mbinary; break;
                case 2: mbinary = "000000" + mbinary; break;
                case 3: mbinary = "00000" + mbinary; break;
                case 4: mbinary = "0000" + mbinary; break;
                case 5: mbinary = "000" + mbinary; break;
                case 6: mbinary = "00" + mbinary; break;
                case 7: mbinary = "0" + mbinary; break;
            }

            // Index 7 is bit 0, the lowest bit of byte 0.
            if (mbinary.Substring(7, 1) == "1")
            {
                checkBox_enable_RSSI.IsChecked = true;
            }
            else
            {
                checkBox_enable_RSSI.IsChecked = false;
            }
            // Index 6 is bit 1.
            if (mbinary.Substring(6, 1) == "1")
            {
                checkBox_Clear_Installed.IsChecked = true;
            }
            else
            {
                checkBox_Clear_Installed.IsChecked = false;
            }
            // Index 5 is bit 2. Bits 3 to 7 are not read by this handler.
            if (mbinary.Substring(5, 1) == "1")
            {
                checkBox_Enable_LED_Control.IsChecked = true;
            }
            else
            {
                checkBox_Enable_LED_Control.IsChecked = false;
            }

            if (flag == WMBusSDKInterface.WMBUS_RF_STATUS_SUCCESS)
            {
                label_Status.Content = "LED and RSSI Settings were Received successfully";
            }
            else
            {
                label_Status.Content = "Unable to send LED and RSSI Settings";
                // A failed read also drops the connection through disconnect(), after the status
                // text has been set.
                disconnect();
            }
        }

        private void radioButton_R2_Checked(object sender, RoutedEventArgs e)
        {
        }

        // This method is called when "Receive" button under "Sleep Mode Settings" is clicked. This function is used to receive the Sleep Mode setting from the board. 
        private void button_AutoSleep_Receive_Click(object sender, RoutedEventArgs e)
        {
            uint flag = 0;
            byte[] bDataBuffer = new byte[10];
            // Of the reply, only byte 0 is inspected, and no control is set from it.
            flag = WMBusSDKInterface.WMBUSAPI_GetSleepModeConfig(bDataBuffer);

            if (flag == WMBusSDKInterface.WMBUS_RF_STATUS_SUCCESS)
            {
                // Only byte values 0, 1 and 2 produce the success text. A successful call that
                // returns any other value leaves the status label unchanged.
                if (bDataBuffer[0] == 0 || bDataBuffer[0] == 1 || bDataBuffer[0] == 2)
                {
                    label_Status.Content = "Auto Sleep were received successfully"; 
                }
            }
            else
            {
                label_Status.Content = "Unable to send Auto Sleep Settings";
                disconnect();
            }
        }

        // This method is called when "Receive" button under "Meter Reading Interval and Timeout" is clicked. This function is used to receive the "Meter Reading Interval and Timeout" from the board.
        private void button_MeterReading_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint flag = 0;
            byte[] bDataBuffer = new byte[10];
            // The reply holds byte 0 for the device type, byte 1 for the mode, bytes 2 to 5 for
            // the interval and bytes 6 to 9 for the timeout. Both 32-bit values are stored least
            // significant byte first.
            flag = WMBusSDKInterface.WMBUSAPI_GetDataTimeIntervals(bDataBuffer);

            if (flag == WMBusSDKInterface.WMBUS_RF_STATUS_SUCCESS)
            {
                Device_Type_SET_GUI(bDataBuffer[0]);
                WM_Bus_Mode_SET_GUI(bDataBuffer[1]);

                // The value starts from the highest byte (5) and is shifted left by 8 before each
                // lower byte is ORed in, so byte 2 ends up in the lowest eight bits. Example:
                // bytes 2 to 5 = 0x10, 0x27, 0x00, 0x00 give 0x00002710 = 10000.
                UInt32 TimeInterval = 0;
                TimeInterval |= bDataBuffer[5];
                TimeInterval <<= 8;
                TimeInterval |= bDataBuffer[4];
                TimeInterval <<= 8;
                TimeInterval |= bDataBuffer[3];
                TimeInterval <<= 8;
                TimeInterval |= bDataBuffer[2];

                // Same little-endian assembly as the interval, over bytes 6 to 9.
                UInt32 TimeOut = 0;
                TimeOut |= bDataBuffer[9];
                TimeOut <<= 8;
                TimeOut |= bDataBuffer[8];
                TimeOut <<= 8;
                TimeOut |= bDataBuffer[7];
                TimeOut <<= 8;
                TimeOut |= bDataBuffer[6];
                // Both values are shown as unsigned decimal text, as they were assembled.
                textBox_MeterReading_Interval.Text = TimeInterval.ToString();
                textBoxTimeOut.Text = TimeOut.ToString();
                label_Status.Content = "Data Time Intervals was Received Successfully";
            }
            else
            {
                label_Status.Content = "Error";
                disconnect();
            }
        }

        /// <summary>
        /// Among the radio-button handlers here, only radioButton_All_Checked enables the channel
        /// combo. T1, T2, S1, S1-m and S2 each turn it off.
        /// </summary>
        private void radioButton_t1_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_t2_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_S1_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_S1_m_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_All_Checked(object sender, RoutedEventArgs e)
        {
            // The combo is cleared before the ten entries are inserted, so checking this button
            // again does not add duplicates.
            comboBox_ChannelSelect.Items.Clear();
            comboBox_ChannelSelect.SelectedIndex = 0;
            // Index i holds "Channel i+1". When Receive_Click later sets SelectedIndex from byte
            // 3, a value of 3 therefore shows "Channel 4".
            comboBox_ChannelSelect.Items.Insert(0, "Channel 1");
            comboBox_ChannelSelect.Items.Insert(1, "Channel 2");
            comboBox_ChannelSelect.Items.Insert(2, "Channel 3");
            comboBox_ChannelSelect.Items.Insert(3, "Channel 4");
            comboBox_ChannelSelect.Items.Insert(4, "Channel 5");
            comboBox_ChannelSelect.Items.Insert(5, "Channel 6");
            comboBox_ChannelSelect.Items.Insert(6, "Channel 7");
            comboBox_ChannelSelect.Items.Insert(7, "Channel 8");
            comboBox_ChannelSelect.Items.Insert(8, "Channel 9");
            comboBox_ChannelSelect.Items.Insert(9, "Channel 10");
            comboBox_ChannelSelect.IsEnabled = true;
        }

        private void radioButton_S2_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        // This function is called when "Send" button under "Device ID Settings" is clicked. This function is used send the Device ID setting to the board.
        private void button_DeviceID_Send_Click(object sender, RoutedEventArgs e)
        {
            // disable_thread() runs before validation, so it has run even when nothing is sent.
            disable_thread();
            // Sending goes ahead only while flag_device is zero. It starts again from zero here and
            // counts empty fields and validation failures.
            flag_device = 0;
            // Device_ID_validation runs before the empty-field check, so in one click both it and
            // the check below can add to flag_device.
            Device_ID_validation();
            // The three text boxes are tested together: one or more empty fields add only 1 to
            // flag_device and show a single message.
            if (textBox_DeviceID.Text == "" || textBox_identification.Text == "" || textBox_version.Text == "")
            {
                flag_device++;
                MessageBox.Show("Enter Valid Values for all Fields", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            if (flag_device == 0)
            {
                uint flag = 0;
                byte[] bDataBuffer = new byte[10];
                string text = "";
                int index = 0;
                // The Device ID text is read as hex, turned into decimal text and parsed again,
                // which leaves the same number. Example: "2D2C" gives 11564, so byte 1 = 0x2C and
                // byte 0 = 0x2D. Only the low 16 bits reach the buffer.
                text = Convert.ToString((Convert.ToInt32(textBox_DeviceID.Text, 16)), 10);
                ulong value = Convert.ToUInt64(text);
                // The low byte goes to index 1 and the high byte to index 0, the same high-first
                // order in which button_DeviceID_Receive_Click rebuilds the ID.
                bDataBuffer[1] = (byte)value;
                value >>= 8;
                bDataBuffer[0] = (byte)value;

                string identification_full = "";
                uint identification_helper = 0;
                string temp_identification = "";
                // The result of identificaton_full is read as at least eight hex digits, one pair
                // per byte. Substring(6, 2) needs a length of 8 or more.
                identification_full = identificaton_full(textBox_identification.Text);
                temp_identification = identification_full;

                // Each pair of hex digits becomes one byte, in text order. Example: "12345678"
                // puts 0x12, 0x34, 0x56 and 0x78 into bytes 2 to 5, which the receive handler
                // prints back in the same order with X2.
                identification_full = Convert.ToString((Convert.ToInt32(temp_identification.Substring(0, 2), 16)), 10);
                identification_helper = Convert.ToUInt32(identification_full);
                bDataBuffer[2] = (byte)identification_helper;

                identification_full = ""; identification_helper = 0;
                identification_full = Convert.ToString((Convert.ToInt32(temp_identification.Substring(2, 2), 16)), 10);
                identification_helper = Convert.ToUInt32(identification_full);
                bDataBuffer[3] = (byte)identification_helper;

                identification_full = ""; identification_helper = 0;
                identification_full = Convert.ToString((Convert.ToInt32(temp_identification.Substring(4, 2), 16)), 10);
                identification_helper = Convert.ToUInt32(identification_full);
                bDataBuffer[4] = (byte)identification_helper;

                identification_full = ""; identification_helper = 0;
                identification_full = Convert.ToString((Convert.ToInt32(temp_identification.Substring(6, 2), 16)), 10);
                identification_helper = Convert.ToUInt32(identification_full);
                bDataBuffer[5] = (byte)identification_helper;

                // The version is read as hex. Only its low byte is stored in byte 6, so "1FF" is
                // sent as 0xFF.
                text = Convert.ToString((Convert.ToInt32(textBox_version.Text, 16)), 10);
                value = 0; value = Convert.ToUInt64(text);
                bDataBuffer[6] = (byte)value;

                // meter_type_reverse turns the selected combo index into hex text, which is parsed
                // back into the byte value for byte 7. meter_type does the opposite mapping on
                // receive.
                index = comboBox_device_type_config.SelectedIndex;
                text = Convert.ToString((Convert.ToInt32(meter_type_reverse(index), 16)), 10);
                value = Convert.ToUInt64(text);
                bDataBuffer[7] = (byte)value;

                // The buffer sent holds bytes 0 and 1 for the ID, bytes 2 to 5 for the
                // identification, byte 6 for the version and byte 7 for the type. Bytes 8 and 9
                // stay zero.
                flag = WMBusSDKInterface.WMBUSAPI_SetBoardMfgID(bDataBuffer);
                if (flag == WMBusSDKInterface.WMBUS_RF_STATUS_SUCCESS)
                {
                    label_Status.Content = "Device ID set Successfully";
                }
                else
                {
                    label_Status.Content = "Error";
                    disconnect();
                }
            }
        }

        // This function is called when "Receive" button under "Device ID Settings" is clicked. This function is used receive the Device ID setting from the board.
        private void button_DeviceID_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint flag = 0;
            byte[] bDataBuffer = new byte[10];
            // GetBoardMfgID returns the same layout that button_DeviceID_Send_Click writes, so
            // each field is decoded from the same index it was sent from.
            flag = WMBusSDKInterface.WMBUSAPI_GetBoardMfgID(bDataBuffer);

            if (flag == WMBusSDKInterface.WMBUS_RF_STATUS_SUCCESS)
            {
                // Byte 0 is the high byte and byte 1 the low byte. "X" adds no padding, so 0x0C,
                // 0x2D shows as "C2D".
                UInt32 MfgID_Full = 0;
                MfgID_Full |= bDataBuffer[0];
                MfgID_Full <<= 8;
                MfgID_Full |= bDataBuffer[1];
                textBox_DeviceID.Text = MfgID_Full.ToString("X");

                // X2 keeps leading zeros, so the text is always eight digits and splits back into
                // the four pairs that the send handler parses.
                textBox_identification.Text =
                    bDataBuffer[2].ToString("X2") + bDataBuffer[3].ToString("X2") + bDataBuffer[4].ToString("X2") + bDataBuffer[5].ToString("X2");
                
                // The version has no padding: 0x05 shows as "5". The send handler reads it as hex
                // again, so the value makes the round trip unchanged.
                string s = bDataBuffer[6].ToString("X");
                textBox_version.Text = s;
                // The type byte is written as unpadded uppercase hex, the form the case labels in
                // meter_type expect. Example: 0x16 gives "16", which maps to index 18.
                string meter = bDataBuffer[7].ToString("X");
                int j = meter_type(meter);
                comboBox_device_type_config.SelectedIndex = j;

                label_Status.Content = "Mfg ID Received with Success";
            }
            else
            {

                label_Status.Content = "Error";
                disconnect();
            }
        }

        private void radioButton_no_encryption_Checked(object sender, RoutedEventArgs e)
        {
            // Choosing no encryption both disables and empties the key box. The two key options
            // below enable it but leave any text in it as it is.
            textBox_Key.IsEnabled = false;
            textBox_Key.Text = "";
        }

        private void radioButton_Default_Key_Checked(object sender, RoutedEventArgs e)
        {
            textBox_Key.IsEnabled = true;
        }

        private void radioButton_Encryption_Checked(object sender, RoutedEventArgs e)
        {
            textBox_Key.IsEnabled = true;
        }

        // This function is used to set the current Device Type GUI settings.
        private void device_type_receive(byte[] bDataBuffer)
        {
            // The five checks are separate ifs against byte 0. A byte that matches none of the
            // constants leaves every radio button and button unchanged. For a meter, the
            // monitoring, meter-list and sniffer buttons are all disabled.
            if (bDataBuffer[0] == WMBusSDKInterface.WMBUS_DEVTYPE_METER)
            { 
                radioButton_Meter.IsChecked = true;

                button_monitor_search.IsEnabled = false;
                bAutorefresh.IsEnabled = false;
                bStopRefresh.IsEnabled = false;
                button_GetData.IsEnabled = false;
                button_export.IsEnabled = false;

                button_export.IsEnabled = false;
                button_Add.IsEnabled = false;
                button_Create.IsEnabled = false;
                button_meters_refresh.IsEnabled = false;
            button_meters_search.IsEnabled = false;
                button_Delete.IsEnabled = false;
                button_Edit.IsEnabled = false;
                button_AssignGroup.IsEnabled = false;

                button_Refresh_Sniffer.IsEnabled = false;
                button_Stop.IsEnabled = false;
                button_Sniffer_Export.IsEnabled = false;
            }
            // For a concentrator, the meter-list buttons and monitoring search and auto refresh
            // are enabled. Get Data, stop refresh and the sniffer buttons are disabled.
            // button_export is not touched.
            if (bDataBuffer[0] == WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR)
            {
                radioButton_Concentrator.IsChecked = true;

                button_Sniffer_Export.IsEnabled = false;
                button_Refresh_Sniffer.IsEnabled = false;
                button_Stop.IsEnabled = false;

                button_meters_refresh.IsEnabled = true;
                button_GetData.IsEnabled = false;
                bAutorefresh.IsEnabled = true;

                bStopRefresh.IsEnabled = false;
                button_monitor_search.IsEnabled = true;
                button_Add.IsEnabled = true;
                button_Create.IsEnabled = true;
                button_meters_refresh.IsEnabled = true;

                button_meters_search.IsEnabled = true;
                button_Delete.IsEnabled = true;
                button_Edit.IsEnabled = true;
                button_AssignGroup.IsEnabled = true;
            }
            // A router gets the same button states as a meter.
            if (bDataBuffer[0] == WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER)
            {
                radioButton_Router.IsChecked = true;

                button_monitor_search.IsEnabled = false;
                button_GetData.IsEnabled = false;
                button_export.IsEnabled = false;
                bAutorefresh.IsEnabled = false;
                bStopRefresh.IsEnabled = false;

                button_Add.IsEnabled = false;
                button_Create.IsEnabled = false;
                button_meters_refresh.IsEnabled = false;
                button_meters_search.IsEnabled = false;
                button_Delete.IsEnabled = false;
                button_Edit.IsEnabled = false;
                button_AssignGroup.IsEnabled = false;

                button_Refresh_Sniffer.IsEnabled = false;
                button_Stop.IsEnabled = false;
                button_Sniffer_Export.IsEnabled = false;
            }
            // For a sniffer, only the sniffer refresh button is enabled. button_Stop and
            // button_Sniffer_Export keep whatever state they had.
            if (bDataBuffer[0] == WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER)
            {
                radioButton_sniffer.IsChecked = true;

                button_monitor_search.IsEnabled = false;
                button_GetData.IsEnabled = false;
                button_export.IsEnabled = false;
                bAutorefresh.IsEnabled = false;
                bStopRefresh.IsEnabled = false;

                button_Add.IsEnabled = false;
                button_Create.IsEnabled = false;
                button_meters_refresh.IsEnabled = false;
                button_meters_search.IsEnabled = false;
                button_Delete.IsEnabled = false;
                button_Edit.IsEnabled = false;
                button_AssignGroup.IsEnabled = false;

                button_Refresh_Sniffer.IsEnabled = true;
            }
            // A configuration error clears all four device-type radio buttons and leaves every
            // button's state as it was.
            if (bDataBuffer[0] == WMBusSDKInterface.WMBUS_DEVTYPE_CONFIG_ERROR)
            {
                radioButton_Meter.IsChecked = false;
                radioButton_Router.IsChecked = false;
                radioButton_sniffer.IsChecked = false;
                radioButton_Concentrator.IsChecked = false;
            }
        }

        // This function is used to update board type on GUI 
        private void board_type_receive(byte[] bDataBuffer)
        {
            // Byte 1 is formatted as unpadded uppercase hex, so 0x00 gives "0", 0x10 gives "10",
            // 0x11 gives "11" and 0xFF gives "FF". Any other value shows "Error".
            switch (bDataBuffer[1].ToString("X"))
            {
                case "0":
                    label_Board_Type.Content = "Spirit Eval";
                    break;
                case "10":
                    label_Board_Type.Content = "WM-Bus Concentrator Eval";
                    break;
                case "11":
                    label_Board_Type.Content = "WM-Bus Meter Eval";
                    break;
                case "FF":
                    label_Board_Type.Content = "Others";
                    break;
                default:
                    label_Board_Type.Content = "Error";
                    break;
            }
        }

        private void wmbus_mode_receive(byte[] bDataBuffer)
        {
        }

        // This function is called when "Receive" button under "Control Command" is clicked. This function is used to receive the Control Command setting from the board
        private void Receive_Click(object sender, RoutedEventArgs e)
        {
            uint flag = 0;
            // The reply is read as fixed offsets up to byte 61. Byte 54 is not read.
            byte[] bDataBuffer = new byte[200];

            int flash_val = 0;
            double RF_Power = 0;
            string temp_date = "";

            flag = WMBusSDKInterface.WMBUSAPI_GetBoardControlConfig(bDataBuffer);

            if (flag == WMBusSDKInterface.WMBUS_RF_STATUS_SUCCESS)
            {
                // device_type_receive reads byte 0 and sets the device-type radio and the button
                // states before the other fields are decoded.
                device_type_receive(bDataBuffer);

                // Only the install constant selects install mode. Any other value in byte 1 checks
                // data-communication mode.
                if (bDataBuffer[1] == WMBusSDKInterface.WMBUS_MODE_INSTALL)
                {
                    radioButton_InstallMode.IsChecked = true;
                }
                else
                {
                    radioButton_DataCommMode.IsChecked = true;
                }

                // Byte 2 is the channel mode. For S1, S1-m, S2, T1 and T2 the matching radio is
                // checked and the channel combo is disabled. For the R2 and N modes the combo is
                // enabled and set from byte 3.
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1)
                {
                    radioButton_S1.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M)
                {
                    radioButton_S1_m.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2)
                {
                    radioButton_S2.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1)
                {
                    radioButton_t1.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2)
                {
                    radioButton_t2.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10)
                {
                    radioButton_R2.IsChecked = true;
                    // Both branches set the index that byte 3 holds, so byte 3 = 0 selects index 0
                    // and byte 3 = 4 selects index 4.
                    if (Convert.ToInt32(bDataBuffer[3]) != 0)
                    {
                        comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(bDataBuffer[3]);
                    }
                    else
                    {
                        comboBox_ChannelSelect.SelectedIndex = 0;
                    }

                    comboBox_ChannelSelect.IsEnabled = true;
                }
                // This mode sets and enables the channel combo but checks no radio button.
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_20)
                {
                    if (Convert.ToInt32(bDataBuffer[3]) != 0)
                    {
                        comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(bDataBuffer[3]);
                    }
                    else
                    {
                        comboBox_ChannelSelect.SelectedIndex = 0;
                    }

                    comboBox_ChannelSelect.IsEnabled = true;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N1_A)
                {
                    radioButton_N1.IsChecked = true;
                    if (Convert.ToInt32(bDataBuffer[3]) != 0)
                    {
                        comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(bDataBuffer[3]);
                    }
                    else
                    {
                        comboBox_ChannelSelect.SelectedIndex = 0;
                    }
                    comboBox_ChannelSelect.IsEnabled = true;
                }
                if (bDataBuffer[2] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N2_A)
                {
                    radioButton_N2.IsChecked = true;
                    if (Convert.ToInt32(bDataBuffer[3]) != 0)
                    {
                        comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(bDataBuffer[3]);
                    }
                    else
                    {
                        comboBox_ChannelSelect.SelectedIndex = 0;
                    }
                    comboBox_ChannelSelect.IsEnabled = true;
                }
                // Raw mode values 9 to 12 only disable the channel combo. No radio button is
                // changed for them.
                if (bDataBuffer[2] == 9)
                {
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == 10)
                {
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == 11)
                {
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (bDataBuffer[2] == 12)
                {
                    comboBox_ChannelSelect.IsEnabled = false;
                }

                // Bytes 4 to 7 form a little-endian int that is scaled by 0.1. Example: 0x82, 0,
                // 0, 0 gives 130, shown as 13. Because the variable is a signed int, raw
                // 0xFFFFFFF6 gives -10, shown as -1.
                flash_val |= bDataBuffer[7];
                flash_val <<= 8;
                flash_val |= bDataBuffer[6];
                flash_val <<= 8;
                flash_val |= bDataBuffer[5];
                flash_val <<= 8;
                flash_val |= bDataBuffer[4];
                RF_Power = (flash_val * 0.1);
                textBox_RF_Output_Power.Text = RF_Power.ToString();

                // The interval (bytes 8 to 11) and the timeout (bytes 12 to 15) use the same
                // little-endian encoding as the reply read in button_MeterReading_Receive_Click.
                uint MeterInterval = 0;
                MeterInterval |= bDataBuffer[11];
                MeterInterval <<= 8;
                MeterInterval |= bDataBuffer[10];
                MeterInterval <<= 8;
                MeterInterval |= bDataBuffer[9];
                MeterInterval <<= 8;
                MeterInterval |= bDataBuffer[8];

                uint MeterTimeout = 0;
                MeterTimeout |= bDataBuffer[15];
                MeterTimeout <<= 8;
                MeterTimeout |= bDataBuffer[14];
                MeterTimeout <<= 8;
                MeterTimeout |= bDataBuffer[13];
                MeterTimeout <<= 8;
                MeterTimeout |= bDataBuffer[12];
                textBox_MeterReading_Interval.Text = MeterInterval.ToString();
                textBoxTimeOut.Text = MeterTimeout.ToString();

                // Builds month/day/year hour:minute:second text for the invariant culture, which
                // reads it as M/d/yyyy. Byte 17 is the month, 16 the day, 18 the year after "20"
                // as two digits, 22 the hour, 21 the minute and 20 the second; bytes 19 and 23 are
                // not read. A month or day of 0 is no date, and the picker is left as it was.
                temp_date = bDataBuffer[17] + "/" + bDataBuffer[16] + "/20" + bDataBuffer[18].ToString("D2") + " " + bDataBuffer[22] + ":" + bDataBuffer[21] + ":" + bDataBuffer[20];
                // Any other text that DateTime.Parse rejects, such as hour 24 or month 13, is also
                // caught here and leaves the picker unchanged.
                try
                {
                    DateTime temp_date_format = DateTime.Parse(temp_date, System.Globalization.CultureInfo.InvariantCulture);
                    dateTimePicker2DataLog.DateTimeSelected = temp_date_format;
                }
                catch (Exception)
                {
                }

                // The response delay is a 16-bit little-endian value in bytes 24 and 25.
                uint Meter_Interval_RD = 0;
                Meter_Interval_RD |= bDataBuffer[25];
                Meter_Interval_RD <<= 8;
                Meter_Interval_RD |= bDataBuffer[24];
                textBox_ResponseDelay_Interval.Text = Meter_Interval_RD.ToString();

                // The preamble is a 16-bit little-endian value in bytes 26 and 27.
                uint preamble = 0;
                preamble |= bDataBuffer[27];
                preamble <<= 8;
                preamble |= bDataBuffer[26];
                textBox_Preamble.Text = preamble.ToString();

                // The postamble is the single byte 28, shown in decimal.
                textBox_PostAmble.Text = bDataBuffer[28].ToString();

                // Bytes 29 to 36 are decoded exactly as bytes 0 to 7 in
                // button_DeviceID_Receive_Click: the ID high byte first, four identification bytes
                // with X2, then the version and the meter type.
                uint MfgID = 0;
                MfgID |= bDataBuffer[29];
                MfgID <<= 8;
                MfgID |= bDataBuffer[30];
                textBox_DeviceID.Text = MfgID.ToString("X");

                textBox_identification.Text =
                    bDataBuffer[31].ToString("X2") + bDataBuffer[32].ToString("X2") + bDataBuffer[33].ToString("X2") + bDataBuffer[34].ToString("X2");

                string s = bDataBuffer[35].ToString("X");
                textBox_version.Text = s;
                string meter = bDataBuffer[36].ToString("X");
                int j = meter_type(meter);
                comboBox_device_type_config.SelectedIndex = j;

                string key = "";
                // Bytes 37..52 hold the 16 key bytes, two hex digits each.
                for (int i = 37; i < 53; i++)
                {
                    key += bDataBuffer[i].ToString("X2");
                }
                textBox_Key.Text = key;
                // Byte 53 selects the key type. A value that matches none of the three constants
                // leaves the radio buttons as they were.
                if (bDataBuffer[53] == WMBusSDKInterface.WMBUS_KEY_TYPE_NONE)
                {
                    radioButton_no_encryption.IsChecked = true;
                }
                if (bDataBuffer[53] == WMBusSDKInterface.WMBUS_KEY_TYPE_DEFAULT)
                {
                    radioButton_Default_Key.IsChecked = true;
                }
                if (bDataBuffer[53] == WMBusSDKInterface.WMBUS_KEY_TYPE_USER)
                {
                    radioButton_Encryption.IsChecked = true;
                }

                // The baud rate is bytes 55 to 58, little-endian. Example: 0x00, 0xC2, 0x01, 0x00
                // gives 0x0001C200 = 115200, which is written as the combo's text rather than as a
                // selection.
                UInt32 BaudRate = 0;
                BaudRate |= bDataBuffer[58];
                BaudRate <<= 8;
                BaudRate |= bDataBuffer[57];
                BaudRate <<= 8;
                BaudRate |= bDataBuffer[56];
                BaudRate <<= 8;
                BaudRate |= bDataBuffer[55];
                comboBox_BaudRate.Text = BaudRate.ToString();

                // Bytes 59 and 60 are used directly as item indexes in the flow-control and parity
                // combos.
                comboBox_flowControl.SelectedIndex = Convert.ToInt32(bDataBuffer[59]);
                comboBox_Parity.SelectedIndex = Convert.ToInt32(bDataBuffer[60]);

                // Byte 61 uses the same padding as the LED and RSSI handler. Its bits 0 to 2 set
                // the same three check boxes, and bits 6 and 7 set the frame type below.
                string mbinary = Convert.ToString(bDataBuffer[61], 2);

                switch (mbinary.Length)
                {
                    case 0: mbinary = "00000000"; break;
                    case 1: mbinary = "0000000" + mbinary; break;
                    case 2: mbinary = "000000" + mbinary; break;
                    case 3: mbinary = "00000" + mbinary; break;
                    case 4: mbinary = "0000" + mbinary; break;
                    case 5: mbinary = "000" + mbinary; break;
                    case 6: mbinary = "00" + mbinary; break;
                    case 7: mbinary = "0" + mbinary; break;
                }

                if (mbinary.Substring(7, 1) == "1")
                {
                    checkBox_enable_RSSI.IsChecked = true;
                }
                else
                {
                    checkBox_enable_RSSI.IsChecked = false;
                }
                if (mbinary.Substring(6, 1) == "1")
                {
                    checkBox_Clear_Installed.IsChecked = true;
                }
                else
                {
                    checkBox_Clear_Installed.IsChecked = false;
                }
                if (mbinary.Substring(5, 1) == "1")
                {
                    checkBox_Enable_LED_Control.IsChecked = true;
                }
                else
                {
                    checkBox_Enable_LED_Control.IsChecked = false;
                }

                // Index 1 is bit 6, which sets type A, and index 0 is bit 7, which sets type B.
                if (mbinary.Substring(1, 1) == "1")
                {
                    radioButtonTypeA.IsChecked = true;
                }
                else
                {
                    radioButtonTypeA.IsChecked = false;
                }

                if (mbinary.Substring(0, 1) == "1")
                {
                    radioButtonTypeB.IsChecked = true;
                }
                else
                {
                    radioButtonTypeB.IsChecked = false;
                }

                // When neither bit is set, type A is the one checked. Example: 0x80 gives type B,
                // while 0x00 gives type A.
                if (mbinary.Substring(1, 1) == "0" && mbinary.Substring(0, 1) == "0")
                {
                    radioButtonTypeA.IsChecked = true;
                }

                // Receive_All_RSSI is called last, and only after a successful read.
                Receive_All_RSSI();
            }
            else
            {
                // On failure this handler changes no status text; it only calls disconnect().
                disconnect();
            }
        }

        private void button_GetData_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int index = 0;
            index = Monitoring_datagrid.SelectedIndex;
            // SelectedIndex is -1 when no grid row is selected, and then no dialog is opened.
            if (index == -1)
            {
                MessageBox.Show("Select Meter Row to Get Data.", "Message", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // The first column of the selected row is stored in the shared Meter_IDDetails
                // field before the dialog is created. ShowDialog then blocks this handler until
                // the dialog closes.
                Meter_IDDetails = ((DataRowView)Monitoring_datagrid.SelectedItem).Row.ItemArray[0].ToString();
                Meter_Details get_data_window = new Meter_Details();
                get_data_window.ShowDialog();
            }
        }

        // This function is called to set the current Device Status
        private string status_code(int status)
        {
            // Codes 0 to 3 map to text. Any other code returns an empty string.
            string s = "";
            switch (status)
            {
                case 0:
                    s = "Offline";
                    break;
                case 1:
                    s = "No Meter";
                    break;
                case 2:
                    s = "Inactive";
                    break;
                case 3:
                    s = "Error";
                    break;
            }
            return s;
        }

        // This function is called to set the current Device Status for Meters
        private string status_code_meter(int status)
        {
            // Uses the same mapping as status_code, and also returns an empty string for codes
            // outside 0 to 3.
            string s = "";
            switch (status)
            {
                case 0:
                    s = "Offline";
                    break;
                case 1:
                    s = "No Meter";
                    break;
                case 2:
                    s = "Inactive";
                    break;
                case 3:
                    s = "Error";
                    break;
            }
            return s;
        }

        // This function is used to set the current Meter Type
        private int meter_type(string metertype)
        {
            // Turns unpadded uppercase hex text into a combo index. "0" to "F" map to 0 to 15,
            // "10" to "14" all map to 16, and "15" to "19" map to 17 to 21. Any other text,
            // lowercase included, gives 0.
            int s = 0;
            switch (metertype)
            {
                case "0":
                    s = 0;
                    break;
                case "1":
                    s = 1;
                    break;
                case "2":
                    s = 2;
                    break;
                case "3":
                    s = 3;
                    break;
                case "4":
                    s = 4;
                    break;
                case "5":
                    s = 5;
                    break;
                case "6":
                    s = 6;
                    break;
                case "7":
                    s = 7;
                    break;
                case "8":
                    s = 8;
                    break;
                case "9":
                    s = 9;
                    break;
                case "A":
                    s = 10;
                    break;
                case "B":
                    s = 11;
                    break;
                case "C":
                    s = 12;
                    break;
                case "D":
                    s = 13;
                    break;
                case "E":
                    s = 14;
                    break;
                case "F":
                    s = 15;
                    break;
                case "10":
                case "11":
                case "12":
                case "13":
                case "14":
                    s = 16;
                    break;
                case "15":
                    s = 17;
                    break;
                case "16":
                    s = 18;
                    break;
                case "17":
                    s = 19;
                    break;
                case "18":
                    s = 20;
                    break;
                case "19":
                    s = 21;
                    break;
            }
            return s;
        }

        private string meter_type1(string metertype)
        {
            // Uses the same hex keys as meter_type but returns a display name. Keys "10" to "14"
            // share one name, and unknown text returns an empty string.
            string s = "";
            switch (metertype)
            {
                case "0":
                    s = "Other";
                    break;
                case "1":
                    s = "Oil";
                    break;
                case "2":
                    s = "Electricity";
                    break;
                case "3":
                    s = "Gas";
                    break;
                case "4":
                    s = "Heat";
                    break;
                case "5":
                    s = "Steam";
                    break;
                case "6":
                    s = "Warm Water";
                    break;
                case "7":
                    s = "Water";
                    break;
                case "8":
                    s = "Heat Cost Allocator";
                    break;
                case "9":
                    s = "Compressed Air";
                    break;
                case "A":
                    s = "Cooling Load Meter(Outlet)";
                    break;
                case "B":
                    s = "Cooling Load Meter(Inlet)";
                    break;
                case "C":
                    s = "Heat(Inlet)";
                    break;
                case "D":
                    s = "Heat/Cooling Load Meter";
                    break;
                case "E":
                    s = "Bus/System component";
                    break;
                case "F":
                    s = "Unknown Medium";
                    break;
                case "10":
                case "11":
                case "12":
                case "13":
                case "14":
                    s = "Reserved";
                    break;
                case "15":
                    s = "Hot Water";
                    break;
                case "16":
                    s = "Cold Water";
                    break;
                case "17":
                    s = "Dual Register";
                    break;
                case "18":
                    s = "Pressure";
                    break;
                case "19":
                    s = "A/D Converter";
                    break;
            }
            return s;
        }

        private void open()
        {

        }

        // This function is called when "Export" button under Monitoring tab is clicked. This function is used to export the device records to a .csv file.
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg =
                new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV Files(.csv)|*.csv";

            // ShowDialog returns a nullable bool, and only an explicit true, meaning the user
            // confirmed a file, goes on to the export.
            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                StringBuilder sb = new StringBuilder();

                // Every value is followed by four commas, so each field lands in every fourth CSV
                // column with three empty columns in between. The header uses the same spacing so
                // its titles line up with the data.
                sb.Append("MeterID,,,,Meter Type,,,,Last Reading,,,,Group ID,,,,TimeStamp,,,,Status");
                sb.Append("\n");

                // Uses the shared conn, which must already be open. The select lists the columns
                // in header order, so reader indexes 0 to 5 match the titles.
                SqlCeCommand cmd = new SqlCeCommand("select MeterID,MeterType,LastReading,GroupID,TimeStamp,Status from tab1", conn);
                cmd.ExecuteNonQuery();
                SqlCeDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    sb.Append(reader[0].ToString());
                    sb.Append(",,,,");
                    sb.Append(reader[1].ToString());
                    sb.Append(",,,,");
                    sb.Append(reader[2].ToString());
                    sb.Append(",,,,");
                    sb.Append(reader[3].ToString());
                    sb.Append(",,,,");
                    sb.Append(reader[4].ToString());
                    sb.Append(",,,,");
                    sb.Append(reader[5].ToString());
                    sb.Append("\n");
                }
                // The reader is closed and all rows are gathered in memory before the file is
                // opened.
                reader.Close();
                // An extra empty line follows the last row.
                sb.Append("\n");
                try
                {
                    // StreamWriter(filename) replaces any existing file. A failure while opening
                    // or writing, such as another program holding the file, shows the message box
                    // instead of the status text.
                    using (StreamWriter outfile = new StreamWriter(filename))
                    {
                        outfile.Write(sb.ToString());
                    }
                    label_Status.Content = "Data Exported to csv File";
                }
                catch (Exception)
                {
                    MessageBox.Show("Close the Log File and then Try Again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void Connected_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {

        }

    }
}
