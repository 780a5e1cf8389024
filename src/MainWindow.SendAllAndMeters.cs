/*
 * Gathers a board configuration from the form and sends it through WMBusSDKInterface. It also
 * copies meter records from the device into the local SQL CE table tab1 and deletes single meters
 * on both the device and that table. Start_Click packs form values into a fixed-offset byte array.
 * Most multi-byte numbers go in low byte first, and the device ID is the exception. refresh_meter
 * first asks for group attributes to learn how many meters there are, then reads that many 62-byte
 * records. It inserts or updates each record in tab1 through the shared connection conn, then
 * reloads datagrid_meters. Any nonzero SDK return leads to disconnect().
 */
namespace WirelessMBusGUI
{
    #region
    using System;
    using System.Windows;
    using Microsoft.Win32;
    using System.Data;
    using System.Windows.Threading;
    using System.IO.Ports;
    using System.Windows.Controls;
    using System.Linq;
    using System.Data.SqlServerCe;
    using System.Data.OleDb;
    #endregion
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Sets which buttons are enabled for the chosen role, then fills a parameter block from
        /// the form and hands it to WMBUSAPI_SetBoardControlConfig. Nothing is built or sent unless
        /// flag_send_all is 0.
        /// </summary>
        private void Start_Click(object sender, RoutedEventArgs e)
        {
                uint config_result = 0;
                // The block starts zero-filled, so every byte no branch writes is sent as 0. That
                // includes byte 54, bytes 62-199, and bytes 3 or 53 when no matching option is
                // chosen.
                byte[] parameters = new byte[200];
                double rf_power;
                DateTime currentDate;
                string deviceString = "";



                config_validation();
                // With flag_send_all nonzero the method skips everything and returns without
                // touching the buttons or the device.
                if (flag_send_all == 0)
                {

                    if (config_result == 0)
                    {
                        // Each role block writes the device type into byte 0 and sets the buttons
                        // for that role. If no role button is checked, byte 0 stays 0 and the
                        // buttons keep their states.
                        if (radioButton_Meter.IsChecked == true)
                        {
                            parameters[0] = WMBusSDKInterface.WMBUS_DEVTYPE_METER;
                            button_monitor_search.IsEnabled = false;
                            bAutorefresh.IsEnabled = false;
                            bStopRefresh.IsEnabled = false;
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
                        // Concentrator is the only role that turns the meter list tools back on
                        // (add, create, search, delete, edit, group, auto refresh). The sniffer
                        // tools and Get Data stay off.
                        if (radioButton_Concentrator.IsChecked == true)
                        {
                            parameters[0] = WMBusSDKInterface.WMBUS_DEVTYPE_CONCENTRATOR;
                            button_Sniffer_Export.IsEnabled = false;
                            button_Refresh_Sniffer.IsEnabled = false;
                            button_Stop.IsEnabled = false;
                            button_meters_refresh.IsEnabled = true;
                            button_GetData.IsEnabled = false;
                            bAutorefresh.IsEnabled = true;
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
                        // Router turns off the same set of buttons as the meter role.
                        if (radioButton_Router.IsChecked == true)
                        {
                            parameters[0] = WMBusSDKInterface.WMBUS_DEVTYPE_ROUTER;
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

                        // The sniffer role turns on only Refresh_Sniffer among the sniffer tools.
                        // button_Stop and button_Sniffer_Export keep whatever state they already
                        // had.
                        if (radioButton_sniffer.IsChecked == true)
                        {
                            parameters[0] = WMBusSDKInterface.WMBUS_DEVTYPE_SNIFFER;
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
                        // Byte 1 holds the mode. Data communication mode and the case where
                        // neither mode is checked both give 0.
                        if (radioButton_DataCommMode.IsChecked == true)
                        {

                            parameters[1] = 0x00;
                        }
                        else if (radioButton_InstallMode.IsChecked == true)
                        {


                            parameters[1] = WMBusSDKInterface.WMBUS_MODE_INSTALL;
                        }
                        else
                        {
                            parameters[1] = 0x00;
                        }

                        // Byte 2 holds the channel mode. Each check runs in turn, so if more than
                        // one were checked the last one wins. If none is checked, byte 2 stays 0.
                        if (radioButton_S1.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1;
                        }
                        if (radioButton_S1_m.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S1_M;
                        }
                        if (radioButton_S2.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_S2;
                        }
                        if (radioButton_t1.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T1;
                        }
                        if (radioButton_t2.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_T2;
                        }
                        // For R2, byte 3 takes the combo index 0-9 unchanged, e.g. index 7 sends
                        // 0x07. Any other index, such as -1 for no selection, leaves byte 3 at 0.
                        if (radioButton_R2.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_R2_10;
                            switch (comboBox_ChannelSelect.SelectedIndex)
                            {
                                case 0:
                                    parameters[3] = 0x00;
                                    break;
                                case 1:
                                    parameters[3] = 0x01;
                                    break;
                                case 2:
                                    parameters[3] = 0x02;
                                    break;

                                case 3:
                                    parameters[3] = 0x03;
                                    break;

                                case 4:
                                    parameters[3] = 0x04;
                                    break;

                                case 5:
                                    parameters[3] = 0x05;
                                    break;

                                case 6:
                                    parameters[3] = 0x06;
                                    break;

                                case 7:
                                    parameters[3] = 0x07;
                                    break;

                                case 8:
                                    parameters[3] = 0x08;
                                    break;

                                case 9:
                                    parameters[3] = 0x09;
                                    break;

                            }
                        }

                        // N1 accepts only indices 0-5. Index 6 or higher, or no selection, leaves
                        // byte 3 at 0.
                        if (radioButton_N1.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N1_A;
                            switch (comboBox_ChannelSelect.SelectedIndex)
                            {
                                case 0:
                                    parameters[3] = 0x00;
                                    break;
                                case 1:
                                    parameters[3] = 0x01;
                                    break;
                                case 2:
                                    parameters[3] = 0x02;
                                    break;

                                case 3:
                                    parameters[3] = 0x03;
                                    break;

                                case 4:
                                    parameters[3] = 0x04;
                                    break;

                                case 5:
                                    parameters[3] = 0x05;
                                    break;



                            }
                        }

                        // N2 uses the same 0-5 channel range as N1.
                        if (radioButton_N2.IsChecked == true)
                        {
                            parameters[2] = WMBusSDKInterface.WMBUS_CHMODE_DEVICE_N2_A;
                            switch (comboBox_ChannelSelect.SelectedIndex)
                            {
                                case 0:
                                    parameters[3] = 0x00;
                                    break;
                                case 1:
                                    parameters[3] = 0x01;
                                    break;
                                case 2:
                                    parameters[3] = 0x02;
                                    break;

                                case 3:
                                    parameters[3] = 0x03;
                                    break;

                                case 4:
                                    parameters[3] = 0x04;
                                    break;

                                case 5:
                                    parameters[3] = 0x05;
                                    break;



                            }
                        }
                        // Finds the text after the first '.' to count decimal places. For example,
                        // "14.25" gives "25", which is two digits and is refused.
                        string rf = "";
                        string rf_decimals = "";
                        rf = textBox_RF_Output_Power.Text;
                        int rfindex = 0;
                        rfindex = rf.IndexOf('.');
                        if (rfindex != -1)
                        {
                            rf_decimals = rf.Substring(rfindex + 1, rf.Length - (rfindex + 1));
                        }
                        // When the check fails, only the message is shown. Bytes 4-7 stay 0, and
                        // the rest of the block is still built and sent.
                        if (rf_decimals.Length > 1)
                        {
                            MessageBox.Show("Enter value upto one Decimal Place", "Message", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else
                        {
                            int rfpower = 0;
                            if (textBox_RF_Output_Power.Text != "")
                            {


                                // RF_Power_Validation has already refused text that is not a
                                // number.
                                rf_power = Convert.ToDouble(textBox_RF_Output_Power.Text);

                            }
                            else
                            {
                                rf_power = 0;
                            }
                            // The power is sent in tenths. For example, "12.5" becomes 125.
                            rf_power = (rf_power) * 10;
                            try
                            {
                                // Convert.ToInt32 rounds to the nearest whole number, with ties
                                // going to the even one. A value too large for int throws, the
                                // throw is caught, and 0 is sent.
                                rfpower = Convert.ToInt32(rf_power);
                            }
                            catch (Exception)
                            {
                            }

                            // Bytes 4-7 hold the tenths as a little-endian two's-complement int.
                            // For example, -3.5 gives -35, which is sent as 0xDD, 0xFF, 0xFF,
                            // 0xFF.
                            parameters[4] = (byte)rfpower;
                            rfpower >>= 8;
                            parameters[5] = (byte)rfpower;
                            rfpower >>= 8;
                            parameters[6] = (byte)rfpower;
                            rfpower >>= 8;
                            parameters[7] = (byte)rfpower;
                        }
                        // The reading interval fills bytes 8-11 in little-endian order. Empty or
                        // unparsable text, or a negative number, makes the parse throw, and 0 is
                        // sent.
                        UInt32 meterreadinterval = 0;
                        try
                        {
                            meterreadinterval = Convert.ToUInt32(textBox_MeterReading_Interval.Text);
                        }
                        catch (Exception)
                        {

                        }
                        parameters[8] = (byte)meterreadinterval;
                        meterreadinterval >>= 8;
                        parameters[9] = (byte)meterreadinterval;
                        meterreadinterval >>= 8;
                        parameters[10] = (byte)meterreadinterval;
                        meterreadinterval >>= 8;
                        parameters[11] = (byte)meterreadinterval;

                        // The timeout uses the same parse-or-zero rule and fills bytes 12-15 in
                        // little-endian order.
                        UInt32 timeout = 0;
                        try
                        {
                            timeout = Convert.ToUInt32(textBoxTimeOut.Text);
                        }
                        catch (Exception)
                        {
                        }

                        parameters[12] = (byte)timeout;
                        timeout >>= 8;
                        parameters[13] = (byte)timeout;
                        timeout >>= 8;
                        parameters[14] = (byte)timeout;
                        timeout >>= 8;
                        parameters[15] = (byte)timeout;

                        // The picker's value replaces the current time, so the clock that is sent
                        // is the chosen one and not DateTime.Now.
                        currentDate = DateTime.Now;
                        currentDate = dateTimePicker2DataLog.DateTimeSelected;
                        int Year = currentDate.Year;
                        string yearformat;
                        yearformat = Year.ToString();
                        // Substring(2, 2) keeps the last two digits of a four-digit year, and that
                        // two-digit number is sent.
                        yearformat = yearformat.Substring(2, 2);
                        // Bytes 16-23 hold day, month, two-digit year, a zero, then second,
                        // minute, hour, and another zero.
                        parameters[16] = (byte)currentDate.Day;
                        parameters[17] = (byte)currentDate.Month;
                        parameters[18] = (byte)Convert.ToInt32(yearformat);
                        parameters[19] = 0x00;
                        parameters[20] = (byte)currentDate.Second;
                        parameters[21] = (byte)currentDate.Minute;
                        parameters[22] = (byte)currentDate.Hour;
                        parameters[23] = 0x00;

                        // Only the low 16 bits reach bytes 24-25. For example, 70000 (0x11170) is
                        // sent as 0x70, 0x11, which reads back as 4464.
                        UInt32 responsedelay = 0;
                        try
                        {
                            responsedelay = Convert.ToUInt32(textBox_ResponseDelay_Interval.Text);
                        }
                        catch (Exception)
                        {
                        }
                        parameters[24] = (byte)responsedelay;
                        responsedelay >>= 8;
                        parameters[25] = (byte)responsedelay;

                        // The preamble follows the same rule as the response delay: parse-or-zero,
                        // with the low 16 bits going to bytes 26-27.
                        UInt32 preamble = 0;
                        try
                        {
                            preamble = Convert.ToUInt32(textBox_Preamble.Text);
                        }
                        catch (Exception)
                        {

                        }
                        parameters[26] = (byte)preamble;
                        preamble >>= 8;
                        parameters[27] = (byte)preamble;

                        // The postamble parse sits outside any try, so non-numeric text throws out
                        // of the handler. Only the low 8 bits of the number reach byte 28. Empty
                        // text leaves byte 28 at 0.
                        if (textBox_PostAmble.Text != "")
                        {
                            parameters[28] = (byte)Convert.ToInt32(textBox_PostAmble.Text);
                        }

                        if (textBox_DeviceID.Text != "")
                        {
                            // The device ID is read as hex outside any try, so text that is not
                            // hex throws out of the handler. The decimal string round trip gives
                            // the same number a direct hex parse would.
                            deviceString = Convert.ToString(Convert.ToInt32(textBox_DeviceID.Text, 16), 10);
                        }
                        UInt64 deviceidnew = 0;
                        try
                        {
                            // A hex value with the top bit set, such as "80000000", parses as a
                            // negative int. ToUInt64 then throws on it, the throw is caught, and
                            // the ID is sent as 0.
                            if (deviceString != "")
                            {
                                deviceidnew = Convert.ToUInt64(deviceString);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // Only two ID bytes are sent, and their order is reversed from the other
                        // fields: the high byte goes to 29 and the low byte to 30. For example,
                        // "1A2B" gives byte 29 = 0x1A and byte 30 = 0x2B.
                        parameters[30] = (byte)deviceidnew;
                        deviceidnew >>= 8;
                        parameters[29] = (byte)deviceidnew;
                        string id;

                        UInt32 identification_byte = 0;
                        string data = "";

                        // Bytes 31-34 take the first four hex pairs of identificaton_full's
                        // result, in string order. That result must hold at least eight hex
                        // characters, because these parses are not guarded.
                        id = identificaton_full(textBox_identification.Text);
                        data = id;

                        id = Convert.ToString(Convert.ToInt32(data.Substring(0, 2), 16), 10);
                        identification_byte = Convert.ToUInt32(id);
                        parameters[31] = (byte)identification_byte;
                        id = "";
                        identification_byte = 0;

                        id = Convert.ToString(Convert.ToInt32(data.Substring(2, 2), 16), 10);
                        identification_byte = Convert.ToUInt32(id);
                        parameters[32] = (byte)identification_byte;
                        id = "";
                        identification_byte = 0;

                        id = Convert.ToString(Convert.ToInt32(data.Substring(4, 2), 16), 10);
                        identification_byte = Convert.ToUInt32(id);
                        parameters[33] = (byte)identification_byte;
                        id = "";
                        identification_byte = 0;

                        id = Convert.ToString(Convert.ToInt32(data.Substring(6, 2), 16), 10);
                        identification_byte = Convert.ToUInt32(id);
                        parameters[34] = (byte)identification_byte;

                        try
                        {
                            // The version is read as hex and only its low byte goes to byte 35.
                            // Empty or unparsable text is sent as 0.
                            deviceString = Convert.ToString(Convert.ToInt32(textBox_version.Text, 16), 10);
                            deviceidnew = Convert.ToUInt64(deviceString);
                        }
                        catch (Exception)
                        {
                            deviceidnew = 0;
                        }
                        parameters[35] = (byte)deviceidnew;

                        // Byte 36 takes the hex text that meter_type_reverse returns for the
                        // selected device type index. It is parsed the same way as the version.
                        try
                        {
                            int type;
                            type = comboBox_device_type_config.SelectedIndex;
                            deviceString = Convert.ToString(Convert.ToInt32(meter_type_reverse(type), 16), 10);
                            deviceidnew = Convert.ToUInt64(deviceString);
                        }
                        catch (Exception)
                        {
                        }
                        parameters[36] = (byte)deviceidnew;

                        string key = "";

                        UInt32 keys = 0;

                        string datakey = "";
                        string padded_key;
                        // A key shorter than 32 characters gets zeros added in front. For example,
                        // "ABC" becomes 29 zeros followed by "ABC". A longer key is passed on
                        // unchanged.
                        padded_key = textBox_Key.Text;
                        if (textBox_Key.Text.Length < 32)
                        {
                            for (int i = 1; i <= (32 - textBox_Key.Text.Length); i++)
                            {
                                padded_key = "0" + padded_key;
                            }
                        }

                        // Bytes 37-52 take the sixteen hex pairs of encryption_full's result, in
                        // string order. That result must hold at least 32 characters.
                        // encryption_validation has already refused a key that is not hex.
                        key = encryption_full(padded_key);
                        datakey = key;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(0, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[37] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(2, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[38] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(4, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[39] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(6, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[40] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(8, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[41] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(10, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[42] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(12, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[43] = (byte)keys;

                        keys = 0;
                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(14, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[44] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(16, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[45] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(18, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[46] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(20, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[47] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(22, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[48] = (byte)keys;

                        key = "";
                        keys = 0;
                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(24, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[49] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(26, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[50] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(28, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[51] = (byte)keys;
                        key = "";
                        keys = 0;

                        key = Convert.ToString(Convert.ToInt32(datakey.Substring(30, 2), 16), 10);
                        keys = Convert.ToUInt32(key);
                        parameters[52] = (byte)keys;

                        // Byte 53 holds the key type. If none of the three options is checked, it
                        // stays 0.
                        if (radioButton_no_encryption.IsChecked == true)
                        {
                            parameters[53] = WMBusSDKInterface.WMBUS_KEY_TYPE_NONE;
                        }
                        if (radioButton_Default_Key.IsChecked == true)
                        {
                            parameters[53] = WMBusSDKInterface.WMBUS_KEY_TYPE_DEFAULT;
                        }

                        if (radioButton_Encryption.IsChecked == true)
                        {
                            parameters[53] = WMBusSDKInterface.WMBUS_KEY_TYPE_USER;
                        }

                        UInt32 baudrate = 0;
                        
                        // The baud rate fills bytes 55-58 in little-endian order. For example,
                        // 115200 (0x1C200) is sent as 0x00, 0xC2, 0x01, 0x00. Non-numeric text
                        // throws, because this parse is not guarded.
                        if (comboBox_BaudRate.Text != "")
                        {
                            baudrate = Convert.ToUInt32(comboBox_BaudRate.Text);
                        }
                        parameters[55] = (byte)baudrate;
                        baudrate >>= 8;
                        parameters[56] = (byte)baudrate;
                        baudrate >>= 8;
                        parameters[57] = (byte)baudrate;
                        baudrate >>= 8;
                        parameters[58] = (byte)baudrate;

                        // Flow control and parity are sent as their combo indices.
                        // baud_rate_validation has already refused an empty selection (-1).
                        parameters[59] = (byte)Convert.ToUInt32(comboBox_flowControl.SelectedIndex);

                        parameters[60] = (byte)Convert.ToUInt32(comboBox_Parity.SelectedIndex);

                        // boardconfig

                        string rssi;
                        string Cleardevices;
                        string led_control;
                        string frametype1;
                        string frametype2;

                        // Byte 61 packs the board options into single bits. Each flag becomes the
                        // character "1" or "0" so the bits can be joined as a binary string.
                        byte boardconfig = 0x00;
                        string config_bits = "";
                        if (checkBox_enable_RSSI.IsChecked == true)
                        {
                            rssi = "1";
                        }
                        else
                        {
                            rssi = "0";
                        }
                        if (checkBox_Clear_Installed.IsChecked == true)
                        {
                            Cleardevices = "1";
                        }
                        else
                        {
                            Cleardevices = "0";
                        }
                        if (checkBox_Enable_LED_Control.IsChecked == true)
                        {
                            led_control = "1";
                        }
                        else
                        {
                            led_control = "0";
                        }
                        if (radioButtonTypeA.IsChecked == true)
                        {
                            frametype1 = "1";
                        }
                        else
                        {
                            frametype1 = "0";
                        }
                        if (radioButtonTypeB.IsChecked == true)
                        {
                            frametype2 = "1";

                        }
                        else
                        {
                            frametype2 = "0";
                        }
                        boardconfig = 0;

                        // Reading from bit 7 down to bit 0: Type B, Type A, three zero bits, LED
                        // control, clear installed devices, RSSI. For example, Type A with LED and
                        // RSSI gives "01000101", which is 0x45, or 69.
                        config_bits = frametype2 + frametype1 + "000" + led_control + Cleardevices + rssi;

                        config_bits = Convert.ToString(Convert.ToInt32(config_bits, 2), 10);
                        boardconfig = (byte)Convert.ToInt32(config_bits);
                        parameters[61] = boardconfig;

                        // process the request
                        config_result = WMBusSDKInterface.WMBUSAPI_SetBoardControlConfig(parameters);
                        // A nonzero return from the board calls disconnect(). Send_All_RSSI still
                        // runs after either result.
                        if (config_result != 0)
                        {
                            disconnect();
                        }
                        Send_All_RSSI();
                    }
                    else
                    {
                        disconnect();
                    }
                }
                return;
            
        }
        /// <summary>
        /// Swaps the two 16-bit halves of the first four input bytes before reading them as a
        /// float. The input must hold at least four bytes.
        /// </summary>
        private static float ToFloat(byte[] input)
        {
            var bytes = new byte[]
                        {
                            input[2],
                            input[3],
                            input[0],
                            input[1]
                        };

            // BitConverter reads the bytes in the machine's byte order. On a little-endian
            // machine, the input 0x80, 0x3F, 0x00, 0x00 is reordered to 0x00, 0x00, 0x80, 0x3F,
            // which reads as 1.0.
            return BitConverter.ToSingle(
                bytes,
                0);
        }
        /// <summary>
        /// Brings the device's meter records into tab1 and shows the table in datagrid_meters. When
        /// reading the records fails and the group holds no meters, every row is marked Offline
        /// instead. The grid is reloaded after both outcomes.
        /// </summary>
        private void refresh_meter()
        {
            UInt32 retval = 0;
            // GetGroupAttr fills this 4-byte buffer. Byte 1 is used as the number of meter records
            // to read.
            byte[] parameters = new byte[4];
            UInt64 m_id = 0;
            int rssimeter = 0;
            UInt32 grpid = 0, m_type = 0;
            UInt32 m_status = 0;
            string receiveframe, status_text, m_time, rssi;
            byte[] data;
             string hexValues;

                // for  wmeter
                retval = WMBusSDKInterface.WMBUSAPI_GetGroupAttr(parameters, 0);
                if (retval == 0)
                {
                        // Each meter record takes 62 bytes. A count byte of up to 255 means a
                        // buffer of at most 15810 bytes.
                        data = new byte[62 * parameters[1]];
                        retval = WMBusSDKInterface.WMBUSAPI_ReadMeterData(data, parameters[1]);
                        if (retval == 0)
                        {
                           
                                for (int i = 0; i < parameters[1]; i++)
                                {
                                    receiveframe = "";
                                    // Record layout from the start of record i (i * 62): offset 2
                                    // is the group, offsets 3-10 the meter ID, 11 the type, 12-17
                                    // the date and time, 18-56 the reading text, 57-60 the RSSI,
                                    // and 61 the status.
                                    grpid = data[i * 62 + 2];
                                    m_id = 0;
                                    // The ID is assembled with offset 3 as the lowest byte. For
                                    // example, bytes 0x78, 0x56, 0x34, 0x12 followed by four zeros
                                    // give 0x12345678.
                                    m_id |= (data[i * 62 + 10]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 9]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 8]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 7]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 6]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 5]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 4]);
                                    m_id <<= 8;
                                    m_id |= (data[i * 62 + 3]);
                                    // The hex form has no leading zeros and uses upper case, such
                                    // as "12345678". This string is the MeterID key in tab1, and
                                    // the Delete handler parses it back into bytes.
                                    hexValues = m_id.ToString("X");
                                    m_type = data[i * 62 + 11];
                                    string metertype = meter_type1(m_type.ToString("X"));
                                    m_time = "";
                                    // The date text prints the byte at offset 13 first, then 12,
                                    // then 14, separated by '/'.
                                    m_time = data[i * 62 + 13].ToString() + "/" + data[i * 62 + 12].ToString() + "/" + data[i * 62 + 14].ToString();
                                    string hour_text = "";
                                    string minute_text = "";
                                    string second_text = "";
                                    hour_text = data[i * 62 + 17].ToString();
                                    minute_text = data[i * 62 + 16].ToString();
                                    second_text = data[i * 62 + 15].ToString();
                                    // Each time part is padded to two digits. For example, hour 9,
                                    // minute 5 and second 7 give "09:05:07".
                                    if (data[i * 62 + 17] < 10)
                                    {
                                        hour_text = "0" + hour_text;
                                    }
                                    if (data[i * 62 + 16] < 10)
                                    {
                                        minute_text = "0" + minute_text;
                                    }
                                    if (data[i * 62 + 15] < 10)
                                    {
                                        second_text = "0" + second_text;
                                    }
                                    string time_of_day = hour_text + ":" + minute_text + ":" + second_text;
                                    m_time = m_time + " " + time_of_day;

                                    // Bytes from offset 18 are copied as characters until a 0x00
                                    // byte appears or offset 56 is passed. That allows at most 39
                                    // characters.
                                    for (int j = 18 + i * 62; (data[j] != 0x00) && (j <= (54 + 2 + i * 62)); j++)
                                        receiveframe += (char)data[j];
                                    // Offsets 57-60 hold RSSI as a signed 32-bit little-endian
                                    // value in tenths. Example: -853 shows as "-85.3", with a '.'
                                    // in any culture. A whole value such as 850 gives "85", so ".0"
                                    // is appended to make "85.0".
                                    rssimeter = 0;
                                    rssimeter |= data[60 + (i * 62)];
                                    rssimeter <<= 8;
                                    rssimeter |= data[59 + (i * 62)];
                                    rssimeter <<= 8;
                                    rssimeter |= data[58 + (i * 62)];
                                    rssimeter <<= 8;
                                    rssimeter |= data[57 + (i * 62)];
                                    double rssi_value = Convert.ToDouble(rssimeter) / 10;
                                    if (Convert.ToString(rssi_value, System.Globalization.CultureInfo.InvariantCulture).Contains('.'))
                                    {
                                        rssi = rssi_value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    else
                                    {
                                        rssi = (Convert.ToString(rssi_value, System.Globalization.CultureInfo.InvariantCulture) + ".0");
                                    }
                                    // The status byte at offset 61 is turned into text by
                                    // status_code_meter.
                                    m_status = 0;
                                    m_status |= data[61 + (i * 62)];
                                    status_text = status_code_meter(Convert.ToInt32(m_status));
                                    // Counts the rows that already hold this MeterID to decide
                                    // between insert and update. If the count is more than one,
                                    // neither runs.
                                    SqlCeCommand command = new SqlCeCommand("select COUNT(MeterID) from tab1 where MeterID=@MeterID", conn);
                                    command.Parameters.AddWithValue("@MeterID", hexValues);
                                    int count_id = 0;
                                    SqlCeDataReader dr = command.ExecuteReader();
                                    while (dr.Read())
                                    {
                                        count_id = Convert.ToInt32(dr[0].ToString());
                                    }
                                    dr.Close();
                                    // A new meter is inserted with all seven columns. A known
                                    // meter has every column except MeterID overwritten.
                                    if (count_id == 0)
                                    {


                                        SqlCeCommand insert = new SqlCeCommand("insert into tab1(MeterID,GroupID,LastReading,MeterType,TimeStamp,Status,RSSI)" +
                                                                     "values(@MeterID,@GroupID,@LastReading,@MeterType,@TimeStamp,@Status,@RSSI)", conn);
                                        insert.Parameters.AddWithValue("@MeterID", hexValues);
                                        insert.Parameters.AddWithValue("@GroupID", grpid.ToString("X"));
                                        insert.Parameters.AddWithValue("@LastReading", receiveframe);
                                        insert.Parameters.AddWithValue("@MeterType", metertype);
                                        insert.Parameters.AddWithValue("@TimeStamp", m_time);
                                        insert.Parameters.AddWithValue("@Status", status_text);
                                        insert.Parameters.AddWithValue("@RSSI", rssi);

                                        insert.ExecuteNonQuery();
                                    }
                                    if (count_id == 1)
                                    {

                                        SqlCeCommand update = new SqlCeCommand("update tab1 SET GroupID=@GroupID,MeterType=@MeterType,TimeStamp=@TimeStamp,LastReading=@LastReading,Status=@Status,RSSI=@RSSI" +
                                            " where MeterID=@MeterID", conn);
                                        update.Parameters.AddWithValue("@GroupID", grpid.ToString("X"));
                                        update.Parameters.AddWithValue("@MeterType", metertype);
                                        update.Parameters.AddWithValue("@TimeStamp", m_time);
                                        update.Parameters.AddWithValue("@LastReading", receiveframe);
                                        update.Parameters.AddWithValue("@Status", status_text);
                                        update.Parameters.AddWithValue("@RSSI", rssi);
                                        update.Parameters.AddWithValue("@MeterID", hexValues);
                                        update.ExecuteNonQuery();
                                    }


                                    // Scans every MeterID in tab1 and sets Status to 'Online' for
                                    // the row matching this record. This replaces the status_text
                                    // stored just above.
                                    SqlCeCommand selects = new SqlCeCommand("select MeterID from tab1", conn);
                                    SqlCeDataReader dr1 = selects.ExecuteReader();
                                    while (dr1.Read())
                                    {
                                        if (dr1[0].ToString() == hexValues)
                                        {
                                            SqlCeCommand upadte_online = new SqlCeCommand("update tab1 SET Status='Online' where MeterID=@MeterID", conn);
                                            upadte_online.Parameters.AddWithValue("@MeterID", hexValues);
                                            upadte_online.ExecuteNonQuery();
                                        }
                                    }
                                    dr1.Close();
                                }
                                // This status is set once, after all records have been stored.
                                label_Status.Content = "Meters Data Received with Success";
                            }
                        else
                        {
                           

                            // If ReadMeterData fails and the group reported zero meters, every row
                            // in tab1 is marked Offline. If it fails with a nonzero count, tab1 is
                            // left unchanged.
                            if (parameters[1] == 0x00)
                            {
                                SqlCeCommand offline = new SqlCeCommand("update tab1 SET Status='Offline'", conn);
                                offline.ExecuteNonQuery();
                            }
                            
                        }
                        // show result
                        this.Dispatcher.Invoke(new UpdateValue(() =>
                        {               

                            // Dispatcher.Invoke runs this reload on the window's dispatcher thread
                            // and waits for it to finish. The grid shows all of tab1, not only the
                            // records read in this pass.
                            SqlCeDataAdapter adapter = new SqlCeDataAdapter("select * from tab1", conn);
                            DataSet s = new DataSet();
                            adapter.Fill(s, "tab1");
                            datagrid_meters.ItemsSource = s.Tables[0].DefaultView;
                            datagrid_meters.Items.Refresh();
                           
                        }));
                }
                else
                {
                    // When GetGroupAttr fails, disconnect() runs and neither the table nor the
                    // grid is touched.
                    disconnect();
                }
           
           
        }

        /// <summary>
        /// Calls disable_thread first, then does one refresh_meter pass.
        /// </summary>
        private void button3_Click_1(object sender, RoutedEventArgs e)
        {
            disable_thread();
            refresh_meter();
        }

        private void datagrid_meters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// After the user confirms, sends the selected meter's ID to the device. The row is removed
        /// from tab1 only when the device accepts the request.
        /// </summary>
        private void button_Delete_Click(object sender, RoutedEventArgs e)
        {
            disable_thread();
                       
            MessageBoxResult result = MessageBox.Show("This will delete selected Meter.Do you want to Continue?", "Message", MessageBoxButton.YesNo, MessageBoxImage.Question);
            
            if (result == MessageBoxResult.Yes)
            {
                UInt32 retval = 0;
               // The 64-byte request has byte 0 as the command, byte 1 left at 0, bytes 2-9 as the
               // ID, and the remaining 54 bytes as zeros.
               byte[] parameters = new byte[2 + 8 + 54];
                // With no row selected, the user is told and nothing is sent.
                if (datagrid_meters.SelectedIndex == -1)
                {
                    MessageBox.Show("Select Meter Row to Delete", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
               }
                try
                {
                    // The first column of the selected row is the hex MeterID. It is stored in the
                    // Meter_Edit_ID field, which keeps that value after this method returns.
                    Meter_Edit_ID = ((DataRowView)datagrid_meters.SelectedItem).Row.ItemArray[0].ToString();
                }
                catch (Exception)
                {
                    // Without the selected row's ID nothing is deleted.
                    MessageBox.Show("Select Meter Row to Delete", "Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                // Byte 0 is 0x01 in this delete request, sent through WMBUSAPI_AddUpdateMeter.
                parameters[0] = 0x01;

                string meter_dec = "";
                // The ID is parsed as hex outside any try, so a value that is not hex throws. For
                // example, "12345678" gives 305419896.
                meter_dec = Convert.ToString(Convert.ToInt64(Meter_Edit_ID, 16), 10);

                Int64 m_id = Convert.ToInt64(meter_dec);
                // Bytes 2-9 take the ID lowest byte first, the same order refresh_meter reads from
                // offsets 3-10. The right shift keeps the sign, but each byte cast keeps only the
                // low 8 bits, so all 16 hex digits survive.
                parameters[2] = (byte)m_id;
                m_id >>= 8;
                parameters[3] = (byte)m_id;
                m_id >>= 8;
                parameters[4] = (byte)m_id;
                m_id >>= 8;
                parameters[5] = (byte)m_id;
                m_id >>= 8;
                parameters[6] = (byte)m_id;
                m_id >>= 8;
                parameters[7] = (byte)m_id;
                m_id >>= 8;
                parameters[8] = (byte)m_id;
                m_id >>= 8;
                parameters[9] = (byte)m_id;


                retval = WMBusSDKInterface.WMBUSAPI_AddUpdateMeter(parameters);

                // Only after the device accepts is the row deleted by MeterID and the grid
                // reloaded from tab1.
                if (retval == 0)
                {
                    SqlCeCommand delete_meter = new SqlCeCommand("delete from tab1 where MeterID=@MeterID", conn);
                    delete_meter.Parameters.AddWithValue("@MeterID", Meter_Edit_ID);
                    delete_meter.ExecuteNonQuery();
                    SqlCeDataAdapter adapter1 = new SqlCeDataAdapter("select * from tab1", conn);
                    DataSet s1 = new DataSet();
                    adapter1.Fill(s1, "tab1");
                    datagrid_meters.ItemsSource = s1.Tables[0].DefaultView;
                    datagrid_meters.Items.Refresh();
                }
                else
                {
                    // On a nonzero return, disconnect() runs and the row stays in tab1 and in the
                    // grid.
                    disconnect();
                }
            }
        }
    }
    }
