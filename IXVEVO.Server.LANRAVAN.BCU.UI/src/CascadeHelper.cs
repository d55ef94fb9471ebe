// The cascade rules of BCUAdvancedView: a setting's value may carry (setting, value, regular expression) tuples that set
// other settings when it is picked, either to a named value or to what the expression extracts from the picked text.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SettingDefinition = com.hp.dfm.biosalias.AliasSetting.SettingDefinition;

namespace IXVEVO.Server.LANRAVAN.BCU.UI
{
    public static class CascadeHelper
    {
        /// <summary>The aliases that any value of the setting cascades to.</summary>
        public static List<string> GetCascadeSettingList(SettingDefinition settingDefinition)
        {
            return settingDefinition.Values.Where(value => value.Cascade != null).SelectMany(value => value.Cascade)
                .Select(tie => tie.Item1).Distinct().ToList();
        }

        /// <summary>The alias name as shown to the user: hidden aliases start with an underscore.</summary>
        public static string GetSettingLabelString(string settingName)
        {
            return settingName.TrimStart('_');
        }

        /// <summary>The label of the setting's value with the given name (what the view stores as the selected value); the name itself when the setting has no such value (strings, numbers).</summary>
        public static string GetValueLabelString(SettingDefinition settingDefinition, string valueName)
        {
            return settingDefinition.Values.FirstOrDefault(value => value.Name == valueName)?.Label ?? valueName;
        }

        /// <summary>What the expression extracts from the complete value: its first group, or the whole match when it has no group.</summary>
        public static string ComputeValueFromRegex(string completeValue, string regex)
        {
            Match match = Regex.Match(completeValue, regex);
            return match.Groups.Count > 1 ? match.Groups[1].Value : match.Value;
        }
    }
}
