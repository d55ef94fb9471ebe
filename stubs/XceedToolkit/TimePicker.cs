/*
 * Stand-in for the Xceed WPF toolkit's TimePicker (the package is not served): a text field that
 * holds a time of day as typed. DailyTimeSpan places two and sets none of their members.
 */
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class TimePicker : TextBox
    {
    }
}
