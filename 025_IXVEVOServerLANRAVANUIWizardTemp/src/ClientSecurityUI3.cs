using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        bool ITabPageNavigationNotifier.PostValidate(string tabPageName, out string message)
        {
            message = string.Empty;
            switch (tabPageName)
            {
                case "Authentication":
                    break;
                case "Windows Logon Policy":
                    if (wlPage.SessionPolicychk.IsChecked == true)
                    {
                        wsPage.WinLogonPolicy = wlPage.WinLogonPolicy;
                        wsPage.UseLogonPolicy = true;
                    }
                    else
                    {
                        wsPage.UseLogonPolicy = false;
                    }
                    wlPage.ClearCredentials();
                    break;
                case "Windows Session Policy":
                    if (wsPage.CopySettings.IsChecked == true)
                    {
                        wlPage.SessionPolicychk.IsChecked = true;
                        wsPage.UseLogonPolicy = true;
                    }
                    else
                    {
                        wlPage.SessionPolicychk.IsChecked = false;
                        wsPage.UseLogonPolicy = false;
                    }
                    wsPage.ClearCredentials();
                    break;
                case "IXVEVO Sure Recover":
                    if (recoveryPage.plateformRecCB.IsChecked == false)
                    {
                        return true;
                    }
                    if (recoveryPage.RecoveryImageURLOption == PRRecoveryImageLocation.Custom && recoveryPage.AgentRecoveryImageURLOption == PRAgentRecoveryImageLocation.Custom)
                    {
                        if (!recoveryPage.IsCustomRevoveryImageLocationValid && !recoveryPage.IsCustomAgentRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_1, Resources.PlatformImage, Resources.Recovery_Agent_Label);
                            return false;
                        }

                        if (!recoveryPage.IsCustomRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_2, Resources.PlatformImage);
                            return false;
                        }

                        if (!recoveryPage.IsCustomAgentRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_2, Resources.Recovery_Agent_Label);
                            return false;
                        }

                    }

                    if (recoveryPage.RecoveryImageURLOption == PRRecoveryImageLocation.Custom)
                    {

                        if (!recoveryPage.IsCustomRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_2, Resources.PlatformImage);
                            return false;
                        }

                        if (!recoveryPage.IsCustomRecoveryVerificationKey)
                        {
                            message = string.Format(Resources.HPSureRecovery_Cert_Error, Resources.PlatformRecovery_Label9);
                            return false;
                        }
                    }

                    if (recoveryPage.AgentRecoveryImageURLOption == PRAgentRecoveryImageLocation.Custom)
                    {
                        if (!recoveryPage.IsCustomAgentRevoveryImageLocationValid)
                        {
                            message = "Please provide valid details for " + Resources.Recovery_Agent_Label;
                            return false;
                        }
                        if (!recoveryPage.IsCustomAgentRecoveryVerificationKey)
                        {
                            message = string.Format(Resources.HPSureRecovery_Cert_Error, Resources.Rec_Agent_Verification_Key_Label);
                            return false;
                        }
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        bool ITabPageNavigationNotifier.PreSavePolicyCheck(out string message)
        {
            StringBuilder builder = new StringBuilder();
            bool proceed = true;

            if (!spPage.IsCertificateSubmitted)
            {
                string text = Resources.SecurityProvisioning_Error1 + "\n" +
                    Resources.SecurityProvisioning_Error2 + "\n" +
                    Resources.SecurityProvisioning_Error3;
                DialogResult result = System.Windows.Forms.MessageBox.Show(text, PluginTitle, MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                    proceed = true;
                else
                {
                    proceed = false;
                }
            }
            if (P21Commands.OSEncryptionDecrypt == spPage.P21CommandType)
            {
                hepPage.EnableHEP = false;
                recoveryPage.PlatformRecoveryVal = "Disable";
            }
            message = builder.ToString();
            return proceed;
        }

        private static bool TestCSDictForEquality(Dictionary<string, object> dict1, Dictionary<string, object> dict2)
        {
            if (dict1.Count != dict2.Count)
            {
                return false;
            }
            else
            {
                foreach (KeyValuePair<string, object> pair in dict1)
                {
                    dynamic dict2Value;
                    dict2.TryGetValue(pair.Key, out dict2Value);
                    if (dict2Value == null ||
                        !dict2Value.Equals(pair.Value))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
