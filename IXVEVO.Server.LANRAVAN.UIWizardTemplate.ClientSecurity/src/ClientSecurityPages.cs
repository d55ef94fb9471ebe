/*
 * The Client Security wizard's pages that ClientSecurityUI3 names beside the four it holds, in their
 * plainest form: the Windows logon and session pages keep a credential list in the dictionary; the
 * others carry only the values ClientSecurityUI3 reads and sets on them when leaving a page and before saving.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// A credential list page: a primary and an optional secondary factor are picked and added as one entry
    /// when CredentialValidator allows it; the list is stored as numbers (CredentialConverter) under PolicyKey.
    /// </summary>
    public abstract class CredentialPolicyPage : UserControl, ITabbedPluginPage
    {
        /// <summary>The factors offered; Intel Face has no number in the stored form, so it is not offered.</summary>
        private static readonly string[] factorNames =
        {
            UIFactorName.Password, UIFactorName.FingerPrint, UIFactorName.SmartCard, UIFactorName.SpareKey, UIFactorName.ContactlessCard,
            UIFactorName.PIN, UIFactorName.ProximityCard, UIFactorName.Bluetooth, UIFactorName.RSASecureID, UIFactorName.VirtualSmartCard,
            UIFactorName.IAPin, UIFactorName.IABluetooth, UIFactorName.IAFingerPrint
        };

        private readonly ComboBox primary = new ComboBox { ItemsSource = factorNames, Width = 150 };
        private readonly ComboBox secondary = new ComboBox { ItemsSource = new[] { UIFactorName.NoCredential }.Concat(factorNames), Width = 150 };
        private readonly ListBox entries = new ListBox { Height = 200 };
        private readonly TextBlock message = new TextBlock();
        private ObservableCollection<CredentialTuple> winLogonPolicy;

        protected CredentialPolicyPage()
        {
            Button add = new Button { Content = "Add" }, remove = new Button { Content = "Remove" };
            add.Click += (sender, e) => AddEntry();
            remove.Click += (sender, e) => WinLogonPolicy.Remove(entries.SelectedItem as CredentialTuple);
            WinLogonPolicy = new ObservableCollection<CredentialTuple>();
            ClearCredentials();
            Content = new StackPanel
            {
                Children = { PolicyCheckBox, new StackPanel { Orientation = Orientation.Horizontal, Children = { primary, secondary, add, remove } }, message, entries }
            };
        }

        /// <summary>The key of the Client Security dictionary the list is stored under.</summary>
        protected abstract string PolicyKey { get; }

        /// <summary>The page's check box, shown above the picker.</summary>
        protected abstract CheckBox PolicyCheckBox { get; }

        public ObservableCollection<CredentialTuple> WinLogonPolicy
        {
            get { return winLogonPolicy; }
            set { entries.ItemsSource = winLogonPolicy = value; }
        }

        /// <summary>Clears the credentials picked but not added.</summary>
        public void ClearCredentials()
        {
            primary.SelectedIndex = -1;
            secondary.SelectedIndex = 0;
            message.Text = "";
        }

        private void AddEntry()
        {
            if (primary.SelectedItem == null)
            {
                return;
            }
            CredentialTuple entry = new CredentialTuple { Primary = (string)primary.SelectedItem, Secondary = (string)secondary.SelectedItem };
            List<string> conflicting;
            CredentialValidationResult result = CredentialValidator.IsAddAllowed(WinLogonPolicy.ToList(), entry, out conflicting);
            if (result != CredentialValidationResult.SUCCESS)
            {
                message.Text = result + (conflicting.Count > 0 ? " (" + string.Join(", ", conflicting) + ")" : "");
                return;
            }
            WinLogonPolicy.Add(entry);
            ClearCredentials();
        }

        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            object value;
            pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY].TryGetValue(PolicyKey, out value);
            WinLogonPolicy = CredentialConverter.ConvertStringToCredentialList2(value == null ? "" : value.ToString(), true);
        }

        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, object> dictionary = pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY];
            dictionary[PolicyKey] = StoredList(dictionary);
        }

        protected virtual string StoredList(Dictionary<string, object> dictionary)
        {
            return CredentialConverter.ConvertCredentialListToString(WinLogonPolicy);
        }
    }

    /// <summary>Windows Logon Policy.</summary>
    public class WindowsLogonPage2 : CredentialPolicyPage
    {
        public CheckBox SessionPolicychk = new CheckBox { Content = "Use the logon policy for the Windows session" };

        protected override CheckBox PolicyCheckBox
        {
            get { return SessionPolicychk; }
        }

        protected override string PolicyKey
        {
            get { return "LogonPolicyAdmin"; }
        }
    }

    /// <summary>Windows Session Policy.</summary>
    public class WindowsSessionPage2 : CredentialPolicyPage
    {
        public CheckBox CopySettings = new CheckBox { Content = "Use the Windows logon policy" };

        public bool UseLogonPolicy { get; set; }

        protected override CheckBox PolicyCheckBox
        {
            get { return CopySettings; }
        }

        protected override string PolicyKey
        {
            get { return "RuntimePolicyAdmin"; }
        }

        /// <summary>The logon list (the logon page, before this one, has stored it) when the session uses the logon policy.</summary>
        protected override string StoredList(Dictionary<string, object> dictionary)
        {
            object logon;
            return UseLogonPolicy && dictionary.TryGetValue("LogonPolicyAdmin", out logon) ? (string)logon : base.StoredList(dictionary);
        }
    }

    /// <summary>Sure Recover: the platform image and recovery agent locations and their keys.</summary>
    public class SureRecoverPage2 : UserControl
    {
        public CheckBox plateformRecCB = new CheckBox { Content = "Platform recovery" };

        public PRRecoveryImageLocation RecoveryImageURLOption { get; set; }

        public PRRecoveryEnvironmentLocation AgentRecoveryImageURLOption { get; set; }

        public bool IsCustomRevoveryImageLocationValid { get; set; }

        public bool IsCustomAgentRevoveryImageLocationValid { get; set; }

        public bool IsCustomRecoveryVerificationKey { get; set; }

        public bool IsCustomAgentRecoveryVerificationKey { get; set; }

        public string PlatformRecoveryVal { get; set; } = "Enable";

        public SureRecoverPage2()
        {
            Content = plateformRecCB;
        }
    }

    /// <summary>Security provisioning: the command and whether its certificate was submitted.</summary>
    public class SecurityProvisioningPage2 : UserControl
    {
        public bool IsCertificateSubmitted { get; set; }

        public P21Commands P21CommandType { get; set; } = P21Commands.INITIAL_PROVISION;
    }

    /// <summary>Sure Run.</summary>
    public class SureRunPage2 : UserControl
    {
        private CheckBox enableHEPCB = new CheckBox { Content = "Enabled" };

        public bool EnableHEP
        {
            get { return enableHEPCB.IsChecked == true; }
            set { enableHEPCB.IsChecked = value; }
        }

        public SureRunPage2()
        {
            Content = enableHEPCB;
        }
    }
}
