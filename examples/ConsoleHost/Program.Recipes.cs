// ConsoleHost commands for the recipe store: the window that holds the store page with RecipeManager as its
// script object, and the calls RecipeManager makes into PackageManager, CertManager, the task-sequence SDK and
// LANRAVANCore (RecipeManager names WPF types, so where WPF does not run these commands make its calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Examples;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.Recipe.Management;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;
using Newtonsoft.Json.Linq;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string RecipesUsage =
            "  recipes                                       open the recipe store at its address (RECIPE_ENV) with RecipeManager as the page's script object (shown where WPF runs)\n" +
            "  recipedownload <id> <package> <certs zip>     DownloadCert, then FileDownload (check and unpack into the recipe folder); addresses relative to RECIPE_ENV\n" +
            "  recipeverify <package file>                   the trusted certificates' checksum and the package's signature check\n" +
            "  recipets <id> [name]                          the recipe's steps as a task sequence and its package (SaveNewTaskSequence); the site's task sequences\n" +
            "  recipeci <create|modify> <id> <baseline> <recipe> [key=value ...]  the recipe's configuration item in the baseline (CreateCIAsync, EditCIAsync)\n" +
            "  recipeciread <baseline> <recipe>              the configuration item's settings (GetCIAsync)\n" +
            "  recipeciremove <baseline> <recipe>            remove the recipe's configuration item from the baseline\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunRecipes(LANRAVANCore core, List<string> words)
        {
            ConnectionManagerBase connection = core.lanravanSCCM.GetConnectionObject();
            BaselineConfigurationItem baseline;
            StringBuilder result = new StringBuilder();
            switch (words[0].ToLowerInvariant())
            {
                case "recipes":
                    return Words.OnStaThread(() =>
                    {
                        ShowRecipeStore();
                        return "RecipeManager: closed";
                    }, "RecipeManager: ");
                case "recipedownload":
                    Uri store = new Uri(Environment.GetEnvironmentVariable("RECIPE_ENV"));
                    string certURL = new Uri(store, words[3]).AbsoluteUri;
                    result.Append("DownloadCert: " + new CertManager().DownloadCert(certURL));
                    result.Append("\nFileDownload: " + new PackageManager(RecipePath(core)).FileDownload(new Uri(store, words[2]).AbsoluteUri, words[1], certURL, (id, progress) => { }, null));
                    string folder = Path.Combine(RecipePath(core), words[1]);
                    foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f) : Enumerable.Empty<string>())
                    {
                        result.Append("\n  " + file.Substring(folder.Length + 1));
                    }
                    return result.ToString();
                case "recipeverify":
                    CertManager certManager = new CertManager();
                    return "GetChecksum: " + certManager.GetChecksum() + "\nVerifyCert: " + certManager.VerifyCert(words[1]);
                case "recipets":
                    return SaveRecipeTaskSequence(core, connection, words[1], words.Count > 2 ? words[2] : null);
                case "recipeci":
                    string recipeFolder = Path.Combine(RecipePath(core), words[2]);
                    JToken scripts = JObject.Parse(new PackageManager(RecipePath(core)).ReadFile(Path.Combine(recipeFolder, "deployment", "deployment.manifest")))["recipe"]["scripts"];
                    string discoveryPath = Path.Combine(recipeFolder, scripts["discovery"].ToString());
                    string remediationPath = Path.Combine(recipeFolder, scripts["remediation"].ToString());
                    Dictionary<string, string> providerDetails = scripts["providerDetails"].ToObject<Dictionary<string, string>>();
                    if (words[1].ToLowerInvariant() == "create")
                    {
                        return "CreateRecipePolicy: " + core.CreateRecipePolicy(core.GetSpecificConfigurationBaseline(words[3]), words[4], discoveryPath, remediationPath, providerDetails, Settings(words.Skip(5)));
                    }
                    ConfigurationBaselineProperties properties = default(ConfigurationBaselineProperties);
                    properties.Name = words[3];
                    properties.UniqueID = core.GetSpecificConfigurationBaseline(words[3]).UniqueID;
                    return "ModifyRecipePolicy: " + core.ModifyRecipePolicy(core.GetConfigurationBaseline(properties), words[4], discoveryPath, remediationPath, providerDetails, Settings(words.Skip(5)));
                case "recipeciread":
                    ConfigurationItem item = core.GetConfigurationItem(words[1] + "-" + words[2]);
                    result.Append("GetConfigurationItem: " + (item == null ? "null" : item.Name));
                    foreach (Rule rule in item == null ? Enumerable.Empty<Rule>() : item.Rules)
                    {
                        ConstantValue value = rule.SecondOperand as ConstantValue;
                        result.Append("\n  " + rule.Name + "=" + (value == null ? null : value.Value));
                    }
                    return result.ToString();
                case "recipeciremove":
                    baseline = core.GetSpecificConfigurationBaseline(words[1]);
                    return "RemoveConfigurationItem: " + core.RemoveConfigurationItem(baseline, core.GetAllConfigurationItemsFromBaseline(baseline)
                        .configurationItemInfoList.Find(info => info.configurationItemName == words[1] + "-" + words[2]));
                default:
                    return null;
            }
        }

        /// <summary>RecipeManager's download folder: the site's install folder (SMS_Site.InstallDir) \IXVEVO\Recipe\Downloads.</summary>
        private static string RecipePath(LANRAVANCore core)
        {
            string query = "SELECT InstallDir from SMS_Site WHERE SiteCode='" + core.lanravanSCCM.GetSiteServerCode() + "'";
            foreach (IResultObject site in core.lanravanSCCM.GetConnectionObject().QueryProcessor.ExecuteQuery(query))
            {
                return site["InstallDir"].StringValue + "\\IXVEVO\\Recipe\\Downloads";
            }
            return null;
        }

        /// <summary>
        /// What SaveNewTaskSequence does for a recipe of type "task sequence": a task sequence with the recipe's steps,
        /// its package, distributed to the site; then the site's task-sequence packages as LANRAVANTs lists them.
        /// </summary>
        private static string SaveRecipeTaskSequence(LANRAVANCore core, ConnectionManagerBase connection, string id, string name)
        {
            JToken data = JObject.Parse(File.ReadAllText(Path.Combine(RecipePath(core), id, "deployment", "deployment.manifest")))["recipe"];
            if (data["type"].ToString() != "task sequence")
            {
                return "type: " + data["type"];
            }
            LANRAVANTaskSequence lanravanTaskSequence = new LANRAVANTaskSequence(connection);
            IResultObject ts = lanravanTaskSequence.CreateTaskSequence();
            List<string> words = new List<string>();
            StepWords(data["steps"], Path.Combine(RecipePath(core), id), words);
            int next = 0;
            List<IResultObject> steps = Steps(connection, lanravanTaskSequence, words, ref next, int.MaxValue);
            if (steps == null)
            {
                return "CreatePackage: null";
            }
            ts.SetArrayItems("Steps", steps);
            string pkgId = lanravanTaskSequence.CreateTaskSequencePackage(name ?? data["name"].ToString(), data["description"].ToString(), "TS", ts);
            new LANRAVANAppManagement(connection).DistributePackage(core.lanravanSCCM.GetSiteServerCode(), pkgId);
            return "CreateTaskSequencePackage: " + pkgId + "\nGetTSList: " + string.Join(" ", new LANRAVANTs().GetTSList());
        }

        /// <summary>
        /// The recipe's steps as the ts command's words, kind for kind as RecipeManager.CreateStep/CreateStepAction make
        /// them: Run Command Line (its package folder) cmd, Set Task Sequence Variable var, Restart Computer restart,
        /// Run BCU bios (no BIOS password), a group group, and a Task Sequence Variable condition if.
        /// </summary>
        private static void StepWords(JToken steps, string recipeFolder, List<string> words)
        {
            foreach (JToken step in steps)
            {
                JToken properties = step["properties"];
                string name = properties["name"].ToString();
                foreach (JToken condition in step["option"]?["conditions"] ?? new JArray())
                {
                    words.AddRange(condition["type"].ToString() != "Task Sequence Variable" ? new[] { condition["type"].ToString() }
                        : new[] { "if", condition["properties"]["variable"].ToString(), condition["properties"]["condition"].ToString(), condition["properties"]["value"].ToString() });
                }
                switch (step["type"].ToString() == "group" ? "group" : step["task"].ToString())
                {
                    case "group":
                        words.AddRange(new[] { "group", name, step["steps"].Count().ToString() });
                        StepWords(step["steps"], recipeFolder, words);
                        break;
                    case "Run Command Line":
                        if (properties["package"] != null)
                        {
                            words.AddRange(new[] { "in", Path.Combine(recipeFolder, properties["package"].ToString()) });
                        }
                        words.AddRange(new[] { "cmd", name, properties["commandLine"].ToString() });
                        break;
                    case "Set Task Sequence Variable":
                        words.AddRange(new[] { "var", name, properties["variable"]["name"].ToString(), properties["variable"]["value"].ToString() });
                        break;
                    case "Restart Computer":
                        words.AddRange(new[] { "restart", name, "Restarting system" });
                        break;
                    case "Run BCU":
                        words.AddRange(new[] { "bios", name, "", properties["variables"].Count().ToString() });
                        words.AddRange(properties["variables"].SelectMany(variable => new[] { variable["name"].ToString(), variable["value"].ToString() }));
                        break;
                    default:
                        words.Add(step["task"].ToString());
                        break;
                }
            }
        }

        /// <summary>The store page's window: a WebBrowser whose script object is a new RecipeManager, at the address it gives.</summary>
        private static void ShowRecipeStore()
        {
            WebBrowser browser = new WebBrowser();
            RecipeManager recipeManager = new RecipeManager(browser);
            browser.ObjectForScripting = recipeManager;
            browser.Navigate(recipeManager.GetEnvURI());
            new Window { Title = "Recipes", Width = 1024, Height = 720, Content = browser }.ShowDialog();
        }
    }
}
