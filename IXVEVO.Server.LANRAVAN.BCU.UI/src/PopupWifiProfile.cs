// The dialog that edits a preboot Wi-Fi profile setting of BCUAdvancedView: OK stores the text as the setting's value.
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.BCU.UI.Entities;

namespace IXVEVO.Server.LANRAVAN.BCU.UI
{
    public class PopupWifiProfile : Window
    {
        public PopupWifiProfile(BcuSetting bcuSetting)
        {
            Title = bcuSetting.SettingName;
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            TextBox profile = new TextBox { Text = bcuSetting.Settings[0].SelectedValue?.ToString(), Margin = new Thickness(4) };
            Button ok = new Button { Content = "OK", MinWidth = 60, Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            ok.Click += (s, e) =>
            {
                bcuSetting.Settings[0].SelectedValue = profile.Text;
                DialogResult = true;
            };

            StackPanel panel = new StackPanel();
            panel.Children.Add(profile);
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
