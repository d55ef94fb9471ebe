/*
 * The dialog BaselineHelper.SelectBaseline shows when no baseline is remembered: the site's
 * configuration baselines (with policyPresent, only those that hold the feature's policy) in a
 * list. OK returns the chosen one in SelectdBaseline; closing the dialog otherwise leaves it null.
 */
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.UI
{
    public class SelectBaselineDialog : Window
    {
        public BaselineConfigurationItem SelectdBaseline { get; private set; }

        public SelectBaselineDialog(ConnectionManagerBase connectionManager, FeatureType featureType, bool policyPresent)
        {
            LANRAVANCore lanravanCore = LANRAVANCore.GetInstance(connectionManager);
            ListBox list = new ListBox { DisplayMemberPath = "Name" };
            foreach (BaselineConfigurationItem baseline in lanravanCore.GetAllConfigurationBaselines())
            {
                if (!policyPresent || BaselineHelper.IsPolicyPresent(featureType, baseline, lanravanCore))
                    list.Items.Add(baseline);
            }
            Button ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) => { SelectdBaseline = list.SelectedItem as BaselineConfigurationItem; Close(); };
            DockPanel.SetDock(ok, Dock.Bottom);
            Title = "Select a baseline";
            Width = 400;
            Height = 300;
            Content = new DockPanel { Children = { ok, list } };
        }
    }
}
