// The display-mask check of BCUAdvancedView.ValidateSettings, kept apart from the view so that it names no WPF type.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.hp.dfm.biosalias;

namespace IXVEVO.Server.LANRAVAN.BCU.UI
{
    public static class SettingsValidator
    {
        /// <summary>
        /// Method for validating settings based on the regular expression / display mask.
        /// Return true if all settings validate else return false.
        /// If there is no defined display mask, settings are considered valid.
        /// </summary>
        /// <returns>true if all settings validate else returns false.</returns>
        public static bool ValidateSettings(IEnumerable<AliasSetting> aliasSettings)
        {
            bool isValidSetting = true;

            foreach (AliasSetting aliasSetting in aliasSettings)
            {
                if (aliasSetting.Settings[0].IsSelected == true)
                {
                    if (aliasSetting.Settings[0].Type == DatatypeEnumeration.@string)
                    {
                        if (string.IsNullOrWhiteSpace(aliasSetting.DisplayMask) || Regex.IsMatch(aliasSetting.Settings[0].SelectedValue.ToString(),aliasSetting.DisplayMask))
                            continue;
                        else
                        {
                            isValidSetting = false;
                            break;
                        }
                    }

                    if (aliasSetting.Settings[0].Type == DatatypeEnumeration.password)
                    {
                        if (!string.IsNullOrWhiteSpace(aliasSetting.DisplayMask) && !Regex.IsMatch(aliasSetting.Settings[0].SelectedValue.ToString(), aliasSetting.DisplayMask))
                        {
                            isValidSetting = false;
                            break;
                        }
                    }
                }
            }

            return isValidSetting;
        }
    }
}
