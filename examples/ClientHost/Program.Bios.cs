// ClientHost commands for BIOS configuration: the BIOS WMI library and the BIOS alias layer.
using System.Collections.Generic;
using com.hp.dfm.biosalias;
using com.hp.dfm.bioswmi;

namespace ClientHost
{
    public static partial class Program
    {
        private const string BiosUsage =
            "  bios-get <setting>                   a BIOS setting's current value\n" +
            "  bios-set <setting> <value> [pwd]     write a BIOS setting (an ordered list as a,b,c), with the setup password if set\n" +
            "  bios-reset [pwd]                     reset the BIOS settings to their defaults\n" +
            "  bios-password [<new> [<old>]]        whether a setup password is set; or set it (\"\" clears it)\n" +
            "  alias-get <alias>                    a setting's value by its alias, in the alias's values\n" +
            "  alias-values <alias> <value>         the native setting and values an alias value stands for\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunBios(List<string> words)
        {
            string value;
            switch (words[0].ToLower())
            {
                case "bios-get":
                    using (BiosConfigurationWmi bios = new BiosConfigurationWmi())
                    {
                        return "GetBiosSettingValue: " + bios.GetBiosSettingValue(words[1], out value) + ", " + value;
                    }
                case "bios-set":
                    using (BiosConfigurationWmi bios = new BiosConfigurationWmi())
                    {
                        int code = (int)bios.SetBiosSettingValue(words[1], words[2], words.Count > 3 ? words[3] : null);
                        return "SetBiosSettingValue: " + code + ", " + bios.GetSubcodeInfo(code);
                    }
                case "bios-reset":
                    using (BiosConfiguration bios = new BiosConfiguration())
                    {
                        return "ResetToDefaults: " + bios.ResetToDefaults(words.Count > 1 ? words[1] : "");
                    }
                case "bios-password":
                    using (BiosConfiguration bios = new BiosConfiguration())
                    {
                        return words.Count < 2 ? "IsPasswordSet: " + bios.IsPasswordSet
                            : "SetSetupPassword: " + bios.SetSetupPassword(words[1], words.Count > 2 ? words[2] : "");
                    }
                case "alias-get":
                    string name = AliasUtils.GetActualSettingName(words[1]);
                    using (BiosConfigurationWmi bios = new BiosConfigurationWmi())
                    {
                        bool found = bios.GetBiosSettingValue(name, out value);
                        return "GetAliasSettingValue: " + found + ", " + AliasUtils.GetAliasSettingValue(words[1], value) + " (" + name + " = " + value + ")";
                    }
                case "alias-values":
                    return "GetActualSettingValueList: " + AliasUtils.GetActualSettingName(words[1]) + " = "
                        + string.Join(" | ", AliasUtils.GetActualSettingValueList(words[1], words[2]));
                default:
                    return null;
            }
        }
    }
}
