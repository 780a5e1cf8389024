/*
 * Adds a static string field and a parameterless delegate type to the main window class.
 */
using System.IO.Ports;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using AC.AvalonControlsLibrary.Controls;
using Microsoft.Windows.Controls;
using WirelessMBusGUI;

namespace WirelessMBusGUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so every window instance shares one value; it starts as an empty string.
        /// </summary>
        public static string selected= "";
        /// <summary>
        /// Matches any method taking no arguments and returning nothing.
        /// </summary>
        public delegate void UpdateValue();
    }
}
