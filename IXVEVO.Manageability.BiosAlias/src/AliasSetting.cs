/*
 * Holds one alias entry: its key, access and presence requirements, localized labels and
 * descriptions, display hints, and the setting definitions it maps to. The shown default comes
 * from the first definition, and ToString renders the entry as an indented XML-like fragment with
 * CRLF line endings.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Manageability.BiosAlias
{
    public class AliasSetting
    {
        public string Name { get; internal set; }
        public AccessEnumeration AccessPermissions { get; internal set; }
        public bool PhysicalPresenceRequired { get; internal set; }
        public bool BiosAuthenticationRequired { get; internal set; }
        public Dictionary<string, string> Labels { get; internal set; }
        public Dictionary<string, string> Descriptions { get; internal set; }
        public DatatypeEnumeration DisplayType { get; internal set; }
        /// <summary>
        /// Only the first definition's Default is read, so a null or empty definition list yields
        /// null instead of throwing.
        /// </summary>
        public Tuple<string, string> DisplayDefault => (Settings != null && Settings.Count > 0) ? Settings[0].Default : null;
        public bool Visible { get; internal set; }
        public string Category { get; internal set; }
        public string DisplayMask { get; internal set; }
        public int InCategoryOrdering { get; internal set; }
        public string Template { get; internal set; }
        public bool IsEnforceable { get; internal set; }
        public List<SettingDefinition> Settings { get; internal set; }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(string.Format("<alias key=\"{0}\" access=\"{1}\" physicalpresence=\"{2}\">\r\n", 
                Name, AccessPermissions, PhysicalPresenceRequired));

            // Settings is read without a null check, so it must be assigned before ToString is
            // called; an empty list gives only the alias tags.
            if (Settings.Count > 0)
            {
                sb.Append($"  <settings>\r\n");

                foreach (SettingDefinition setting in this.Settings)
                {
                    sb.Append(string.Format("     <setting name=\"{0}\" type=\"{1}\">\r\n", setting.Name, setting.Type));

                    if (setting.Values.Count > 0)
                        foreach (SettingValue valueLink in setting.Values)
                            sb.Append($"        <value id=\"" + valueLink.Name + "\"/>\r\n");

                    sb.Append($"      </setting>\r\n");
                }
                sb.Append($"  </settings>\r\n");

                // Inside the branch, so the display element appears only when at least one
                // definition exists.
                sb.Append(string.Format("<display visible=\"{0}\" parent=\"{1}\"/>\r\n", 
                    Visible, Category));
            }
            sb.Append($"</alias>\r\n");

            return sb.ToString();
        }
    }
}
