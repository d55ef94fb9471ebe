/*
 * Holds one alias entry (access flags, label and description dictionaries, display placement, and
 * the SettingDefinition list it maps to) and renders it as an XML-style text block whose alias
 * element carries only the name, access and physical-presence fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace com.hp.dfm.biosalias
{
    public partial class AliasSetting
    {
        public string Name { get; internal set; }
        public AccessEnumeration AccessPermissions { get; internal set; }
        public bool PhysicalPresenceRequired { get; internal set; }
        public bool BiosAuthenticationRequired { get; internal set; }

        public Dictionary<string, string> Labels { get; internal set; }
        public Dictionary<string, string> Descriptions { get; internal set; }
        public DatatypeEnumeration DisplayType { get; internal set; }
        /// <summary>
        /// Taken from the first entry of Settings; returns null when Settings is null or empty.
        /// </summary>
        public Tuple<string, string> DisplayDefault
        {
            get
            {
                if (Settings != null && Settings.Count > 0)
                    return Settings[0].Default;
                else
                    return null;
            }
        }
        public bool Visible { get; internal set; }
        public string Category { get; internal set; }
        public string DisplayMask { get; internal set; }
        public int InCategoryOrdering { get; internal set; }
        public string Template { get; internal set; }
        public bool IsEnforceable { get; internal set; }
        /// <summary>
        /// Order matters here: DisplayDefault reads index 0.
        /// </summary>
        public List<SettingDefinition> Settings { get; internal set; }

        public override string ToString()
        {
            var builder = new StringBuilder();

            // Settings must be non-null before calling, since its Count is read unguarded.
            builder.Append(string.Format("<alias key=\"{0}\" access=\"{1}\" physicalpresence=\"{2}\">\r\n", Name, AccessPermissions, PhysicalPresenceRequired));
                // With an empty Settings list, the output is only the opening and closing alias
                // tags, with no settings or display element.
                if (Settings.Count > 0)
                {
                    builder.Append("  <settings>\r\n");
                    foreach (var setting in Settings)
                    {
                        builder.Append(string.Format("     <setting name=\"{0}\" type=\"{1}\">\r\n", setting.Name, setting.Type));
                        if (setting.Values.Count > 0)
                        {
                            foreach (var value in setting.Values)
                            {
                                // Only each value's Name is written, not the native values it
                                // holds.
                                builder.Append("        <value id=\"" + value.Name + "\"/>\r\n");
                            }
                        }
                        builder.Append("      </setting>\r\n");
                    }
                    builder.Append("  </settings>\r\n");
                    // Emitted after the settings block and only when Settings is non-empty.
                    builder.Append(string.Format("<display visible=\"{0}\" parent=\"{1}\"/>\r\n", Visible, Category));
                }
            builder.Append("</alias>\r\n");
            return builder.ToString();
        }
    }
}
