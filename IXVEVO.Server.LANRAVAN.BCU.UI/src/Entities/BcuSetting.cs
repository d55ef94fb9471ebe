// A BIOS setting alias as BCUAdvancedView lists it: the alias read by com.hp.dfm.biosalias.Builder, plus the name the
// grid shows (its label in the current language) and whether its row is shown.
using System.Threading;
using com.hp.dfm.biosalias;

namespace IXVEVO.Server.LANRAVAN.BCU.UI.Entities
{
    public class BcuSetting : AliasSetting
    {
        public string SettingName { get; set; }

        public bool SettingVisible { get; set; }

        public BcuSetting(AliasSetting aliasSetting)
        {
            Name = aliasSetting.Name;
            AccessPermissions = aliasSetting.AccessPermissions;
            PhysicalPresenceRequired = aliasSetting.PhysicalPresenceRequired;
            BiosAuthenticationRequired = aliasSetting.BiosAuthenticationRequired;
            Labels = aliasSetting.Labels;
            Descriptions = aliasSetting.Descriptions;
            DisplayType = aliasSetting.DisplayType;
            Visible = aliasSetting.Visible;
            Category = aliasSetting.Category;
            DisplayMask = aliasSetting.DisplayMask;
            InCategoryOrdering = aliasSetting.InCategoryOrdering;
            Template = aliasSetting.Template;
            IsEnforceable = aliasSetting.IsEnforceable;
            Settings = aliasSetting.Settings;

            string language = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            SettingName = Labels.ContainsKey(language) ? Labels[language] : Labels.ContainsKey("en") ? Labels["en"] : Name;
            SettingVisible = Visible;
        }
    }
}
