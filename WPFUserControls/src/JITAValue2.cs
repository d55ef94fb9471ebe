/*
 * One removable-media access value on RemovableMediaPage2: the access a user group gets (JitaAccess)
 * and, for just-in-time access, how long it lasts (JitaDuration). The control is a choice of access
 * beside a duration field, both bound to its two properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WPFUserControls
{
    /// <summary>
    /// Stored by the pages as the member's number in text ("0".."3").
    /// </summary>
    public enum JITAccess
    {
        FullAccess,
        ReadOnly,
        NoAccess,
        JustInTime
    }

    public class JITAValue2 : UserControl
    {
        public static readonly DependencyProperty JitaAccessProperty =
            DependencyProperty.Register("JitaAccess", typeof(JITAccess), typeof(JITAValue2),
                new FrameworkPropertyMetadata(JITAccess.FullAccess, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty JitaDurationProperty =
            DependencyProperty.Register("JitaDuration", typeof(int), typeof(JITAValue2),
                new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public JITAccess JitaAccess
        {
            get { return (JITAccess)GetValue(JitaAccessProperty); }
            set { SetValue(JitaAccessProperty, value); }
        }

        public int JitaDuration
        {
            get { return (int)GetValue(JitaDurationProperty); }
            set { SetValue(JitaDurationProperty, value); }
        }

        public JITAValue2()
        {
            ComboBox access = new ComboBox { ItemsSource = Enum.GetValues(typeof(JITAccess)) };
            access.SetBinding(ComboBox.SelectedItemProperty, new Binding("JitaAccess") { Source = this });
            TextBox duration = new TextBox { MinWidth = 40 };
            duration.SetBinding(TextBox.TextProperty, new Binding("JitaDuration") { Source = this });
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(access);
            panel.Children.Add(duration);
            Content = panel;
        }
    }
}
