using System.Collections.Generic;
using System.Linq;
using com.hp.dfm.biosalias;
using IXVEVO.Server.LANRAVAN.BCU.UI;
using IXVEVO.Server.LANRAVAN.BCU.UI.Entities;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The BIOS settings view's logic that names no WPF type (017): the settings it lists, made from the embedded
    /// alias file as its owner hands them over, the cascade rules its value handlers apply, and its display-mask check.</summary>
    public class BcuViewTests
    {
        private static CollectionOf<BcuSetting> Settings()
        {
            CollectionOf<BcuSetting> settings = new CollectionOf<BcuSetting>();
            settings.AddRange(new Builder(string.Empty).FromEmbeddedAliasFile(false).Select(alias => new BcuSetting(alias)));
            return settings;
        }

        [Fact]
        public void PickedValueCascadesToAnotherSettingAsTheViewAppliesIt()
        {
            CollectionOf<BcuSetting> settings = Settings();
            BcuSetting wakeOnLan = settings.Single(s => s.Name == "WakeOnLan");
            Assert.Equal("Wake on LAN", wakeOnLan.SettingName);

            // chkSelectSetting_Checked: selecting Wake on LAN selects what it cascades to
            Assert.Equal(new List<string> { "FastBoot" }, CascadeHelper.GetCascadeSettingList(wakeOnLan.Settings[0]));

            // ComboBox_SelectionChanged on "Network", then CascadeByValue for each tuple of its cascade
            SettingValue picked = wakeOnLan.Settings[0].Values.Single(v => v.Label == "Network");
            System.Tuple<string, string, string> tie = picked.Cascade.Single();
            Assert.Null(tie.Item3);
            BcuSetting fastBoot = settings.Single(s => s.Name == tie.Item1);
            fastBoot.Settings[0].SelectedValue = CascadeHelper.GetValueLabelString(fastBoot.Settings[0], tie.Item2);

            Assert.Equal("Disable", fastBoot.Settings[0].SelectedValue);
            Assert.Equal(new[] { "Disable" }, AliasUtils.GetActualSettingValueList(fastBoot.Name, (string)fastBoot.Settings[0].SelectedValue));
        }

        [Fact]
        public void SelectedStringsAreCheckedAgainstTheirDisplayMask()
        {
            CollectionOf<BcuSetting> settings = Settings();
            AliasSetting.SettingDefinition assetTag = settings.Single(s => s.Name == "AssetTag").Settings[0];

            assetTag.SelectedValue = "LAB 42!";
            Assert.True(SettingsValidator.ValidateSettings(settings));

            assetTag.IsSelected = true;
            Assert.False(SettingsValidator.ValidateSettings(settings));

            assetTag.SelectedValue = "LAB-0042";
            Assert.True(SettingsValidator.ValidateSettings(settings));
        }

        [Fact]
        public void CascadeRulesForValuesWithoutLabelsAndExtraction()
        {
            CollectionOf<BcuSetting> settings = Settings();

            Assert.Empty(CascadeHelper.GetCascadeSettingList(settings.Single(s => s.Name == "FastBoot").Settings[0]));
            Assert.Equal("0", CascadeHelper.GetValueLabelString(settings.Single(s => s.Name == "StartupDelay").Settings[0], "0"));

            Assert.Equal("Network", CascadeHelper.ComputeValueFromRegex("Boot to Network", "^Boot to (.+)$"));
            Assert.Equal("HDD", CascadeHelper.ComputeValueFromRegex("HDD:M.2:1", "^[A-Z]+"));
            Assert.Equal(string.Empty, CascadeHelper.ComputeValueFromRegex("Disabled", "^Boot to (.+)$"));
        }
    }
}
