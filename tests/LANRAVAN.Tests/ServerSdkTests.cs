using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The server SDK's jobs, run as ConsoleHost runs them, against the site stand-in.</summary>
    public class ServerSdkTests
    {
        private static readonly string Pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSdk.pfx");
        private static readonly LANRAVANCore Core = Connect();

        private static LANRAVANCore Connect()
        {
            WqlConnectionManager connection = new WqlConnectionManager();
            connection.Connect("localhost");
            LANRAVANCore core = LANRAVANCore.GetInstance(connection);
            foreach (string certificate in new[] { "IA", "SIGN", "KEY_ENFORCEMENT" })
            {
                Assert.EndsWith(": SUCCESS", Run(core, "cert " + certificate + " \"" + Pfx + "\" test"));
            }
            return core;
        }

        private static string Run(LANRAVANCore core, string line)
        {
            return ConsoleHost.Program.Run(core, ConsoleHost.Program.Split(line));
        }

        private static string Run(string line)
        {
            return Run(Core, line);
        }

        private static string NewName()
        {
            return "Baseline " + Guid.NewGuid().ToString("N");
        }

        private static BaselineConfigurationItem Baseline(string name)
        {
            return Core.GetAllConfigurationBaselines().Single(b => b.Name == name);
        }

        private static ConfigurationItem Item(string feature, string baseline)
        {
            return Core.GetSpecificConfigurationItemFromBaseline((FeatureType)Enum.Parse(typeof(FeatureType), feature), Baseline(baseline))?.configurationItem;
        }

        private static List<IResultObject> Rows(string query)
        {
            return Core.lanravanSCCM.RunQuery(query).Cast<IResultObject>().ToList();
        }

        [Theory]
        [InlineData("AUDIO_POLICY", "MicMute=Enable SpeakerVolume=50", "MicMute=Enable SpeakerVolume=50", "-ClassName 'SW_ManagedAudio' -MethodName 'put'")]
        [InlineData("PHONE_WISE_POLICY", "PhoneWiseEnabled=True", "PhoneWiseEnabled=True", "-ClassName 'SW_ManagedPhoneWise' -MethodName 'put'")]
        [InlineData("POWER_MGMT_POLICY", "BatteryHealthManager=Maximize PeakPower=Enable", "BatteryHealthManager=Maximize PeakPower=Enable", "-ClassName 'SW_PeakShift' -MethodName 'put'")]
        [InlineData("SURE_CLICK_POLICY", "SureClickEnabled=True", "SureClickEnabled=True", "-ClassName 'SW_ManagedSureClickService' -MethodName 'put'")]
        [InlineData("CLIENT_SECURITY_POLICY", "PinMinLength=4 \"IA=<policy><pin/></policy>\"", "PinMinLength=4", "method='@enter-managed-mode'")]
        [InlineData("HEP_POLICY", "HEPEnabled=Enabled Manifest=<m/> withPasswordPlainText=pw", "HEPEnabled=Enabled Manifest=PG0vPg==", "method='set-hep-configure'")]
        [InlineData("P21_PROVISION_POLICY", "P21CommandType=P21Commands.INITIAL_PROVISION withPasswordPlainText=pw", "P21CommandType=INITIAL_PROVISION", "method='set-blackjack-initial-provision'")]
        [InlineData("PLATFORM_RECOVERY_POLICY", "PlatformRecovery=Enable withPasswordPlainText=pw SchedulePlatformRecovery=Enable DayOfTheWeek=2 Hour=3 Minute=0",
            "DayOfTheWeek=2 Hour=3 Minute=0 PlatformRecovery=Enable SchedulePlatformRecovery=Enable", "method='set-cpr-schedule'")]
        public void CreatePolicyPutsThePluginsScriptsInABaselineAndReadsItsSettingsBack(string feature, string settings, string readBack, string remediation)
        {
            string baseline = NewName();
            Assert.Equal("CreatePolicy: SUCCESS", Run("create " + feature + " \"" + baseline + "\" " + settings));

            List<ScriptSetting> scripts = Item(feature, baseline).Settings.ChildSimpleSettings.OfType<ScriptSetting>().ToList();
            Assert.Contains(scripts, s => s.RemediationScript.Script.Contains(remediation));
            Assert.All(scripts, s => Assert.False(string.IsNullOrEmpty(s.DiscoveryScript.Script) || string.IsNullOrEmpty(s.RemediationScript.Script)));
            string read = Run("read " + feature + " \"" + baseline + "\"");
            Assert.Equal("RetrievePluginProperties: SUCCESS", read.Split('\n')[0]);
            Assert.Equal(readBack.Split(' ').Where(p => !p.StartsWith("IA=")), read.Split('\n').Skip(1).Select(l => l.Trim()).Where(p => !p.StartsWith("IA=")));
        }

        [Fact]
        public void ASureClickSettingsRemediationPutsItsValue()
        {
            string baseline = NewName();
            Run("create SURE_CLICK_POLICY \"" + baseline + "\" SureClickEnabled=True");

            ScriptSetting setting = Item("SURE_CLICK_POLICY", baseline).Settings.ChildSimpleSettings.OfType<ScriptSetting>().Single(s => s.Name == "SureClickEnabled");
            Assert.Matches("put_value name=.SureClickEnabled.[^>]*>True</si:put_value>", setting.RemediationScript.Script);
        }

        [Fact]
        public void AnApostropheInTheBaselineNameIsQuotedInThePoliciesScripts()
        {
            string baseline = "Bob's " + NewName();
            Assert.Equal("CreatePolicy: SUCCESS", Run("create AUDIO_POLICY \"" + baseline + "\" MicMute=Enable"));

            ScriptSetting setting = Item("AUDIO_POLICY", baseline).Settings.ChildSimpleSettings.OfType<ScriptSetting>().Single(s => s.Name == "MicMute");
            Assert.Contains("'\\Bob''s ", setting.DiscoveryScript.Script);
            Assert.DoesNotContain("Bob's", setting.DiscoveryScript.Script + setting.RemediationScript.Script);
        }

        [Fact]
        public void ProvisionPacketIsTheCounterAndModulusSignedWithTheStoredKey()
        {
            string baseline = NewName();
            Run("create P21_PROVISION_POLICY \"" + baseline + "\" P21CommandType=P21Commands.INITIAL_PROVISION withPasswordPlainText=pw");
            string script = Item("P21_PROVISION_POLICY", baseline).Settings.ChildSimpleSettings.OfType<ScriptSetting>()
                .Single(s => s.Name == "P21MethodInvoker").RemediationScript.Script;
            byte[] data = Convert.FromBase64String(Regex.Match(script, "name='data'>([^<]+)<").Groups[1].Value);
            byte[] sign = Convert.FromBase64String(Regex.Match(script, "name='sign'>([^<]+)<").Groups[1].Value);
            X509Certificate2 key = new X509Certificate2(Pfx, "test");
            IEnumerable<byte> modulus = ((RSA)key.PublicKey.Key).ExportParameters(false).Modulus.AsEnumerable().Reverse();

            Assert.Equal(4 + 256, data.Length);
            Assert.Equal(modulus, data.Skip(4));
            Assert.True(((RSA)key.PublicKey.Key).VerifyData(data, sign.AsEnumerable().Reverse().ToArray(), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void ARecoveryImageKeyThatHoldsNoRsaModulusFailsThePolicy()
        {
            string key = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pem");
            File.WriteAllText(key, "-----BEGIN RSA PUBLIC KEY-----\nAAAA\n-----END RSA PUBLIC KEY-----\n");
            Assert.Equal("CreatePolicy: FAILED_TO_CREATE_POLICY", Run("create PLATFORM_RECOVERY_POLICY \"" + NewName() + "\" PlatformRecovery=Enable withPasswordPlainText=pw "
                + "RecoveryImageLocation=PRRecoveryImageLocation.CUSTOM CustomKeyForRecoveryPath=" + key + " CustomRecoveryLocation=http://re.lab.example/image"));
        }

        [Fact]
        public void ModifyPolicyReplacesTheSettingsOfTheSameItem()
        {
            string baseline = NewName();
            Run("create AUDIO_POLICY \"" + baseline + "\" MicMute=Enable SpeakerVolume=50");
            string logicalName = Item("AUDIO_POLICY", baseline).LogicalName;

            Assert.Equal("ModifyPolicy: SUCCESS", Run("modify AUDIO_POLICY \"" + baseline + "\" MicMute=Disable"));
            Assert.Equal(logicalName, Item("AUDIO_POLICY", baseline).LogicalName);
            Assert.Equal("RetrievePluginProperties: SUCCESS\n  MicMute=Disable", Run("read AUDIO_POLICY \"" + baseline + "\""));
        }

        [Fact]
        public void ClonePolicyGivesTheBaselineItsOwnCopyOfThePolicy()
        {
            string baseline = NewName();
            Run("create PHONE_WISE_POLICY \"" + baseline + "\" PhoneWiseEnabled=True");
            string logicalName = Item("PHONE_WISE_POLICY", baseline).LogicalName;

            Assert.Equal("ClonePolicy: SUCCESS", Run("clone PHONE_WISE_POLICY \"" + baseline + "\""));
            Assert.Single(Baseline(baseline).ConfigurationItemReferences);
            Assert.NotEqual(logicalName, Item("PHONE_WISE_POLICY", baseline).LogicalName);
            Assert.Equal("RetrievePluginProperties: SUCCESS\n  PhoneWiseEnabled=True", Run("read PHONE_WISE_POLICY \"" + baseline + "\""));
        }

        [Fact]
        public void RemoveConfigurationItemTakesThePolicyOutOfTheBaseline()
        {
            string baseline = NewName();
            Run("create SURE_CLICK_POLICY \"" + baseline + "\" SureClickEnabled=True");
            Run("create AUDIO_POLICY \"" + baseline + "\" MicMute=Enable");

            Assert.Equal("RemoveConfigurationItem: SUCCESS", Run("remove SURE_CLICK_POLICY \"" + baseline + "\""));
            Assert.Null(Item("SURE_CLICK_POLICY", baseline));
            Assert.NotNull(Item("AUDIO_POLICY", baseline));
        }

        [Fact]
        public void DeployPolicyAssignsTheBaselineAndItsClientSettingsToTheCollection()
        {
            string baseline = NewName();
            Run("create POWER_MGMT_POLICY \"" + baseline + "\" BatteryHealthManager=Maximize");

            Assert.Equal("DeployPolicy: SUCCESS", Run("deploy \"" + baseline + "\" \"Pilot Devices\""));
            int ciID = Rows("select * from SMS_ConfigurationItem where LocalizedDisplayName = '" + baseline + "' and CIType_ID = 2")[0]["CI_ID"].IntegerValue;
            Assert.Contains(Rows("select * from SMS_BaselineAssignment where TargetCollectionID = 'LAB00010'"), a => a["AssignedCIs"].IntegerArrayValue.Contains(ciID));
            foreach (string settings in new[] { "LANRAVAN CI Deployment", "IXVEVO Power Management Plugin Log" })
            {
                int settingsID = Rows("select * from SMS_ClientSettings where Name = '" + settings + "'")[0]["SettingsID"].IntegerValue;
                Assert.Single(Rows("select * from SMS_ClientSettingsAssignment where ClientSettingsID = " + settingsID + " and CollectionID = 'LAB00010'"));
            }
        }

        [Fact]
        public void BaselinesAreListedWithTheirConfigurationItems()
        {
            string baseline = NewName();
            Assert.Equal("CreateEmptyBaseline: SUCCESS", Run("baseline \"" + baseline + "\""));
            Run("create AUDIO_POLICY \"" + baseline + "\" MicMute=Enable");

            Assert.Contains("\n  " + baseline + " (" + Baseline(baseline).LogicalName + ")\n    " + baseline + " - Audio [Audio] ", Run("list"));
        }

        [Fact]
        public void HardwareInventoryImportsTheFeaturesClassesAndDeploysTheirClientSettings()
        {
            Assert.Equal("CLIENT_SECURITY_PLUGIN_LOG: CreateHardwareInventory SUCCESS, DeployHardwareInventory SUCCESS", Run("hwinv CLIENT_SECURITY_POLICY \"All Systems\""));
            Assert.Single(Rows("select * from SMS_InventoryClass where ClassName = 'HP_ClientSecurityPluginLogEntry'"));
            int settingsID = Rows("select * from SMS_ClientSettings where Name = 'IXVEVO Client Security Plugin Log'")[0]["SettingsID"].IntegerValue;
            Assert.Single(Rows("select * from SMS_ClientSettingsAssignment where ClientSettingsID = " + settingsID + " and CollectionID = 'SMS00001'"));
        }

        [Fact]
        public void WrongInputComesBackAsTheSdksErrorCode()
        {
            string baseline = NewName();
            Assert.Equal("CreateEmptyBaseline: FAILED", Run("baseline \"\""));
            Assert.Equal("CreatePolicy: FAILED", Run("create AUDIO_POLICY \"\" MicMute=Enable"));
            Assert.Equal("CreatePolicy: INVALID_FEATURE_TYPE", Run("create VELOCITY_POLICY \"" + baseline + "\" Velocity=On"));
            Assert.Equal("CreateEmptyBaseline: SUCCESS", Run("baseline \"" + baseline + "\""));
            Assert.Equal("CreateEmptyBaseline: SAME_BASELINE_ALREADY_EXISTS", Run("baseline \"" + baseline + "\""));
            Assert.Equal("RetrievePluginProperties: FAILED_TO_RETRIEVE_POLICY", Run("read AUDIO_POLICY \"" + baseline + "\""));

            // The password a provisioning policy needs is not stored with it, so it cannot be cloned; the baseline keeps its policy.
            Run("create P21_PROVISION_POLICY \"" + baseline + "\" P21CommandType=P21Commands.DE_PROVISION withPasswordPlainText=pw");
            string logicalName = Item("P21_PROVISION_POLICY", baseline).LogicalName;
            Assert.Equal("ClonePolicy: FAILED_TO_CLONE_POLICY", Run("clone P21_PROVISION_POLICY \"" + baseline + "\""));
            Assert.Equal(logicalName, Item("P21_PROVISION_POLICY", baseline).LogicalName);
        }
    }
}
