// ConsoleHost commands for the Client Security wizard's logic: Intel Authenticate policy, credentials, the Sure Run manifest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string ClientSecurityUsage =
            "  iapolicy [key=value ...]                      the Intel Authenticate policy the Client Security wizard builds from its dictionary\n" +
            "                                                (LogonPolicyAdmin, RuntimePolicyAdmin, VPNPolicyAdmin as e.g. 3,128; PinMinLength)\n" +
            "  clientsecurity <baseline> [key=value ...]     the wizard's finish with Intel Authenticate on: that policy under IA, then CreatePolicy\n" +
            "                                                (ModifyPolicy when the baseline has the policy)\n" +
            "  credentials <list> [IA]                       a stored credential list (e.g. 3,128) as the pages show it, and stored again\n" +
            "  credadd <list> <primary> [secondary]          may the entry join the list (CredentialValidator.IsAddAllowed); the list with it\n" +
            "  iasave <pfx> <password>                       the Intel Authenticate page's Save Certificate, through IntelAuthenticateHelper\n" +
            "  manifest <file> [edit]                        load HEPManifest.xml, make the edit, save, reload and show it; edits:\n" +
            "                                                watch <guid> <status>, custom <guid> <description> <publisher> <path> <status>,\n" +
            "                                                option <group> <option> <true|false>, autoupdate <true|false>, isolation <true|false>\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunClientSecurity(LANRAVANCore core, List<string> words)
        {
            string command = words[0].ToLowerInvariant();
            if (command == "iapolicy" || command == "clientsecurity" || command == "iasave")
            {
                // The wizard's constructor hands the console's connection to the helper.
                IntelAuthenticateHelper.Init(core);
            }
            switch (command)
            {
                case "iapolicy":
                    return "GetIAPolicyString: " + IntelAuthenticate.GetIAPolicyString(Settings(words.Skip(1)));
                case "clientsecurity":
                    Dictionary<string, object> dictionary = Settings(words.Skip(2));
                    dictionary["IA"] = IntelAuthenticate.GetIAPolicyString(dictionary);
                    return SavePolicy(core, FeatureType.CLIENT_SECURITY_POLICY, words[1], dictionary);
                case "credentials":
                    List<CredentialTuple> credentials = CredentialConverter.ConvertStringToCredentialList(words[1], words.Count > 2 && words[2] == "IA");
                    return "ConvertStringToCredentialList: " + CredentialConverter.ConvertCredentialListToPropertyString(credentials)
                        + "\nConvertCredentialListToString: " + CredentialConverter.ConvertCredentialListToString(credentials);
                case "credadd":
                    List<CredentialTuple> list = CredentialConverter.ConvertStringToCredentialList(words[1], true);
                    CredentialTuple entry = new CredentialTuple { Primary = words[2], Secondary = words.Count > 3 ? words[3] : UIFactorName.NoCredential };
                    List<string> conflicting;
                    CredentialValidationResult result = CredentialValidator.IsAddAllowed(list, entry, out conflicting);
                    if (result != CredentialValidationResult.SUCCESS)
                    {
                        return "IsAddAllowed: " + result + (conflicting.Count > 0 ? " (" + string.Join(", ", conflicting) + ")" : "");
                    }
                    list.Add(entry);
                    return "IsAddAllowed: " + result + "\nConvertCredentialListToString: " + CredentialConverter.ConvertCredentialListToString(list);
                case "iasave":
                    SecureString password = null;
                    if (!string.IsNullOrWhiteSpace(words[2]))
                    {
                        password = new SecureString();
                        Array.ForEach(words[2].ToArray(), password.AppendChar);
                        password.MakeReadOnly();
                    }
                    return "StoreIACertificate: " + IntelAuthenticateHelper.StoreIACertificate(words[1], password)
                        + "\nRetrieveIACertificate: " + IntelAuthenticateHelper.RetrieveIACertificate();
                case "manifest":
                    return EditManifest(words);
                default:
                    return null;
            }
        }

        /// <summary>Loads the manifest, makes the edit, writes it back and shows what a new load reads.</summary>
        private static string EditManifest(List<string> words)
        {
            ManifestObject manifest = XMLHelper.LoadObjectFromFile(words[1]);
            switch (words.Count > 2 ? words[2].ToLowerInvariant() : "")
            {
                case "watch":
                    manifest.UpdatedItemWatchStatus(Guid.Parse(words[3]), int.Parse(words[4]));
                    break;
                case "custom":
                    manifest.UpdateAddCustomWatchItem(Guid.Parse(words[3]), words[4], words[5], words[6], int.Parse(words[7]));
                    break;
                case "option":
                    manifest.UpdateOptionSelectedStatus(words[3], words[4], bool.Parse(words[5]));
                    break;
                case "autoupdate":
                    manifest.EnableAutomaticUpdate = bool.Parse(words[3]);
                    break;
                case "isolation":
                    manifest.EnableNetworkIsolation = bool.Parse(words[3]);
                    break;
            }
            XMLHelper.WriteXMLToFile(manifest, words[1]);
            manifest = XMLHelper.LoadObjectFromFile(words[1]);
            StringBuilder text = new StringBuilder("WriteXMLToFile: " + words[1]);
            text.Append("\n  EnableAutomaticUpdate=" + manifest.EnableAutomaticUpdate + " EnableNetworkIsolation=" + manifest.EnableNetworkIsolation
                + " GetThresholdValues=" + string.Join(",", manifest.GetThresholdValues()));
            AppendItems(text, manifest.Items, "\n  ");
            return text.ToString();
        }

        private static void AppendItems(StringBuilder text, IList<IItem> items, string indent)
        {
            foreach (IItem item in items)
            {
                Group group = item as Group;
                WatchedItem watched = item as WatchedItem;
                OptionItem option = item as OptionItem;
                if (group != null)
                {
                    text.Append(indent + "group " + group.Name + " (" + group.GroupId + ")");
                    AppendItems(text, group.Items, indent + "  ");
                }
                else if (watched != null)
                {
                    text.Append(indent + watched.Id + " " + watched.Name + " watchStatus=" + watched.WatchStatus
                        + (watched.Path != null ? " path=" + watched.Path + " publisher=" + watched.Publisher : ""));
                    AppendItems(text, watched.Items, indent + "  ");
                }
                else if (option != null)
                {
                    text.Append(indent + option.GroupName + "/" + option.OptionName + " selected=" + option.Selected);
                }
            }
        }
    }
}
