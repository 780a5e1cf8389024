// Replacement for AvalonControlsLibrary's DateTimePicker: a text box that shows and edits
// DateTimeSelected, date and time to the second.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AC.AvalonControlsLibrary.Controls
{
    public class DateTimePicker : UserControl
    {
        public static readonly DependencyProperty DateTimeSelectedProperty =
            DependencyProperty.Register("DateTimeSelected", typeof(DateTime), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTime DateTimeSelected
        {
            get { return (DateTime)GetValue(DateTimeSelectedProperty); }
            set { SetValue(DateTimeSelectedProperty, value); }
        }

        public DateTimePicker()
        {
            TextBox box = new TextBox();
            box.SetBinding(TextBox.TextProperty, new Binding("DateTimeSelected") { Source = this, StringFormat = "yyyy-MM-dd HH:mm:ss" });
            Content = box;
        }
    }
}
