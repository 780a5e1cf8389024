/*
 * Polls a wireless M-Bus device once a second, turns each 62-byte meter record it returns into
 * text fields, and keeps them in a SQL Server Compact database through the shared connection conn,
 * which the commands here expect to be open. monitor_refresh loops while monitor_IsRunning is set
 * and does each poll on the dispatcher thread. It writes the latest values per meter to tab1, adds
 * new time stamps to Meter_Details, and rebinds the monitoring grid from tab1. If the device query
 * fails, disconnect clears monitor_IsRunning, which ends the loop, and resets the window.
 * config_validation zeroes flag_send_all and then runs the field checks in a fixed order. Each
 * check shows its own message and adds one to the counter for every failure.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using AC.AvalonControlsLibrary.Controls;
using System.Threading;
using System.Data.SqlServerCe;
using System.Data;
using Microsoft.Win32;

namespace WirelessMBusGUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs until monitor_IsRunning is false. The flag is read only at the top of each pass, so
        /// a pass already under way always finishes, including its one-second sleep, before the
        /// loop exits.
        /// </summary>
        private void monitor_refresh()
        {
           
            while (monitor_IsRunning)
            {
                // Dispatcher.Invoke runs the whole body on the window's dispatcher thread and
                // blocks the caller until it returns. The controls and conn are therefore only
                // touched there, and passes never overlap.
                Dispatcher.Invoke(new UpdateValue(() =>
                {
                    button_GetData.IsEnabled = true;
                    button_export.IsEnabled = true;
                    uint ret = 0;
                    byte[] monitor_info = new byte[4];
                    ulong meter_id_value = 0;
                    uint group_number = 0;
                    uint meter_type_code = 0;
                    uint status_byte = 0;
                    int rssi_tenths = 0;
                    string cmd_reading = "";
                    string cmd_type = "";
                    string cmd_status = "";
                    string cmd_Rssi = "";
                    // A zero return means success. monitor_info[1] is then taken as the number of
                    // meter records waiting, and it sizes both the buffer and the decode loop.
                    ret = WMBusSDKInterface.WMBUSAPI_GetGroupAttr(monitor_info, 0);
                    if (ret == 0)
                    {
                        // Each record takes 62 bytes, and record i starts at offset i * 62. With 3
                        // meters the buffer is 186 bytes, and the third record spans bytes 124 to
                        // 185.
                        byte[] rx_data = new byte[62 * monitor_info[1]];
                        ret = WMBusSDKInterface.WMBUSAPI_ReadMeterData(rx_data, monitor_info[1]);
                        if (ret == 0)
                        {
                            // Every record is decoded, written to tab1, marked Online and added to
                            // history before the next record is read. The per-record strings are
                            // reassigned on each pass.
                            for (int i = 0; i < monitor_info[1]; i++)
                            {
                                cmd_reading = "";
                                // Record byte 2 is the group number. It is stored as uppercase hex
                                // text, so 26 becomes "1A".
                                group_number = rx_data[i * 62 + 2];
                                meter_id_value = 0x00;
                                // Bytes 3 to 10 form a 64-bit ID, least significant byte first.
                                // Each step shifts the running value left by 8 and ORs in the next
                                // lower byte, starting from byte 10. Bytes 78 56 34 12 00 00 00 00
                                // give 0x12345678.
                                meter_id_value |= rx_data[i * 62 + 10];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 9];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 8];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 7];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 6];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 5];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 4];
                                meter_id_value <<= 8;
                                meter_id_value |= rx_data[i * 62 + 3];
                                // "X" gives uppercase hex with no leading zeros, so 0x12345678
                                // becomes "12345678". This text is the MeterID key in both tables.
                                string meter_id_text = meter_id_value.ToString("X");
                                // Byte 11 is the meter type code and is passed on as hex text.
                                meter_type_code = rx_data[i * 62 + 11];
                                cmd_type = meter_type1(meter_type_code.ToString("X"));

                                // The date is built from record bytes 13, 12 and 14, in that order
                                // and separated by '/'. The numbers are not padded, so bytes 5, 3
                                // and 24 give "5/3/24".
                                string date_text = rx_data[i * 62 + 13] + "/" + rx_data[i * 62 + 12] + "/" + rx_data[i * 62 + 14];
                                string hour_text = "";
                                string minute_text = "";
                                string second_text = "";
                                // Time comes from bytes 17, 16 and 15, which the names call hour,
                                // minute and second.
                                hour_text = rx_data[i * 62 + 17].ToString();
                                minute_text = rx_data[i * 62 + 16].ToString();
                                second_text = rx_data[i * 62 + 15].ToString();
                                // Each part below 10 gets a leading '0', so 9:5:7 becomes
                                // "09:05:07". The time stamp text then has a fixed-width time
                                // part.
                                if (rx_data[i * 62 + 17] < 10)
                                {
                                    hour_text = '0' + hour_text;
                                }
                                if (rx_data[i * 62 + 16] < 10)
                                {
                                    minute_text = '0' + minute_text;
                                }
                                if (rx_data[i * 62 + 15] < 10)
                                {
                                    second_text = '0' + second_text;
                                }
                                string time_of_day = hour_text + ":" + minute_text + ":" + second_text;
                                string time_stamp = date_text + " " + time_of_day;
                                // The reading is ASCII text in bytes 18 to 56, at most 39
                                // characters. It stops at the first zero byte. The zero test comes
                                // before the bound test, but the index it reaches, byte 57, still
                                // lies inside the record.
                                for (int j = i * 62 + 18; rx_data[j] != 0x00 && j <= (i * 62 + 56); j++)
                                {
                                    cmd_reading += (char)rx_data[j];
                                }
                                rssi_tenths = 0x00;
                                // Bytes 57 to 60 form a 32-bit signed value, least significant
                                // byte first, holding RSSI in tenths. Because rssi_tenths is an
                                // int, a top byte of 0xFF gives a negative number: FFFFFD2B is
                                // -725, which becomes -72.5.
                                rssi_tenths |= rx_data[i * 62 + 60];
                                rssi_tenths <<= 8;
                                rssi_tenths |= rx_data[i * 62 + 59];
                                rssi_tenths <<= 8;
                                rssi_tenths |= rx_data[i * 62 + 58];
                                rssi_tenths <<= 8;
                                rssi_tenths |= rx_data[i * 62 + 57];
                                double rssi = Convert.ToDouble(rssi_tenths) / 10.0;
                                // A whole value such as -72 gets ".0" appended, so the RSSI column
                                // shows one decimal place, with a '.' in any culture.
                                if(Convert.ToString(rssi, System.Globalization.CultureInfo.InvariantCulture).Contains('.'))
                                {
                                    cmd_Rssi = rssi.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    cmd_Rssi = Convert.ToString(rssi, System.Globalization.CultureInfo.InvariantCulture) + ".0";
                                }
                                // Byte 61 is the status code. Its text goes into the Status column
                                // through cmd_status.
                                status_byte = rx_data[i * 62 + 61];
                                cmd_status = status_code(Convert.ToInt32(status_byte));
                                // Counts how many tab1 rows already carry this MeterID. That count
                                // decides between insert and update below.
                                SqlCeCommand existquery = new SqlCeCommand("select COUNT(MeterID) from tab1 where MeterID=@MeterID", conn);
                                existquery.Parameters.AddWithValue("@MeterID", meter_id_text);
                                int res = 0;
                                // COUNT returns a single row. res ends up as its value, and stays
                                // 0 if no row comes back.
                                SqlCeDataReader exist_reader = existquery.ExecuteReader();
                                while (exist_reader.Read())
                                {
                                    res = Convert.ToInt32(exist_reader[0].ToString());
                                }
                                exist_reader.Close();
                                // A meter seen for the first time gets a new tab1 row with all
                                // seven columns. GroupID is hex text, like the MeterID.
                                if (res == 0)
                                {
                                    try
                                    {
                                        SqlCeCommand command1 = new SqlCeCommand("insert into tab1(MeterID,GroupID,LastReading,MeterType,TimeStamp,Status,RSSI)" + "values(@MeterID,@GroupID,@LastReading,@MeterType,@TimeStamp,@Status,@RSSI)", conn);
                                        command1.Parameters.AddWithValue("@MeterID", meter_id_text);
                                        command1.Parameters.AddWithValue("@GroupID", group_number.ToString("X"));
                                        command1.Parameters.AddWithValue("@LastReading", cmd_reading);
                                        command1.Parameters.AddWithValue("@MeterType", cmd_type);
                                        command1.Parameters.AddWithValue("@TimeStamp", time_stamp);
                                        command1.Parameters.AddWithValue("@Status", cmd_status);
                                        command1.Parameters.AddWithValue("@RSSI", cmd_Rssi);
                                        command1.ExecuteNonQuery();
                                    }
                                    catch (Exception error)
                                    {                                       

                                    }
                                }
                                // The update runs only when exactly one row matches. A count of 2
                                // or more leads to neither insert nor update for that record.
                                if (res == 1)
                                {
                                    SqlCeCommand resquery = new SqlCeCommand("update tab1 SET GroupID=@GroupID,MeterType=@MeterType,TimeStamp=@TimeStamp,LastReading=@LastReading,Status=@Status,RSSI=@RSSI where MeterID=@MeterID", conn);
                                    resquery.Parameters.AddWithValue("@GroupID", group_number.ToString("X"));
                                    resquery.Parameters.AddWithValue("@MeterType", cmd_type);
                                    resquery.Parameters.AddWithValue("@TimeStamp", time_stamp);
                                    resquery.Parameters.AddWithValue("@LastReading", cmd_reading);
                                    resquery.Parameters.AddWithValue("@Status", cmd_status);
                                    resquery.Parameters.AddWithValue("@RSSI", cmd_Rssi);
                                    resquery.Parameters.AddWithValue("@MeterID", meter_id_text);
                                    resquery.ExecuteNonQuery();
                                }
                                // Reads every MeterID in tab1. Each row equal to this meter's ID
                                // triggers an update that sets Status to 'Online', replacing the
                                // status text written just above. One matching row means one
                                // update.
                                SqlCeCommand select_ids = new SqlCeCommand("select MeterID from tab1", conn);
                                SqlCeDataReader ids_reader = select_ids.ExecuteReader();
                                while (ids_reader.Read())
                                {
                                    if (ids_reader[0].ToString() == meter_id_text)
                                    {
                                        SqlCeCommand set_online = new SqlCeCommand("update tab1 SET Status='Online' where MeterID=@MeterID", conn);
                                        set_online.Parameters.AddWithValue("@MeterID", meter_id_text);
                                        set_online.ExecuteNonQuery();
                                    }
                                }
                                ids_reader.Close();
                                // The history table gets a row only when it has none with the same
                                // MeterID and time stamp. Receiving the same record again adds
                                // nothing to Meter_Details.
                                string history_query = "select COUNT(MeterID) from Meter_Details where MeterID=@MeterID and TimeStamp=@TimeStamp";
                                SqlCeCommand history_count = new SqlCeCommand(history_query, conn);
                                history_count.Parameters.AddWithValue("@MeterID", meter_id_text);
                                history_count.Parameters.AddWithValue("@TimeStamp", time_stamp);
                                int history_rows = 0;
                                SqlCeDataReader history_reader = history_count.ExecuteReader();
                                while (history_reader.Read())
                                {
                                    history_rows = Convert.ToInt32(history_reader[0].ToString());
                                }
                                history_reader.Close();
                                if (history_rows == 0)
                                {
                                    // Meter_Details keeps a row per time stamp. Unlike tab1, it is
                                    // never updated here, only appended to.
                                    SqlCeCommand Insertdata = new SqlCeCommand("insert into Meter_Details(MeterID,MeterType,Reading,GroupID,TimeStamp,Status,RSSI)" + "values(@MeterID,@MeterType,@Reading,@GroupID,@TimeStamp,@Status,@RSSI)", conn);
                                    Insertdata.Parameters.AddWithValue("@MeterID", meter_id_text);
                                    Insertdata.Parameters.AddWithValue("@MeterType", cmd_type);
                                    Insertdata.Parameters.AddWithValue("@Reading", cmd_reading);
                                    Insertdata.Parameters.AddWithValue("@GroupID", group_number.ToString("X"));
                                    Insertdata.Parameters.AddWithValue("@TimeStamp", time_stamp);
                                    Insertdata.Parameters.AddWithValue("@Status", cmd_status);
                                    Insertdata.Parameters.AddWithValue("@RSSI", cmd_Rssi);
                                    Insertdata.ExecuteNonQuery();
                                }
                            }
                            // This label is set only when ReadMeterData returned zero, after all
                            // records are stored.
                            label_Status.Content = "Meters Data Received with Success";
                        }
                        // The grid is rebound from a fresh copy of tab1 whenever GetGroupAttr
                        // succeeded, even if ReadMeterData then failed. It shows the table as it
                        // stands after this pass.
                        SqlCeDataAdapter da = new SqlCeDataAdapter("select * from tab1", conn);
                        DataSet ds = new DataSet();
                        da.Fill(ds, "tab1");
                        Monitoring_datagrid.ItemsSource = ds.Tables[0].DefaultView;
                        Monitoring_datagrid.Items.Refresh();
                    }
                    else
                    {
                        // Any nonzero return from GetGroupAttr ends monitoring. disconnect sets
                        // monitor_IsRunning to false, so the loop stops after the coming sleep.
                        disconnect();
                        // Every tab1 row is set to 'Offline', but only when the count byte in
                        // monitor_info is zero after the failed call.
                        if (monitor_info[1] == 0)
                        {
                            SqlCeCommand cmd = new SqlCeCommand("update tab1 SET Status='Offline'", conn);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                ));
                // The wait comes after the dispatcher work, so passes start at least one second
                // apart, plus however long the database work took.
                Thread.Sleep(1000);
            }
        }
        private void button_Monitor_Refresh_Click(object sender, RoutedEventArgs e)
        {
           
        }
        /// <summary>
        /// The key is first turned to its name by converter. The check applies only when that name
        /// is one character long, and such a key is blocked unless the character is a digit. Keys
        /// whose names are longer pass through to the text box.
        /// </summary>
        private void textBox_RF_Output_Power_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);
            if (key != null && key.Length == 1)
            {
                e.Handled = !char.IsDigit(key[0]);
            }
        }

        private void textBox_RF_Output_Power_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        /// <summary>
        /// Returns the window to its disconnected state. It is called by the Disconnected button
        /// and by monitor_refresh when the device stops answering; in that case it runs inside the
        /// dispatcher callback.
        /// </summary>
        private void disconnect()
        {
            // The message box is modal. No control changes and monitor_IsRunning stays set until
            // the user closes it.
            MessageBox.Show("Disconnected.", "Message", MessageBoxButton.OK, MessageBoxImage.Information);
            // Clearing the flag is what stops the monitor_refresh loop at its next check.
            monitor_IsRunning = false;
            Disconnected.IsEnabled = false;
            Connected.IsEnabled = true;
            bStopRefresh.IsEnabled = false;
            bAutorefresh.IsEnabled = false;
            button_GetData.IsEnabled = false;
            button_export.IsEnabled = false;
            button_devicetype_send.IsEnabled = false;
            button_devicetype_receive.IsEnabled = false;
            button_WMBusMode_Send.IsEnabled = false;
            button_WMBusMode_receive.IsEnabled = false;
            button_WMBusHeader_Send.IsEnabled = false;
            button_WMBusHeader_Receive.IsEnabled = false;
            button_Power_Send.IsEnabled = false;
            button_Power_Receive.IsEnabled = false;
            button_DeviceMode_Send.IsEnabled = false;
            button_DeviceMode_Receive.IsEnabled = false;
            button_DeviceID_Send.IsEnabled = false;
            button_DeviceID_Receive.IsEnabled = false;
            button19.IsEnabled = false;
            button18.IsEnabled = false;
            button_MeterReading_Send.IsEnabled = false;
            button_MeterReading_Receive.IsEnabled = false;
            button_AT_Command_Send.IsEnabled = false;
            button_AT_Command_Receive.IsEnabled = false;
            button_ResponseDelay_Send.IsEnabled = false;
            button_ResponseDelay_Receive.IsEnabled = false;
            button_Settings_Send.IsEnabled = false;
            button_Settings_Receive.IsEnabled = false;
            button4.IsEnabled = false;
            button5.IsEnabled = false;
            button_Refresh_Sniffer.IsEnabled = false;
            button_Stop.IsEnabled = false;
            button_Sniffer_Export.IsEnabled = false;
            button_monitor_search.IsEnabled = false;
            button_Add.IsEnabled = false;
            button_Create.IsEnabled = false;
            button_meters_refresh.IsEnabled = false;
            button_meters_search.IsEnabled = false;
            button_Delete.IsEnabled = false;
            button_Edit.IsEnabled = false;
            button_AssignGroup.IsEnabled = false;
            // Text entered for the meter, preamble, device and key settings is cleared. The
            // validation methods below treat these empty fields as skipped or as failed, depending
            // on the field.
            textBox_Monitor_MeterID.Text = "";
            textBox_Preamble.Text = "";
            textBox_PostAmble.Text = "";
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
            textBox_DeviceID.Text = "";
            textBox_identification.Text = "";
            textBox_version.Text = "";
            comboBox_device_type_config.IsEnabled = false;
            radioButton_InstallMode.IsChecked = false;
            radioButton_DataCommMode.IsChecked = false;
            textBox_RF_Output_Power.Text = "";
            comboBox_BaudRate.IsEnabled = false;
            comboBox_flowControl.IsEnabled = false;
            comboBox_Parity.IsEnabled = false;
            textBox_Key.Text = "";
            radioButton_Default_Key.IsEnabled = false;
            radioButton_Encryption.IsEnabled = false;
            radioButton_no_encryption.IsEnabled = false;
            dateTimePicker2DataLog.IsEnabled = false;
            textBox_ResponseDelay_Interval.Text = "";
            checkBox_enable_RSSI.IsChecked = false;
            checkBox_Clear_Installed.IsChecked = false;
            checkBox_Enable_LED_Control.IsChecked = false;
            textBox_MeterReading_Interval.Text = "";
            textBoxTimeOut.Text = "";
            textBox_Add_MeterID.Text = "";
            textBox_add_identification.Text = "";
            textBox_add_version.Text = "";
            comboBox_GroupName.IsEnabled = false;
            comboBox_DeviceType.IsEnabled = false;
            textBox_GroupID.IsEnabled = false;
            textBox_EncryptionKey.IsEnabled = false;
            comboBox_KeyType.IsEnabled = false;
            textBox_MeterID.Text = "";
            textBox_GroupName.Text = "";
            textBox_GroupID.Text = "";
            textBox_EncryptionKey.Text = "";
            label_Board_Type.Content = "";
            buttonFrameFormat_Send.IsEnabled = false;
            buttonFrameFormat_Receive.IsEnabled = false;
            buttonAdvanced.IsEnabled = false;
            buttonRSSIReceive.IsEnabled = false;
            buttonRSSISend.IsEnabled = false;
            textBoxRSSI.Text = "";
            textBoxRSSI.IsEnabled = false;
            // All three grids get the same view of the Meter_Types table, replacing the tab1 view
            // that monitor_refresh put in Monitoring_datagrid.
            SqlCeDataAdapter da = new SqlCeDataAdapter("select * from Meter_Types", conn);
            DataSet ds = new DataSet();
            da.Fill(ds, "Meter_Types");
            Monitoring_datagrid.ItemsSource = ds.Tables[0].DefaultView;
            Monitoring_datagrid.Items.Refresh();
            datagrid_meters.ItemsSource = ds.Tables[0].DefaultView;
            datagrid_meters.Items.Refresh();
            sniffer.ItemsSource = ds.Tables[0].DefaultView;
            sniffer.Items.Refresh();
            label_Status.Content = "Disconnected";
        }
        private void Disconnected_Click(object sender, RoutedEventArgs e)
        {
            disconnect();
        }
        /// <summary>
        /// Checks the preamble and post-amble fields. When both are empty it shows one message,
        /// adds one failure, and skips the rest, including validation_check.
        /// </summary>
        private void preamble_post_validation()
        {
           
            if (textBox_Preamble.Text == "" || textBox_PostAmble.Text == "")
            {
                MessageBox.Show("Enter Valid Preamble and Post-Amble Parameter Values to Send", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                flag_send_all++;
            }
            // This block runs when at least one field is filled. If only the preamble has text,
            // converting the empty post-amble throws and is counted by the catch.
            if (textBox_Preamble.Text != "" || textBox_PostAmble.Text != "")
            {
                
                try
                {
                    // The post-amble is read as a decimal whole number from 4 to 16 inclusive. "3"
                    // and "17" fail, and "8.5" or "abc" fail through the catch.
                    if (Convert.ToInt32(textBox_PostAmble.Text) < 4 || Convert.ToInt32(textBox_PostAmble.Text) > 16)
                    {
                        flag_send_all++;
                        MessageBox.Show("Invalid Value.Post-Amble MIN: 4  MAX: 16", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ee)
                {
                    flag_send_all++;
                    MessageBox.Show("Invalid Value.Post-Amble MIN: 4  MAX: 16", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }              
                // The preamble is two bytes in every mode, including those validation_check
                // does not check.
                try
                {
                    // Convert.ToUInt16 accepts decimal 0 to 65535. "65536" or "-1" throws and is
                    // counted. The parsed value is thrown away; only the test matters.
                    if (textBox_Preamble.Text != "")
                        Convert.ToUInt16(textBox_Preamble.Text);
                }
                catch (Exception ee)
                {
                    flag_send_all++;
                    MessageBox.Show("Invalid Value.[MAX: 2 Byte]", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // Runs after both checks, whether or not they failed, so its own checks still run
                // and their messages still appear.
                validation_check();
            }
        }
        /// <summary>
        /// Checks the Mfr ID, identification and version fields. Each failure adds one to both
        /// flag_send_all and flag_device, and config_validation resets only flag_send_all.
        /// </summary>
        private void Device_ID_validation()
        {
            string device_id_num = "";

            try
            {
                if (textBox_DeviceID.Text != "")
                {
                    // The Mfr ID is read as hex and turned into decimal text, so "1A2B" becomes
                    // "6699". Text that is not hex, or too large for Int64, throws here.
                    device_id_num = Convert.ToString(Convert.ToInt64(textBox_DeviceID.Text, 16), 10);
                }


            }
            catch (Exception ee)
            {
                MessageBox.Show("Mfr ID cannot be greater than 2 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                flag_send_all++;
                flag_device++;
            }
            if (device_id_num != "")
            {
                try
                {
                   
                    // Limit is 0xFFFF. "FFFF" (65535) passes, and "10000" (65536) fails with the
                    // second message.
                    if (Convert.ToInt64(device_id_num) > 0xFFFF)
                    {
                        MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                        flag_device++;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                    flag_device++;
                }
            }
            if (textBox_identification.Text != "")
            {
                try
                {
                    // Eight characters means 4 bytes written as hex digits. A character that is
                    // not hex lands in the catch.
                    foreach (char c in textBox_identification.Text) Convert.ToInt32(c.ToString(), 16);
                    if (textBox_identification.Text.Length > 8)
                    {
                        MessageBox.Show("Identification cannot be more than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                        flag_device++;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Identification cannot be more than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                    flag_device++;
                }
            }

            string version = "";

            try
            {
                if (textBox_version.Text != "")
                {
                    // The version is read as hex, so "FF" becomes "255" and "100" becomes "256".
                    version = Convert.ToString(Convert.ToInt64(textBox_version.Text, 16), 10);
                }

            }
            catch (Exception ee)
            {
                MessageBox.Show("Version Number cannot be greater than 1 byte long.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                flag_send_all++;
                flag_device++;
            }
            if (version != "")
            {
                try
                {
                   
                    // Limit is 0xFF: 255 passes and 256 fails. Values too large for Int32 throw
                    // inside Convert.ToInt32 and end in the catch with the same message.
                    if (Convert.ToInt32(version) > 0xFF)
                    {
                        MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                        flag_device++;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                    flag_device++;
                }
            }
        }
        /// <summary>
        /// Two separate checks run, one on decimal places and one on range, so one entry can add
        /// two failures and show two messages.
        /// </summary>
        private void RF_Power_Validation()
        {
            string send_rf_value = "";
            string decimal_text = "";
            send_rf_value = textBox_RF_Output_Power.Text;
            int dot_index = 0;
            // Everything after the first '.' counts as decimals. "-12.5" gives "5" and passes,
            // "-12.55" gives "55" and fails, and text with no '.' leaves decimal_text empty.
            dot_index = send_rf_value.IndexOf('.');
            if (dot_index != -1)
            {
                decimal_text = send_rf_value.Substring(dot_index+1);
            }
            if (decimal_text.Length > 1)
            {
                MessageBox.Show("Enter RF_Power value upto one Decimal Place", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                flag_send_all++;
            }
            if (textBox_RF_Output_Power.Text != "")
            {
                // The power range is -36 to 11 inclusive. Text that is not a number, such as a
                // lone '-', is counted the same way.
                try
                {
                    if (Convert.ToDouble(textBox_RF_Output_Power.Text) < -36 || Convert.ToDouble(textBox_RF_Output_Power.Text) > 11)
                    {
                        MessageBox.Show("RF Output Power Range  MIN:-36 MAX :11", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("RF Output Power Range  MIN:-36 MAX :11", "Message", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                }
            }
        }
        private void encryption_validation()
        {

            if (textBox_Key.Text != "")
            {
                try
                {
                    // Thirty-two characters means 16 bytes written as hex digits. An empty key is
                    // not checked, and a character that is not hex lands in the catch.
                    foreach (char c in textBox_Key.Text) Convert.ToInt32(c.ToString(), 16);
                    if (textBox_Key.Text.Length > 32)
                    {
                        MessageBox.Show("Encryption Key cannot be more than 16 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Encryption Key cannot be more than 16 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                }
             }
        }
        /// <summary>
        /// Unlike most fields here, an empty baud rate is not skipped. Convert.ToInt64 throws on
        /// empty text, so it counts as a failure.
        /// </summary>
        private void baud_rate_validation()
        {
            try
            {
                // The accepted range is 0 to 4294967295, the largest 4-byte unsigned value.
                // "4294967296" fails, and so does "-1".
                if ((Convert.ToInt64(comboBox_BaudRate.Text) < 0) || (Convert.ToInt64(comboBox_BaudRate.Text) > 4294967295))                
                {
                   
                    flag_send_all++;
                    MessageBox.Show("Baud Rate cannot be more than 4 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                flag_send_all++;
                MessageBox.Show("Baud Rate cannot be more than 4 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            }
            // Flow control and parity go out as their list indices, so each needs a selection.
            if (comboBox_flowControl.SelectedIndex == -1 || comboBox_Parity.SelectedIndex == -1)
            {
                flag_send_all++;
                MessageBox.Show("Select Flow Control and Parity.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Checks the meter reading interval and the timeout. Both are optional, and an empty box
        /// is not checked.
        /// </summary>
        private void meter_reading_validation()
        {
            if (textBox_MeterReading_Interval.Text != "")
            {
                try
                {
                    // Convert.ToUInt64 throws on negative text, so "-5" lands in the catch. The
                    // largest accepted value is 4294967295; "4294967296" fails.
                    if ((Convert.ToUInt64(textBox_MeterReading_Interval.Text) > 0xffffffff) || (Convert.ToUInt64(textBox_MeterReading_Interval.Text) < 0))
                        
                    {
                        MessageBox.Show("Enter Valid Field Value for Meter Reading Interval (MAX: 4 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Enter Valid Field Value for Meter Reading Interval (MAX: 4 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                }
            }
           
            if (textBoxTimeOut.Text != "")
            {
                try
                {
                   
                    // Same 4-byte limit and handling as the meter reading interval, applied to the
                    // timeout box.
                    if ((Convert.ToUInt64(textBoxTimeOut.Text) > 0xffffffff) || (Convert.ToUInt64(textBoxTimeOut.Text) < 0))
                    {
                        MessageBox.Show("Enter Valid Field Value for TimeOut (MAX: 4 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                    }
                }
                catch (Exception ee)
                {
                    MessageBox.Show("Enter Valid Field Value for TimeOut (MAX: 4 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    flag_send_all++;
                }
            }
        }
        private void response_delay_validation()
        {
            if (textBox_ResponseDelay_Interval.Text != "")
            {
                try
                {
                    // The largest accepted response delay is 65535: "65535" passes and "65536"
                    // fails. Negative or non-numeric text is counted in the catch.
                    if ((Convert.ToUInt64(textBox_ResponseDelay_Interval.Text) > 65535) || (Convert.ToUInt64(textBox_ResponseDelay_Interval.Text) < 0))
                    {
                        MessageBox.Show("Enter Valid Field Value for Response Delay (MAX: 2 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        flag_send_all++;
                    }
                }
                catch (Exception ee)
                {
                    flag_send_all++;
                    MessageBox.Show("Enter Valid Field Value for Response Delay (MAX: 2 Byte)", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Zeroes flag_send_all and then runs every check, none stopping early, so the user sees
        /// all messages in this order. Afterwards the counter holds the failures added during this
        /// pass.
        /// </summary>
        private void config_validation()
        {
            flag_send_all = 0;
            preamble_post_validation();
            Device_ID_validation();

            RF_Power_Validation();

            encryption_validation();

            baud_rate_validation();

            meter_reading_validation();

            response_delay_validation();
            
        }
    }

}
