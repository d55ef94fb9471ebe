using System;
using System.Linq;
using com.hp.dfm.biosalias;
using com.hp.dfm.bioswmi;
using com.hp.dfm.bioswmi.Exceptions;
using com.hp.dfm.bioswmi.Models;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The client BIOS tools' jobs, run as ClientHost runs them on the stand-in's BIOS (each puts the defaults back),
    /// and the rules they rest on: value checks, the setup password, the alias mapping.</summary>
    [Collection("BIOS")]
    public class BiosConfigurationTests
    {
        private static string Run(string line)
        {
            return ClientHost.Program.Run(ConsoleHost.Program.Split(line));
        }

        [Fact]
        public void SettingIsReadByNameAndByAlias()
        {
            Assert.Equal("GetBiosSettingValue: True, Enable", Run("bios-get \"Fast Boot\""));
            Assert.Equal("GetAliasSettingValue: True, Network (Wake On LAN = Boot to Network)", Run("alias-get WakeOnLan"));
        }

        [Fact]
        public void WrittenSettingIsReadBack()
        {
            try
            {
                Assert.Equal("SetBiosSettingValue: 0, Operation succeeded.", Run("bios-set \"Asset Tracking Number\" LAB-0042"));
                Assert.Equal("GetBiosSettingValue: True, LAB-0042", Run("bios-get \"Asset Tracking Number\""));
            }
            finally
            {
                Run("bios-reset");
            }
        }

        [Fact]
        public void BootOrderIsWrittenAndReadBack()
        {
            try
            {
                Assert.Equal("SetBiosSettingValue: 0, Operation succeeded.", Run("bios-set \"UEFI Boot Order\" \"USB:1,NETWORK IPV6:EMBEDDED:1\""));
                Assert.Equal("GetBiosSettingValue: True, USB:1,NETWORK IPV6:EMBEDDED:1,HDD:M.2:1,NETWORK IPV4:EMBEDDED:1", Run("bios-get \"UEFI Boot Order\""));
            }
            finally
            {
                Run("bios-reset");
            }
        }

        [Fact]
        public void SetupPasswordOnceSetIsRequired()
        {
            Assert.Equal("SetSetupPassword: Success", Run("bios-password s3cret"));
            try
            {
                Assert.Equal("IsPasswordSet: True", Run("bios-password"));
                Assert.Equal("SetBiosSettingValue: 6, WMI result code - Setting modification failed due to BIOS permissions.", Run("bios-set \"Fast Boot\" Disable"));
                Assert.Equal("BiosWmiAccessDeniedError: Access denied.", Record(() => Run("bios-reset")));
                Assert.Equal("BiosWmiAccessDeniedError: Access denied.", Record(() => Run("bios-password other")));
                Assert.Equal("SetBiosSettingValue: 0, Operation succeeded.", Run("bios-set \"Fast Boot\" Disable s3cret"));
            }
            finally
            {
                Run("bios-password \"\" s3cret");
                Run("bios-reset");
            }
            Assert.Equal("IsPasswordSet: False", Run("bios-password"));
        }

        [Fact]
        public void ResetPutsTheDefaultsBack()
        {
            Run("bios-set \"Fast Boot\" Disable");
            Run("bios-set \"Startup Delay (sec.)\" 30");
            Assert.Equal("ResetToDefaults: Success", Run("bios-reset"));
            Assert.Equal("GetBiosSettingValue: True, Enable", Run("bios-get \"Fast Boot\""));
            Assert.Equal("GetBiosSettingValue: True, 0", Run("bios-get \"Startup Delay (sec.)\""));
        }

        [Fact]
        public void ValuesOutsideTheSettingsRulesAreRefused()
        {
            using (BiosConfiguration bios = new BiosConfiguration())
            {
                Assert.Equal(BiosMethodReturnCodes.InvalidParameterError, bios.TryWriteSetting("Fast Boot", "Maybe"));
                Assert.Equal(BiosMethodReturnCodes.AccessDeniedError, bios.TryWriteSetting("Serial Number", "X"));
                Assert.Equal(BiosMethodReturnCodes.NotSupported, bios.TryWriteSetting("No Such Setting", "X"));
                Assert.Throws<BiosWmiSettingNotFound>(() => bios.ReadSetting("No Such Setting"));

                BiosEnumerationSetting fastBoot = (BiosEnumerationSetting)bios.ReadSetting("Fast Boot");
                Assert.Equal(new[] { "Disable", "Enable" }, fastBoot.PossibleValues);
                Assert.Equal(BiosSettingAccessModeType.ReadOnly, bios.ReadSetting("Serial Number").Access);
                Assert.Equal(BiosSettingVisibilityType.Advanced, bios.ReadSetting("Restore Defaults").Visibility);
            }
        }

        [Fact]
        public void AliasesMapToTheSettingsAndValuesOfThisBios()
        {
            Assert.Equal(new[] { "Enabled", "Enable" }, AliasUtils.GetActualSettingValueList("FastBoot", "Enable"));
            Assert.Equal("LAB-1", AliasUtils.GetActualSettingValueList("AssetTag", "LAB-1").Single());
            Assert.Equal("Other", AliasUtils.GetActualSettingValueList("FastBoot", "Other").Single());
            Assert.Equal("NoSuchAlias", AliasUtils.GetActualSettingName("NoSuchAlias"));
            Assert.True(AliasUtils.IsSettingPresent("uefi boot order"));
            Assert.False(AliasUtils.IsSettingPresent("Wake on LAN Mode"));
            Assert.DoesNotContain(new Builder("").FromEmbeddedAliasFile(false), a => a.Name == "_ResetFactoryDefaults");
            Assert.Contains(new Builder("").FromEmbeddedAliasFile(true), a => a.Name == "_ResetFactoryDefaults");
            AliasSetting fastBoot = new Builder("").FromEmbeddedAliasFile(false).Single(a => a.Name == "FastBoot");
            Assert.Equal(new[] { "Disable", "Enable" }, System.Xml.Linq.XElement.Parse(fastBoot.ToString()).Descendants("value").Select(v => (string)v.Attribute("id")));
        }

        private static string Record(Func<string> run)
        {
            try
            {
                return run();
            }
            catch (Exception ex)
            {
                return ex.GetType().Name + ": " + ex.Message;
            }
        }
    }
}
