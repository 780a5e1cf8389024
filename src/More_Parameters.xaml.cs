using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WirelessMBusGUI
{
    /// <summary>
    /// This window allows the user to modify the RF Compensation parameters - Crystal Freq, 
    /// Data Rate, Center Frequency Offset and Frequency Deviation
    /// </summary>
    public partial class More_Parameters : Window
    {
        KeyConverter converter = new System.Windows.Input.KeyConverter();        // Used to check whether any key other than digits is pressed
        /// <summary>
        /// Counts failed checks, and zero means every field passed. The TextChanged handlers add to
        /// it without resetting, so only the value right after validation_check is meaningful.
        /// </summary>
        int flag_validation = 0;
        /// <summary>
        /// Constructor
        /// </summary>
        public More_Parameters()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This function searches the visual tree below the given element for an element of the given type
        /// </summary>
        /// <param name="o"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private DependencyObject FindVisualElement(DependencyObject o, Type type)
        {
            // Searches depth-first and returns the first descendant of the given type, or o itself
            // when none matches, so callers must check the type of the result.
            DependencyObject obj = o;
            DependencyObject child = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                child = FindVisualElement(VisualTreeHelper.GetChild(obj, i), type);
                if (child.GetType() == type) { obj = child; break; }
            }
            return obj;
        }

        /// <summary>
        /// This function sets the header text of the groupbox to white
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void groupBoxSerialCommand_Loaded(object sender, RoutedEventArgs e)
        {
            // The first TextBlock found in the GroupBox's visual tree is treated as the header
            // text. The is-check covers the fallback where the GroupBox itself comes back.
            DependencyObject childTextBlock = FindVisualElement(groupBoxSerialCommand, typeof(TextBlock));
            if (childTextBlock is TextBlock)
                (childTextBlock as TextBlock).Foreground = System.Windows.Media.Brushes.White;
        }

        /// <summary>
        /// Resets the count, then runs all four checks so that each failing field shows its own
        /// message before the send is refused.
        /// </summary>
        private void validation_check()
        {
            flag_validation = 0;
            valid_freq_dev();
            valid_center_freq();
            valid_data_rate();
            valid_crystal_freq();
        }

        /// <summary>
        /// This function updates the Transceiver Communication chip which is connected to the Serial port 
        /// with the new RF Compensation parameters - Crystal Freq, Data Rate, 
        /// Center Frequency Offset and Frequency Deviation - entered into the user input corresponding text boxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_moreparam_send_Click(object sender, RoutedEventArgs e)
        {
            uint res = 0;
            byte[] calibration_data = new byte[20];
            // This call is used only to see whether the backend answers. calibration_data is then
            // reused for the calibration write, so bytes 0, 1, 18 and 19, which are not set below,
            // keep whatever this call left in them.
            res = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(calibration_data);
            if (res == 0)                        // res should be 0 only when there is an connection between GUI and Backend  
            {
                validation_check();             //Validation whether text boxes empty and whether user entered a valid input for the text boxes  
                if (flag_validation == 0)
                {
                    IntPtr ptr;                                  // ptr can point to any IntPtr like & array_ptr etc.               
                    // Each value goes out as a 4-byte float in the machine's byte order, which is
                    // little-endian on x86 and x64, so 1.5 becomes 00 00 C0 3F. The deviation sits
                    // at bytes 2 to 5, the center offset at 6 to 9, the data rate at 10 to 13 and
                    // the crystal frequency at 14 to 17.
                    float freq = Convert.ToSingle(tfreq_deviation.Text);   // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&freq);                   // directing ptr to point to freq   
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();      // byteptr points to 1st byte of ptr   
                        calibration_data[2] = *(byteptr);           // Copies the 1st byte pointed by byteptr into calibration_data[2] 
                        calibration_data[3] = *(byteptr + 1);       // Copies the 2nd byte pointed by byteptr into calibration_data[3] 
                        calibration_data[4] = *(byteptr + 2);       // Copies the 3rd byte pointed by byteptr into calibration_data[4] 
                        calibration_data[5] = *(byteptr + 3);       // Copies the 4th byte pointed by byteptr into calibration_data[5]
                    }
                    freq = Convert.ToSingle(tcentre_freq.Text);             // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&freq);                        // directing ptr to point to freq  
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();  // byteptr points to 1st byte of ptr     
                        calibration_data[6] = *(byteptr);         // Copies the 1st byte pointed by byteptr into calibration_data[6] 
                        calibration_data[7] = *(byteptr + 1);     // Copies the 2nd byte pointed by byteptr into calibration_data[7] 
                        calibration_data[8] = *(byteptr + 2);     // Copies the 3rd byte pointed by byteptr into calibration_data[8] 
                        calibration_data[9] = *(byteptr + 3);     // Copies the 4th byte pointed by byteptr into calibration_data[9] 
                    }
                    freq = Convert.ToSingle(tDataRate.Text);            // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&freq);                       // directing ptr to point to freq  
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();  // byteptr points to 1st byte of ptr     
                        calibration_data[10] = *(byteptr);        // Copies the 1st byte pointed by byteptr into calibration_data[10] 
                        calibration_data[11] = *(byteptr + 1);    // Copies the 2nd byte pointed by byteptr into calibration_data[11] 
                        calibration_data[12] = *(byteptr + 2);    // Copies the 3rd byte pointed by byteptr into calibration_data[12] 
                        calibration_data[13] = *(byteptr + 3);    // Copies the 4th byte pointed by byteptr into calibration_data[13] 
                    }

                    float crystal_freq = Convert.ToSingle(tCrystalfreq.Text);            // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&crystal_freq);                       // directing ptr to point to freq 
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();  // byteptr points to 1st byte of ptr     
                        calibration_data[14] = *(byteptr);        // Copies the 1st byte pointed by byteptr into calibration_data[14] 
                        calibration_data[15] = *(byteptr + 1);    // Copies the 2nd byte pointed by byteptr into calibration_data[15] 
                        calibration_data[16] = *(byteptr + 2);    // Copies the 3rd byte pointed by byteptr into calibration_data[16] 
                        calibration_data[17] = *(byteptr + 3);    // Copies the 4th byte pointed by byteptr into calibration_data[17] 
                    }
                    // button_moreparam_receive_Click reads back the same offsets, so a change to
                    // the layout must be made in both places.
                    res = WMBusSDKInterface.WMBUSAPI_Set_TRX_CALIB_DATA(calibration_data);   // API function to update Transceiver Communication chip which is connected to the Serial port with Calibration data obtained form the user input
                    if (res != 0)
                        MessageBox.Show("Unable to Send RF Compensation Parameters.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show("Enter Valid values for all RF Compensation Parameters.","Error", MessageBoxButton.OK,MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// This function is used to convert a given byte array into a Single data type
        /// </summary> 
        /// <param name="buffer"></param>
        /// <returns></returns>
        private unsafe Single ByteArrayToSingle(byte[] buffer)
        {
            // buffer must hold at least 4 bytes. The first four are read in the machine's byte
            // order, matching how the send path wrote them.
            fixed (byte* ptr = buffer) // fix 'buffer' so it doesn't move while we're using it
            {
                return *((float*)ptr);
            }
        }
        /// <summary>
        /// This function updates the RF compensation parameters - Crystal Freq, 
        /// Data Rate, Center Frequency Offset and Frequency Deviation in the user input corresponding 
        /// text boxes with the values obtained from the Transceiver Chip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_moreparam_receive_Click(object sender, RoutedEventArgs e)
        {
            uint res = 0;
            byte[] calibration_data = new byte[20];
            // The offsets match the send path. The third float goes to tDataRate and the fourth to
            // tCrystalfreq, although the text boxes are filled in a different order below.
            res = WMBusSDKInterface.WMBUSAPI_Get_TRX_CALIB_DATA(calibration_data);
            if (res == 0)
            {
                float freq_deviation;
                byte[] deviation_bytes = new byte[4];
                deviation_bytes[0] = calibration_data[2];
                deviation_bytes[1] = calibration_data[3];
                deviation_bytes[2] = calibration_data[4];
                deviation_bytes[3] = calibration_data[5];
                freq_deviation = ByteArrayToSingle(deviation_bytes);

                float centre_offset;
                byte[] centre_offset_bytes = new byte[4];
                centre_offset_bytes[0] = calibration_data[6];
                centre_offset_bytes[1] = calibration_data[7];
                centre_offset_bytes[2] = calibration_data[8];
                centre_offset_bytes[3] = calibration_data[9];
                centre_offset = ByteArrayToSingle(centre_offset_bytes);

                float data_rate;
                byte[] data_rate_bytes = new byte[4];
                data_rate_bytes[0] = calibration_data[10];
                data_rate_bytes[1] = calibration_data[11];
                data_rate_bytes[2] = calibration_data[12];
                data_rate_bytes[3] = calibration_data[13];
                data_rate = ByteArrayToSingle(data_rate_bytes);

                float crystal_freq;
                byte[] crystal_bytes = new byte[4];
                crystal_bytes[0] = calibration_data[14];
                crystal_bytes[1] = calibration_data[15];
                crystal_bytes[2] = calibration_data[16];
                crystal_bytes[3] = calibration_data[17];
                crystal_freq = ByteArrayToSingle(crystal_bytes);

                // Setting Text raises TextChanged, so each value is validated as it is filled in.
                // It can pop an error, for example for a whole number above the limit or for more
                // than four decimals. flag_validation grows here but is reset by the next send.
                tfreq_deviation.Text = freq_deviation.ToString();             // The freq deviation value obtained from the Transceiver chip is assigned to the Freq Deviation TextBox
                tcentre_freq.Text = centre_offset.ToString();                // The CenterFreq Offset value obtained from the Transceiver chip is assigned to the Center Freq Offset TextBox 
                tCrystalfreq.Text = crystal_freq.ToString();                // The Crystal Freq value obtained from the Transceiver chip is assigned to the Crystal Freq TextBox 
                tDataRate.Text = data_rate.ToString();                   // The Data Rate value obtained from the Transceiver chip is assigned to the DataRate TextBox  
            }
        }

        /// <summary>
        /// KeyConverter gives the digit keys the names "0" to "9" and the letter keys one-letter
        /// names, so letters are blocked. Keys with longer names, such as OemPeriod, Back and the
        /// NumPad keys, pass through. Pasted text bypasses KeyDown, so the TextChanged validators
        /// still see it. The same rule holds for the other three handlers.
        /// </summary>
        private void tfreq_deviation_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks any key with a single-character name that is not a digit in the Freq Deviation text box
            string key = converter.ConvertToString(e.Key);
            if ((key != null) && key.Length == 1) { e.Handled = !Char.IsDigit(key[0]); }
        }

        private void tcentre_freq_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks any key with a single-character name that is not a digit in the Center freq Offset text box
            string key = converter.ConvertToString(e.Key);
            if ((key != null) && key.Length == 1) { e.Handled = !Char.IsDigit(key[0]); }
        }

        private void tDataRate_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks any key with a single-character name that is not a digit in the Data Rate text box
            string key = converter.ConvertToString(e.Key);
            if ((key != null) && key.Length == 1) { e.Handled = !Char.IsDigit(key[0]); }
        }

        private void tCrystalfreq_KeyDown(object sender, KeyEventArgs e)
        {
            // Blocks any key with a single-character name that is not a digit in the Crystal Freq text box
            string key = converter.ConvertToString(e.Key);
            if ((key != null) && key.Length == 1) { e.Handled = !Char.IsDigit(key[0]); }
        }

        /// <summary>
        /// A leading '.' is rejected. More than four digits after the first '.' is rejected, and so
        /// is text with a '.' that is no number. Text without a '.' must parse as an Int32 no
        /// greater than 50000, and 50000 itself passes. The range limit is applied only when there
        /// is no '.'. For example, ".5", "1.23456", "1.2.3" and "50001" fail, while "1.2" passes.
        /// </summary>
        private void valid_freq_dev()
        {
            string test = tfreq_deviation.Text;
            String Decimal = "";
            int index = -1;
            index = test.IndexOf('.');
            if ((index != 0) && (index != -1))
            {
                Decimal = test.Substring(index + 1);
                if (Decimal.Length > 4)
                {
                    flag_validation++;
                    MessageBox.Show("Enter Value upto 4 Decimal Places","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                // Text with a '.' that is still no number, such as a second '.', is counted
                // without a message.
                try
                {
                    Convert.ToSingle(test);
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
            if (index == 0)
            {
                flag_validation++;
                MessageBox.Show("Enter Valid Value for Frequency Deviation","Error",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            if (index == -1)
            {
                try
                {
                    // Empty text, non-numeric text or a value beyond the Int32 range throws here,
                    // and the failure is counted without a message.
                    if (Convert.ToInt32(tfreq_deviation.Text) > 50000)
                    {
                        flag_validation++;
                        MessageBox.Show("Frequency Deviation cannot exceed 50KHz","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                    }
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
        }

        /// <summary>
        /// This runs on every keystroke, so a message can appear in the middle of typing, such as
        /// when the fifth decimal is entered.
        /// </summary>
        private void tfreq_deviation_TextChanged(object sender, TextChangedEventArgs e)
        {
            valid_freq_dev();
        }
        /// <summary>
        /// Follows the same rules as valid_freq_dev, with a limit of 50000 for the center frequency
        /// offset.
        /// </summary>
        private void valid_center_freq()
        {
            string test = tcentre_freq.Text;
            String Decimal = "";
            int index = -1;
            index = test.IndexOf('.');
            if ((index != 0) && (index != -1))
            {
                Decimal = test.Substring(index + 1);
                if (Decimal.Length > 4)
                {
                    flag_validation++;
                    MessageBox.Show("Enter Value upto 4 Decimal Places","Error",MessageBoxButton.OK, MessageBoxImage.Error);
                }
                try
                {
                    Convert.ToSingle(test);
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
            if (index == 0)
            {
                flag_validation++;
                MessageBox.Show("Enter Valid Value for Center Frequency Offset","Error",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            if (index == -1)
            {
                try
                {
                    if (Convert.ToInt32(tcentre_freq.Text) > 50000)
                    {
                        flag_validation++;
                        MessageBox.Show("Center Frequency Offset cannot exceed 50KHz","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                    }
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }

        }

        private void tcentre_freq_TextChanged(object sender, TextChangedEventArgs e)
        {
            valid_center_freq();
        }

        /// <summary>
        /// Follows the same rules as valid_freq_dev, but the limit for whole numbers is 100000.
        /// </summary>
        private void valid_data_rate()
        {
            string test = tDataRate.Text;
            String Decimal = "";
            int index = -1;
            index = test.IndexOf('.');
            if ((index != 0) && (index != -1))
            {
                Decimal = test.Substring(index + 1);
                if (Decimal.Length > 4)
                {
                    flag_validation++;
                    MessageBox.Show("Enter Value upto 4 Decimal Places","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                try
                {
                    Convert.ToSingle(test);
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
            if (index == 0)
            {
                flag_validation++;
                MessageBox.Show("Enter Valid Value for Data Rate","Error",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            if (index == -1)
            {
                try
                {
                    if (Convert.ToInt32(tDataRate.Text) > 100000)
                    {
                        flag_validation++;
                        MessageBox.Show("Data Rate cannot exceed 100K chips/s","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                    }
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
        }
        private void tDataRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            valid_data_rate();
        }
        /// <summary>
        /// Follows the same rules as valid_freq_dev, with a limit of 50000 for the crystal
        /// frequency.
        /// </summary>
        private void valid_crystal_freq()
        {
            string test = tCrystalfreq.Text;
            String Decimal = "";
            int index = -1;
            index = test.IndexOf('.');
            if ((index != 0) && (index != -1))
            {
                Decimal = test.Substring(index + 1);
                if (Decimal.Length > 4)
                {
                    flag_validation++;
                    MessageBox.Show("Enter Value upto 4 Decimal Places","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                }
                try
                {
                    Convert.ToSingle(test);
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
            if (index == 0)
            {
                flag_validation++;
                MessageBox.Show("Enter Valid Value for Crystal Frequency","Error",MessageBoxButton.OK,MessageBoxImage.Error);
            }
            if (index == -1)
            {
                try
                {
                    if (Convert.ToInt32(tCrystalfreq.Text) > 50000)
                    {
                        flag_validation++;
                        MessageBox.Show("Crystal Frequency cannot exceed 50KHz","Error",MessageBoxButton.OK,MessageBoxImage.Error);
                    }
                }
                catch (Exception)
                {
                    flag_validation++;
                }
            }
        }

        private void tCrystalfreq_TextChanged(object sender, TextChangedEventArgs e)
        {
            valid_crystal_freq();
        }
    }
}
