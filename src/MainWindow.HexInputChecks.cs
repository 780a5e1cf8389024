/*
 * Keyboard and text-change handlers for the main window's hexadecimal entry boxes (group ID, group
 * name, meter IDs, version, encryption key), plus the Disconnect button. Each KeyDown handler
 * turns the pressed key into a string through the converter field and marks listed non-hex keys as
 * handled, so the box never receives them. The TextChanged handlers then check the whole text
 * after each edit and show an error box when it is out of range or too long. They only warn: the
 * text is left as typed. No state is shared between handlers apart from the controls and the
 * converter.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data.SqlServerCe;
using System.Windows.Input;

namespace WirelessMBusGUI
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs on every edit of the group ID box: reads the text as hexadecimal and warns when the
        /// value falls outside 0 to 99 decimal or cannot be parsed at all.
        /// </summary>
        private void textBox_GroupID_TextChanged(object sender, TextChangedEventArgs e)
        {
            string temp = "";

            try
            {
                // An empty box is skipped, so clearing the field raises no warning.
                if (textBox_GroupID.Text != "")
                {
                    // Parses base 16 and writes the result back as a base-10 string, which is
                    // parsed again below; for example "3F" becomes "63" and "64" becomes "100".
                    temp = Convert.ToString(Convert.ToInt32(textBox_GroupID.Text, 16), 10);

                    // With the 0 to 99 bounds, "63" (99) passes and "64" (100) warns. A negative
                    // value is also possible: "FFFFFFFF" parses as -1 and warns.
                    if (Convert.ToInt32(temp) < 0 || Convert.ToInt32(temp) > 99)
                    {
                        MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            catch (Exception)
            {
                // Non-hex text such as "ZZ" throws a FormatException, and more than eight hex
                // digits throws an OverflowException. Both end here with the same message as an
                // out-of-range value.
                MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Warns once the encryption key text exceeds 32 characters, which is 16 bytes at two hex
        /// characters per byte; it does not trim the text.
        /// </summary>
        private void textBox_EncryptionKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (textBox_EncryptionKey.Text != "")
            {
                try
                {
                    // A 32-character key (16 bytes) passes, and the 33rd character triggers the
                    // message on each further edit.
                    if (textBox_EncryptionKey.Text.Length > 32)
                    {
                        System.Windows.MessageBox.Show("Encryption Key cannot be more than 16 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Checks the monitor meter ID length after each edit: more than 16 hex characters, or 8
        /// bytes, shows an error without changing the text.
        /// </summary>
        private void textBox_Monitor_MeterID_TextChanged(object sender, TextChangedEventArgs e)
        {
            string temp = textBox_Monitor_MeterID.Text;

            // The empty string has length 0 and passes; the message repeats for every edit while
            // the length stays above 16.
            if (temp.Length > 16)
            {
                System.Windows.MessageBox.Show("Meter ID cannot be more than 8 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Filters keystrokes for the monitor meter ID box: letters G to Z, the listed symbol
        /// strings, OEM punctuation keys, space, numeric-pad operators and both Shift keys are
        /// marked handled, so they are not typed into the box.
        /// </summary>
        private void textBox_Monitor_MeterID_KeyDown(object sender, KeyEventArgs e)
        {
            // The comparisons below depend on the converter's string form of the key, so changing
            // the converter changes which keys match.
            string key = converter.ConvertToString(e.Key);

            // A to F are absent from this list, so hex letters and digits still get through. Every
            // string listed starts with a non-digit, so Handled is always set to true here.
            if (key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z" || key == "!"
                || key == "@" || key == "#" || key == "$" || key == "%" || key == "^"
                || key == "&" || key == "*" || key == "(" || key == ")" || key == "-"
                || key == "_" || key == "+" || key == "=" || key == ";" || key == ":"
                || key == "'" || key == "<" || key == ">" || key == "/" || key == "?"
                || key == "," || key == ".") { e.Handled = !char.IsDigit(key[0]); }
            // The second check compares against Key enum names such as "OemComma" or "LeftShift".
            // Their first character is never a digit, so any match blocks the key. Keys in neither
            // list, such as Back or Delete, are left unhandled.
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString()
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString()
                || key == Key.LeftShift.ToString() || key == Key.RightShift.ToString())
            { e.Handled = !char.IsDigit(key[0]); }
        }

        /// <summary>
        /// Same hexadecimal range check and messages as the group ID box, applied to the group name
        /// box: empty text is skipped, values above 99 decimal or negative warn, and unparsable
        /// text is caught.
        /// </summary>
        private void textBox_GroupName_TextChanged(object sender, TextChangedEventArgs e)
        {
            string temp = "";

            try
            {
                if (textBox_GroupName.Text != "")
                {
                    // Example: "1A" parses to 26 and passes, while "G1" throws in the parse and
                    // lands in the catch block.
                    temp = Convert.ToString(Convert.ToInt32(textBox_GroupName.Text, 16), 10);

                    if (Convert.ToInt32(temp) < 0 || Convert.ToInt32(temp) > 99)
                    {
                        MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Group ID Range [0-63]", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Keystroke filter for the group name box, built like the meter ID filter but without the
        /// symbol strings or the Shift keys.
        /// </summary>
        private void textBox_GroupName_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            // Letters G to Z are blocked; A to F stay allowed so hex input works.
            if(key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z")
            { e.Handled = !char.IsDigit(key[0]); }
            // OEM punctuation, space and numeric-pad operator keys are blocked here; a few names
            // appear twice, and a repeat does not change the result.
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString() 
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString())
            { e.Handled = !char.IsDigit(key[0]); }
        }

        /// <summary>
        /// Decimal-only filter for the identification box: any key whose string form is one
        /// character is blocked unless it is a digit, so A to F are rejected here, unlike the hex
        /// boxes.
        /// </summary>
        private void textBox_add_identification_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            // A null string from the converter is skipped, leaving the key unhandled.
            if (key != null)
            {
                // Key names longer than one character, such as "Back" or "Tab", are never handled
                // here, so editing and navigation keys keep working.
                if (key.Length == 1)
                {
                    e.Handled = !char.IsDigit(key[0]);
                }
            }
        }

        /// <summary>
        /// Hex keystroke filter for the meter ID box on the add form; same two lists and effect as
        /// the group name filter.
        /// </summary>
        private void textBox_Add_MeterID_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            if (key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z")
            { e.Handled = !char.IsDigit(key[0]); }
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString()
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString())
            { e.Handled = !char.IsDigit(key[0]); }
        }

        /// <summary>
        /// Hex keystroke filter for the version box; same letter and OEM lists as the other hex
        /// boxes, so 0 to 9 and A to F are accepted.
        /// </summary>
        private void textBox_add_version_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            if (key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z")
            { e.Handled = !char.IsDigit(key[0]); }
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString()
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString())
            { e.Handled = !char.IsDigit(key[0]); }
        }

        /// <summary>
        /// Hex keystroke filter for the group ID box, which keeps typed input within what the group
        /// ID TextChanged parse accepts, apart from length and range.
        /// </summary>
        private void textBox_GroupID_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            if (key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z")
            { e.Handled = !char.IsDigit(key[0]); }
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString()
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString())
            { e.Handled = !char.IsDigit(key[0]); }
        }

        /// <summary>
        /// Hex keystroke filter for the encryption key box; it blocks non-hex keys only, and the
        /// 32-character length limit is checked separately in the TextChanged handler.
        /// </summary>
        private void textBox_EncryptionKey_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            if (key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z")
            { e.Handled = !char.IsDigit(key[0]); }
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString()
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString())
            { e.Handled = !char.IsDigit(key[0]); }

        }

        /// <summary>
        /// Length check for the meter ID box, matching the monitor meter ID check: over 16
        /// characters shows the 8-byte error, and the text is kept as is.
        /// </summary>
        private void textBox_MeterID_TextChanged(object sender, TextChangedEventArgs e)
        {
            string temp = textBox_MeterID.Text;

            if (temp.Length > 16)
            {
                System.Windows.MessageBox.Show("Meter ID cannot be more than 8 Byte.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Hex keystroke filter for the meter ID box, using the same letter G to Z and OEM key
        /// lists as the other hex entry boxes.
        /// </summary>
        private void textBox_MeterID_KeyDown(object sender, KeyEventArgs e)
        {
            string key = converter.ConvertToString(e.Key);

            if (key == "G" || key == "H" || key == "I" || key == "J" || key == "K"
                || key == "L" || key == "M" || key == "N" || key == "O" || key == "P"
                || key == "Q" || key == "R" || key == "S" || key == "T" || key == "U"
                || key == "V" || key == "W" || key == "X" || key == "Y" || key == "Z")
            { e.Handled = !char.IsDigit(key[0]); }
            if (key == Key.LineFeed.ToString() || key == Key.Add.ToString() || key == Key.Multiply.ToString()
                || key == Key.Divide.ToString() || key == Key.Subtract.ToString() || key == Key.Space.ToString()
                || key == Key.Oem1.ToString() || key == Key.Oem102.ToString() || key == Key.Oem2.ToString() || key == Key.Oem3.ToString()
                || key == Key.Oem4.ToString() || key == Key.Oem5.ToString() || key == Key.Oem6.ToString() || key == Key.Oem7.ToString()
                || key == Key.Oem8.ToString() || key == Key.OemAttn.ToString() || key == Key.OemAuto.ToString() || key == Key.Oem102.ToString() || key == Key.OemBackTab.ToString()
                || key == Key.OemClear.ToString() || key == Key.Oem6.ToString() || key == Key.OemComma.ToString()
                || key == Key.OemCopy.ToString() || key == Key.OemEnlw.ToString() || key == Key.OemFinish.ToString()
                || key == Key.OemMinus.ToString() || key == Key.Oem4.ToString() || key == Key.OemPeriod.ToString() || key == Key.Oem5.ToString()
                || key == Key.OemPlus.ToString() || key == Key.Oem2.ToString() || key == Key.Oem7.ToString() || key == Key.Oem1.ToString()
                || key == Key.Oem3.ToString())
            { e.Handled = !char.IsDigit(key[0]); }
        }

        /// <summary>
        /// Button click handler that passes straight on to disconnect(); the sender and event
        /// arguments are not used.
        /// </summary>
        private void Disconnect_Click(object sender, RoutedEventArgs e)
        {
            disconnect();
        }
    }
}
