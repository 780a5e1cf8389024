/*
 * Shows and edits one meter's settings in a 64-byte parameter buffer that is exchanged with
 * WMBusSDKInterface. The constructor writes the meter ID from MainWindow.Meter_Edit_ID into the
 * buffer, calls AddUpdateMeter and then ReadAttriAddUpdateMeter, and fills the form from the bytes
 * that come back. The save handler first checks the connection with GetCapability, then packs
 * meter ID, group, device type, a zero-padded 16-byte key and key type into the same byte
 * positions and calls AddUpdateMeter. Helper methods map between combo box indexes and device-type
 * hex strings, and key handlers drop letters and punctuation in the hex fields.
 */
using System;

namespace WirelessMBusGUI {
    
    
    /// <summary>
    /// EditMeter
    /// </summary>
    public partial class EditMeter : System.Windows.Window {
        /// <summary>
        /// Shared by both KeyDown handlers to turn the pressed Key into the string they compare
        /// against.
        /// </summary>
        System.Windows.Input.KeyConverter converter = new System.Windows.Input.KeyConverter();

        /// <summary>
        /// EditMeter
        /// </summary>
        public EditMeter() {
            // The form is loaded in two SDK calls that share one buffer: the first sends the meter
            // ID, and the second reads back the stored attributes into that same buffer before the
            // controls are filled from it.
            this.InitializeComponent();
            string ppath=null,cs=null;
            // An exception while building the connection string or the connection object is only
            // shown in a message box, and the constructor goes on to the SDK calls.
            try {
                //sql connection string
                ppath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Wireless_M_Bus.sdf");
                cs = string.Format("Data Source='{0}';Password=<database-password>;", ppath);
                new System.Data.SqlServerCe.SqlCeConnection(cs);
            } catch (Exception ex) {
                System.Windows.MessageBox.Show(ex.ToString());
            }
            #region AddUpdateMeter
            // Buffer layout used here and in the save handler: byte 0 is set before each SDK call,
            // byte 1 is the group, bytes 2 to 9 the meter ID, byte 10 the device type, bytes 11 to
            // 26 the key and byte 27 the key type.
            uint flag = 0;
            byte[] para=new byte[64];
            // Byte 0 is set to 3 for the AddUpdateMeter call and set again to 0 before the
            // read-back call.
            para[0] = 3;
            string meter = "";
            // The ID text is parsed as hex and turned into a decimal string, which is then parsed
            // back to a long, so the value is unchanged: "12345678" gives 305419896.
            meter = System.Convert.ToString(System.Convert.ToInt64(MainWindow.Meter_Edit_ID.ToString(), 16), 10);
            
            long meter_number = System.Convert.ToInt64(meter);

            // The ID is stored least significant byte first: 0x12345678 gives para[2]=0x78,
            // para[3]=0x56, para[4]=0x34, para[5]=0x12 and zeros in bytes 6 to 9.
            para[2] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[3] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[4] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[5] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[6] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[7] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[8] = (System.Byte)meter_number;
            meter_number >>= 8;
            para[9] = (System.Byte)meter_number;
            // This result is not checked, since flag is overwritten by the read-back call just
            // below.
            flag = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(para);
            para[0] = 0;
            flag = WMBusSDKInterface.WMBUSAPI_ReadAttriAddUpdateMeter(para);
            // The controls are filled only when the read-back returns 0; on any other value they
            // keep their XAML defaults.
            if (flag == 0) {
                this.textBox_MeterID.Text = MainWindow.Meter_Edit_ID;
                // The group byte is shown as hex without padding, so 0x05 shows as "5".
                this.textBox_GroupID.Text = para[1].ToString("X");
                // The device-type byte becomes an unpadded uppercase hex string and meter_type
                // maps it to a combo index, for example 0x15 gives "15" and index 17.
                this.comboBox_DeviceType.SelectedIndex = meter_type(para[10].ToString("X"));
                // The key-type byte is used directly as the combo box index.
                this.comboBox_KeyType.SelectedIndex = para[27];
                string encryption = "";
                // Bytes 11..26 hold the 16 key bytes, two hex digits each.
                for (int i = 11; i < 27; i++) encryption += para[i].ToString("X2");
                this.textBox_encryptionKey.Text = encryption;

            }

            #endregion
        }

        /// <summary>
        /// Depth-first search of the visual tree for the first element whose runtime type is
        /// exactly the given type; a subclass does not match. When nothing matches it returns the
        /// element it was given, which is why callers test the result's type.
        /// </summary>
        private System.Windows.DependencyObject FindVisualElement(System.Windows.DependencyObject o, Type type) {
            System.Windows.DependencyObject parent = o;
            System.Windows.DependencyObject current = null;
            // Each child is searched first; the recursive call returns either a matching
            // descendant or the child itself, so a leaf child of the wanted type is returned as
            // is. The first match in child order ends the loop.
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++) {
                // get a reference to the parent's child        
                current = FindVisualElement(System.Windows.Media.VisualTreeHelper.GetChild(parent, i), type);
                // compare the child type to the requested type    
                if (current.GetType() == type) {
                    // if the type matches the request
                    parent = current;
                    break;
                }
            }
            // return the target object
            return parent;
        }

        private void groupBoxeditMeter_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // Turns the first TextBlock found inside the group box white; the type test is needed
            // because the search returns the group box itself when no TextBlock is found.
            System.Windows.DependencyObject dependencyObject = FindVisualElement(this.groupBoxeditMeter, typeof(System.Windows.Controls.TextBlock));
            if (dependencyObject is System.Windows.Controls.TextBlock) {
                (dependencyObject as System.Windows.Controls.TextBlock).Foreground = System.Windows.Media.Brushes.White;
            }
        }

        /// <summary>
        /// Save handler: reuses the buffer layout from the constructor, with byte 0 set to 2, and
        /// packs every form field before a single AddUpdateMeter call. A parse failure in the group
        /// or key field stops the save before any SDK call.
        /// </summary>
        private void button1_Click(object sender, System.Windows.RoutedEventArgs e) {
            #region Save Button
            uint flag = 0;
            byte[] para = new byte[64];
            flag = WMBusSDKInterface.WMBUSAPI_GetCapability(para);//Check Connection Enabled or Not.
            if (flag == 0) //Connection Enabled
            {
                // Byte 0 is set only after the capability check, as that call is given the same
                // buffer.
                para[0] = 2;
                string meter = "";
                // Meter ID, group and key text are all parsed as hex. A group or key that is not
                // hex is reported and nothing is saved.
                meter = System.Convert.ToString(System.Convert.ToInt64(this.textBox_MeterID.Text, 16), 10);
                long meter_number = System.Convert.ToInt64(meter);

                // Same least-significant-byte-first layout as in the constructor, so an ID saved
                // here reads back unchanged.
                para[2] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[3] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[4] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[5] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[6] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[7] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[8] = (System.Byte)meter_number;
                meter_number >>= 8;
                para[9] = (System.Byte)meter_number;

                string group = "";
                try
                {
                    // The group is parsed as hex and then turned into a decimal string, which
                    // ToUInt32 reads back below.
                    group = System.Convert.ToString(System.Convert.ToInt32(this.textBox_GroupID.Text, 16), 10);
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("Enter Valid Group ID Range HEX[0-63]", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return;
                }
                uint group_number = System.Convert.ToUInt32(group);
                // Only the low byte is kept by the cast: "3F" gives 63, while "1FF" gives 511 and
                // stores 0xFF.
                para[1] = (System.Byte)group_number;
                string deviceType = "";
                // The combo index is turned into a hex string by meter_type_reverse and parsed as
                // hex, so index 12 gives "C" and byte 12, and index 17 gives "15" and byte 0x15
                // (21).
                deviceType = System.Convert.ToString(System.Convert.ToInt32(meter_type_reverse(this.comboBox_DeviceType.SelectedIndex), 16), 10);
                uint device_type_number = System.Convert.ToUInt32(deviceType);
                para[10] = (System.Byte)device_type_number;
                string encryption = "";
                uint encryptionExtracted = 0;
                string encryptionCompleteString = "";
                try
                {
                    // Each character is parsed on its own as a hex digit only to trigger the
                    // exception; an empty field passes and is saved as an all-zero key.
                    foreach (char c in this.textBox_encryptionKey.Text) System.Convert.ToInt32(c.ToString(), 16);
                }
                catch (Exception)
                {
                    System.Windows.MessageBox.Show("Enter Valid Encryption Key (HEX)", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return;
                }
                // The key is right-padded with zeros to 32 hex digits, so a short key fills the
                // leading bytes and leaves the rest zero.
                encryption = encryption_full(this.textBox_encryptionKey.Text);
                encryptionCompleteString = encryption;
                // Each two-digit slice at offset 2k goes to para[11 + k]: for key "A1B2", padded
                // to "A1B2" plus 28 zeros, para[11]=0xA1, para[12]=0xB2 and bytes 13 to 26 are 0.
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(0, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[11] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(2, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[12] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(4, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[13] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(6, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[14] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(8, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[15] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(10, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[16] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(12, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[17] = (System.Byte)encryptionExtracted;
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(14, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[18] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(16, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[19] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(18, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[20] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(20, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[21] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(22, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[22] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(24, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[23] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(26, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[24] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(28, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[25] = (System.Byte)encryptionExtracted;
                encryption = "";
                encryptionExtracted = 0;
                encryption = System.Convert.ToString(System.Convert.ToInt32(encryptionCompleteString.Substring(30, 2), 16), 10);
                encryptionExtracted = System.Convert.ToUInt32(encryption);
                para[26] = (System.Byte)encryptionExtracted;
                // The key-type combo index is stored as is, matching how the constructor reads
                // byte 27 back into SelectedIndex.
                para[27] = (System.Byte)this.comboBox_KeyType.SelectedIndex;
                // Only a non-zero result is reported; a successful save shows no message and
                // leaves the window open.
                flag = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(para);
                if (flag != 0)
                    System.Windows.MessageBox.Show("Unable to Save Meter", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            } else //Connection Disabled
            {
                // When the capability call does not return 0, the save button and key-type combo
                // are disabled and the text fields cleared, so nothing more can be saved from this
                // window.
                this.button1.IsEnabled = false;
                this.comboBox_KeyType.IsEnabled = false;
                this.textBox_encryptionKey.Text = "";
                this.textBox_GroupID.Text = "";
                this.textBox_MeterID.Text = "";
                System.Windows.MessageBox.Show("Disconnected.", "Message", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            #endregion
        }

        /// <summary>
        /// Right-pads a key string with '0' characters up to 32, so "ABC" becomes "ABC" followed by
        /// 29 zeros. A string of 32 characters or longer matches no padding case and is returned
        /// unchanged; the caller then reads only its first 32 characters.
        /// </summary>
        private string encryption_full(string encrypt_enter) {
            string padded_key = "";
            padded_key = encrypt_enter;
            // Each case appends 32 minus the length in zeros; an empty string becomes 32 zeros.
            switch (encrypt_enter.Length) {
                case 0:
                    padded_key = "00000000000000000000000000000000"; break;
                case 1:
                    padded_key = encrypt_enter + "0000000000000000000000000000000"; break;
                case 2:
                    padded_key = encrypt_enter + "000000000000000000000000000000"; break;
                case 3:
                    padded_key = encrypt_enter + "00000000000000000000000000000"; break;
                case 4:
                    padded_key = encrypt_enter + "0000000000000000000000000000"; break;
                case 5:
                    padded_key = encrypt_enter + "000000000000000000000000000"; break;
                case 6:
                    padded_key = encrypt_enter + "00000000000000000000000000"; break;
                case 7:
                    padded_key = encrypt_enter + "0000000000000000000000000"; break;
                case 8:
                    padded_key = encrypt_enter + "000000000000000000000000"; break;
                case 9:
                    padded_key = encrypt_enter + "00000000000000000000000"; break;
                case 10:
                    padded_key = encrypt_enter + "0000000000000000000000"; break;
                case 11:
                    padded_key = encrypt_enter + "000000000000000000000"; break;
                case 12:
                    padded_key = encrypt_enter + "00000000000000000000"; break;
                case 13:
                    padded_key = encrypt_enter + "0000000000000000000"; break;
                case 14:
                    padded_key = encrypt_enter + "000000000000000000"; break;
                case 15:
                    padded_key = encrypt_enter + "00000000000000000"; break;
                case 16:
                    padded_key = encrypt_enter + "0000000000000000"; break;
                case 17:
                    padded_key = encrypt_enter + "000000000000000"; break;
                case 18:
                    padded_key = encrypt_enter + "00000000000000"; break;
                case 19:
                    padded_key = encrypt_enter + "0000000000000"; break;
                case 20:
                    padded_key = encrypt_enter + "000000000000"; break;
                case 21:
                    padded_key = encrypt_enter + "00000000000"; break;
                case 22:
                    padded_key = encrypt_enter + "0000000000"; break;
                case 23:
                    padded_key = encrypt_enter + "000000000"; break;
                case 24:
                    padded_key = encrypt_enter + "00000000"; break;
                case 25:
                    padded_key = encrypt_enter + "0000000"; break;
                case 26:
                    padded_key = encrypt_enter + "000000"; break;
                case 27:
                    padded_key = encrypt_enter + "00000"; break;
                case 28:
                    padded_key = encrypt_enter + "0000"; break;
                case 29:
                    padded_key = encrypt_enter + "000"; break;
                case 30:
                    padded_key = encrypt_enter + "00"; break;
                case 31:
                    padded_key = encrypt_enter + "0"; break;
                // Exactly 32 characters already fill the 16 bytes, so the input is returned as is.
                case 32:
                    break;
            }
            return padded_key;
        }

        /// <summary>
        /// Maps a device-type combo index to the hex string that the save handler writes into byte
        /// 10. Indexes 0 to 16 give "0" to "10" in order, 17 to 21 give "15" to "19", and any other
        /// index gives "0".
        /// </summary>
        private string meter_type_reverse(int index) {
            string metertype = "0";
            switch (index) {
                case 0:
                    metertype = "0";
                    break;
                case 1:
                    metertype = "1";
                    break;
                case 2:
                    metertype = "2";
                    break;
                case 3:
                    metertype = "3";
                    break;
                case 4:
                    metertype = "4";
                    break;
                case 5:
                    metertype = "5";
                    break;
                case 6:
                    metertype = "6";
                    break;
                case 7:
                    metertype = "7";
                    break;
                case 8:
                    metertype = "8";
                    break;
                case 9:
                    metertype = "9";
                    break;
                case 10:
                    metertype = "A";
                    break;
                case 11:
                    metertype = "B";
                    break;
                case 12:
                    metertype = "C";
                    break;
                case 13:
                    metertype = "D";
                    break;
                case 14:
                    metertype = "E";
                    break;
                case 15:
                    metertype = "F";
                    break;
                // After index 16 ("10") the next index jumps to "15", so byte values 0x11 to 0x14
                // have no index of their own.
                case 16:
                    metertype = "10";
                    break;
                case 17:
                    metertype = "15";
                    break;
                case 18:
                    metertype = "16";
                    break;
                case 19:
                    metertype = "17";
                    break;
                case 20:
                    metertype = "18";
                    break;
                case 21:
                    metertype = "19";
                    break;

            }
            return metertype;
        }
        /// <summary>
        /// Maps an unpadded uppercase hex device-type string back to a combo index, the inverse of
        /// meter_type_reverse for the values it produces. A string with no case gives index 0.
        /// </summary>
        private int meter_type(string metertype) {
            int index = 0;
            switch (metertype) {
                case "0":
                    index = 0;
                    break;
                case "1":
                    index = 1;
                    break;
                case "2":
                    index = 2;
                    break;
                case "3":
                    index = 3;
                    break;
                case "4":
                    index = 4;
                    break;
                case "5":
                    index = 5;
                    break;
                case "6":
                    index = 6;
                    break;
                case "7":
                    index = 7;
                    break;
                case "8":
                    index = 8;
                    break;
                case "9":
                    index = 9;
                    break;
                case "A":
                    index = 10;
                    break;
                case "B":
                    index = 11;
                    break;
                case "C":
                    index = 12;
                    break;
                case "D":
                    index = 13;
                    break;
                case "E":
                    index = 14;
                    break;
                case "F":
                    index = 15;
                    break;
                case "10":
                    index = 16;
                    break;
                // The strings "11" to "14" all map to index 16, so a meter read with one of those
                // bytes is shown as "10" and saved back as 0x10.
                case "11":
                    index = 16;
                    break;
                case "12":
                    index = 16;
                    break;
                case "13":
                    index = 16;
                    break;
                case "14":
                    index = 16;
                    break;
                case "15":
                    index = 17;
                    break;
                case "16":
                    index = 18;
                    break;
                case "17":
                    index = 19;
                    break;
                case "18":
                    index = 20;
                    break;
                case "19":
                    index = 21;
                    break;

            }
            return index;
        }

        /// <summary>
        /// Longer than 32 hex digits is more than 16 bytes; the message is shown but the text is
        /// kept, and on save only its first 32 characters are used.
        /// </summary>
        private void textBox_encryptionKey_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (this.textBox_encryptionKey.Text.Length > 32)
            {
                System.Windows.MessageBox.Show("Encryption Key cannot be more than 16 Byte.", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Blocks typing of letters G to Z and of the listed symbol and numpad keys in the key
        /// field, leaving 0-9 and A-F.
        /// </summary>
        private void textBox_encryptionKey_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            string str = null;
            str =  this.converter.ConvertToString(e.Key);

            // For these keys str[0] is a letter, so IsDigit is false and Handled becomes true,
            // which drops the keystroke.
            if (str == "G" || str == "H" || str == "I" || str == "J" || str == "K" || str == "L" || str == "M" || str == "N" || str == "O" || str == "P" || str == "Q" || str == "R" || str == "S" || str == "T" || str == "U" || str == "V" || str == "W" || str == "X" || str == "Y" || str == "Z")
            {
                e.Handled = !char.IsDigit(str[0]);
            }
            // Every compared value is the name of a Key enum member, which starts with a letter,
            // so a match always sets Handled to true and the key is dropped.
            if ((str == System.Windows.Input.Key.LineFeed.ToString()) || (str == System.Windows.Input.Key.Add.ToString()) || (str == System.Windows.Input.Key.Multiply.ToString()) || (str == System.Windows.Input.Key.Divide.ToString()) || (str == System.Windows.Input.Key.Subtract.ToString()) || (str == System.Windows.Input.Key.Space.ToString()) || (str == System.Windows.Input.Key.Oem1.ToString()) || (str == System.Windows.Input.Key.Oem102.ToString()) || (str == System.Windows.Input.Key.Oem2.ToString()) || (str == System.Windows.Input.Key.Oem3.ToString()) || (str == System.Windows.Input.Key.Oem4.ToString()) || (str == System.Windows.Input.Key.Oem5.ToString()) || (str == System.Windows.Input.Key.Oem6.ToString()) || (str == System.Windows.Input.Key.Oem7.ToString()) || (str == System.Windows.Input.Key.Oem8.ToString()) || (str == System.Windows.Input.Key.OemAttn.ToString()) || (str == System.Windows.Input.Key.OemAuto.ToString()) || (str == System.Windows.Input.Key.Oem102.ToString()) || (str == System.Windows.Input.Key.OemBackTab.ToString()) || (str == System.Windows.Input.Key.OemClear.ToString()) || (str == System.Windows.Input.Key.Oem6.ToString()) || (str == System.Windows.Input.Key.OemComma.ToString()) || (str == System.Windows.Input.Key.OemCopy.ToString()) || (str == System.Windows.Input.Key.OemEnlw.ToString()) || (str == System.Windows.Input.Key.OemFinish.ToString()) || (str == System.Windows.Input.Key.OemMinus.ToString()) || (str == System.Windows.Input.Key.Oem4.ToString()) || (str == System.Windows.Input.Key.OemPeriod.ToString()) || (str == System.Windows.Input.Key.Oem5.ToString()) || (str == System.Windows.Input.Key.OemPlus.ToString()) || (str == System.Windows.Input.Key.Oem2.ToString()) || (str == System.Windows.Input.Key.Oem7.ToString()) || (str == System.Windows.Input.Key.Oem1.ToString()) || (str == System.Windows.Input.Key.Oem3.ToString()))
            {
                e.Handled = !char.IsDigit(str[0]);
            }
        }

        /// <summary>
        /// Same filter as the key field, applied to the group ID box so it takes only hex digits.
        /// </summary>
        private void textBox_GroupID_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            string str = null;
            str = this.converter.ConvertToString(e.Key);

            if (str == "G" || str == "H" || str == "I" || str == "J" || str == "K" || str == "L" || str == "M" || str == "N" || str == "O" || str == "P" || str == "Q" || str == "R" || str == "S" || str == "T" || str == "U" || str == "V" || str == "W" || str == "X" || str == "Y" || str == "Z")
            {
                e.Handled = !char.IsDigit(str[0]);
            }
            if ((str == System.Windows.Input.Key.LineFeed.ToString()) || (str == System.Windows.Input.Key.Add.ToString()) || (str == System.Windows.Input.Key.Multiply.ToString()) || (str == System.Windows.Input.Key.Divide.ToString()) || (str == System.Windows.Input.Key.Subtract.ToString()) || (str == System.Windows.Input.Key.Space.ToString()) || (str == System.Windows.Input.Key.Oem1.ToString()) || (str == System.Windows.Input.Key.Oem102.ToString()) || (str == System.Windows.Input.Key.Oem2.ToString()) || (str == System.Windows.Input.Key.Oem3.ToString()) || (str == System.Windows.Input.Key.Oem4.ToString()) || (str == System.Windows.Input.Key.Oem5.ToString()) || (str == System.Windows.Input.Key.Oem6.ToString()) || (str == System.Windows.Input.Key.Oem7.ToString()) || (str == System.Windows.Input.Key.Oem8.ToString()) || (str == System.Windows.Input.Key.OemAttn.ToString()) || (str == System.Windows.Input.Key.OemAuto.ToString()) || (str == System.Windows.Input.Key.Oem102.ToString()) || (str == System.Windows.Input.Key.OemBackTab.ToString()) || (str == System.Windows.Input.Key.OemClear.ToString()) || (str == System.Windows.Input.Key.Oem6.ToString()) || (str == System.Windows.Input.Key.OemComma.ToString()) || (str == System.Windows.Input.Key.OemCopy.ToString()) || (str == System.Windows.Input.Key.OemEnlw.ToString()) || (str == System.Windows.Input.Key.OemFinish.ToString()) || (str == System.Windows.Input.Key.OemMinus.ToString()) || (str == System.Windows.Input.Key.Oem4.ToString()) || (str == System.Windows.Input.Key.OemPeriod.ToString()) || (str == System.Windows.Input.Key.Oem5.ToString()) || (str == System.Windows.Input.Key.OemPlus.ToString() ) || (str == System.Windows.Input.Key.Oem2.ToString() ) || (str == System.Windows.Input.Key.Oem7.ToString() ) || (str == System.Windows.Input.Key.Oem1.ToString() ) || (str == System.Windows.Input.Key.Oem3.ToString() ))
            {
                e.Handled = !char.IsDigit(str[0]);
            }
        }
    }
}
