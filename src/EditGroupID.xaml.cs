using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace WirelessMBusGUI
{
    /// <summary>
    /// Interaction logic for EditGroupID.xaml
    /// </summary>
    public partial class EditGroupID : Window
    {
        /// <summary>
        /// Opened in Window_Loaded, reused by button_Remove_Click and closed in Window_Closed, so
        /// it lives for the whole window.
        /// </summary>
        SqlCeConnection conn = null;    // connection for the Database
        string selected_content = "";
        string selected_meter = "";
        string selected_encryption = "";                              // encryption of the selected meter
        string selected_key_type = "";                                     // key of the selected meter
        string device_type = "";                                      // device type of the selected meter

        public EditGroupID()
        {
            InitializeComponent();
        }
        // Database Connection
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                // MainWindow.selected must hold a decimal group number, because it is passed
                // through Convert.ToInt32 to the group API calls below.
                selected_content = MainWindow.selected;
            }

            catch (Exception fault)
            {
                MessageBox.Show(fault.ToString(), "Message",MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            uint res = 0;
            byte[] group_attr = new byte[4];
            byte[] buffer;
            int member_count, block_count;
            ulong meter;
            string MeterType = "", LastReading = "", Time = "", status = "", MeterID = "";
            try
            {
                // The database file lives in the user's roaming application data folder.
                String Location = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Wireless_M_Bus.sdf");
                string connectionString = String.Format("Data Source='{0}';Password=YOUR_DATABASE_PASSWORD;", Location);
                conn = new SqlCeConnection(connectionString);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }
            try
            {
                conn.Open();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
                return;
            }
            try
            {
                res = WMBusSDKInterface.WMBUSAPI_GetGroupAttr(group_attr, Convert.ToInt32(selected_content));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
                return;
            }

            // To get the group members of the selected group and display them in the datagrid;
            // an empty group box leaves the list empty.
            if (res == 0 && selected_content != "")
            {
                // Byte 1 of the group attributes is the member count, and each member takes 8
                // bytes in buffer.
                member_count = group_attr[1];
                // block_count is the number of 61-byte blocks needed for member_count*8 bytes,
                // rounded up. For example, 7 members need 56 bytes, which is 1 block. 8 members
                // need 64 bytes, so 64/61+1 = 2 blocks. 16 members need 128 bytes, so 128/61+1 = 3
                // blocks.
                if ((member_count * 8) < 61)
                    block_count = 1;
                else
                {
                    block_count = (member_count * 8) / 61;
                    block_count += 1;
                }

                // The buffer holds all the blocks asked for, so any member count fits.
                buffer = new byte[block_count * 61];
                res = WMBusSDKInterface.WMBUSAPI_GetGroupMembers(buffer, Convert.ToInt32(selected_content), block_count);
                // table_temp is emptied first so the grid shows only this group.
                // button_Remove_Click later reads the ID from the row selected in the grid.
                SqlCeCommand cmd1 = new SqlCeCommand("delete from table_temp", conn);
                cmd1.ExecuteNonQuery();
                for (int j = 0; j < member_count; j++)
                {
                    // Each member is eight bytes, least significant first, so the bytes 78 56 34
                    // 12 00 00 00 00 give 0x12345678.
                    meter = 0;
                    meter |= buffer[(j * 8) + 7];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 6];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 5];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 4];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 3];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 2];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 1];
                    meter <<= 8;
                    meter |= buffer[(j * 8) + 0];
                    // A member with no row in tab1 is listed with its ID alone.
                    MeterID = meter.ToString("X");
                    MeterType = ""; LastReading = ""; Time = ""; status = "";
                    SqlCeCommand command1 = new SqlCeCommand("select MeterID,MeterType,LastReading,TimeStamp,Status from tab1 where MeterID=@MeterID", conn);
                    // The ID is looked up as uppercase hex without leading zeros, so 0x0A1B
                    // matches "A1B". tab1 must store IDs in that form.
                    command1.Parameters.AddWithValue("@MeterID", meter.ToString("X"));
                    command1.ExecuteNonQuery();
                    SqlCeDataReader dr = command1.ExecuteReader();
                    // If several rows match, the last one read is the one inserted.
                    while (dr.Read())
                    {
                        MeterID = dr[0].ToString();
                        MeterType = dr[1].ToString();
                        LastReading = dr[2].ToString();
                        Time = dr[3].ToString();
                        status = dr[4].ToString();
                    }
                    dr.Close();
                    SqlCeCommand command2 = new SqlCeCommand("insert into table_temp(MeterID,MeterType,LastReading,TimeStamp,Status)values(@MeterID,@MeterType,@LastReading,@TimeStamp,@Status)", conn);
                    command2.Parameters.AddWithValue("@MeterID", MeterID);
                    command2.Parameters.AddWithValue("@MeterType", MeterType);
                    command2.Parameters.AddWithValue("@LastReading", LastReading);
                    command2.Parameters.AddWithValue("@TimeStamp", Time);
                    command2.Parameters.AddWithValue("@Status", status);
                    command2.ExecuteNonQuery();
                }


                SqlCeDataAdapter da2 = new SqlCeDataAdapter("select * from table_temp", conn);
                DataSet ds = new DataSet();
                da2.Fill(ds, "table_temp");
                Edit_Group_DataGrid.ItemsSource = ds.Tables[0].DefaultView;
                Edit_Group_DataGrid.Items.Refresh();
            }
        }
        private void button_Remove_Click(object sender, RoutedEventArgs e)
        {
            byte[] meter_record = new byte[62];
            byte[] edited_record = new byte[62];
            uint res = 0;
            // Nothing read for an earlier click is written for this one.
            device_type = "";
            selected_key_type = "";
            // SelectedIndex is -1 when no row is selected.
            int i = Edit_Group_DataGrid.SelectedIndex;
            if (i == -1)
            {
                MessageBox.Show("Select Meter Row to Edit","Message",MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            try
            {
                // The ID is read from the row the grid shows as selected, whatever its sort.
                selected_meter = ((DataRowView)Edit_Group_DataGrid.SelectedItem).Row.ItemArray[0].ToString();
                meter_record[0] = 3;           // select the meter
                String meter_dec = "";
                // The hex ID is parsed to a number by way of a decimal string, so "1A2B" becomes
                // 6699.
                meter_dec = Convert.ToString(Convert.ToInt64(selected_meter, 16), 10);
                long request_id = Convert.ToInt64(meter_dec);
                // Bytes 2 to 9 take the ID least significant first, which is the inverse of the
                // decoding in Window_Loaded.
                meter_record[2] = (byte)request_id;
                request_id >>= 8;
                meter_record[3] = (byte)request_id;
                request_id >>= 8;
                meter_record[4] = (byte)request_id;
                request_id >>= 8;
                meter_record[5] = (byte)request_id;
                request_id >>= 8;
                meter_record[6] = (byte)request_id;
                request_id >>= 8;
                meter_record[7] = (byte)request_id;
                request_id >>= 8;
                meter_record[8] = (byte)request_id;
                request_id >>= 8;
                meter_record[9] = (byte)request_id;
                res = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(meter_record);
                meter_record[0] = 0;           // read its attributes back
                // The meter's attributes are read back into meter_record. On success, byte 10,
                // bytes 11 to 26 and byte 27 are reused for the write below.
                res = WMBusSDKInterface.WMBUSAPI_ReadAttriAddUpdateMeter(meter_record);
                if (res == 0)
                {
                    device_type = meter_record[10].ToString();
                    selected_key_type = meter_record[27].ToString();
                    System.Numerics.BigInteger encryption = 0;
                    encryption |= meter_record[26];
                    encryption <<= 8;
                    encryption |= meter_record[25];
                    encryption <<= 8;
                    encryption |= meter_record[24];
                    encryption <<= 8;
                    encryption |= meter_record[23];
                    encryption <<= 8;
                    encryption |= meter_record[22];
                    encryption <<= 8;
                    encryption |= meter_record[21];
                    encryption <<= 8;
                    encryption |= meter_record[20];
                    encryption <<= 8;
                    encryption |= meter_record[19];
                    encryption <<= 8;
                    encryption |= meter_record[18];
                    encryption <<= 8;
                    encryption |= meter_record[17];
                    encryption <<= 8;
                    encryption |= meter_record[16];
                    encryption <<= 8;
                    encryption |= meter_record[15];
                    encryption <<= 8;
                    encryption |= meter_record[14];
                    encryption <<= 8;
                    encryption |= meter_record[13];
                    encryption <<= 8;
                    encryption |= meter_record[12];
                    encryption <<= 8;
                    encryption |= meter_record[11];
                    selected_encryption = encryption.ToString();
                }

                // This write must come after the read so that bytes 11 to 26 of meter_record hold
                // this meter's values. Byte 1 is written as 0, bytes 2 to 9 are rebuilt from the
                // ID, and bytes 10 to 27 come from the read.
                edited_record[0] = 2;           // save
                edited_record[1] = 0;
                long record_id = Convert.ToInt64(meter_dec);
                edited_record[2] = (byte)record_id;
                record_id >>= 8;
                edited_record[3] = (byte)record_id;
                record_id >>= 8;
                edited_record[4] = (byte)record_id;
                record_id >>= 8;
                edited_record[5] = (byte)record_id;
                record_id >>= 8;
                edited_record[6] = (byte)record_id;
                record_id >>= 8;
                edited_record[7] = (byte)record_id;
                record_id >>= 8;
                edited_record[8] = (byte)record_id;
                record_id >>= 8;
                edited_record[9] = (byte)record_id;
                // If device_type is still empty because this click's read failed, Convert.ToInt32
                // throws and the catch below ends the click without writing.
                edited_record[10] = (byte)Convert.ToInt32(device_type);
                // Bytes 11 to 26 are copied unchanged.
                for (int i1 = 11; i1 <= 26; i1++)
                    edited_record[i1] = meter_record[i1];
                edited_record[27] = (byte)Convert.ToInt32(selected_key_type);
                res = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(edited_record);
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to Remove Meter from Group", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            

        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // Closes the connection opened in Window_Loaded.
            conn.Close();
        }

    }
}
