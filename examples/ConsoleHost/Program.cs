// The console's part for the server SDK: connects to the site (the site stand-in here), hands the
// connection to LANRAVANCore.GetInstance and reads one command a line from standard input. Each command
// calls the SDK entry that the console or a plug-in's wizard calls for one job and prints what it returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using Examples;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.Win32;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string Usage =
            "commands (names with spaces in double quotes; feature = FeatureType name, e.g. AUDIO_POLICY):\n" +
            "  baseline <baseline>                           create an empty baseline\n" +
            "  create <feature> <baseline> [key=value ...]   create the feature's policy (a new baseline if none has the name)\n" +
            "  read <feature> <baseline>                     the policy's settings\n" +
            "  modify <feature> <baseline> [key=value ...]   replace the policy's settings\n" +
            "  clone <feature> <baseline>                    give the baseline its own copy of the policy\n" +
            "  remove <feature> <baseline>                   remove the policy from the baseline\n" +
            "  deploy <baseline> <collection>                deploy the baseline to the collection\n" +
            "  list                                          the baselines and their configuration items\n" +
            "  hwinv <feature> <collection>                  create and deploy the feature's hardware inventory classes\n" +
            "  cert <IA|SIGN|KEY_ENFORCEMENT> <pfx> <pwd>    store a signing certificate in the site\n" +
            "a value Type.Member (e.g. P21Commands.INITIAL_PROVISION) is handed over as that SDK enum value\n";

        public static int Main(string[] args)
        {
            LANRAVANCore core = Connect(args.Length > 0 ? args[0] : "localhost");
            if (core == null)
            {
                Console.WriteLine("Unable to connect to the site");
                Serilog.Log.CloseAndFlush();
                return 1;
            }
            Console.WriteLine("Connected to site " + core.lanravanSCCM.GetSiteServerCode() + ". Type help for the commands.");
            Words.ReadCommands(words => Run(core, words));
            // The log's file sink writes asynchronously: what is still queued is written before the host exits.
            Serilog.Log.CloseAndFlush();
            return 0;
        }

        /// <summary>
        /// Connects as the console does: the site connection handed to LANRAVANCore.GetInstance, and the site recorded
        /// where the console keeps its last connection (HKCU ConfigMgr10 MRU): the SDK's classes that are handed no
        /// connection (LANRAVANCore.GetInstance()) connect to the site named there.
        /// </summary>
        public static LANRAVANCore Connect(string server)
        {
            WqlConnectionManager connection = new WqlConnectionManager();
            connection.Connect(server);
            LANRAVANCore core = LANRAVANCore.GetInstance(connection);
            if (core != null)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1"))
                {
                    key.SetValue("ServerName", core.lanravanSCCM.GetSiteServerName());
                    key.SetValue("SiteCode", core.lanravanSCCM.GetSiteServerCode());
                }
            }
            return core;
        }

        public static string Run(LANRAVANCore core, List<string> words)
        {
            string command = words[0].ToLowerInvariant();
            BaselineConfigurationItem baseline;
            switch (command)
            {
                case "baseline":
                    return "CreateEmptyBaseline: " + core.CreateEmptyBaseline(words[1], out baseline);
                case "create":
                    baseline = Baseline(core, words[2]);
                    return "CreatePolicy: " + (baseline != null ? core.CreatePolicy(Feature(words[1]), baseline, Settings(words.Skip(3)))
                                                                : core.CreatePolicy(Feature(words[1]), words[2], Settings(words.Skip(3))));
                case "read":
                    Dictionary<string, object> properties;
                    LANRAVANResult result = core.RetrievePluginProperties(Feature(words[1]), Baseline(core, words[2]), out properties);
                    return "RetrievePluginProperties: " + result + (properties == null ? "" : string.Concat(
                        properties.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => "\n  " + p.Key + "=" + p.Value)));
                case "modify":
                    return "ModifyPolicy: " + core.ModifyPolicy(Feature(words[1]), Baseline(core, words[2]), Settings(words.Skip(3)));
                case "clone":
                    return "ClonePolicy: " + core.ClonePolicy(Feature(words[1]), Baseline(core, words[2]));
                case "remove":
                    baseline = Baseline(core, words[2]);
                    return "RemoveConfigurationItem: " + core.RemoveConfigurationItem(baseline, core.GetSpecificConfigurationItemFromBaseline(Feature(words[1]), baseline));
                case "deploy":
                    return "DeployPolicy: " + core.DeployPolicy(Baseline(core, words[1]), core.GetCollectionID(words[2]));
                case "list":
                    StringBuilder list = new StringBuilder("GetAllConfigurationBaselines:");
                    foreach (BaselineConfigurationItem item in core.GetAllConfigurationBaselines())
                    {
                        list.Append("\n  " + item.Name + " (" + item.LogicalName + ")");
                        foreach (ConfigurationItemInfo info in core.GetAllConfigurationItemsFromBaseline(item).configurationItemInfoList)
                        {
                            list.Append("\n    " + info.configurationItemName + " [" + info.featureType + "] " + info.configurationItem.LogicalName);
                        }
                    }
                    return list.ToString();
                case "hwinv":
                    StringBuilder inventory = new StringBuilder();
                    foreach (HardwareInventoryFeatureType type in MIKSDKGlobals.GetHardwareInventoryFeatureType(Feature(words[1])))
                    {
                        inventory.Append(type + ": CreateHardwareInventory " + core.CreateHardwareInventory(type)
                            + ", DeployHardwareInventory " + core.DeployHardwareInventory(type, core.GetCollectionID(words[2])) + "\n");
                    }
                    return inventory.ToString().TrimEnd();
                case "cert":
                    SecureString password = new SecureString();
                    foreach (char c in words[3])
                    {
                        password.AppendChar(c);
                    }
                    return words[1] == "IA" ? "StoreIACertificate: " + core.StoreIACertificate(words[2], password)
                                            : "StoreP21Certificate: " + core.StoreP21Certificate((P21Certificate)Enum.Parse(typeof(P21Certificate), words[1]), words[2], password);
                default:
                    return RunSecrets(core, words) ?? RunApplications(core, words) ?? RunRecipes(core, words) ?? RunReports(core, words)
                        ?? RunWizards(core, words) ?? RunClientSecurity(core, words)
                        ?? Usage + SecretsUsage + ApplicationsUsage + RecipesUsage + ReportsUsage + WizardsUsage + ClientSecurityUsage;
            }
        }

        private static FeatureType Feature(string name)
        {
            return (FeatureType)Enum.Parse(typeof(FeatureType), name, true);
        }

        /// <summary>The baseline of that name, or null when the site has none.</summary>
        private static BaselineConfigurationItem Baseline(LANRAVANCore core, string name)
        {
            return core.GetAllConfigurationBaselines().FirstOrDefault(b => b.Name == name);
        }

        /// <summary>The settings dictionary a plug-in's wizard hands over, from key=value words.</summary>
        private static Dictionary<string, object> Settings(IEnumerable<string> words)
        {
            Dictionary<string, object> settings = new Dictionary<string, object>();
            foreach (string word in words)
            {
                int equals = word.IndexOf('=');
                string value = word.Substring(equals + 1);
                int dot = value.IndexOf('.');
                Type enumType = dot > 0 ? typeof(LANRAVANPlugin).Assembly.GetType("IXVEVO.Server.LANRAVAN.SDK." + value.Substring(0, dot))
                                          ?? typeof(LANRAVANPlugin).Assembly.GetType("IXVEVO.Server.LANRAVAN.SDKCore." + value.Substring(0, dot)) : null;
                settings[word.Substring(0, equals)] = enumType != null && enumType.IsEnum ? Enum.Parse(enumType, value.Substring(dot + 1)) : (object)value;
            }
            return settings;
        }

        /// <summary>Words split at spaces; double quotes group a word (and "" gives an empty one).</summary>
        public static List<string> Split(string line)
        {
            return Words.Split(line);
        }
    }
}
