// Replacement for the old WPF Toolkit's DataGrid: the program's XAML names the toolkit's
// DataGrid, and WPF's own DataGrid does the work.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
