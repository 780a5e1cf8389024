using System.Reflection;
using System.Windows;

namespace WirelessMBusGUI
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml: the program's name and version.
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            label_Version.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
