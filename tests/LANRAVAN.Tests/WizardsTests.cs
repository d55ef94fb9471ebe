using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>
    /// The plug-in wizards' jobs as far as they run without WPF: the console's wizard command, the
    /// BIOS-password wizard's finish, and the dictionary rules the wizards load their policies with.
    /// </summary>
    public class WizardsTests
    {
        private static readonly LANRAVANCore Core = SiteConnection.Connect();

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        [Fact]
        public void Wizard_command_creates_the_wizard_where_WPF_runs()
        {
            // Under Mono the command stops at the first WPF type; the error is printed, not thrown.
            string result = Run("wizard AUDIO_POLICY");

            Assert.StartsWith("wizard: ", result);
            Assert.Contains("Presentation", result);
        }

        [Fact]
        public void Bios_password_wizard_stores_the_password_only_when_confirmed()
        {
            Assert.Equal("PreSavePolicyCheck: False (The password and its confirmation differ.)", Run("wizardpassword first second"));

            Assert.Equal("PreSavePolicyCheck: True (CreateAndStoreBiosPassword: SUCCESS)", Run("wizardpassword secret secret"));
            string stored = null;
            Assert.Equal(LANRAVANResult.SUCCESS, Core.RetrieveBiosPassword(ref stored));
            Assert.False(string.IsNullOrEmpty(stored));
        }

        [Fact]
        public void Baseline_helper_finds_the_policy_and_the_deployment_of_a_baseline()
        {
            string name = "Wizards " + System.Guid.NewGuid().ToString("N");
            Assert.Equal("CreatePolicy: SUCCESS", Run("create AUDIO_POLICY \"" + name + "\" AudioControlPanelStatus=True"));
            Assert.Equal("DeployPolicy: SUCCESS", Run("deploy \"" + name + "\" \"Pilot Devices\""));
            BaselineConfigurationItem baseline = Core.GetAllConfigurationBaselines().Single(b => b.Name == name);

            Assert.True(BaselineHelper.IsPolicyPresent(FeatureType.AUDIO_POLICY, baseline, Core));
            Assert.False(BaselineHelper.IsPolicyPresent(FeatureType.POWER_MGMT_POLICY, baseline, Core));
            Assert.True(BaselineHelper.IsBaselineDeployed(baseline, "Pilot Devices"));
            Assert.False(BaselineHelper.IsBaselineDeployed(baseline, "pilot devices"));
        }

        [Fact]
        public void Dictionary_validation_needs_every_default_key_and_filling_keeps_present_values()
        {
            Dictionary<string, object> defaults = new Dictionary<string, object> { { "AudioControlPanelStatus", "False" }, { "Other", "1" } };
            Dictionary<string, object> loaded = new Dictionary<string, object> { { "AudioControlPanelStatus", "True" }, { "Extra", "x" } };

            Assert.False(PluginHelper.ValidateDictionaryData(defaults, loaded));
            PluginHelper.updateDictionaryData(defaults, loaded);

            Assert.True(PluginHelper.ValidateDictionaryData(defaults, loaded));
            Assert.Equal("True", loaded["AudioControlPanelStatus"]);
            Assert.Equal("1", loaded["Other"]);
            Assert.Equal("x", loaded["Extra"]);
        }

        [Fact]
        public void Information_manager_stores_a_copy_and_announces_it()
        {
            Dictionary<string, object> defaults = new Dictionary<string, object> { { "AudioControlPanelStatus", "False" } };
            CommonInformationManager manager = new CommonInformationManager(FeatureType.AUDIO_POLICY, new Dictionary<string, object>());
            Dictionary<string, object> announced = null;
            manager.FeatureDictionaryChanged += (feature, dictionary) => announced = dictionary;

            manager.SetDictionary(defaults, FeatureType.AUDIO_POLICY);
            manager[FeatureType.AUDIO_POLICY]["AudioControlPanelStatus"] = "True";

            Assert.Same(manager.GetDictionary(FeatureType.AUDIO_POLICY), announced);
            Assert.Equal("True", announced["AudioControlPanelStatus"]);
            Assert.Equal("False", defaults["AudioControlPanelStatus"]);
            Assert.Null(manager[FeatureType.WORK_WISE_POLICY]);
            Assert.Equal(new List<FeatureType> { FeatureType.AUDIO_POLICY }, manager.SupportedFeatureList);
        }
    }
}
