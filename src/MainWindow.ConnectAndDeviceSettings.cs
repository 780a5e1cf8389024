/*
 * Connects the main window to a board through WMBusSDKInterface and moves single settings between
 * the board and the window's controls. Connecting opens the link and reads a capability report.
 * Its bytes set the board label, the device role, the device mode, the channel mode and the
 * channel index, and the buttons are enabled to suit the role. Each receive handler reads a byte
 * buffer from the board into controls, and each send handler packs control values into a buffer
 * and writes it. Every SDK call treats a result of 0 as success, and every click handler calls
 * disconnect() when a call returns anything else. Group numbers found on the board are added to
 * the Group_Details table and then listed in the group combo box, guarded by track_flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlServerCe;
using System.Windows.Threading;
namespace WirelessMBusGUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Opens the board connection. On success it enables the configuration buttons and reads
        /// the capability report into the role, mode and channel controls. A failed open or
        /// capability read calls disconnect() instead.
        /// </summary>
        private void Connected_Click(object sender, RoutedEventArgs e)
        {
            uint result = 0;
            // WMBUSAPI_GetCapability fills this 64-byte buffer. Only bytes 0 to 4 are read below:
            // board kind, device role, device mode, channel mode and channel index.
            byte[] capability_report = new byte[64];

            // A nonzero result skips everything below and goes to the outer else, which calls
            // disconnect() without showing a message.
            result = WMBusSDKInterface.WMBUSAPI_Open();

            if (result == 0)
            {
              
                // The success box is shown before the capability read, so the user sees it even
                // when that read fails and disconnect() follows.
                MessageBox.Show("Connection Successful","Message",MessageBoxButton.OK, MessageBoxImage.Asterisk);
                result = WMBusSDKInterface.WMBUSAPI_GetCapability(capability_report);
                // These two flip as soon as the open succeeds, before the capability result is
                // checked.
                Disconnected.IsEnabled = true;
                Connected.IsEnabled = false;

                // A failed capability read leaves the buttons below untouched and goes to the
                // inner else, which calls disconnect().
                if (result == 0)
                {
                    // The buttons are enabled and the settings cleared first, so the report
                    // below decides the role's buttons and the settings shown.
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
                    button_AT_Command_Send.IsEnabled = true;
                    button_AT_Command_Receive.IsEnabled = true;

                    // button4 and button5 are the time read and time set buttons whose handlers
                    // appear further down in this file.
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

                    buttonAdvanced.IsEnabled = true;
            
                    buttonFrameFormat_Send.IsEnabled = true;
                    buttonFrameFormat_Receive.IsEnabled = true;
              
                

                    // Because every radio starts unchecked, a report byte that matches no case
                    // leaves its whole group empty. For example, a device mode byte that is
                    // neither 0 nor WMBUS_MODE_INSTALL leaves both mode radios clear.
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

                    // The capability path sets only the SelectedIndex of this combo and never
                    // enables it. It is enabled only in button_WMBusMode_receive_Click, for the
                    // R2, N1 and N2 modes.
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
                    buttonRSSISend.IsEnabled = true;
                    buttonRSSIReceive.IsEnabled = true;
            
            
                
                    buttonRSSIReceive.IsEnabled=true;
                    buttonRSSISend.IsEnabled=true;
                    textBoxRSSI.IsEnabled=true;

                    // Byte 0 is formatted as uppercase hex with no padding. 0x00 gives "0", 0x10
                    // gives "10" and 0xFF gives "FF". Any other value, such as 0x0A ("A") or 0x12
                    // ("12"), shows "Error".
                    switch (capability_report[0].ToString("X"))
                    {
                        case "0":
                            label_Board_Type.Content="Spirit Evaluation";
                            break;
                        case "10":
                            label_Board_Type.Content = "WM-Bus Concentrator Evaluation";
                            break;
                        case "11":
                            label_Board_Type.Content = "WM-Bus Meter Evaluation";
                            break;
                        case "FF":
                            label_Board_Type.Content = "Others";
                            break;
                        default:
                            label_Board_Type.Content = "Error";
                            break;
                    }
                    // Byte 1 picks the role and the buttons that suit it. Meter and router disable
                    // the meter list and the sniffer buttons. Concentrator enables the meter list
                    // and disables the sniffer buttons. Sniffer enables the sniffer refresh. Any
                    // other value clears all role radios and disables both sets.
                    switch (capability_report[1])
                    {
                        case WMBusSDKInterface.WMBUS_DEVTYPE_METER:
                            radioButton_Meter.IsChecked = true;
                            button_monitor_search.IsEnabled = false;
                            bAutorefresh.IsEnabled = false;
                            bStopRefresh.IsEnabled = false;
                            button_export.IsEnabled=false;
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
                        // This case leaves bStopRefresh and button_export as they were before the
                        // connect.
                        case WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR:
                            radioButton_Concentrator.IsChecked = true;
                            button_Sniffer_Export.IsEnabled = false;
                            button_Refresh_Sniffer.IsEnabled=false;
                            button_Stop.IsEnabled=false;
                            button_meters_refresh.IsEnabled = true;
                            bAutorefresh.IsEnabled = true;
                            button_monitor_search.IsEnabled = true;
                            button_Add.IsEnabled = true;
                            button_Create.IsEnabled = true;
                            button_meters_refresh.IsEnabled = true;
                            button_meters_search.IsEnabled = true;
                            button_Delete.IsEnabled = true;
                            button_Edit.IsEnabled = true;
                            button_AssignGroup.IsEnabled = true;
                         
                            break;
                        case WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER:
                            radioButton_Router.IsChecked = true;
                            button_monitor_search.IsEnabled = false;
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
              
                            break;
                        // This case does not disable the meter list buttons, so they stay enabled
                        // from the block above.
                        case WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER:
                            radioButton_sniffer.IsChecked = true;
                            button_Refresh_Sniffer.IsEnabled = true;
                            bAutorefresh.IsEnabled = false;
                            bStopRefresh.IsEnabled = false;
                        
                            break;
                        default:
                            radioButton_Meter.IsChecked = false;
                            radioButton_Router.IsChecked = false;
                            radioButton_sniffer.IsChecked = false;
                            radioButton_Concentrator.IsChecked = false;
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
                          
                            break;
                    }
                    // Byte 2 is the device mode. 0 checks data communication and
                    // WMBUS_MODE_INSTALL checks install mode. Any other value leaves both cleared.
                    switch (capability_report[2])
                    {
                        case 0:
                            radioButton_DataCommMode.IsChecked = true;
                          
                            break;
                        case WMBusSDKInterface.WMBUS_MODE_INSTALL:
                            radioButton_InstallMode.IsChecked = true;
            
                            break;
                    }
                    // Byte 3 is the channel mode. WMBUS_CHMODE_DEVICE_R2_20 matches a case but
                    // checks no radio, so all channel mode radios stay cleared for it. The N1 and
                    // N2 modes have no case here.
                    switch (capability_report[3])
                    {
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1:
                            radioButton_S1.IsChecked = true;
                       
                            break;
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M:
                            radioButton_S1_m.IsChecked = true;
                        
                            break;
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2:
                            radioButton_S2.IsChecked = true;
                        
                            break;
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1:
                            radioButton_t1.IsChecked = true;
                       
                            break;
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2:
                            radioButton_t2.IsChecked = true;
                          
                            break;
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10:
                            radioButton_R2.IsChecked = true;
                       
                            break;
                        case WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_20:
                            break;
                    }
                    // Byte 4 is used directly as the list position. For example, a 2 selects the
                    // third channel entry.
                    comboBox_ChannelSelect.SelectedIndex=capability_report[4];
                    label_Status.Content = "Capability was Received Successfully";
                    // Groups are loaded only after a successful capability read, and
                    // load_groupItems does so at most once while track_flag stays false.
                    load_groupItems();
                }
                else
                    disconnect();
            }
            else
                disconnect();

        }
        
       
        
        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }
        /// <summary>
        /// Runs its body only while track_flag is true and clears the flag first, so later calls do
        /// nothing until it is set true again. Byte 1 of the group attributes gives a meter count,
        /// and that many records are read from the board. The group number in each record is stored
        /// in Group_Details as hex text unless it is already there or is 0. Every stored group name
        /// is then added to comboBox_GroupName.
        /// </summary>
        private void load_groupItems()
        {
          
            if(track_flag)
            {
                track_flag = false;
                uint result = 0;
                byte[] group_attr = new byte[4];
                UInt32 group_number = 0;
                ComboBoxItem myComboBoxItem = new ComboBoxItem();
               
                    // A nonzero result skips the board part, but the table is still loaded into
                    // the combo below.
                    result = WMBusSDKInterface.WMBUSAPI_GetGroupAttr(group_attr, 0);
                    
                    if (result == 0)
                    {
                        // Each meter record takes 62 bytes. With 3 meters the buffer holds 186
                        // bytes and the group numbers sit at offsets 2, 64 and 126. With a count
                        // of 0 the buffer is empty and the loop below does not run.
                        byte[] group_data = new byte[62 * group_attr[1]];
                        result = WMBusSDKInterface.WMBUSAPI_ReadMeterData(group_data, group_attr[1]);
                        if (result == 0)
                        {
                            int j;
                            for (j = 0; j < group_attr[1]; j++)
                            {

                                // Byte 2 of record j is its group number.
                                group_number = group_data[j * 62 + 2];

                                // Group names are stored as uppercase hex text with no padding, so
                                // group 26 is looked up as "1A". The lookup is parameterised, so
                                // the text is never spliced into the SQL.
                                SqlCeCommand command_check1 = new SqlCeCommand("select COUNT(Group_Name) from Group_Details where Group_Name=@group_name", conn);
                                command_check1.Parameters.AddWithValue("@group_name", group_number.ToString("X"));
                                int group_check_count = 0;
                                SqlCeDataReader count_reader = command_check1.ExecuteReader();
                                while (count_reader.Read())
                                    group_check_count = Convert.ToInt32(count_reader[0].ToString());
                                count_reader.Close();
                                // A group already in the table is not inserted again, and group 0
                                // is never inserted.
                                if (group_check_count == 0 && group_number!=0)
                                {
                                    SqlCeCommand SP_insert_Group_Details = new SqlCeCommand("insert into Group_Details(Group_Name)values(@group_name)", conn);
                                    SP_insert_Group_Details.Parameters.AddWithValue("@group_name", group_number.ToString("X"));
                                    SP_insert_Group_Details.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                // load combo from database
                SqlCeCommand new_command = new SqlCeCommand("select ID,Group_Name from Group_Details", conn);
                new_command.ExecuteNonQuery();
                // Column 1 is Group_Name, and the ID column is read but not shown. New items are
                // appended to whatever the combo already holds.
                SqlCeDataReader get_data_Group = new_command.ExecuteReader();
                while (get_data_Group.Read())
                {
                    myComboBoxItem = new ComboBoxItem();
                    myComboBoxItem.Content = get_data_Group[1].ToString();
                  
                    comboBox_GroupName.Items.Add(myComboBoxItem);
                }
                get_data_Group.Close();
            }
        }

        /// <summary>
        /// Reads the device type into a 64-byte buffer and hands the whole buffer to
        /// device_type_receive() to update the window.
        /// </summary>
        private void button_devicetype_receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result = 0;
            byte[] device_type = new byte[64];
            result = WMBusSDKInterface.WMBUSAPI_GetWMBusDeviceType(device_type);
            if (result == 0)
            {
                device_type_receive(device_type);
                label_Status.Content = "Device Type was received Successfully";
            }
            else
            {
                disconnect();
                }
        }

        /// <summary>
        /// Byte 0 is the channel mode and byte 1 is the channel index. The checks are separate ifs
        /// with no else, so a value that matches none of them leaves the radios and the combo as
        /// they were, but still reports success.
        /// </summary>
        private void button_WMBusMode_receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result = 0;
            byte[] wmbus_mode_b = new byte[64];
            result = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(wmbus_mode_b);
            if (result == 0)
            {
                // S1, S1-M, S2, T1 and T2 carry no channel choice here, so the channel combo is
                // disabled for them.
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1)
                {
                    radioButton_S1.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M)
                {
                    radioButton_S1_m.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2)
                {
                    radioButton_S2.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1)
                {
                    radioButton_t1.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2)
                {
                    radioButton_t2.IsChecked = true;
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10)
                {
                    radioButton_R2.IsChecked = true;
                    // For R2_10, R2_20, N1_A and N2_A, byte 1 selects the channel and the combo is
                    // enabled for editing. For example, R2_10 with byte 1 set to 3 selects the
                    // fourth entry.
                    comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(wmbus_mode_b[1]);
                    comboBox_ChannelSelect.IsEnabled = true;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_20)
                {
                    comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(wmbus_mode_b[1]);
                    comboBox_ChannelSelect.IsEnabled = true;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N1_A)
                {
                    radioButton_N1.IsChecked = true;
                    comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(wmbus_mode_b[1]);
                    comboBox_ChannelSelect.IsEnabled = true;
                }
                if (wmbus_mode_b[0] == WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N2_A)
                {
                    radioButton_N2.IsChecked = true;
                    comboBox_ChannelSelect.SelectedIndex = Convert.ToInt32(wmbus_mode_b[1]);
                    comboBox_ChannelSelect.IsEnabled = true;
                }
                // Mode value 9 checks no radio and only disables the channel combo.
                if (wmbus_mode_b[0] == 9)
                {
                    comboBox_ChannelSelect.IsEnabled = false;
                }
                label_Status.Content = "WM-Bus Mode was Received Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Receive WM-Bus Mode";
                disconnect();
            }
        }

        /// <summary>
        /// Byte 0 is the device mode: 0 means data communication and WMBUS_MODE_INSTALL means
        /// install mode.
        /// </summary>
        private void button_DeviceMode_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result = 0;
            byte[] device_mode_get = new byte[64];
            result = WMBusSDKInterface.WMBUSAPI_GetWMBusDeviceMode(device_mode_get);
            if (result == 0)
            {
                if (device_mode_get[0] == 0)
                {
                    radioButton_DataCommMode.IsChecked = true;
                }
                if (device_mode_get[0] == WMBusSDKInterface.WMBUS_MODE_INSTALL)
                {
                    radioButton_InstallMode.IsChecked = true;
                }
                // Any other mode value checks neither radio but still reports success.
                label_Status.Content = "Device Mode received with Success";
            }
            else
            {
                label_Status.Content = "Unable to Receive Device Mode";
                disconnect();
            }
        }

        /// <summary>
        /// Builds a 4-byte buffer whose byte 0 is the role taken from the radios. If no radio is
        /// checked, byte 0 stays 0 and that value is sent. The buttons are set for the new role
        /// only after the board accepts it.
        /// </summary>
        private void button_devicetype_send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result = 0;
            byte[] device_type = new byte[4];

            if (radioButton_Meter.IsChecked == true)
            {
                device_type[0] = WMBusSDKInterface.WMBUS_DEVTYPE_METER;
            }
            if (radioButton_Concentrator.IsChecked == true)
            {
                device_type[0] = WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR;
            }
            if (radioButton_Router.IsChecked == true)
            {
                device_type[0] = WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER;
            }
            if (radioButton_sniffer.IsChecked == true)
            {
                device_type[0] = WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER;
                // The sniffer buttons are enabled before the send result is known, and the failure
                // branch turns them off again.
                button_Sniffer_Export.IsEnabled = true;
                button_Refresh_Sniffer.IsEnabled = true;
            }
            result = WMBusSDKInterface.WMBUSAPI_SetWMBusDeviceType(device_type);
            if (result == 0)
            {
                label_Status.Content = "Device Type was sent successfully";
                // These blocks match the role cases in Connected_Click, with some differences.
                // button_GetData is also disabled, the concentrator case clears bStopRefresh, and
                // the sniffer case disables the meter list buttons that the connect path leaves
                // enabled.
                if (device_type[0] == WMBusSDKInterface.WMBUS_DEVTYPE_METER)
                {
                    button_monitor_search.IsEnabled = false;
                    bAutorefresh.IsEnabled=false;
                    bStopRefresh.IsEnabled=false;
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
                
                if (device_type[0] == WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR)
                {
                    button_Sniffer_Export.IsEnabled = false;
                    button_Refresh_Sniffer.IsEnabled = false;
                    button_Stop.IsEnabled = false;
                    button_meters_refresh.IsEnabled = true;
                    button_GetData.IsEnabled = false;
                    bAutorefresh.IsEnabled = true ;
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
                if (device_type[0] == WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER)
                {
                    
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
            
                if (device_type[0] == WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER)
                {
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
            }
            else
            {
                label_Status.Content = "Error";
                disconnect();
                // Turns off the sniffer buttons that were enabled above before the send failed.
                button_Sniffer_Export.IsEnabled = false;
                button_Refresh_Sniffer.IsEnabled = false;
                disconnect();
            }
        }

        private void button4_Click_1(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result;
            byte[] time_get = new byte[64];
            string time_string = "";
            // WMBUSAPI_GetTime fills a 64-byte buffer. Byte 3 is not read.
            result = WMBusSDKInterface.WMBUSAPI_GetTime(time_get);
            if (result == 0)
            {
                // The time bytes are day at 0, month at 1, two-digit year at 2, second at 4,
                // minute at 5 and hour at 6. The string puts the month before the day because the
                // invariant culture reads dates as month/day/year. The year byte keeps two digits,
                // so 5 gives 2005. A month of 0, or a day past the end of the month, is no date:
                // the picker is left as it was and the status shows the error.
                time_string = time_get[1] + "/" + time_get[0] + "/20" + time_get[2].ToString("D2") + " " + time_get[6] + ":" + time_get[5] + ":" + time_get[4];
                try
                {
                    DateTime board_time = DateTime.Parse(time_string, System.Globalization.CultureInfo.InvariantCulture);
                    dateTimePicker2DataLog.DateTimeSelected = board_time;
                    label_Status.Content = "Time was Received Successfully";
                }
                catch (Exception)
                {
                    label_Status.Content = "Error";
                }
            }
            else
            {
                label_Status.Content = "Error";
                disconnect();
            }
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result;
            DateTime time_now;
           

            time_now = System.DateTime.Now;
           
                // The picker value is what gets sent.
                time_now = dateTimePicker2DataLog.DateTimeSelected;

            string time =time_now.Year.ToString();
            // Keeps the last two digits of the year, so 2024 becomes "24" and is sent as the byte
            // 24. This matches the "20" prefix that button4_Click_1 adds when it reads the time
            // back.
            time = time.Substring(2, 2);
     
            
            
            // Uses the same layout that button4_Click_1 reads: day, month, two-digit year, 0,
            // second, minute, hour, 0. For example, 15 March 2024 at 09:07:05 becomes 15, 3, 24,
            // 0, 5, 7, 9, 0, with the rest of the 64 bytes left at zero.
            byte[] time_set = new byte[64];
            time_set[0] = (byte)time_now.Day;
            time_set[1] = (byte)time_now.Month;
            time_set[2] = (byte)Convert.ToInt32(time);
            time_set[3] = 0;
            time_set[4] = (byte)time_now.Second;
            time_set[5] = (byte)time_now.Minute;
            time_set[6] = (byte)time_now.Hour;
            time_set[7] = 0;
            result = WMBusSDKInterface.WMBUSAPI_SetTime(time_set);
            if (result == 0)
            {
                label_Status.Content = "Time was Set with Success";
            }
            else
            {
                label_Status.Content = "Error";
                disconnect();
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result;
            // The reset request is a 10-byte buffer of zeros.
            byte[] reset = new byte[10];
            result = WMBusSDKInterface.WMBUSAPI_ResetBoard(reset);
            if (result == 0)
            {
                label_Status.Content = "Reset Command Sent Successfully";
            }
            else
            {
                label_Status.Content = "Unable to Reset";
                disconnect();
            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private void button_MeterReading_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result;
            byte[] MeterReading = new byte[64];
            int error_check = 0;
            // Bytes 0 and 1 carry the device type and WM-Bus mode read from the board, ahead of
            // the interval values. A failed device type read stops the send.
            string device_type = Device_Type_GET();
            if (device_type == "")
            {
                label_Status.Content = "Error";
                disconnect();
                return;
            }
            MeterReading[0] = (byte)Convert.ToInt32(device_type);
            // The mode value is cast to a byte, so only its low 8 bits are sent.
            MeterReading[1] = (byte)WM_Bus_Mode_GET();

            // An empty field is counted here as well as shown. Because the count is then nonzero,
            // the second message at the end is shown too.
            if ((textBox_MeterReading_Interval.Text == "") || (textBoxTimeOut.Text == ""))
            {
                MessageBox.Show("Enter Valid Values to Send", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                error_check++;
            }
            if (textBox_MeterReading_Interval.Text != "")
            {
                try
                {
                    // The upper limit is the largest 4-byte value. Text that is not a whole
                    // number, or that starts with a minus sign, makes Convert.ToUInt64 throw, and
                    // the catch counts that as an error.
                    if (Convert.ToUInt64(textBox_MeterReading_Interval.Text) > 4294967295 || Convert.ToUInt64(textBox_MeterReading_Interval.Text) < 0)
                    {
                        error_check++;
                    }
                }
                catch (Exception) { error_check++; }
            }
            if (textBoxTimeOut.Text != "")
            {
                try
                {
                    if (Convert.ToUInt64(textBoxTimeOut.Text) > 4294967295 || Convert.ToUInt64(textBoxTimeOut.Text) < 0)
                    {
                        error_check++;
                    }
                }
                catch (Exception) { error_check++; }
            }

            if (error_check == 0)
            {
                ulong tempdata;
                // The interval is written low byte first into bytes 2 to 5. For example, 100000
                // (0x000186A0) becomes A0, 86, 01, 00.
                tempdata = Convert.ToUInt64(textBox_MeterReading_Interval.Text);
                MeterReading[2] = (byte)tempdata;
                tempdata = tempdata >> 8;
                MeterReading[3] = (byte)tempdata;
                tempdata = tempdata >> 8;
                MeterReading[4] = (byte)tempdata;
                tempdata = tempdata >> 8;
                MeterReading[5] = (byte)tempdata;

                {
                    ulong tempdata2;
                    // The timeout follows the same low-byte-first order in bytes 6 to 9. For
                    // example, 3000 (0x0BB8) becomes B8, 0B, 00, 00.
                    tempdata2 = Convert.ToUInt64(textBoxTimeOut.Text);
                    MeterReading[6] = (byte)tempdata2;
                    tempdata2 = tempdata2 >> 8;
                    MeterReading[7] = (byte)tempdata2;
                    tempdata2 = tempdata2 >> 8;
                    MeterReading[8] = (byte)tempdata2;
                    tempdata2 = tempdata2 >> 8;
                    MeterReading[9] = (byte)tempdata2;
                }

                result = WMBusSDKInterface.WMBUSAPI_SetDataTimeIntervals(MeterReading);

                if (result == 0)
                {
                    label_Status.Content = "Data Time Intervals set with Success";

                }
                else
                {
                    label_Status.Content = "Error";
                    disconnect();
                }
            }
            else MessageBox.Show("Enter Valid Values for Parameters. Meter Reading Interval Range(MAX-4 Byte), TimeOut (MAX -4 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);


        }

        /// <summary>
        /// Checks the delay text before reading anything from the board. The delay must fit in 2
        /// bytes, 0 to 65535. The buffer then gets the device type and WM-Bus mode in bytes 0 and 1
        /// and the delay in bytes 2 and 3.
        /// </summary>
        private void button_ResponseDelay_Send_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            int error_check = 0;
            if ((textBox_ResponseDelay_Interval.Text == ""))
            {
                MessageBox.Show("Enter Valid Values to Send", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                error_check++;
            }
            if (textBox_ResponseDelay_Interval.Text != "")
            {
                try
                {
                    // A value such as 70000 is rejected with a message and nothing is sent. Text
                    // that is not a number, or that is negative, throws and takes the catch below.
                    if (Convert.ToUInt64(textBox_ResponseDelay_Interval.Text) > 65535 || Convert.ToUInt64(textBox_ResponseDelay_Interval.Text) < 0)
                    {
                        MessageBox.Show("Enter Valid Field Value for Response Delay (MAX: 2 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        error_check++;
                    }

                }
                catch (Exception)
                {
                    error_check++;
                    MessageBox.Show("Enter Valid Field Value for Response Delay (MAX: 2 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                
            }
            if (error_check == 0)
            {
                uint result;
                byte[] RespIntervals = new byte[64];
                ulong tempdata;
                // The device type is read only after the delay text has passed its checks. An
                // empty result stops the send and disconnects.
                string device_type = Device_Type_GET();
                if (device_type == "")
                {
                    label_Status.Content = "Error";
                    disconnect();
                    return;
                }
                RespIntervals[0] = (byte)Convert.ToInt32(device_type);
                RespIntervals[1] = (byte)WM_Bus_Mode_GET();
                try
                {
                    tempdata = Convert.ToUInt64(textBox_ResponseDelay_Interval.Text);
                }
                catch (Exception)
                {
                    tempdata = 0;
                    MessageBox.Show("Enter Valid Field Value for Response Delay (MAX: 2 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }


                
                // The delay goes low byte first. For example, 1000 (0x03E8) becomes E8 in byte 2
                // and 03 in byte 3.
                RespIntervals[2] = (byte)tempdata;
                tempdata = tempdata >> 8;
                RespIntervals[3] = (byte)tempdata;

                result = WMBusSDKInterface.WMBUSAPI_SetWMBusRespIntervals(RespIntervals);

                if (result == 0)
                {
                    label_Status.Content = "Response Delay Interval was sent successfully";

                }
                else
                {
                    label_Status.Content = "Error";
                    disconnect();
                }
            }
        }

        private void button_ResponseDelay_Receive_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            uint result;
            byte[] RespInt = new byte[64];

            // The reply uses the same layout as the send: device type, mode, then the delay low
            // byte first.
            result = WMBusSDKInterface.WMBUSAPI_GetWMBusRespIntervals(RespInt);

            if (result == 0)
            {
                // Bytes 0 and 1 are handed to the helpers that set the device type and mode
                // controls.
                Device_Type_SET_GUI(RespInt[0]);
                WM_Bus_Mode_SET_GUI(RespInt[1]);
                uint tempdata;
                // Rebuilds the delay from byte 3 as the high part and byte 2 as the low part. For
                // example, E8 and 03 give 0x03E8, which is 1000.
                tempdata = RespInt[3];
                tempdata <<= 8;
                tempdata |= RespInt[2];
                textBox_ResponseDelay_Interval.Text = tempdata.ToString();
                
                label_Status.Content = "Response Delay Interval was Received successfully";
            }
            else
            {
                label_Status.Content = "Error";
                disconnect();
            }
        }

    }
}
