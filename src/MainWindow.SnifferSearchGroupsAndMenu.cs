/*
 * Handles stopping and exporting the sniffer log, meter lookup on two tabs, group assignment and
 * creation, range warnings for text boxes, and the help, about and exit menu items of the main
 * window. Sniffer frames are kept in the sniffer table and meters in tab1, both reached through
 * the shared SqlCe connection conn. Every database step here uses conn as it stands, so it must
 * already be open, and Window_Closed empties sniffer and then closes it. The stop and export
 * handlers re-enable the configuration buttons and can write the sniffer rows to a CSV file; they
 * then delete the rows and rebind the sniffer grid to the empty table. Group assignment reads the
 * selected meter row, sends its ID to the device through WMBusSDKInterface, and writes back the
 * returned record with the new group. The TextChanged handlers only warn with a message box and
 * never change or reject the text.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Data.SqlServerCe;

namespace WirelessMBusGUI
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Stops capture and resets the buttons the same way button_Stop_Click does, then offers to
        /// save the sniffer rows to CSV. Here the log is cleared only inside the write block. A
        /// cancelled dialog or a failed write therefore leaves every captured row in the table, and
        /// answering No clears the rows without saving.
        /// </summary>
        private void button_Sniffer_Export_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
            // The box is modal, so the buttons below change only after the user dismisses it.
            MessageBox.Show("Stopped.", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            IsRunning = false;
            // Export and stop are disabled and every send/receive button of the configuration tabs
            // is enabled again. button_Stop_Click sets the same list, so a control added to one
            // handler should be added to the other.
            button_Sniffer_Export.IsEnabled = false;
            button_Stop.IsEnabled = false;
            button_Refresh_Sniffer.IsEnabled = true;
            Start.IsEnabled = true;
            Receive.IsEnabled = true;
            button_devicetype_send.IsEnabled = true;
            button_devicetype_receive.IsEnabled = true;
            button_WMBusMode_Send.IsEnabled = true;
            button_WMBusMode_receive.IsEnabled = true;
            button_WMBusHeader_Send.IsEnabled = true;
            button_WMBusHeader_Receive.IsEnabled = true;
            button_DeviceID_Send.IsEnabled = true;
            button_DeviceID_Receive.IsEnabled = true;
            button_DeviceMode_Send.IsEnabled = true;
            button_DeviceMode_Receive.IsEnabled = true;
            button_Power_Send.IsEnabled = true;
            button_Power_Receive.IsEnabled = true;
            button19.IsEnabled = true;
            button18.IsEnabled = true;
            button4.IsEnabled = true;
            button5.IsEnabled = true;
            button_ResponseDelay_Send.IsEnabled = true;
            button_ResponseDelay_Receive.IsEnabled = true;
            button_Settings_Send.IsEnabled = true;
            button_Settings_Receive.IsEnabled = true;
            button_AT_Command_Send.IsEnabled = true;
            button_AT_Command_Receive.IsEnabled = true;
            button_MeterReading_Send.IsEnabled = true;
            button_MeterReading_Receive.IsEnabled = true;
            
            // Yes leads to the save dialog. The only other button is No, which clears the log
            // without writing anything.
            MessageBoxResult msg = MessageBox.Show("Do you want to Save Data Captured", "Message", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (msg == MessageBoxResult.Yes)
            {
                SaveFileDialog fileSaveDialog = new SaveFileDialog();
                // DefaultExt appends .csv when the user types a name without an extension, and the
                // filter lists only .csv files.
                fileSaveDialog.DefaultExt = ".csv";
                fileSaveDialog.Filter = "CSV Files(.csv)|*.csv";

                // ShowDialog returns a nullable bool, so comparing with true treats both false
                // (cancel) and null as no file chosen.
                if (fileSaveDialog.ShowDialog() == true)
                {
                    string exportedPath = fileSaveDialog.FileName;
                    StringBuilder str_gen = new StringBuilder();
                    // Columns are separated by four commas, leaving three empty cells between
                    // fields. In a spreadsheet, L lands in column A, C in column E and TimeStamp
                    // in column AG, the 33rd column.
                    str_gen.Append("L,,,,C,,,,M,,,,A,,,,CRC,,,,CI,,,,Data,,,,RSSI,,,,TimeStamp");
                    str_gen.Append("\n");

                    // The column order of this select fixes the reader indexes below: dr[0] is L
                    // and dr[8] is TimeStamp, matching the header.
                    SqlCeCommand cmd = new SqlCeCommand("select L,C,M,A,CRC,CI,Data,RSSI,TimeStamp from sniffer", conn);
                    cmd.ExecuteNonQuery();

                    SqlCeDataReader dr = cmd.ExecuteReader();

                    // Each frame becomes one line, with every value written as ToString returns
                    // it. With no rows, only the header and the final blank line reach the file.
                    while (dr.Read())
                    {
                        str_gen.Append(dr[0].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[1].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[2].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[3].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[4].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[5].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[6].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[7].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[8].ToString());
                        str_gen.Append("\n");
                    }
                    // The reader is closed before the file is written and the table is cleared.
                    dr.Close();

                    // Adds an empty line after the last frame.
                    str_gen.Append("\n");

                    
                    try
                    {
                       // new StreamWriter(path) creates the file or overwrites an existing one. If
                       // another program has it locked, the constructor throws and the catch shows
                       // the message. The log is kept in that case because the delete below sits
                       // inside the same try.
                       using (StreamWriter outfile = new StreamWriter(exportedPath))
                      {
                         outfile.Write(str_gen.ToString());

                         // Delete, then refill: the adapter loads the now-empty sniffer table, so
                         // the grid binds to its columns with no rows, and Items.Refresh redraws
                         // it.
                         SqlCeCommand clear_log = new SqlCeCommand("delete from sniffer", conn);
                         clear_log.ExecuteNonQuery();
                         SqlCeDataAdapter log_adapter = new SqlCeDataAdapter("select * from sniffer", conn);
                         DataSet log_data = new DataSet();
                         log_adapter.Fill(log_data, "sniffer");
                         sniffer.ItemsSource = log_data.Tables[0].DefaultView;
                         sniffer.Items.Refresh();
                       
                      }
                    }
                    catch (Exception) { MessageBox.Show("Close the Log File and then Try Again.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
                }
            }
            else
            {
                // Answering No discards the capture with the same delete-and-rebind sequence used
                // after a successful save.
                SqlCeCommand clear_log = new SqlCeCommand("delete from sniffer", conn);
                clear_log.ExecuteNonQuery();
                SqlCeDataAdapter log_adapter = new SqlCeDataAdapter("select * from sniffer", conn);
                DataSet log_data = new DataSet();
                log_adapter.Fill(log_data, "sniffer");
                sniffer.ItemsSource = log_data.Tables[0].DefaultView;
                sniffer.Items.Refresh();
            }

        }


        //Monitoring Tab Begin
        private void button7_Click(object sender, RoutedEventArgs e)
        {
            // Looks up meters for the meter grid, but only after the device answers
            // WMBUSAPI_GetCapability with return code 0. Any other code calls disconnect(), no
            // query runs and the grid keeps its old contents.
            disable_thread(); 
            uint retcode= 0;
            // This 64-byte buffer is handed to the SDK; its contents are never read here, only the
            // return code.
            byte[] getdetailsdata = new byte[64];

            retcode = WMBusSDKInterface.WMBUSAPI_GetCapability(getdetailsdata);
            if (retcode == 0)
            {
                string meter_wmid_asc = textBox_MeterID.Text;
                // Length is counted in characters, and 16 hex digits make 8 bytes.
                // "0011223344556677" passes, while a 17th character is refused before any query
                // runs.
                if (meter_wmid_asc.Length > 16)
                {
                    MessageBox.Show("Meter ID cannot be more than 8 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // An empty ID lists every registered meter. A non-empty one is matched whole
                // against MeterID as text, without regard to case.
                if (meter_wmid_asc == "")
                {
                    /* Get Meters from Database Begin */
                    SqlCeDataAdapter adapter = new SqlCeDataAdapter("select * from tab1", conn);
                    DataSet dataset = new DataSet();
                    adapter.Fill(dataset, "tab1");
                    // The grid is rebound even when the table is empty, so a lookup with no match
                    // replaces the previous list with an empty one.
                    datagrid_meters.ItemsSource = dataset.Tables[0].DefaultView;
                    if(dataset.Tables[0].Rows.Count==0)
                        MessageBox.Show("Enter Valid Meter ID", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                    datagrid_meters.Items.Refresh();
                    /* Get Meters from Database End */
                }
                /* Monitoring Meters Begin */
                else
                {
                    SqlCeCommand selectcmd = new SqlCeCommand("select * from tab1 where MeterID=@MeterID", conn);
                    // The text box value is passed as a parameter and is never spliced into the
                    // SQL text.
                    selectcmd.Parameters.AddWithValue("@MeterID", meter_wmid_asc);
                    SqlCeDataAdapter adapter = new SqlCeDataAdapter(selectcmd);
                    DataSet dataset = new DataSet();
                    adapter.Fill(dataset, "tab1");
                    datagrid_meters.ItemsSource = dataset.Tables[0].DefaultView;
                    if (dataset.Tables[0].Rows.Count == 0)
                        MessageBox.Show("Enter Valid Meter ID", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                    datagrid_meters.Items.Refresh();
                }
                /* Monitoring Meters End */
            }
            else
            {
                disconnect(); 
            }
        }
        /// <summary>
        /// Runs the same lookup as button7_Click but fills the monitoring grid. It skips
        /// disable_thread and the device capability check, so it works from the database alone. The
        /// 16-character limit, the empty-text case and the no-match message behave the same way.
        /// </summary>
        private void button6_Click(object sender, RoutedEventArgs e)
        {
            string meter_wmid_asc = textBox_Monitor_MeterID.Text;
            if (textBox_Monitor_MeterID.Text.Length > 16)
            {
                MessageBox.Show("Meter ID cannot be more than 8 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (textBox_Monitor_MeterID.Text == "")
            {
                /*Get Meter From Database*/
                SqlCeDataAdapter adapter = new SqlCeDataAdapter("select * from tab1", conn);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset, "tab1");
                Monitoring_datagrid.ItemsSource = dataset.Tables[0].DefaultView;
                if (dataset.Tables[0].Rows.Count == 0)
                    MessageBox.Show("Enter Valid Meter ID", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                Monitoring_datagrid.Items.Refresh();
                /*Get Meter From Database*/
            }
            else
            {
                SqlCeCommand selectcmd = new SqlCeCommand("select * from tab1 where MeterID=@MeterID", conn);
                selectcmd.Parameters.AddWithValue("@MeterID", meter_wmid_asc);
                SqlCeDataAdapter adapter = new SqlCeDataAdapter(selectcmd);
                DataSet dataset = new DataSet();
                adapter.Fill(dataset, "tab1");
                Monitoring_datagrid.ItemsSource = dataset.Tables[0].DefaultView;
                if (dataset.Tables[0].Rows.Count == 0)
                    MessageBox.Show("Enter Valid Meter ID", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                Monitoring_datagrid.Items.Refresh();
            }

        }
//Monitoring Tab End
        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void StackPanel_Initialized(object sender, EventArgs e)
        {

        }

        private void tabItem3_Initialized(object sender, EventArgs e)
        {

        }
        //Global MeterDetail Start
        private void button_AssignGroup_Click(object sender, RoutedEventArgs e)
        {
            
            // Validates the selected meter row and the hex group ID, counting problems in erro,
            // and each failed check shows its own message. The device is contacted and the meter
            // grid reloaded only when erro is still 0.
            disable_thread();
            int erro=0;
            string meter_wmid_asc = "";
            int selected_row = datagrid_meters.SelectedIndex;
            string meter_status = "";

            // SelectedIndex is -1 when no row is selected. The later cast of SelectedItem depends
            // on this check having passed.
            if (selected_row == -1)
            {
                MessageBox.Show("Select Meter Row to Update", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                erro++;
            }
            string assign_group_dec = "";
            int assign_group_dec_val=0;
            if (textBox_GroupName.Text != "")
            {
                try
                {
                    // Parses the text as hex, reformats it as decimal text, then parses that
                    // again, so "3F" gives 63. Non-hex text, or a value beyond Int32, lands in the
                    // catch and leaves assign_group_dec_val at 0.
                    assign_group_dec= Convert.ToString(Convert.ToInt32(textBox_GroupName.Text, 16),10);
                    assign_group_dec_val = Convert.ToInt32(assign_group_dec);
                }
                catch (Exception)
                {
                    MessageBox.Show("Group ID Range HEX[0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    erro++;
                }
            }
            // Empty text skips the parse above, so assign_group_dec_val stays 0 and only this
            // message appears, not the range one.
            if (textBox_GroupName.Text == "")
            {
                MessageBox.Show("Enter Valid Group ID Range HEX[0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                erro++;
            }
            // The parsed value must lie in 0 to 99 decimal, which is 0x00 to 0x63. "63" passes as
            // 99, "64" fails as 100, and "FFFFFFFF" parses to -1 and fails the lower bound.
            if (assign_group_dec_val < 0 || assign_group_dec_val>99)
            {
                MessageBox.Show("Group ID Range HEX[0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                erro++;
            }
            if (erro == 0)
            {
                DataRow row = ((DataRowView)datagrid_meters.SelectedItem).Row;
                // Column 0 of the bound tab1 row holds the meter ID as hex text and column 5 holds
                // its status. Only a row whose status is exactly "Online" is sent to the device.
                meter_wmid_asc = row.ItemArray[0].ToString();
                meter_status = row.ItemArray[5].ToString(); 
                if (meter_status == "Online")
                {
                    uint retcode = 0;
                    byte[] getdetailsdata = new byte[64];
                    byte[] editmetersdata = new byte[64];
                    // Byte 0 of the request is 0x03 for the first AddUpdateMeter call and 0x00 for
                    // the read; bytes 2 to 9 carry the meter ID.
                    getdetailsdata[0] = 0x03;

                    string meter_wmid = "";
                    // Uses the same hex-to-decimal-to-Int64 round trip as the group ID. The ID is
                    // then written least significant byte first: "0102030405060708" puts 0x08 in
                    // byte 2 and 0x01 in byte 9. An ID shorter than 16 digits leaves the high
                    // bytes at 0.
                    meter_wmid = Convert.ToString(Convert.ToInt64(meter_wmid_asc, 16), 10);

                    Int64 long_meter_wmid = Convert.ToInt64(meter_wmid);
                    getdetailsdata[2] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[3] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[4] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[5] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[6] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[7] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[8] = (byte)long_meter_wmid;
                    long_meter_wmid = long_meter_wmid >> 8;
                    getdetailsdata[9] = (byte)long_meter_wmid;

                    // Only the code returned by the read call below decides whether the edit is
                    // sent.
                    retcode = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(getdetailsdata);

                    getdetailsdata[0]=0x00;
                    // The same buffer goes to the read call. Bytes 2 to 27 of it are then copied
                    // into the edit request, so the edit carries whatever the buffer holds after
                    // this call.
                    retcode = WMBusSDKInterface.WMBUSAPI_ReadAttriAddUpdateMeter(getdetailsdata);


                    if (retcode == 0)
                    {
                        // The edit request takes 0x02 in byte 0 and the group in byte 1. The group
                        // fits in a byte because it was already checked to be 0 to 99.
                        editmetersdata[0] = 0x02;
                        editmetersdata[1] = (byte) Convert.ToInt32(Convert.ToString(Convert.ToInt64(textBox_GroupName.Text, 16), 10));
                        // Bytes 2 to 27 are copied across one by one, while bytes 28 to 63 of the
                        // edit request stay 0.
                        editmetersdata[2]=getdetailsdata[2];
                        editmetersdata[3]=getdetailsdata[3];
                        editmetersdata[4]=getdetailsdata[4];
                        editmetersdata[5]=getdetailsdata[5];
                        editmetersdata[6]=getdetailsdata[6];
                        editmetersdata[7]=getdetailsdata[7];
                        editmetersdata[8]=getdetailsdata[8];
                        editmetersdata[9]=getdetailsdata[9];
                        editmetersdata[10]=getdetailsdata[10];
                        editmetersdata[11]=getdetailsdata[11];
                        editmetersdata[12]=getdetailsdata[12];
                        editmetersdata[13]=getdetailsdata[13];
                        editmetersdata[14]=getdetailsdata[14];
                        editmetersdata[15]=getdetailsdata[15];
                        editmetersdata[16]=getdetailsdata[16];
                        editmetersdata[17]=getdetailsdata[17];
                        editmetersdata[18]=getdetailsdata[18];
                        editmetersdata[19]=getdetailsdata[19];
                        editmetersdata[20]=getdetailsdata[20];
                        editmetersdata[21]=getdetailsdata[21];
                        editmetersdata[22]=getdetailsdata[22];
                        editmetersdata[23]=getdetailsdata[23];
                        editmetersdata[24]=getdetailsdata[24];
                        editmetersdata[25]=getdetailsdata[25];
                        editmetersdata[26]=getdetailsdata[26];
                        editmetersdata[27]=getdetailsdata[27];

                        retcode=WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(editmetersdata);
                        if (retcode == 0)
                        {
                        }
                    }
            }
            else
            {
                MessageBox.Show("Meter must be Online before Editing", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            // Runs for online and offline meters alike once the inputs are valid, but not when a
            // validation check failed.
            refresh_meter();
            }
            

        }
        
        private void button_Monitor_Refresh_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {

        }

        /// <summary>
        /// Warns while typing. The text is read as hex into an Int64 and must not exceed 65535
        /// ("FFFF"). Non-hex text, or more than 16 digits, hits the catch, while "10000" parses to
        /// 65536 and gets the second message. The message repeats on every keystroke while the text
        /// stays invalid.
        /// </summary>
        private void textBox_Add_MeterID_TextChanged(object sender, TextChangedEventArgs e)
        {
            string dummy = "";
            try
            {
                if (textBox_Add_MeterID.Text != "")
                {
                    dummy = Convert.ToString(Convert.ToInt64(textBox_Add_MeterID.Text, 16),10);
                }

            }
            catch (Exception)
            {
                MessageBox.Show("Mfr ID cannot be greater than 2 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            if (dummy != "")
            {

                if (Convert.ToInt64(dummy) > 65535)
                    MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Runs the same hex check with a limit of 255: "FF" passes, and "100" (256) triggers a
        /// warning.
        /// </summary>
        private void textBox_add_version_TextChanged(object sender, TextChangedEventArgs e)
        {
            string dummy = "";
            try 
            {
                if (textBox_add_version.Text != "")
                {
                    dummy = Convert.ToString(Convert.ToInt64(textBox_add_version.Text, 16),10);
                }

            }
            catch (Exception) { MessageBox.Show("Version Number cannot be greater than 1 byte long.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
            if (dummy != "")
            {
                if (Convert.ToInt64(dummy) > 255)
                    MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }
        /// <summary>
        /// Only the character count is checked, not whether the text is hex. More than 8 characters
        /// (4 bytes) brings up the message on every further keystroke.
        /// </summary>
        private void textBox_add_identification_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox_add_identification.Text != "")
            {
                try
                {

                    if (textBox_add_identification.Text != "")
                        if (textBox_add_identification.Text.Length > 8)
                            MessageBox.Show("Identification Number cannot be greater than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Reads the text as decimal, not hex, into an Int32. Non-numeric text, or a value beyond
        /// Int32, falls to the catch, and a parsed value outside 0 to 65535, such as 70000 or -1,
        /// gets the same message.
        /// </summary>
        private void textBox_Preamble_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox_Preamble.Text != "")
            {
                try
                {
                    if (Convert.ToInt32(textBox_Preamble.Text) < 0 || Convert.ToInt32(textBox_Preamble.Text) > 65535)
                        MessageBox.Show("Invalid Value.[MAX: 2 Byte]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (Exception)
                {
                    MessageBox.Show("Invalid Value.[MAX: 2 Byte]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        private void textBox_PostAmble_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Repeats the Mfr ID check of textBox_Add_MeterID: hex text up to 65535.
        /// </summary>
        private void textBox_DeviceID_TextChanged(object sender, TextChangedEventArgs e)
        {
            string dummy = "";
            try
            {
                if (textBox_DeviceID.Text != "")
                {
                    dummy = Convert.ToString(Convert.ToInt64(textBox_DeviceID.Text, 16),10);
                }

            }
            catch (Exception)
            {
                MessageBox.Show("Mfr ID cannot be greater than 2 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            if (dummy != "")
            {   
                if (Convert.ToInt64(dummy) > 65535)
                    MessageBox.Show("Max Length for Mfr ID- 2 byte (Enter in HEX)", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Checks length only, as for textBox_add_identification; the catch repeats the same
        /// message.
        /// </summary>
        private void textBox_identification_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox_identification.Text != "")
            {
                try
                {
                    if (textBox_identification.Text.Length > 8)
                        MessageBox.Show("Identification cannot be more than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                }
                catch (Exception) { MessageBox.Show("Identification cannot be more than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
            }

        }

        /// <summary>
        /// Checks hex text up to 255, the same as textBox_add_version.
        /// </summary>
        private void textBox_version_TextChanged(object sender, TextChangedEventArgs e)
        {
            string dummy = "";
            try
            {
                if (textBox_version.Text != "")
                { 
                    dummy = Convert.ToString(Convert.ToInt64(textBox_version.Text, 16),10);
                }
            }
            catch (Exception) { MessageBox.Show("Version Number cannot be greater than 1 byte long.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
            if (dummy != "")
            {
                if (Convert.ToInt64(dummy) > 255)
                    MessageBox.Show("Version Number cannot be greater than 1 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Expects a decimal Int64 in 0 to 65535. Text that does not parse is dropped by the inner
        /// empty catch, so only numeric values out of range bring up a message while typing.
        /// </summary>
        private void textBox_ResponseDelay_Interval_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (textBox_ResponseDelay_Interval.Text != "")
                {
                    try
                    {
                        if (Convert.ToInt64(textBox_ResponseDelay_Interval.Text) < 0 || Convert.ToInt64(textBox_ResponseDelay_Interval.Text) > 65535)
                        {
                            MessageBox.Show("Enter Valid Value for Response Delay [MAX :2 Byte]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { MessageBox.Show("Enter Valid Value for Response Delay [MAX :4 Byte]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
        }

        /// <summary>
        /// Expects a decimal Int64 no larger than 4294967295, the largest 4-byte unsigned value.
        /// Non-numeric text, or a number beyond Int64, gives the same message.
        /// </summary>
        private void textBox_MeterReading_Interval_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox_MeterReading_Interval.Text != "")
            {
                try
                {
                    if (Convert.ToInt64(textBox_MeterReading_Interval.Text) > 4294967295) { MessageBox.Show("Meter Reading Interval cannot be more than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
                }
                catch (Exception) { MessageBox.Show("Meter Reading Interval cannot be more than 4 byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); }
            }

        }

        //SNIFFER END

        private void button_Stop_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same stop sequence and button list as button_Sniffer_Export_Click, but the
            // delete sits after the save block. It is reached only when the file was written or
            // when the user answers No.
            disable_thread();
            IsRunning = false;
            button_Sniffer_Export.IsEnabled = false;
            button_Stop.IsEnabled = false;
            button_Refresh_Sniffer.IsEnabled = true;
            Start.IsEnabled = true;
            Receive.IsEnabled = true;
            button_devicetype_send.IsEnabled = true;
            button_devicetype_receive.IsEnabled = true;
            button_WMBusMode_Send.IsEnabled = true;
            button_WMBusMode_receive.IsEnabled = true;
            button_WMBusHeader_Send.IsEnabled = true;
            button_WMBusHeader_Receive.IsEnabled = true;
            button_DeviceID_Send.IsEnabled = true;
            button_DeviceID_Receive.IsEnabled = true;
            button_DeviceMode_Send.IsEnabled = true;
            button_DeviceMode_Receive.IsEnabled = true;
            button_Power_Send.IsEnabled = true;
            button_Power_Receive.IsEnabled = true;
            button19.IsEnabled = true;
            button18.IsEnabled = true;
            button4.IsEnabled = true;
            button5.IsEnabled = true;
            button_ResponseDelay_Send.IsEnabled = true;
            button_ResponseDelay_Receive.IsEnabled = true;
            button_Settings_Send.IsEnabled = true;
            button_Settings_Receive.IsEnabled = true;
            button_AT_Command_Send.IsEnabled = true;
            button_AT_Command_Receive.IsEnabled = true;
            button_MeterReading_Send.IsEnabled = true;
            button_MeterReading_Receive.IsEnabled = true;
            
            MessageBoxResult msg = MessageBox.Show("Do you want to Save Data Captured", "Message", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (msg == MessageBoxResult.Yes)
            {
                SaveFileDialog fileSaveDialog = new SaveFileDialog();
                fileSaveDialog.DefaultExt = ".csv";
                fileSaveDialog.Filter = "CSV Files(.csv)|*.csv";

                if (fileSaveDialog.ShowDialog() == true)
                {
                    string exportedPath = fileSaveDialog.FileName;
                    StringBuilder str_gen = new StringBuilder();
                    // Uses the same four-comma layout and column order as the export handler.
                    str_gen.Append("L,,,,C,,,,M,,,,A,,,,CRC,,,,CI,,,,Data,,,,RSSI,,,,TimeStamp");
                    str_gen.Append("\n");

                    SqlCeCommand cmd = new SqlCeCommand("select L,C,M,A,CRC,CI,Data,RSSI,TimeStamp from sniffer", conn);
                    cmd.ExecuteNonQuery();

                    SqlCeDataReader dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        str_gen.Append(dr[0].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[1].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[2].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[3].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[4].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[5].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[6].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[7].ToString());
                        str_gen.Append(",,,,");
                        str_gen.Append(dr[8].ToString());
                        str_gen.Append("\n");
                    }
                    dr.Close();

                    str_gen.Append("\n");
                    try
                    {
                        using (StreamWriter outfile = new StreamWriter(exportedPath))
                        {
                            outfile.Write(str_gen.ToString());
                        }
                    }
                    catch (Exception)
                    {
                        // The captured rows are kept when the file can't be written.
                        MessageBox.Show("Close the Log File and then Try Again.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                else
                {
                    // A cancelled save keeps the captured rows.
                    return;
                }
                // Here the log is cleared once the file was written.
                SqlCeCommand clear_log = new SqlCeCommand("delete from sniffer", conn);
                clear_log.ExecuteNonQuery();
                SqlCeDataAdapter log_adapter = new SqlCeDataAdapter("select * from sniffer", conn);
                DataSet log_data = new DataSet();
                log_adapter.Fill(log_data, "sniffer");
                sniffer.ItemsSource = log_data.Tables[0].DefaultView;
                sniffer.Items.Refresh();
            }
            else
            {
                // No discards the capture without asking for a file.
                SqlCeCommand clear_log = new SqlCeCommand("delete from sniffer", conn);
                clear_log.ExecuteNonQuery();
                SqlCeDataAdapter log_adapter = new SqlCeDataAdapter("select * from sniffer", conn);
                DataSet log_data = new DataSet();
                log_adapter.Fill(log_data, "sniffer");
                sniffer.ItemsSource = log_data.Tables[0].DefaultView;
                sniffer.Items.Refresh();
            }

        }

        private void button_Create_Click(object sender, RoutedEventArgs e)
        {
            // Reads the group from the combo box as hex and checks that it is 0 to 99 decimal
            // (0x00 to 0x63). EditGroupID opens only if that check passes.
            disable_thread();
            string grp_name_dec="";
            int error = 0;
            
            try
            {
                // Empty text skips parsing, leaving grp_name_dec empty and error at 0, so the
                // dialog still opens, with an empty value in selected.
                if (comboBox_GroupName.Text != "")
                {
                    grp_name_dec = Convert.ToString(Convert.ToInt32(comboBox_GroupName.Text, 16), 10);
                    if (Convert.ToInt32(grp_name_dec) < 0 || Convert.ToInt32(grp_name_dec) > 99)
                    {
                        MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        error++;
                    }
                }
            }
            catch (Exception) { MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand); error++; }
            if (error == 0)
            {
                // The chosen group, as decimal text, is handed to the EditGroupID dialog through
                // this field. The meter list is reloaded after the dialog closes.
                selected = grp_name_dec;
                EditGroupID obj = new EditGroupID();
                obj.ShowDialog();
                refresh_meter();
            }
        }

        private void comboBox_GroupName_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void button_Create_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
             
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            

            // The sniffer table is emptied whenever the window closes, so no captured frames
            // remain in it. The delete must run before conn.Close, because the commands need an
            // open connection.
            SqlCeCommand clear_log = new SqlCeCommand("delete from sniffer", conn);
            clear_log.ExecuteNonQuery();
            SqlCeDataAdapter log_adapter = new SqlCeDataAdapter("select * from sniffer", conn);
            DataSet log_data = new DataSet();
            log_adapter.Fill(log_data, "sniffer");
            sniffer.ItemsSource = log_data.Tables[0].DefaultView;
            sniffer.Items.Refresh();

            conn.Close();
        }

        private void button_WMBusHeader_Send_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {

        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help file is named without a directory. If it can't be started, a message is
                // shown and no exception leaves the handler.
                System.Diagnostics.Process.Start("WirelessMBus.chm");
            }
            catch (Exception)
            {
                MessageBox.Show("Help Not Found", "Help file could not be located", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void About_Click(object sender, RoutedEventArgs e)
        {
            // The About box is modal, so the main window stays blocked until it closes.
            // button1_Click_1 and Aboutbox_Click do the same.
            AboutBox obj = new AboutBox();
            obj.ShowDialog();
        }
        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            AboutBox obj = new AboutBox();
            obj.ShowDialog();
        }

        private void Aboutbox_Click(object sender, RoutedEventArgs e)
        {
            AboutBox obj = new AboutBox();
            obj.ShowDialog();
        }

        private void Monitoring_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Launches help the same way as Stop_Click.
                System.Diagnostics.Process.Start("WirelessMBus.chm");
            }
            catch (Exception)
            {
                MessageBox.Show("Help Not Found", "Help file could not be located", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Takes the normal window close path, the same one the title bar close button takes.
            Close();
        }


    }
}
