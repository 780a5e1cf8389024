using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Data.SqlServerCe;
using System.Timers;
using System.Threading;
using System.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Windows.Media.Animation;

namespace WirelessMBusGUI
{
    // Constructs the interface for the both WMBUSAPI_Global and WMBUSAPI_IndividualControl. Allows for connecting, disconnecting, and configuration changes.
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// This is shared by all windows through the static field. It is opened in the constructor,
        /// so it is only usable after a MainWindow has been created.
        /// </summary>
        public static SqlCeConnection conn;

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so its handlers can touch controls
        /// directly.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer(); // For responsing something after some time
        private KeyConverter converter = new KeyConverter(); //conversion for the keystring to the wanted letters/numbers
        private Stopwatch stop = new Stopwatch(); // Timer for both test_prints and connecting , this can be changed if more functionality is needed.
        private bool track_flag = true; // For sniffer to track if the change in the functionality cancelled the sniff. Needs to resume sniffing after that.

        // string to store selected meter id on Edit selected meter
        public static string Meter_Edit_ID;

        // string to store selected meter's group id on Edit selected meter
        public static string Meter_Edit_Group_ID;

        // string to store selected meter's device type to pass when editing the selected meter
        public static string Meter_Edit_DeviceType;

        // string to store selected meter's encryption key to pass when editing the selected meter
        public static string Meter_Edit_EncryptionKey;

        // string to store selected meter's key type to pass when editing the selected meter
        public static string Meter_Edit_KeyType;

        // string to store selected meter's sequence number to pass when editing the selected meter
        public static string Meter_Edit_SequenceNum;

        // string to store selected meter's id when adding Individual Meter 
        public static string Meter_IDDetails;

        // Used for storing the selected item on the combobox.
        public static ComboBoxItem selectedItem;

        private int flag_preamble;
        private int flag_send_all;
        private int flag_device;

        private Thread thread; // Thread for monitoring
        private bool IsRunning; // Flag for the monitoring thread
        private bool monitor_IsRunning; // Flag for another monitoring thread

        private Thread monitor_thread; // Thread to monitor Active Online and Active offline

        public MainWindow()
        {
            InitializeComponent();
            
            try
            {
                // For the directory for the database file; it will be located somewhere in C:\\Users\\***\\AppData\\Roaming\\Wireless_M_Bus.sdf path
                string dir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Wireless_M_Bus.sdf");
                // For the database connection that make a connection to the database file and login-password for database.
                string my_conn = String.Format("Data Source='{0}';Password=YOUR_DATABASE_PASSWORD;", dir);
                // The path is wrapped in single quotes so a profile folder containing spaces or
                // semicolons stays one Data Source value.
                conn = new SqlCeConnection(my_conn);
                // On the first start the database file is created and its tables are made from the
                // script beside the program, one statement per command.
                if (!System.IO.File.Exists(dir))
                {
                    new SqlCeEngine(my_conn).CreateDatabase();
                    conn.Open();
                    string script = System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Wireless_M_Bus.sql"));
                    foreach (string statement in script.Split(';'))
                    {
                        if (statement.Trim() != "")
                        {
                            new SqlCeCommand(statement, conn).ExecuteNonQuery();
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception err)
            {
                System.Windows.MessageBox.Show(err.ToString());
            }
            // The connection is opened once here and kept in the static field for the window's
            // lifetime; handlers such as the edit button build their data adapters on it without
            // opening it again.
            conn.Open();
        }
        // Function for searching the visual elements of the element
        private DependencyObject FindVisualElement(DependencyObject o, Type type)
        {
            DependencyObject tbox = o;
            DependencyObject item = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(tbox); i++)
            {
                // The recursive call returns either a matching descendant or the child itself, so
                // the test below covers the child and its whole subtree.
                item = FindVisualElement(VisualTreeHelper.GetChild(tbox, i), type);
                if (item.GetType() == type)
                {
                    tbox = item;
                    break;
                }
            }
            return tbox;
        }

        // This function disables the monitoring thread when called.
        private void disable_thread()
        {
            // Only the flag is cleared. The monitoring thread is neither aborted nor joined here.
            // The buttons are swapped so auto-refresh can be started again.
            monitor_IsRunning = false;
            this.bAutorefresh.IsEnabled = true;
            this.bStopRefresh.IsEnabled = false;
        }

        // Changes if another tabs are selected.
        private void tabControl1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        // Edit the selected meters' entry.
        private void button4_Click(object sender, RoutedEventArgs e)
        {
            // Monitoring is switched off before the module is queried and the edit dialog is
            // opened.
            disable_thread();

            string OnlineStatusDRow = "";
    
            {
                uint ret;
                byte[] capability_buf = new byte[64];
                // A zero result means the module answered the capability query. Any other value
                // disconnects instead of editing, and the buffer contents are not used here.
                ret = WMBusSDKInterface.WMBUSAPI_GetCapability(capability_buf);
                if (ret == 0)
                {
                    //store the selected rows in the DS
                    int selected_row = datagrid_meters.SelectedIndex;
                    if (selected_row != -1)
                    {
                        DataRow MyRow = ((DataRowView)datagrid_meters.SelectedItem).Row;

                        // Columns are read by position: 0 is the meter id, 1 the device type, 3
                        // the group id and 5 the online status. Reordering the columns of tab1
                        // changes what lands in these fields.
                        Meter_Edit_ID = MyRow.ItemArray[0].ToString();     //meter_id
                        Meter_Edit_Group_ID = MyRow.ItemArray[3].ToString(); //group_id
                        Meter_Edit_DeviceType = MyRow.ItemArray[1].ToString(); //DeviceType
                        OnlineStatusDRow = MyRow.ItemArray[5].ToString(); //onlinestatus
                        // The comparison is exact and case-sensitive, so any status text other
                        // than "Online" blocks editing.
                        if (OnlineStatusDRow == "Online")
                        {
                            // The selected meter's values go through the static Meter_Edit_*
                            // fields, so they are assigned before the dialog is created.
                            // ShowDialog blocks this handler until the dialog closes.
                            EditMeter myWin = new EditMeter();
                            myWin.ShowDialog();
                            refresh_meter();
                        }
                        else
                        {
                            MessageBox.Show("Meter must be Online before Editing", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }          	
                    }
                    else
                    {
                        MessageBox.Show("Select Meter Row to Edit", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    disconnect();
                }
            }
        }

        #region Edit Menu Visual Change
        private void menu1_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        // Changes the color of the foreground for the Menu items
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first TextBlock found in each element is recoloured. Any later TextBlocks
            // keep their styled foreground.
            DependencyObject obj = FindVisualElement(File_Menu, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.Black;
            }

            obj = FindVisualElement(Edit_Menu, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.Black;
            }
        }

        #region Most More Functions for Visual Change
        // others
        private void groupBoxDevicetype_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyObject obj = FindVisualElement(groupBoxDevicetype, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxEncryptionKey, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxotherSettings, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxSerialCommand, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxWakeupinterval, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxWMBusMode, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxDeviceID, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxDeviceMode, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxresponsedelay, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxWMBusHeader, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxPower, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxTime, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxMore, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxFrameFormat, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxRSSI, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }
            
        }
        private void groupBoxaddmeter_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyObject obj = FindVisualElement(groupBoxEditGroup, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxeditMeter, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }

            obj = FindVisualElement(groupBoxaddmeter, typeof(TextBlock));
            if (obj is TextBlock)
            {
                (obj as TextBlock).Foreground = Brushes.White;
            }
           
        }

        private void groupBoxPower_Loaded(object sender, RoutedEventArgs e)
        {
            
        }


        #endregion

        /// <summary>
        /// The signature fits EventHandler, as used by DispatcherTimer.Tick. Any nonzero capability
        /// result disconnects, and a zero result does nothing.
        /// </summary>
        private void test_connection(object sender, EventArgs args) // Check if connection can be made
        {
            uint ret;
            byte[] capability_buf = new byte[64];
            ret = WMBusSDKInterface.WMBUSAPI_GetCapability(capability_buf);

            if (ret != 0)
            {
                disconnect();
                return;
            }
        }
    }
}
