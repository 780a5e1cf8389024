/*
 * Shows the stored readings for the meter in MainWindow.Meter_IDDetails and exports them to a CSV
 * file. Both the grid query and the export query run on the shared MainWindow.conn with the meter
 * ID bound as a parameter. The export builds the whole file in memory and writes it in one step
 * after the reader is closed.
 */
using System;
using System.Text;

namespace WirelessMBusGUI {
    
    
    /// <summary>
    /// Meter_Details
    /// </summary>
    public partial class Meter_Details : System.Windows.Window {
        
        /// <summary>
        /// Meter_Details
        /// </summary>
        public Meter_Details() {
            this.InitializeComponent();
            
            // The adapter's Fill opens the shared connection if it is closed and restores its
            // state afterwards; the grid is bound to a view of the first table filled.
            System.Data.SqlServerCe.SqlCeDataAdapter da = new System.Data.SqlServerCe.SqlCeDataAdapter("select * from Meter_Details where MeterID=@MeterID", MainWindow.conn);
            da.SelectCommand.Parameters.AddWithValue("@MeterID", MainWindow.Meter_IDDetails.ToString());
            System.Data.DataSet ds = new System.Data.DataSet();
            da.Fill(ds, "Meter_Details");
            Meter_Details_DataGrid.ItemsSource = ds.Tables[0].DefaultView;
            Meter_Details_DataGrid.Items.Refresh();
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV Files(.csv)|*.csv";
            if (dlg.ShowDialog() == true)
            {
                string filepath = dlg.FileName;
                StringBuilder sb = new StringBuilder();
                // Every value is followed by four commas, so each field is padded with three empty
                // columns in the file.
                sb.Append("MeterID,,,,Meter Type,,,,Last Reading,,,,Group ID,,,,TimeStamp,,,,Status");
                sb.Append("\n");
                System.Data.SqlServerCe.SqlCeCommand sqlcmd = new System.Data.SqlServerCe.SqlCeCommand("select MeterID,MeterType,Reading,GroupID,TimeStamp,Status from Meter_Details where MeterID=@MeterID", MainWindow.conn);
                sqlcmd.Parameters.AddWithValue("@MeterID", MainWindow.Meter_IDDetails.ToString());
                sqlcmd.ExecuteNonQuery();
                System.Data.SqlServerCe.SqlCeDataReader sqldata;
                // Unlike the adapter above, ExecuteReader needs MainWindow.conn to be open
                // already.
                sqldata = sqlcmd.ExecuteReader();
                while (sqldata.Read())
                {
                    sb.Append(sqldata[0].ToString());
                    sb.Append(",,,,");
                    sb.Append(sqldata[1].ToString());
                    sb.Append(",,,,");
                    sb.Append(sqldata[2].ToString());
                    sb.Append(",,,,");
                    sb.Append(sqldata[3].ToString());
                    sb.Append(",,,,");
                    sb.Append(sqldata[4].ToString());
                    sb.Append(",,,,");
                    sb.Append(sqldata[5].ToString());
                    sb.Append("\n");
                }
                // The reader is closed before the file is written, so the shared connection is
                // free again even if the write fails.
                sqldata.Close();
                sb.Append("\n");
                try
                {
                    // Any failure to create or write the file, such as it being open elsewhere,
                    // only shows the message and leaves no partial export.
                    using (var sw = new System.IO.StreamWriter(filepath))
                        {
                            sw.Write(sb.ToString());
                        }
                } catch (Exception) {
                        System.Windows.MessageBox.Show("Close the Log File and then Try Again.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }
    }
}
