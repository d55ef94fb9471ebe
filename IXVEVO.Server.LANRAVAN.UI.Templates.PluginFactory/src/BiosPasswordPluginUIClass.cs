/*
 * The BIOS-password wizard that PluginUIFactory builds directly: one page for the password and its
 * confirmation. On finish (PreSavePolicyCheck, asked before the policy is saved) the two must match,
 * and the password is stored through LANRAVANCore.CreateAndStoreBiosPassword.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.BiosPasswordPlugin
{
    public class BiosPasswordPluginUIClass : TabbedPluginUIBase2, ITabPageNavigationNotifier
    {
        private readonly LANRAVANCore lanravanCore;

        public BiosPasswordPluginUIClass(LANRAVANCore lanravanCore, bool isEditPolicy)
        {
            this.lanravanCore = lanravanCore;
            navController = new NavigationController2();
            navController.Nodes.Add(new NavigationNode2 { Title = PluginTitle, PageControl = new BiosPasswordPage() });
            pluginInfoManager = new CommonInformationManager(FeatureType.BIOS_PASSWORD_POLICY, new Dictionary<string, object>());
        }

        public override System.Drawing.Image PluginImage
        {
            get { return null; }
        }

        public override string PluginTitle
        {
            get { return "BIOS Password"; }
        }

        public override Dictionary<string, object> SummaryDataDictionary
        {
            get { return new Dictionary<string, object>(); }
        }

        public override int Width
        {
            get { return 730; }
        }

        public override int Height
        {
            get { return 430; }
        }

        public override bool BiosPasswordRequired
        {
            get { return false; }
        }

        bool ITabPageNavigationNotifier.PostValidate(string tabPageName, out string message)
        {
            message = string.Empty;
            return true;
        }

        bool ITabPageNavigationNotifier.PreSavePolicyCheck(out string message)
        {
            BiosPasswordPage page = (BiosPasswordPage)navController.PageControls[0];
            return BiosPasswordStore.Store(lanravanCore, page.Password.Password, page.Confirmation.Password, out message);
        }
    }

    /// <summary>
    /// The page: the password and its confirmation.
    /// </summary>
    public class BiosPasswordPage : UserControl
    {
        public PasswordBox Password { get; } = new PasswordBox();

        public PasswordBox Confirmation { get; } = new PasswordBox();

        public BiosPasswordPage()
        {
            StackPanel panel = new StackPanel { Margin = new System.Windows.Thickness(10) };
            panel.Children.Add(new Label { Content = "BIOS password" });
            panel.Children.Add(Password);
            panel.Children.Add(new Label { Content = "Confirm the password" });
            panel.Children.Add(Confirmation);
            Content = panel;
        }
    }

    /// <summary>
    /// What the wizard does on finish, apart from its page.
    /// </summary>
    public static class BiosPasswordStore
    {
        public static bool Store(LANRAVANCore lanravanCore, string password, string confirmation, out string message)
        {
            if (password != confirmation)
            {
                message = "The password and its confirmation differ.";
                return false;
            }
            LANRAVANResult result = lanravanCore.CreateAndStoreBiosPassword(password);
            message = "CreateAndStoreBiosPassword: " + result;
            return result == LANRAVANResult.SUCCESS;
        }
    }
}
