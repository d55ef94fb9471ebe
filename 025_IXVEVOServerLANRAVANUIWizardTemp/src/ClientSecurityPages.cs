/*
 * The Client Security wizard's pages that ClientSecurityUI3 names beside the four it holds, in their
 * plainest form: each shows its check box and carries only the values ClientSecurityUI3 reads and
 * sets on it when leaving a page and before saving.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>Windows Logon Policy.</summary>
    public class WindowsLogonPage2 : UserControl
    {
        public CheckBox SessionPolicychk = new CheckBox { Content = "Use the logon policy for the Windows session" };

        public ObservableCollection<CredentialTuple> WinLogonPolicy { get; set; } = new ObservableCollection<CredentialTuple>();

        public WindowsLogonPage2()
        {
            Content = SessionPolicychk;
        }

        /// <summary>Clears the credentials picked but not added; this form has no such picker.</summary>
        public void ClearCredentials()
        {
        }
    }

    /// <summary>Windows Session Policy.</summary>
    public class WindowsSessionPage2 : UserControl
    {
        public CheckBox CopySettings = new CheckBox { Content = "Use the Windows logon policy" };

        public ObservableCollection<CredentialTuple> WinLogonPolicy { get; set; } = new ObservableCollection<CredentialTuple>();

        public bool UseLogonPolicy { get; set; }

        public WindowsSessionPage2()
        {
            Content = CopySettings;
        }

        /// <summary>Clears the credentials picked but not added; this form has no such picker.</summary>
        public void ClearCredentials()
        {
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
