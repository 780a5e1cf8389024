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
            childTextBlock = FindVisualElement(groupBoxSerialCommand, typeof(TextBlock));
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
            byte[] buffer6 = new byte[20];
            // This call is used only to see whether the backend answers. buffer6 is then reused
            // for the calibration write, so bytes 0, 1, 18 and 19, which are not set below, keep
            // whatever this call left in them.
            res = WMBusSDKInterface.WMBUSAPI_GetWMBusMode(buffer6);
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
                        buffer6[2] = *(byteptr);           // Copies the 1st byte pointed by byteptr into buffer6[2] 
                        buffer6[3] = *(byteptr + 1);       // Copies the 2nd byte pointed by byteptr into buffer6[3] 
                        buffer6[4] = *(byteptr + 2);       // Copies the 3rd byte pointed by byteptr into buffer6[4] 
                        buffer6[5] = *(byteptr + 3);       // Copies the 4th byte pointed by byteptr into buffer6[5]
                    }
                    freq = Convert.ToSingle(tcentre_freq.Text);             // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&freq);                        // directing ptr to point to freq  
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();  // byteptr points to 1st byte of ptr     
                        buffer6[6] = *(byteptr);         // Copies the 1st byte pointed by byteptr into buffer6[6] 
                        buffer6[7] = *(byteptr + 1);     // Copies the 2nd byte pointed by byteptr into buffer6[7] 
                        buffer6[8] = *(byteptr + 2);     // Copies the 3rd byte pointed by byteptr into buffer6[8] 
                        buffer6[9] = *(byteptr + 3);     // Copies the 4th byte pointed by byteptr into buffer6[9] 
                    }
                    freq = Convert.ToSingle(tDataRate.Text);            // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&freq);                       // directing ptr to point to freq  
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();  // byteptr points to 1st byte of ptr     
                        buffer6[10] = *(byteptr);        // Copies the 1st byte pointed by byteptr into buffer6[10] 
                        buffer6[11] = *(byteptr + 1);    // Copies the 2nd byte pointed by byteptr into buffer6[11] 
                        buffer6[12] = *(byteptr + 2);    // Copies the 3rd byte pointed by byteptr into buffer6[12] 
                        buffer6[13] = *(byteptr + 3);    // Copies the 4th byte pointed by byteptr into buffer6[13] 
                    }

                    float freq0 = Convert.ToSingle(tCrystalfreq.Text);            // Converts to single of 32 bits
                    unsafe
                    {
                        ptr = (IntPtr)(&freq0);                       // directing ptr to point to freq 
                    }
                    unsafe
                    {
                        byte* byteptr = (byte*)ptr.ToPointer();  // byteptr points to 1st byte of ptr     
                        buffer6[14] = *(byteptr);        // Copies the 1st byte pointed by byteptr into buffer6[14] 
                        buffer6[15] = *(byteptr + 1);    // Copies the 2nd byte pointed by byteptr into buffer6[15] 
                        buffer6[16] = *(byteptr + 2);    // Copies the 3rd byte pointed by byteptr into buffer6[16] 
                        buffer6[17] = *(byteptr + 3);    // Copies the 4th byte pointed by byteptr into buffer6[17] 
                    }
                    // button_moreparam_receive_Click reads back the same offsets, so a change to
                    // the layout must be made in both places.
                    res = WMBusSDKInterface.WMBUSAPI_Set_TRX_CALIB_DATA(buffer6);   // API function to update Transceiver Communication chip which is connected to the Serial port with Calibration data obtained form the user input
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
            byte[] buffer6 = new byte[20];
            // The offsets match the send path. The third float goes to tDataRate and the fourth to
            // tCrystalfreq, although the text boxes are filled in a different order below.
            res = WMBusSDKInterface.WMBUSAPI_Get_TRX_CALIB_DATA(buffer6);
            if (res == 0)
            {
                float freq1;
                byte[] f1 = new byte[4];
                f1[0] = buffer6[2];
                f1[1] = buffer6[3];
                f1[2] = buffer6[4];
                f1[3] = buffer6[5];
                freq1 = ByteArrayToSingle(f1);

                float freq2;
                byte[] f2 = new byte[4];
                f2[0] = buffer6[6];
                f2[1] = buffer6[7];
                f2[2] = buffer6[8];
                f2[3] = buffer6[9];
                freq2 = ByteArrayToSingle(f2);

                float freq3;
                byte[] f3 = new byte[4];
                f3[0] = buffer6[10];
                f3[1] = buffer6[11];
                f3[2] = buffer6[12];
                f3[3] = buffer6[13];
                freq3 = ByteArrayToSingle(f3);

                float freq4;
                byte[] f4 = new byte[4];
                f4[0] = buffer6[14];
                f4[1] = buffer6[15];
                f4[2] = buffer6[16];
                f4[3] = buffer6[17];
                freq4 = ByteArrayToSingle(f4);

                // Setting Text raises TextChanged, so each value is validated as it is filled in.
                // It can pop an error, for example for a whole number above the limit or for more
                // than four decimals. flag_validation grows here but is reset by the next send.
                tfreq_deviation.Text = freq1.ToString();             // The freq deviation value obtained from the Transceiver chip is assigned to the Freq Deviation TextBox
                tcentre_freq.Text = freq2.ToString();                // The CenterFreq Offset value obtained from the Transceiver chip is assigned to the Center Freq Offset TextBox 
                tCrystalfreq.Text = freq4.ToString();                // The Crystal Freq value obtained from the Transceiver chip is assigned to the Crystal Freq TextBox 
                tDataRate.Text = freq3.ToString();                   // The Data Rate value obtained from the Transceiver chip is assigned to the DataRate TextBox  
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
