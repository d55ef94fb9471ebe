/*
 * A WPF user control that holds one TimeSpans value as a bindable dependency property and loads
 * its markup in the constructor.
 */
using IXVEVO.Server.LANRAVAN.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for WeeklyTimeSpan.xaml
    /// </summary>
    public partial class WeeklyTimeSpan : UserControl
    {
        public TimeSpans WeeklyTimeSpans
        {
            get { return (TimeSpans)GetValue(WeeklyTimeSpan.WeeklyTimeSpansProperty); }
            set { SetValue(WeeklyTimeSpan.WeeklyTimeSpansProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so no default, change callback or validation is attached,
        /// and the value is whatever a caller or binding sets.
        /// </summary>
        public static readonly DependencyProperty WeeklyTimeSpansProperty =
            DependencyProperty.Register("WeeklyTimeSpans",
                typeof(TimeSpans), typeof(WeeklyTimeSpan));

        public WeeklyTimeSpan()
        {
            InitializeComponent();
        }
    }
}
