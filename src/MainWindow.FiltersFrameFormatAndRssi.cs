/*
 * Connects the window to the WM-Bus board through WMBusSDKInterface and drives its settings from
 * the UI. Connect_Click opens the link and reads a capability buffer, then decodes that buffer
 * into the board label, role, mode, WM-Bus mode and channel controls. Every SDK call here treats a
 * zero result as success. On a nonzero result the caller goes through disconnect(). The
 * board-facing click handlers other than Connect call disable_thread before their SDK call. The
 * remaining handlers filter keystrokes, fill the channel list for the chosen WM-Bus mode, start
 * and stop the monitor refresh thread, and get or set the frame format and an RSSI level that
 * travels as four little-endian bytes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Data.SqlServerCe;
using Microsoft.Win32;

namespace WirelessMBusGUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Function to open Connection
        /// </summary>

        #region Connection_Settings
        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // Opens the link first and reads the capability buffer only if the open returned 0.
            // Only bytes 0 to 4 of the 64-byte buffer are decoded below: 0 is the board type, 1
            // the device role, 2 the mode, 3 the WM-Bus mode and 4 the channel index.
            UInt32 result = 0;
            Byte[] buffer = new Byte[64];
            result = WMBusSDKInterface.WMBUSAPI_Open();
            if (result == 0)
            {
                // The message box is modal, so the capability read below waits until the user
                // dismisses it.
                MessageBox.Show("Connection Successful", "Message", MessageBoxButton.OK, MessageBoxImage.Information);
                result = WMBusSDKInterface.WMBUSAPI_GetCapability(buffer);
                // The connect and disconnect buttons swap here before the capability result is
                // checked, so a failed capability read still passes through this state and then
                // reaches disconnect().
                Disconnected.IsEnabled = true;
                Connected.IsEnabled = false;
                if (result == 0)
                {
                    #region enableFeatures
                    // This block runs before the capability decode, so the role switch below
                    // decides the meter and monitor buttons.
                    button_devicetype_send.IsEnabled = true;
                    button_devicetype_receive.IsEnabled = true;
                    button_WMBusMode_Send.IsEnabled = true;
                    button_WMBusMode_receive.IsEnabled = true;
                    button_WMBusHeader_Send.IsEnabled = true;
                    button_WMBusHeader_Receive.IsEnabled = true;
                    button_Power_Send.IsEnabled = true;
                    button_Power_Receive.IsEnabled = true;
                    button_DeviceMode_Send.IsEnabled = true;
                    button_DeviceMode_Receive.IsEnabled = true;
                    button_DeviceID_Send.IsEnabled = true;
                    button_DeviceID_Receive.IsEnabled = true;
                    button19.IsEnabled = true;
                    button18.IsEnabled = true;
                    button_MeterReading_Send.IsEnabled = true;
                    button_MeterReading_Receive.IsEnabled = true;
                    button_ResponseDelay_Send.IsEnabled = true;
                    button_ResponseDelay_Receive.IsEnabled = true;
                    button_Settings_Send.IsEnabled = true;
                    button_Settings_Receive.IsEnabled = true;
                    button4.IsEnabled = true;
                    button5.IsEnabled = true;
                    Receive.IsEnabled = true;
                    Start.IsEnabled = true;
                    button_monitor_search.IsEnabled = true;
                    button_Add.IsEnabled = true;
                    button_Create.IsEnabled = true;
                    button_meters_refresh.IsEnabled = true;
                    button_meters_search.IsEnabled = true;
                    button_Delete.IsEnabled = true;
                    button_Edit.IsEnabled = true;
                    button_AssignGroup.IsEnabled = true;
                    buttonFrameFormat_Send.IsEnabled = true;
                    button_WMBusMode_receive.IsEnabled = true;
                    buttonAdvanced.IsEnabled = true;
                    #endregion

                    #region clearFeatures
                    // This block runs before the capability decode, so the role, mode and WM-Bus
                    // mode radio buttons are then set from the board.
                    radioButton_Concentrator.IsChecked = false;
                    radioButton_Meter.IsChecked = false;
                    radioButton_Router.IsChecked = false;
                    radioButton_sniffer.IsChecked = false;
                    radioButton_t1.IsChecked = false;
                    radioButton_t2.IsChecked = false;
                    radioButton_S1.IsChecked = false;
                    radioButton_S1_m.IsChecked = false;
                    radioButton_S2.IsChecked = false;
                    radioButton_R2.IsChecked = false;
                    comboBox_ChannelSelect.IsEnabled = false;
                    comboBox_device_type_config.IsEnabled = true;
                    radioButton_InstallMode.IsChecked = false;
                    radioButton_DataCommMode.IsChecked = false;
                    comboBox_BaudRate.IsEnabled = true;
                    comboBox_flowControl.IsEnabled = true;
                    comboBox_Parity.IsEnabled = true;
                    radioButton_Default_Key.IsEnabled = true;
                    radioButton_Encryption.IsEnabled = true;
                    radioButton_no_encryption.IsEnabled = true;
                    dateTimePicker2DataLog.IsEnabled = true;
                    checkBox_enable_RSSI.IsChecked = false;
                    checkBox_Clear_Installed.IsChecked = false;
                    checkBox_Enable_LED_Control.IsChecked = false;
                    comboBox_GroupName.IsEnabled = true;
                    comboBox_DeviceType.IsEnabled = true;
                    textBox_GroupID.IsEnabled = true;
                    textBox_EncryptionKey.IsEnabled = true;
                    comboBox_KeyType.IsEnabled = true;
                    buttonFrameFormat_Send.IsEnabled = false;
                    buttonFrameFormat_Receive.IsEnabled = false;
                    buttonFrameFormat_Send.IsEnabled = true;
                    buttonFrameFormat_Receive.IsEnabled = true;
               
                    #endregion

                    #region Board_Type

                    // ToString("X") gives uppercase hex with no padding. For example, byte 16
                    // becomes "10", 17 becomes "11", 255 becomes "FF" and 0 becomes "0". Any other
                    // byte value falls to "Error".
                    switch (buffer[0].ToString("X"))
                    {
                        case "0":
                            {
                                label_Board_Type.Content = "Spirit Eval";
                                break;
                            }
                        case "10":
                            {
                                label_Board_Type.Content = "WM-Bus Concentrator Eval";
                                break;
                            }
                        case "11":
                            {
                                label_Board_Type.Content = "WM-Bus Meter Eval";
                                break;
                            }
                        case "FF":
                            {
                                label_Board_Type.Content = "Others";
                                break;
                            }
                        default:
                            {
                                label_Board_Type.Content = "Error";
                                break;
                            }
                    }
                    #endregion

                    #region Device_Type
                    // The role byte is compared against the SDK device-type constants. Each case
                    // adjusts the controls that the enable block above turned on.
                    byte devicetype = buffer[1];
                    switch (devicetype)
                    {
                        // A meter cannot manage or monitor other meters, so the list management,
                        // monitor, export, auto-refresh and sniffer controls are turned off.
                        case WMBusSDKInterface.WMBUS_DEVTYPE_METER:
                            {
                                radioButton_Meter.IsChecked = true;
                                button_monitor_search.IsEnabled = false;
                                bAutorefresh.IsEnabled = false;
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
                                break;
                            }
                        // The concentrator keeps the meter-list and monitor controls on and
                        // enables auto-refresh. The sniffer controls are switched off.
                        case WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR:
                            {
                                radioButton_Concentrator.IsChecked = true;
                                bAutorefresh.IsEnabled = true;
                                button_Sniffer_Export.IsEnabled = false;
                                button_Refresh_Sniffer.IsEnabled = false;
                                button_Stop.IsEnabled = false;

                                button_meters_refresh.IsEnabled = true;
                                button_monitor_search.IsEnabled = true;
                                button_Add.IsEnabled = true;
                                button_Create.IsEnabled = true;
                                button_meters_refresh.IsEnabled = true;
                                button_meters_search.IsEnabled = true;
                                button_Delete.IsEnabled = true;
                                button_Edit.IsEnabled = true;
                                button_AssignGroup.IsEnabled = true;
                                break;
                            }
                            
                        case WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER:
                            {
                                radioButton_Router.IsChecked = true;
                                button_monitor_search.IsEnabled = false;
                                button_export.IsEnabled = false;
                                bAutorefresh.IsEnabled = false;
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
                                break;
                            }
                        // Only the sniffer radio and the sniffer refresh button are touched here.
                        // The meter and monitor buttons keep the enabled state that the block
                        // above gave them.
                        case WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER:
                            {
                                radioButton_sniffer.IsChecked = true;
                                button_Refresh_Sniffer.IsEnabled = true;
                                break;
                            }
                        // An unrecognised role leaves every role radio unchecked and disables the
                        // management, monitor, data and sniffer controls, including
                        // button_GetData, which no other case touches.
                        default:
                            {
                                radioButton_Meter.IsChecked = false;
                                radioButton_Router.IsChecked = false;
                                radioButton_sniffer.IsChecked = false;
                                radioButton_Concentrator.IsChecked = false;
                                button_monitor_search.IsEnabled = false;
                                button_GetData.IsEnabled = false;
                                button_export.IsEnabled = false;
                                bAutorefresh.IsEnabled = false;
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
                                break;
                            }
                    }
                    #endregion

                    #region mode
                    // A mode byte of 0 checks data-communication mode and WMBUS_MODE_INSTALL
                    // checks install mode. Any other value leaves both radios unchecked, as
                    // cleared above.
                    byte mode = buffer[2];
                    switch (mode)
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
                    #endregion 

                    #region WM_BUS_MODE
                    // Each recognised WM-Bus mode constant checks one radio.
                    // WMBUS_CHMODE_DEVICE_R2_20 and unlisted values check none, so all mode radios
                    // stay cleared.
                    switch (buffer[3])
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
                            {
                                break;
                            }
                    }
                    #endregion

                    // The raw byte is used as an index into whatever item list the channel combo
                    // holds at this moment. The lists built by the mode handlers below hold six or
                    // ten entries.
                    comboBox_ChannelSelect.SelectedIndex = buffer[4];
                    label_Status.Content = "Capability was Received Successfully";
                    // Group items are loaded only after both the open and the capability read
                    // returned 0.
                    load_groupItems();
                  
                }
                else
                {
                    // The capability read failed after a successful open, so the link is torn down
                    // even though the success message was already shown.
                    disconnect();
                }
            }
            else
            {
                // The open failed, so no message is shown and the handler only calls disconnect().
                disconnect();
            }
        }
        #endregion Connection_Settings

        /// <summary>
        /// Functions to Validate User Input
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
#region Other_Settings
        private void textBox_MeterReading_Interval_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is turned into a string by the converter field. Only a one-character result
            // is judged: a single non-digit character marks the event handled. A null result or a
            // longer one leaves the key untouched.
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }
        }

        /// <summary>
        /// This handler uses the same one-character digit filter as the meter reading interval box.
        /// </summary>
        private void textBoxTimeOut_KeyDown(object sender, KeyEventArgs e)
        {
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }
        }

        /// <summary>
        /// The identification field gets the same digit-only key filter.
        /// </summary>
        private void textBox_identification_KeyDown(object sender, KeyEventArgs e)
        {
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }

        }

        /// <summary>
        /// The response delay interval uses the same digit-only key filter.
        /// </summary>
        private void textBox_ResponseDelay_Interval_KeyDown(object sender, KeyEventArgs e)
        {
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }
        }

        /// <summary>
        /// Checks that the typed timeout fits in four unsigned bytes, 0 to 4294967295. The text is
        /// only reported, never reverted, and an empty box is skipped.
        /// </summary>
        private void textBoxTimeOut_TextChanged(object sender, TextChangedEventArgs e)
        {

            try
            {
                if (textBoxTimeOut.Text != "")
                {
                    // For example, "4294967295" passes, while "4294967296" and "-1" both reach the
                    // message box.
                    if (Convert.ToInt64(textBoxTimeOut.Text) < 0 || Convert.ToInt64(textBoxTimeOut.Text) > 4294967295)
                    {
                        MessageBox.Show("Timeout value cannot be more than 4 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }

            }
            catch (Exception)
            {
                // Non-numeric text, or a number too large for a long, makes Convert.ToInt64 throw.
                // It then lands here with the same message.
                MessageBox.Show("timeout Value cannot be more than 4 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// The preamble field uses the same digit-only key filter.
        /// </summary>
        private void textBox_Preamble_KeyDown(object sender, KeyEventArgs e)
        {
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }
        }

        /// <summary>
        /// The postamble field uses the same digit-only key filter.
        /// </summary>
        private void textBox_PostAmble_KeyDown(object sender, KeyEventArgs e)
        {
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }
        }

        /// <summary>
        /// The baud rate combo box gets the same digit-only filter for typed keys.
        /// </summary>
        private void comboBox_BaudRate_KeyDown(object sender, KeyEventArgs e)
        {
            String value = converter.ConvertToString(e.Key);
            if (value != null)
            {
                if (value.Length == 1)
                {
                    e.Handled = !Char.IsDigit(value[0]);
                }

            }
        }
        #endregion

        private void textBox_Key_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        /// <summary>
        /// Marks a key handled when its converted name is a letter from G to Z or one of the listed
        /// operator and punctuation key names. Digits and the letters A to F appear in neither list
        /// and are left to the text box.
        /// </summary>
        private void textBox_Key_KeyDown(object sender, KeyEventArgs e)
        {
            string value = converter.ConvertToString(e.Key);
            // If value is null, every comparison is false and value[0] is never read, so no
            // exception occurs.
            if (value == "G" || value == "H" || value == "I" || value == "J" || value == "K" || value == "L" || value == "M" || value == "N" || value == "O" || value == "P" || value == "Q" || value == "R" || value == "S" || value == "T" || value == "U" || value == "V" || value == "W" || value == "X" || value == "Y" || value == "Z")
            {
                // Any value that matched is a letter, so Char.IsDigit is false and Handled becomes
                // true.
                e.Handled = !Char.IsDigit(value[0]);
            }
            // Each name here is compared with the Key enum member's ToString text. All of them
            // start with a letter, so a match always sets Handled to true.
            if (value == Key.LineFeed.ToString() || value == Key.Add.ToString() || value == Key.Multiply.ToString() || value == Key.Divide.ToString() || value == Key.Subtract.ToString() || value == Key.Space.ToString() || value == Key.OemSemicolon.ToString() || value == Key.OemBackslash.ToString() || value == Key.OemQuestion.ToString() || value == Key.OemTilde.ToString() || value == Key.OemOpenBrackets.ToString() || value == Key.OemPipe.ToString() || value == Key.OemCloseBrackets.ToString() || value == Key.OemQuotes.ToString() || value == Key.Oem8.ToString() || value == Key.OemAttn.ToString() || value == Key.OemAuto.ToString() || value == Key.OemBackslash.ToString() || value == Key.OemBackTab.ToString() || value == Key.OemClear.ToString() || value == Key.OemCloseBrackets.ToString() || value == Key.OemComma.ToString() || value == Key.OemCopy.ToString() || value == Key.OemEnlw.ToString() || value == Key.OemFinish.ToString() || value == Key.OemMinus.ToString() || value == Key.OemOpenBrackets.ToString() || value == Key.OemPeriod.ToString() || value == Key.OemPipe.ToString() || value == Key.OemPlus.ToString() || value == Key.OemQuestion.ToString() || value == Key.OemQuotes.ToString() || value == Key.OemSemicolon.ToString() || value == Key.OemTilde.ToString())
            {
                e.Handled = !Char.IsDigit(value[0]);
            }
            
        }

        private void comboBox_GroupName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// The group name combo box uses the same key filter as the encryption key box, with the
        /// same outcome.
        /// </summary>
        private void comboBox_GroupName_KeyDown(object sender, KeyEventArgs e)
        {
            string value = converter.ConvertToString(e.Key);
            if (value == "G" || value == "H" || value == "I" || value == "J" || value == "K" || value == "L" || value == "M" || value == "N" || value == "O" || value == "P" || value == "Q" || value == "R" || value == "S" || value == "T" || value == "U" || value == "V" || value == "W" || value == "X" || value == "Y" || value == "Z")
            {
                e.Handled = !Char.IsDigit(value[0]);
            }
            if (value == Key.LineFeed.ToString() || value == Key.Add.ToString() || value == Key.Multiply.ToString() || value == Key.Divide.ToString() || value == Key.Subtract.ToString() || value == Key.Space.ToString() || value == Key.OemSemicolon.ToString() || value == Key.OemBackslash.ToString() || value == Key.OemQuestion.ToString() || value == Key.OemTilde.ToString() || value == Key.OemOpenBrackets.ToString() || value == Key.OemPipe.ToString() || value == Key.OemCloseBrackets.ToString() || value == Key.OemQuotes.ToString() || value == Key.Oem8.ToString() || value == Key.OemAttn.ToString() || value == Key.OemAuto.ToString() || value == Key.OemBackslash.ToString() || value == Key.OemBackTab.ToString() || value == Key.OemClear.ToString() || value == Key.OemCloseBrackets.ToString() || value == Key.OemComma.ToString() || value == Key.OemCopy.ToString() || value == Key.OemEnlw.ToString() || value == Key.OemFinish.ToString() || value == Key.OemMinus.ToString() || value == Key.OemOpenBrackets.ToString() || value == Key.OemPeriod.ToString() || value == Key.OemPipe.ToString() || value == Key.OemPlus.ToString() || value == Key.OemQuestion.ToString() || value == Key.OemQuotes.ToString() || value == Key.OemSemicolon.ToString() || value == Key.OemTilde.ToString())
            {
                e.Handled = !Char.IsDigit(value[0]);
            }  
        }

       

        private void Image_ImageFailed_1(object sender, ExceptionRoutedEventArgs e)
        {

        }
      
        /// <summary>
        /// The polling thread is stopped through disable_thread before the dialog opens. ShowDialog
        /// then blocks this handler until the More_Parameters window is closed.
        /// </summary>
        private void buttonAdvanced_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            More_Parameters more_parameters = new More_Parameters();
            more_parameters.ShowDialog();
        }

        /// <summary>
        /// This fills the channel combo with six entries, 1a to 3b, at indexes 0 to 5, and enables
        /// it. The N1 and N2 handlers below build the same list.
        /// </summary>
        private void radioButton_N_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.Items.Clear();
            comboBox_ChannelSelect.SelectedIndex = 0;
            comboBox_ChannelSelect.Items.Insert(0, "Channel 1a");
            comboBox_ChannelSelect.Items.Insert(1, "Channel 1b");
            comboBox_ChannelSelect.Items.Insert(2, "Channel 2a");
            comboBox_ChannelSelect.Items.Insert(3, "Channel 2b");
            comboBox_ChannelSelect.Items.Insert(4, "Channel 3a");
            comboBox_ChannelSelect.Items.Insert(5, "Channel 3b");
            comboBox_ChannelSelect.IsEnabled = true;
        }

        /// <summary>
        /// This handler only disables the channel combo. Its items stay as the last mode handler
        /// left them.
        /// </summary>
        private void radioButton_C1_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_C2_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_F2_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        private void radioButton_F2m_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.IsEnabled = false;
        }

        /// <summary>
        /// Reads the frame format from the board into a 10-byte buffer. Only byte 0 is used.
        /// </summary>
        private void buttonFrameFormat_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 result = 0;
            Byte[] buffer = new Byte[10];
            result = WMBusSDKInterface.WMBUSAPI_GetFrameFormat(buffer);
            if (result == 0)
            {

                // A byte value of 0 checks Type A and 1 checks Type B. Any other value changes
                // neither radio.
                if(buffer[0]==0)
                {
                    radioButtonTypeA.IsChecked = true;
                }
                if(buffer[0]==1)
                {
                    radioButtonTypeB.IsChecked = true;
                }
                
                label_Status.Content = "Frame Format received successfully.";
            }
            else
            {
                // disconnect() runs before the status text is set, so this failure message is what
                // stays on the label.
                disconnect();
                label_Status.Content = "Unable to receive Frame Format.";
            }

        }

       

        /// <summary>
        /// Builds a one-byte frame format from the radios: 0 for Type A and 1 for Type B. The rest
        /// of the 10-byte buffer is sent as zeros.
        /// </summary>
        private void buttonFrameFormat_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 result = 0;
            Byte[] buffer = new Byte[10];
            // A new byte array starts as all zeros, so with neither radio checked the byte sent is
            // 0, the same as Type A.
            if (radioButtonTypeA.IsChecked == true && radioButtonTypeA.IsChecked!=null)
            {
                 buffer[0] = 0;
            }
            if (radioButtonTypeB.IsChecked == true && radioButtonTypeB.IsChecked != null)
            {
                buffer[0] = 1 ;
            }
            
            // The whole buffer goes to the SDK. On a nonzero result the link is torn down and the
            // failure is shown.
            result = WMBusSDKInterface.WMBUSAPI_SetFrameFormat(buffer);
            if (result == 0)
            {
                label_Status.Content = "Frame Format sent successfully.";
            }
            else
            {
                disconnect();
                label_Status.Content = "Unable to send Frame Format.";
            }
            
        }

        /// <summary>
        /// This builds the same six-channel list as the N and N1 handlers.
        /// </summary>
        private void radioButton_N2_Checked(object sender, RoutedEventArgs e)
        {
            {
            comboBox_ChannelSelect.Items.Clear();
            comboBox_ChannelSelect.SelectedIndex = 0;
            comboBox_ChannelSelect.Items.Insert(0, "Channel 1a");
            comboBox_ChannelSelect.Items.Insert(1, "Channel 1b");
            comboBox_ChannelSelect.Items.Insert(2, "Channel 2a");
            comboBox_ChannelSelect.Items.Insert(3, "Channel 2b");
            comboBox_ChannelSelect.Items.Insert(4, "Channel 3a");
            comboBox_ChannelSelect.Items.Insert(5, "Channel 3b");
            comboBox_ChannelSelect.IsEnabled = true;
            }
        }

        private void radioButton_N1_Checked(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.Items.Clear();
            comboBox_ChannelSelect.SelectedIndex = 0;
            comboBox_ChannelSelect.Items.Insert(0, "Channel 1a");
            comboBox_ChannelSelect.Items.Insert(1, "Channel 1b");
            comboBox_ChannelSelect.Items.Insert(2, "Channel 2a");
            comboBox_ChannelSelect.Items.Insert(3, "Channel 2b");
            comboBox_ChannelSelect.Items.Insert(4, "Channel 3a");
            comboBox_ChannelSelect.Items.Insert(5, "Channel 3b");
            comboBox_ChannelSelect.IsEnabled = true;
        }

        
        /// <summary>
        /// Sets monitor_IsRunning and starts a new thread on monitor_refresh. The start and stop
        /// buttons are then swapped so only one of them is enabled.
        /// </summary>
        private void bAutorefresh_Click(object sender, RoutedEventArgs e)
        {
            {
                this.monitor_IsRunning = true;
                // Each click creates a fresh Thread object. The auto-refresh button is disabled
                // right after, which keeps a second thread from being started until stop is
                // pressed.
                this.monitor_thread = new Thread(this.monitor_refresh);  
                this.monitor_thread.Start();
                this.monitor_thread.IsBackground = true;
            }
            bStopRefresh.IsEnabled = true;
            bAutorefresh.IsEnabled = false;

        }

        private void StackPanel_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {

        }

        /// <summary>
        /// Only the monitor_IsRunning flag is cleared here. The thread is not waited on, and the
        /// buttons swap back right away.
        /// </summary>
        private void bStopRefresh_Click(object sender, RoutedEventArgs e)
        {
            {
                this.monitor_IsRunning = false;
            }
            bAutorefresh.IsEnabled = true;
            bStopRefresh.IsEnabled = false;
        }

        /// <summary>
        /// R2 gets ten channels at indexes 0 to 9, so a capability channel byte from 0 to 9 selects
        /// a real entry once this list is loaded.
        /// </summary>
        private void radioButton_R2_Checked_1(object sender, RoutedEventArgs e)
        {
            comboBox_ChannelSelect.Items.Clear();
            comboBox_ChannelSelect.SelectedIndex = 0;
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
        /// <summary>
        /// Reads the device type, WM-Bus mode and RSSI level from the board and shows them. The
        /// device type and mode are applied through Device_Type_SET_GUI and WM_Bus_Mode_SET_GUI.
        /// </summary>
        void Receive_All_RSSI()
        {
            UInt32 result = 0;
            Byte[] buffer = new Byte[10];
            Int32 rssi_level = 0;
            result = WMBusSDKInterface.WMBUSAPI_GetWmBusRSSI(buffer);
            if (result == 0)
            {
                Device_Type_SET_GUI(buffer[0]);
                WM_Bus_Mode_SET_GUI(buffer[1]);
                // The RSSI level is rebuilt from bytes 2 to 5, least significant first. For
                // example, bytes 7E FF FF FF yield 0xFFFFFF7E, which is -130 as an Int32, because
                // the last shift carries the top byte into the sign bit.
                rssi_level = buffer[5];
                rssi_level <<= 8;
                rssi_level |= buffer[4];
                rssi_level <<= 8;
                rssi_level |= buffer[3];
                rssi_level <<= 8;
                rssi_level |= buffer[2];
                textBoxRSSI.Text = rssi_level.ToString(); label_Status.Content = "Data was Received Successfully";
            }
            else
            {
                // A failed read reports the error and tears down the link through disconnect().
                label_Status.Content = "Unable to Recieve RF Power";
                disconnect();
            }
        }

        /// <summary>
        /// Validates the RSSI text and packs the device type, WM-Bus mode and level into a 10-byte
        /// buffer for the SDK. Unlike the button handler below, it does not call disable_thread.
        /// </summary>
        void Send_All_RSSI()
        {
            Int32 invalid = 0;
            // An empty box is rejected before any parsing, so the catch below only sees non-empty
            // text.
            if (textBoxRSSI.Text == "")
            {
                MessageBox.Show("Enter Valid Value for Field", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            UInt32 result = 0;
            Byte[] buffer = new Byte[10];
            // Accepted range is -130 to 2 inclusive. Out-of-range or non-numeric input shows a
            // message and nothing is sent.
            try
            {
                if (Convert.ToDouble(textBoxRSSI.Text) < -130 || Convert.ToDouble(textBoxRSSI.Text) > 2)
                {
                    MessageBox.Show("RSSI Range  MIN:-130 MAX :2", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                    invalid += 1;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("RSSI Range  MIN:-130 MAX :2", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                invalid += 1;
            }
            if (invalid == 0)
            {
                // Device_Type_GET returns the role as text. An empty string is treated as a
                // failure: nothing is sent and the link is torn down.
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Unable to Send RSSI";
                    disconnect();
                    return;
                }
                // The role text is parsed as a decimal integer and truncated to one byte for
                // buffer[0]. The WM-Bus mode goes into buffer[1].
                buffer[0] = (Byte)Convert.ToInt32(device_type);
                buffer[1] = (Byte)WM_Bus_Mode_GET();
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // value. For example, -50.5 becomes -50 and 1.5 becomes 2.
                double dValue = Convert.ToDouble(textBoxRSSI.Text);
                Int32 rssi_level = Convert.ToInt32(dValue);
                // The level is written least significant byte first into bytes 2 to 5. The shifts
                // are arithmetic, so negatives keep their sign bytes: -130 is 0xFFFFFF7E and
                // becomes 7E FF FF FF.
                buffer[2] = (Byte)(rssi_level);
                rssi_level >>= 8;
                buffer[3] = (Byte)(rssi_level);
                rssi_level >>= 8;
                buffer[4] = (Byte)(rssi_level);
                rssi_level >>= 8;
                buffer[5] = (Byte)(rssi_level);
                // A nonzero result reports the failure and disconnects. Zero sets the success
                // text.
                result = WMBusSDKInterface.WMBUSAPI_SetWmBusRSSI(buffer);
                if (result == 0)
                {
                    label_Status.Content = "Data was sent Successfully";
                }
                else
                {
                    label_Status.Content = "Unable to Send RSSI";
                    disconnect();
                }
            }
        }

        /// <summary>
        /// This handler follows the same validation and packing as Send_All_RSSI. It stops the
        /// polling thread first and shows its own success text.
        /// </summary>
        private void buttonRSSISend_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            Int32 invalid = 0;
            if (textBoxRSSI.Text == "")
            {
                MessageBox.Show("Enter Valid Value for Field", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            UInt32 result = 0;
            Byte[] buffer = new Byte[10];
            try
            {
                if (Convert.ToDouble(textBoxRSSI.Text) < -130 || Convert.ToDouble(textBoxRSSI.Text) > 2)
                {
                    MessageBox.Show("RSSI Range  MIN:-130 MAX :2", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                    invalid += 1;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("RSSI Range  MIN:-130 MAX :2", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                invalid += 1;
            }
            if (invalid == 0)
            {
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Unable to Send RSSI";
                    disconnect();
                    return;
                }
                buffer[0] = (Byte)Convert.ToInt32(device_type);
                buffer[1] = (Byte)WM_Bus_Mode_GET();
                double dValue = Convert.ToDouble(textBoxRSSI.Text);
                Int32 rssi_level = Convert.ToInt32(dValue);
                buffer[2] = (Byte)(rssi_level);
                rssi_level >>= 8;
                buffer[3] = (Byte)(rssi_level);
                rssi_level >>= 8;
                buffer[4] = (Byte)(rssi_level);
                rssi_level >>= 8;
                buffer[5] = (Byte)(rssi_level);
                result = WMBusSDKInterface.WMBUSAPI_SetWmBusRSSI(buffer);
                if (result == 0)
                {
                    label_Status.Content = "RSSI value was sent Successfully";
                }
                else
                {
                    label_Status.Content = "Unable to Send RSSI";
                    disconnect();
                }
            }
        }

        /// <summary>
        /// This handler reads and unpacks the board data the same way as Receive_All_RSSI. It stops
        /// the polling thread first and shows its own success text.
        /// </summary>
        private void buttonRSSIReceive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            UInt32 result = 0;
            Byte[] buffer = new Byte[10];
            Int32 rssi_level = 0;
            result = WMBusSDKInterface.WMBUSAPI_GetWmBusRSSI(buffer);
            if (result == 0)
            {
                Device_Type_SET_GUI(buffer[0]);
                WM_Bus_Mode_SET_GUI(buffer[1]);
                // Bytes 2 to 5 are combined least significant first into a signed 32-bit level,
                // the reverse of the packing in buttonRSSISend_Click.
                rssi_level = buffer[5];
                rssi_level <<= 8;
                rssi_level |= buffer[4];
                rssi_level <<= 8;
                rssi_level |= buffer[3];
                rssi_level <<= 8;
                rssi_level |= buffer[2];
                textBoxRSSI.Text = rssi_level.ToString(); label_Status.Content = "RF Power was Received Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Recieve RF Power";
                disconnect();
            }
        }

    }
}
