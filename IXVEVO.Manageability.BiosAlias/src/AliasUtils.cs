/*
 * Translates between alias names and values and the names and values the system reports. The
 * static constructor loads two shared collections once: the live system settings through a
 * Builder, and the alias definitions from an embedded file. Every public method reads these
 * collections. Names are matched case-insensitively and values with exact equality, and each
 * lookup falls back to returning its input when no mapping applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Manageability.BiosAlias
{
    public static class AliasUtils
    {
        private static CollectionOf<BiosSetting> m_systemSettings;
        private static CollectionOf<AliasSetting> m_aliasSettings;

        static AliasUtils() 
        {
            var builder = new Builder("system");

            // The exception is swallowed so the alias file still loads; m_systemSettings then
            // stays null, name resolution returns alias names unchanged, and IsSettingPresent
            // reports false.
            try
            {
                m_systemSettings = builder.FromSystem(false, true, false);
            }
            catch (Exception)
            {
                // WMI access issue happened!
                // Currently ignore the exception.
            }
            m_aliasSettings = builder.FromEmbeddedAliasFile(true);
        }

        //
        // fetch the actual bios settings name. Eg. "Boot Mode"
        //
        public static string GetActualSettingName(string sAliasName )
        {
            string returnValue = sAliasName;

            // Definitions are tried in list order and the first one present on this system wins,
            // so the alias file's order sets precedence.
            var item = (from p in m_aliasSettings where string.Compare(p.Name, sAliasName, true) == 0 select p).FirstOrDefault();
            if (item != null && m_systemSettings != null)
            {
                foreach (SettingDefinition aliasSetting in item.Settings)
                {
                    var targetItem = (from ss in m_systemSettings where (string.Compare(ss.Name, aliasSetting.Name, ignoreCase: true) == 0) select ss).FirstOrDefault();

                    if (targetItem != null)
                    {
                        // Returns the system's own spelling, e.g. definition "boot mode" matching
                        // system setting "Boot Mode" yields "Boot Mode".
                        returnValue = targetItem.Name;
                        break;
                    }
                }
            }

            return returnValue;
        }

        public static List<string> GetActualSettingValueList(string sAliasName, string sAliasValue)
        {
            List<string> returnValue = new List<string>();

            var item = (from p in m_aliasSettings where string.Compare (p.Name, sAliasName, true) == 0 select p).FirstOrDefault();

            if (item != null)
            {
                // Only the first definition's type and values are consulted; a matched alias must
                // have at least one definition.
                if (item.Settings[0].Type == DatatypeEnumeration.@string || item.Settings[0].Type == DatatypeEnumeration.password || item.Settings[0].Type == DatatypeEnumeration.@int)
                {
                    returnValue.Add(sAliasValue);
                }
                else if ((item.Settings[0].Type == DatatypeEnumeration.list) || (item.Settings[0].Type == DatatypeEnumeration.@enum))
                {
                    foreach (SettingValue link in item.Settings[0].Values)
                    {
                        // One alias value can expand to several actual values, all returned in
                        // order; e.g. "Enable" mapped to "Enabled" and "On" returns both.
                        if (link.Name == sAliasValue)
                        {
                            foreach (string s in link.Values)
                            {
                                returnValue.Add(s);
                            }
                            break;
                        }
                    }
                }
            }

            // Covers an unknown alias, an unmatched value or a mapping with no values: the caller
            // always gets at least the input value.
            if (returnValue.Count <= 0)
                returnValue.Add(sAliasValue);

            return returnValue;
        }

        public static string GetActualSettingValue(string sAliasName, string sAliasValue)
        {
            // The alias name is not used; the value comes back unchanged.
            string returnValue = sAliasValue;
            
            return returnValue;
        }

        public static string GetAliasSettingValue(string sAliasName, string sActualSettingValue)
        {
            string returnValue = string.Empty;

            var item = (from p in m_aliasSettings where string.Compare(p.Name, sAliasName, ignoreCase: true) == 0 select p).FirstOrDefault();

            if (item != null)
            {
                if (item.Settings[0].Type == DatatypeEnumeration.@string || item.Settings[0].Type == DatatypeEnumeration.password || item.Settings[0].Type == DatatypeEnumeration.@int)
                {
                    returnValue = sActualSettingValue;
                }
                else if ((item.Settings[0].Type == DatatypeEnumeration.list) || (item.Settings[0].Type == DatatypeEnumeration.@enum))
                {
                    bool found = false;
                    // Reverse lookup: returns the name of the first alias value whose mapped
                    // values contain the actual value, e.g. "Enabled" listed under "Enable"
                    // returns "Enable".
                    foreach (SettingValue settingValue in item.Settings[0].Values)
                    {
                        foreach (string s in settingValue.Values)
                        {
                            if (s == sActualSettingValue)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (found)
                        {
                            returnValue = settingValue.Name;
                            break;
                        }
                    }
                }
            }

            // An empty string means no match, so the input comes back; a matched value with an
            // empty name also lands here.
            if (returnValue == string.Empty)
                returnValue = sActualSettingValue;

            return returnValue;
        }

        public static bool IsSettingPresent(string sSettingName)
        {
            // Without loaded system settings, every name is reported absent.
            if (m_systemSettings == null)
                return false;
            var targetItem = (from ss in m_systemSettings where (string.Compare(ss.Name, sSettingName, ignoreCase: true) == 0) select ss).FirstOrDefault();
            if (targetItem != null)
                return true;

            return false;
        }
    }
}
