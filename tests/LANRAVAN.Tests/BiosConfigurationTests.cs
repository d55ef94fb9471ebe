using System;
using System.Linq;
using System.Text;
using com.hp.dfm.biosalias;
using com.hp.dfm.bioswmi;
using com.hp.dfm.bioswmi.Exceptions;
using com.hp.dfm.bioswmi.Models;
using com.hp.dfm.bioswmimik;
using com.hp.siam.models;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The client BIOS tools' jobs, run as ClientHost runs them on the stand-in's BIOS (each puts the defaults back),
    /// and the rules they rest on: value checks, the setup password, the alias mapping, the provider's item codes.</summary>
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
                Assert.StartsWith("SetBiosSettingValue: 6,", Run("bios-set \"Fast Boot\" Disable wrong"));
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
                Assert.Equal(BiosMethodReturnCodes.InvalidParameterError, bios.TryWriteSetting("Startup Delay (sec.)", "61"));
                Assert.Equal(BiosMethodReturnCodes.InvalidParameterError, bios.TryWriteSetting("Asset Tracking Number", new string('x', 19)));
                Assert.Equal(BiosMethodReturnCodes.InvalidParameterError, bios.TryWriteSetting("UEFI Boot Order", "USB:1,USB:1"));
                Assert.Equal(BiosMethodReturnCodes.InvalidParameterError, bios.TryWriteSetting("UEFI Boot Order", "FLOPPY:1"));
                Assert.Equal(BiosMethodReturnCodes.AccessDeniedError, bios.TryWriteSetting("Serial Number", "X"));
                Assert.Equal(BiosMethodReturnCodes.NotSupported, bios.TryWriteSetting("No Such Setting", "X"));
                Assert.Throws<BiosWmiInvalidParameterError>(() => bios.WriteSetting("Fast Boot", "Maybe"));
                Assert.Throws<BiosWmiSettingNotFound>(() => bios.ReadSetting("No Such Setting"));

                BiosEnumerationSetting fastBoot = (BiosEnumerationSetting)bios.ReadSetting("Fast Boot");
                Assert.Equal(new[] { "Disable", "Enable" }, fastBoot.PossibleValues);
                Assert.Equal("Enable", fastBoot.Value);
                Assert.Equal(BiosSettingAccessModeType.ReadOnly, bios.ReadSetting("Serial Number").Access);
                Assert.Equal(BiosSettingVisibilityType.Advanced, bios.ReadSetting("Restore Defaults").Visibility);
            }
        }

        [Fact]
        public void AliasesMapToTheSettingsAndValuesOfThisBios()
        {
            Assert.Equal(new[] { "Enabled", "Enable" }, AliasUtils.GetActualSettingValueList("FastBoot", "Enable"));
            Assert.Equal("HardDrive", AliasUtils.GetAliasSettingValue("WakeOnLan", "Boot to Hard Drive"));
            Assert.Equal("LAB-1", AliasUtils.GetActualSettingValueList("AssetTag", "LAB-1").Single());
            Assert.Equal("Other", AliasUtils.GetActualSettingValueList("FastBoot", "Other").Single());
            Assert.Equal("NoSuchAlias", AliasUtils.GetActualSettingName("NoSuchAlias"));
            Assert.Equal("Restore Defaults", AliasUtils.GetActualSettingName("_ResetFactoryDefaults"));
            Assert.True(AliasUtils.IsSettingPresent("uefi boot order"));
            Assert.False(AliasUtils.IsSettingPresent("Wake on LAN Mode"));
            Assert.DoesNotContain(new Builder("").FromEmbeddedAliasFile(false), a => a.Name == "_ResetFactoryDefaults");
            Assert.Contains(new Builder("").FromEmbeddedAliasFile(true), a => a.Name == "_ResetFactoryDefaults");
        }

        [Fact]
        public void AdapterAnswersInTheProvidersItemCodes()
        {
            BiosWmiAdapter adapter = new BiosWmiAdapter(AdapteeType.WmiAss);
            int subcode;
            string info;
            Assert.Equal(ItemDispositionCode.Unrecognized, adapter.SetBiosSettingValue("No Such Setting", "X", out subcode, out info));
            Assert.Equal(ItemDispositionCode.Failure, adapter.SetBiosSettingValue("Fast Boot", "Maybe", out subcode, out info));
            Assert.Equal(5, subcode);
            string password = Convert.ToBase64String(Encoding.Unicode.GetBytes("s3cret"));
            Assert.Equal(ItemDispositionCode.Success, adapter.SetBiosPassword("Setup Password", password, out subcode, out info));
            try
            {
                Assert.Equal(ItemDispositionCode.Failure, adapter.SetBiosSettingValue("Fast Boot", "Disable", out subcode, out info));
                Assert.Equal(6, subcode);
                adapter.setBAP(password);
                Assert.Equal(ItemDispositionCode.Success, adapter.SetBiosSettingValue("Fast Boot", "Disable", out subcode, out info));
                string[] order;
                Assert.Equal(ItemDispositionCode.Success, adapter.GetBiosSettingValue("UEFI Boot Order", out order));
                Assert.Equal("HDD:M.2:1", order[0]);
            }
            finally
            {
                adapter.SetBiosPassword("Setup Password", "", out subcode, out info);
                Run("bios-reset");
            }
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
