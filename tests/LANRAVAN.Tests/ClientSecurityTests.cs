using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The Client Security wizard's credential and Sure Run manifest jobs, run as ConsoleHost runs them.</summary>
    public class ClientSecurityTests
    {
        private static readonly LANRAVANCore Core = SiteConnection.Connect();

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        [Fact]
        public void Stored_credential_lists_read_as_entries_and_store_again()
        {
            Assert.Equal("ConvertStringToCredentialList: Fingerprint + Password or PIN\nConvertCredentialListToString: 3,128", Run("credentials \"3, 128\""));
            // Intel credentials are read only with Intel Authenticate on.
            Assert.Equal("ConvertStringToCredentialList: Intel PIN\nConvertCredentialListToString: 8192", Run("credentials 8192 IA"));
        }

        [Fact]
        public void A_duplicate_credential_is_refused_and_a_new_one_joins_the_list()
        {
            // The stored pair 3 is Fingerprint with Password: the same entry in the other order.
            Assert.Equal("IsAddAllowed: DUPLICATE", Run("credadd 3,128 Password Fingerprint"));
            Assert.Equal("IsAddAllowed: SUCCESS\nConvertCredentialListToString: 3,128,8196", Run("credadd 3,128 \"Smart Card\" \"Intel PIN\""));
        }

        [Theory]
        [InlineData("credadd 3 PIN PIN", "IsAddAllowed: INVALID")]
        [InlineData("credadd 128 PIN Password", "IsAddAllowed: PRIMARY_PRESENT_ALONE (PIN)")]
        [InlineData("credadd 129 Password", "IsAddAllowed: PRIMARY_PRESENT_IN_COMBINATION (PIN, Password)")]
        public void The_validator_refuses_an_entry_that_conflicts_with_the_list(string line, string expected)
        {
            Assert.Equal(expected, Run(line));
        }

        private static string CopyOfManifest()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HEPManifest.xml"), file);
            return file;
        }

        [Fact]
        public void A_manifest_edit_is_saved_and_read_back()
        {
            string file = CopyOfManifest();
            try
            {
                Assert.Contains("0b7c1a52-5d1e-4c39-9a55-1f0e3b6c2a02 Firewall watchStatus=0", Run("manifest " + file));
                Assert.Contains("0b7c1a52-5d1e-4c39-9a55-1f0e3b6c2a02 Firewall watchStatus=1", Run("manifest " + file + " watch 0b7c1a52-5d1e-4c39-9a55-1f0e3b6c2a02 1"));
                Assert.Contains("Restart/Process selected=1", Run("manifest " + file + " option Restart Process true"));
                Run("manifest " + file + " autoupdate false");
                string reloaded = Run("manifest " + file + " isolation true");

                Assert.Contains("EnableAutomaticUpdate=False EnableNetworkIsolation=True GetThresholdValues=Once,Always", reloaded);
                Assert.Contains("Firewall watchStatus=1", reloaded);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void A_custom_item_joins_the_custom_group_and_is_then_updated_in_place()
        {
            string file = CopyOfManifest();
            try
            {
                Assert.Contains("group Custom (9999)\n    11111111-2222-3333-4444-555555555555 Tool watchStatus=1 path=C:\\Tools\\tool.exe publisher=Maker",
                    Run("manifest " + file + " custom 11111111-2222-3333-4444-555555555555 Tool Maker \"C:\\Tools\\tool.exe\" 1"));

                string updated = Run("manifest " + file + " custom 11111111-2222-3333-4444-555555555555 \"Tool 2\" Other \"C:\\Tools\\tool2.exe\" 0");

                Assert.Contains("group Custom (9999)\n    11111111-2222-3333-4444-555555555555 Tool 2 watchStatus=0 path=C:\\Tools\\tool2.exe publisher=Other", updated);
                Assert.Single(updated.Split('\n').Where(line => line.Contains("11111111-2222-3333-4444-555555555555")));
                Assert.Contains("name=\"tool2.exe\"", File.ReadAllText(file));

                var manifest = IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces.XMLHelper.LoadObjectFromFile(file);
                manifest.UpdateAddCustomWatchItem(Guid.Parse("11111111-2222-3333-4444-555555555555"), "Tool 3", null, "C:\\Tools\\tool3.exe", 1);
                manifest.UpdateAddCustomWatchItem(Guid.Parse("22222222-2222-3333-4444-555555555555"), "Tool 4", null, "C:\\Tools\\tool4.exe", 1);
                Assert.DoesNotContain("publisher=\"Other\"", manifest.ToString());
                Assert.Contains("22222222-2222-3333-4444-555555555555", manifest.ToString());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// The Intel Authenticate policy and certificate are one per site (and the helper keeps the first
    /// connection it is given): these run with the site's secrets, after the tests that run in parallel.
    /// </summary>
    [Collection("Secrets")]
    public class ClientSecurityIntelAuthenticateTests
    {
        private static readonly LANRAVANCore Core = SiteConnection.Connect();

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        private static XmlDocument Policy(string result)
        {
            Assert.StartsWith("GetIAPolicyString: <?xml", result);
            XmlDocument policy = new XmlDocument();
            policy.LoadXml(result.Substring("GetIAPolicyString: ".Length));
            return policy;
        }

        /// <summary>The factor sets of the logon, session and VPN policies, e.g. "DP_Fingerprint+DP_Password;DP_PIN".</summary>
        private static string[] FactorSets(XmlDocument policy)
        {
            return policy.SelectNodes("//PolicyInstance").Cast<XmlNode>()
                .Select(instance => string.Join(";", instance.SelectNodes("FactorSets/FactorSet").Cast<XmlNode>()
                    .Select(set => string.Join("+", set.SelectNodes("FactorInstances/FactorInstance/@declaration").Cast<XmlNode>().Select(a => a.Value)))))
                .ToArray();
        }

        private static string MinPinLength(XmlDocument policy)
        {
            return policy.SelectSingleNode("//FactorDeclaration[@definition='PtdFactor']/ParameterInstances/ParameterInstance[@name='pinMinLength']/@value").Value;
        }

        [Fact]
        public void The_IA_policy_of_two_credential_sets_counts_the_policy_version_up()
        {
            XmlDocument first = Policy(Run("iapolicy LogonPolicyAdmin=3,128 PinMinLength=6"));
            XmlDocument second = Policy(Run("iapolicy RuntimePolicyAdmin=8196 VPNPolicyAdmin=32768"));

            Assert.Equal(int.Parse(first.DocumentElement.GetAttribute("version")) + 1, int.Parse(second.DocumentElement.GetAttribute("version")));
            Assert.Equal(new[] { "DP_Fingerprint+DP_Password;DP_PIN", "", "" }, FactorSets(first));
            Assert.Equal(new[] { "", "PtdFactor_Decl+DP_SmartCard", "SecureFP" }, FactorSets(second));
            Assert.Equal("6", MinPinLength(first));
            Assert.Equal("5", MinPinLength(second));
        }

        [Fact]
        public void The_wizard_finish_hands_the_signed_IA_policy_to_CreatePolicy()
        {
            string pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSdk.pfx");
            Assert.Equal("StoreIACertificate: SUCCESS\nRetrieveIACertificate: SUCCESS", Run("iasave \"" + pfx + "\" test"));
            string baseline = "Baseline " + Guid.NewGuid().ToString("N");

            Assert.Equal("CreatePolicy: SUCCESS", Run("clientsecurity \"" + baseline + "\" LogonPolicyAdmin=3,128 PinMinLength=6"));

            string read = Run("read CLIENT_SECURITY_POLICY \"" + baseline + "\"");
            Assert.Contains("\n  LogonPolicyAdmin=3,128", read);
            string blob = read.Split('\n').Single(line => line.StartsWith("  IA=")).Substring("  IA=".Length);
            Assert.Contains("<ParameterInstance name=\"pinMinLength\" value=\"6\" />", Encoding.UTF8.GetString(Convert.FromBase64String(blob)));
        }
    }
}
