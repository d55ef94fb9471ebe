/*
 * A WPF user control that exposes a caption, a header flag and a DateTime value as dependency
 * properties, so that markup can bind and style them. The constructor loads the control's markup.
 */
using IXVEVO.Server.LANRAVAN.UI.Controls;
using Xceed.Wpf.Toolkit;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.PowerManagement
{
    /// <summary>
    /// Interaction logic for DailyTimeSpan.xaml
    /// </summary>
    public partial class DailyTimeSpan : UserControl
    {
        public string Caption
        {
            get { return (string)GetValue(DailyTimeSpan.CaptionProperty); }
            set { SetValue(DailyTimeSpan.CaptionProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so an unset Caption reads as null and no change callback or
        /// coercion runs.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption",
                typeof(string), typeof(DailyTimeSpan));

        public bool ShowHeader
        {
            get { return (bool)GetValue(DailyTimeSpan.ShowHeaderProperty); }
            set { SetValue(DailyTimeSpan.ShowHeaderProperty, value); }
        }

        /// <summary>
        /// With no metadata, ShowHeader reads false until it is set.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader",
                typeof(bool), typeof(DailyTimeSpan));

        public DateTime Value
        {
            get { return (DateTime)GetValue(DailyTimeSpan.ValueProperty); }
            set { SetValue(DailyTimeSpan.ValueProperty, value); }
        }

        /// <summary>
        /// No default is given, so an unset Value is DateTime's default (year 1, midnight), not the
        /// current time.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                typeof(DateTime), typeof(DailyTimeSpan));

        public DailyTimeSpan()
        {
            InitializeComponent();
        }
    }
}
