using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.hp.siam;
using com.hp.siam.biosconfig;
using com.hp.siam.core;
using com.hp.siam.models;
using com.hp.siam.tpm;
using IXVEVO.Server.LANRAVAN.SDK;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The WMI providers' jobs, run as ClientHost runs them (playing the WMI host) on the BIOS and TPM stand-ins,
    /// and the request and item-code rules they rest on.</summary>
    [Collection("BIOS")]
    public class ProvidersTests
    {
        private static readonly XNamespace Siam = "urn:siam";

        private static string Run(string line)
        {
            return ClientHost.Program.Run(ConsoleHost.Program.Split(line));
        }

        /// <summary>The response's items, one a directive: code, subcode and value in their attributes and text.</summary>
        private static List<XElement> Items(string result)
        {
            Assert.StartsWith("0 <", result.Substring(result.IndexOf(' ') + 1));
            return XElement.Parse(result.Substring(result.IndexOf('<'))).Elements().ToList();
        }

        private static string Code(XElement item)
        {
            return (string)item.Attribute("code") + "/" + ((string)item.Attribute("subcode") ?? "0");
        }

        [Fact]
        public void GetByAliasReturnsTheSettingsValue()
        {
            List<XElement> items = Items(Run("HP_BIOSConfig get FastBoot StartupDelay"));
            Assert.Equal(new[] { "Enable", "0" }, items.Select(i => i.Value));
            Assert.All(items, i => Assert.Equal("0/0", Code(i)));
        }

        [Fact]
        public void PutByAliasChangesTheSettingAndALaterGetShowsIt()
        {
            string tag = "LAB-" + System.DateTime.Now.Ticks % 100000;
            Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig put AssetTag " + tag)).Single()));
            Assert.Equal(tag, Items(Run("HP_BIOSConfig get AssetTag")).Single().Value);
        }

        [Fact]
        public void BootOrderPutAndGetRoundTrip()
        {
            Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig put UEFIBootOrder IPv4,USB")).Single()));
            Assert.Equal("IPv4,USB,HDD,IPv6", Items(Run("HP_BIOSConfig get UEFIBootOrder")).Single().Value);
            Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig put UEFIBootOrder HDD,USB,IPv4,IPv6")).Single()));
            Assert.Equal("HDD,USB,IPv4,IPv6", Items(Run("HP_BIOSConfig get UEFIBootOrder")).Single().Value);
        }

        [Fact]
        public void SetupPasswordIsSetAndThenRequired()
        {
            string password = System.Convert.ToBase64String(System.Text.Encoding.Unicode.GetBytes("Lab-secret"));
            Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig put _SetupPassword " + password)).Single()));
            try
            {
                Assert.Equal("1/6", Code(Items(Run("HP_BIOSConfig put StartupDelay 5")).Single()));
                Assert.Equal("Reset: 1", Run("HP_BIOSConfig reset 3"));
                Assert.Equal("Reset: 0", Run("HP_BIOSConfig reset 3 Lab-secret"));
                Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig put StartupDelay 5 " + password)).Single()));
                Assert.Equal("5", Items(Run("HP_BIOSConfig get StartupDelay")).Single().Value);
            }
            finally
            {
                Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig put _SetupPassword \"\" " + password)).Single()));
                Run("HP_BIOSConfig put StartupDelay 0");
                Run("HP_BIOSConfig put _ResetFactoryDefaults No");
            }
        }

        [Fact]
        public void UnknownAliasOrBadValueComesBackWithTheItemCode()
        {
            Assert.Equal("2/1", Code(Items(Run("HP_BIOSConfig put NoSuchAlias 1")).Single()));
            Assert.Equal("1/5", Code(Items(Run("HP_BIOSConfig put FastBoot Sometimes")).Single()));
            Assert.Equal("2/0", Code(Items(Run("HP_BIOSConfig get NoSuchAlias")).Single()));
        }

        [Fact]
        public void ResetAsksTheBiosForItsFactoryDefaults()
        {
            Assert.Equal("Reset: 0", Run("HP_BIOSConfig reset 3"));
            Assert.Equal("Yes", Items(Run("HP_BIOSConfig get _ResetFactoryDefaults")).Single().Value);
            Run("HP_BIOSConfig put _ResetFactoryDefaults No");
        }

        [Fact]
        public void InstanceProvidersEnumerateTheAliasSettingsOfThisBios()
        {
            Assert.Contains("\nUEFI Boot Order (Boot Options)", Run("HP_BIOSSettingInstance"));
            Assert.Contains("\nStartup Delay (sec.) min 0 max 60", Run("HP_BIOSPropertyInstance"));
            Assert.Contains("\nUEFIBootOrder", Run("HP_BIOSCommandInstance"));
            // A property instance's Set writes its own setting
            Assert.Equal(0u, new BIOSPropertyInstance("Startup Delay (sec.)", 0, 60).Set("5"));
            try
            {
                Assert.Equal("5", Items(Run("HP_BIOSConfig get StartupDelay")).Single().Value);
            }
            finally
            {
                Run("HP_BIOSConfig put StartupDelay 0");
            }
        }

        [Fact]
        public void TpmProviderReportsItsVersionAndUpdatesThroughTheFlashTool()
        {
            Assert.Equal("TPM12_641", Items(Run("HP_TPMFirmware get CurrentTPMVersion")).Single().Value);
            XElement update = Items(Run("HP_TPMFirmware exec UpdateTPMFirmware targetVersion=TPM2.0 reboot=false")).Single();
            Assert.Equal("0/0", Code(update));
            Assert.Equal("OK", (string)update.Attribute("info"));
        }

        [Fact]
        public void ServerRequestsAreReadIntoDirectives()
        {
            LANRAVANSiamXml puts = new LANRAVANSiamXml();
            puts.CreateSiamPutXml("Fast Boot", "Enable");
            puts.CreateSiamPutXmlWithPassword("Boot Mode", "UEFI Native", "cGFzcw==");
            List<SiamDirective> directives;
            bool rollback;
            Assert.Equal(DocumentDispositionCode.Success, new DocumentParser().DecodeRequestDirectives(puts.GetXMLString(), out directives, out rollback, SiamRequestDirectiveType.Put));
            Assert.False(rollback);
            Assert.Equal(new[] { "Fast Boot=Enable", "Boot Mode=UEFI Native" }, directives.Cast<SiamPut>().Select(p => p.Name + "=" + p.Value));
            Assert.Equal("cGFzcw==", State.wmi.EncodedBap);

            LANRAVANSiamXml exec = new LANRAVANSiamXml();
            exec.CreateSiamExecXml("UpdateTPMFirmware");
            exec.CreateSiamExecXmlMethodParameter("targetVersion", "TPM2.0");
            exec.CreateSiamExecXmlMethodParameter("reboot", "false");
            Assert.Equal(DocumentDispositionCode.Success, new DocumentParser().DecodeRequestDirectives(exec.GetXMLString(), out directives, out rollback, SiamRequestDirectiveType.Exec));
            SiamExec method = (SiamExec)directives.Single();
            Assert.Equal("UpdateTPMFirmware", method.Method);
            Assert.Equal(new[] { "targetVersion=TPM2.0", "reboot=false" }, method.Parameters.Select(p => p.Name + "=" + p.Value));
        }

        [Fact]
        public void DocumentsThatAreNoRequestOfTheKindAreRejected()
        {
            LANRAVANSiamXml get = new LANRAVANSiamXml();
            get.CreateSiamGetXml("Fast Boot");
            List<SiamDirective> directives;
            bool rollback;
            DocumentParser parser = new DocumentParser();
            Assert.Equal(DocumentDispositionCode.InvalidDocumentFormat, parser.DecodeRequestDirectives("<si:request", out directives, out rollback, SiamRequestDirectiveType.Get));
            Assert.Equal(DocumentDispositionCode.InvalidDocumentFormat, parser.DecodeRequestDirectives("<request><get_value name=\"x\"/></request>", out directives, out rollback, SiamRequestDirectiveType.Get));
            Assert.Equal(DocumentDispositionCode.InvalidDocumentFormat, parser.DecodeRequestDirectives(get.GetXMLString(), out directives, out rollback, SiamRequestDirectiveType.Put));

            string xmlResponse;
            Assert.Equal((int)DocumentDispositionCode.InvalidDocumentFormat, HP_BIOSConfig.get("<si:request xmlns:si=\"urn:siam\" rollback=\"true\"><si:get_value name=\"Fast Boot\"/></si:request>", out xmlResponse));
            Assert.Equal("", xmlResponse);
        }

        [Fact]
        public void ExecItemsCarryTheProvidersCodes()
        {
            Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig exec SetComponentManagedMode managed=true")).Single()));
            Assert.True(State.IsManaged);
            Assert.Equal((int)ItemDispositionCode.Unrecognized + "/0", Code(Items(Run("HP_BIOSConfig exec SetComponentManagedMode")).Single()));
            Assert.Equal((int)ItemDispositionCode.Unrecognized + "/0", Code(Items(Run("HP_BIOSConfig exec Reboot")).Single()));
            // An item carrying a put document answers with the put's outcome
            Assert.Equal("0/0", Code(Items(Run("HP_BIOSConfig exec ApplySettings \"put=<si:request xmlns:si='urn:siam'><si:put_value name='StartupDelay' interpretAs='string'>0</si:put_value></si:request>\"")).Single()));
            Assert.Equal((int)ItemDispositionCode.Failure + "/0", Code(Items(Run("HP_BIOSConfig exec ApplySettings \"put=<si:request xmlns:si='urn:siam'><si:put_value name='NoSuchAlias' interpretAs='string'>1</si:put_value></si:request>\"")).Single()));

            Assert.Equal((int)ItemDispositionCode.Failure + "/0", Code(Items(Run("HP_TPMFirmware get Firmware")).Single()));
            XElement update = Items(Run("HP_TPMFirmware exec UpdateTPMFirmware targetVersion=TPM2.0")).Single();
            Assert.Equal((int)enTPM_STATUS_CODE.TPM_STATUS_MISSING_PARAMETERS + "/0", Code(update));
            Assert.Equal("Missing required parameters for UpdateTPMFirmware method", (string)update.Attribute("info"));
        }
    }
}
