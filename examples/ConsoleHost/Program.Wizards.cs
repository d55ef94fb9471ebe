// ConsoleHost commands for the plug-in wizards the console creates through the plug-in factory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Examples;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.UI.Templates.PluginFactory;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.BiosPasswordPlugin;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string WizardsUsage =
            "  wizard <feature> [baseline]                   open the feature's wizard (PluginUIFactory.CreatePluginUI2; shown where WPF runs);\n" +
            "                                                on finish each of its features' dictionaries goes to CreatePolicy, or ModifyPolicy when the baseline has the policy\n" +
            "  wizardpassword <password> <confirmation>      what the BIOS-password wizard does on finish\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunWizards(LANRAVANCore core, List<string> words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "wizard":
                    return Words.OnStaThread(() => ShowWizard(core, Feature(words[1]), words.Count > 2 ? words[2] : null), "wizard: ");
                case "wizardpassword":
                    string message;
                    bool stored = BiosPasswordStore.Store(core, words[1], words[2], out message);
                    return "PreSavePolicyCheck: " + stored + " (" + message + ")";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does the console's part: creates the wizard, loads the stored policies when editing, shows
        /// the wizard's pages with a Finish button, and on finish asks the wizard's checks and hands
        /// the dictionary of each feature it supports to the SDK (none when it is empty, as the BIOS
        /// password wizard's is: its finish stores the password).
        /// </summary>
        private static string ShowWizard(LANRAVANCore core, FeatureType feature, string baselineName)
        {
            BaselineConfigurationItem baseline = baselineName == null ? null : Baseline(core, baselineName);
            bool isEdit = baseline != null && BaselineHelper.IsPolicyPresent(feature, baseline, core);
            IPolicyWizardUI wizard = PluginUIFactory.CreatePluginUI2(feature, core, isEdit);
            if (wizard == null)
            {
                return "CreatePluginUI2: null";
            }
            IPluginInformationManager manager = wizard.PluginDataManager;
            foreach (FeatureType supported in manager.SupportedFeatureList.Where(f => baseline != null && BaselineHelper.IsPolicyPresent(f, baseline, core)))
            {
                Dictionary<string, object> stored;
                core.RetrievePluginProperties(supported, baseline, out stored);
                manager.SetDictionary(stored, supported);
            }
            ITabPageNavigationNotifier notifier = wizard as ITabPageNavigationNotifier;
            TabControl tabs = new TabControl();
            Button finish = new Button { Content = "Finish", HorizontalAlignment = HorizontalAlignment.Right };
            DockPanel.SetDock(finish, Dock.Bottom);
            Window window = new Window { Title = wizard.Title, Icon = wizard.HeaderImage, Width = 760, Height = 520, Content = new DockPanel { Children = { finish, tabs } } };
            AddPages(tabs, wizard.NavigationController.Nodes);
            bool finished = false;
            finish.Click += (sender, e) =>
            {
                string message = "";
                finished = notifier == null || (tabs.Items.Cast<TabItem>().All(tab => notifier.PostValidate((string)tab.Header, out message))
                                                && notifier.PreSavePolicyCheck(out message));
                if (finished)
                    window.Close();
                else
                    MessageBox.Show(message, wizard.Title);
            };
            window.ShowDialog();
            if (!finished)
            {
                return "Wizard cancelled";
            }
            manager = wizard.PluginDataManager;
            StringBuilder result = new StringBuilder(baselineName == null ? "Wizard finished:" : "");
            foreach (FeatureType supported in manager.SupportedFeatureList)
            {
                Dictionary<string, object> dictionary = manager[supported];
                if (baselineName == null)
                {
                    result.Append("\n " + supported + ":" + string.Concat(dictionary.Select(p => "\n  " + p.Key + "=" + p.Value)));
                    continue;
                }
                if (dictionary.Count == 0)
                {
                    continue;
                }
                result.Append(supported + " " + SavePolicy(core, supported, baselineName, dictionary) + "\n");
            }
            return result.Length == 0 ? "Wizard finished: nothing to save" : result.ToString().TrimEnd();
        }

        /// <summary>
        /// What the console does with a wizard's dictionary on finish: ModifyPolicy when the baseline holds the feature's
        /// policy, else CreatePolicy (in a new baseline when none has the name).
        /// </summary>
        private static string SavePolicy(LANRAVANCore core, FeatureType feature, string baselineName, Dictionary<string, object> dictionary)
        {
            BaselineConfigurationItem baseline = Baseline(core, baselineName);
            if (baseline != null && BaselineHelper.IsPolicyPresent(feature, baseline, core))
            {
                return "ModifyPolicy: " + core.ModifyPolicy(feature, baseline, dictionary);
            }
            return "CreatePolicy: " + (baseline != null ? core.CreatePolicy(feature, baseline, dictionary) : core.CreatePolicy(feature, baselineName, dictionary));
        }

        private static void AddPages(TabControl tabs, List<NavigationNode2> nodes)
        {
            foreach (NavigationNode2 node in nodes ?? new List<NavigationNode2>())
            {
                if (node.PageControl != null)
                    tabs.Items.Add(new TabItem { Header = node.Title, Content = node.PageControl });
                AddPages(tabs, node.Children);
            }
        }
    }
}
