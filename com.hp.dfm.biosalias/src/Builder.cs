// com.hp.dfm.biosalias.Builder: the alias layer's two sources, the settings of this system's BIOS (read through the
// BIOS WMI library) and the embedded alias file (aliases.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.hp.dfm.bioswmi;
using com.hp.dfm.bioswmi.Models;

namespace com.hp.dfm.biosalias
{
    public class Builder
    {
        /// <param name="source">"system" when the settings of this system are read, "" when only the alias file is.</param>
        public Builder(string source)
        {
        }

        /// <summary>The settings of this system's BIOS.</summary>
        /// <param name="onlyVisible">Only the settings shown in the BIOS setup.</param>
        /// <param name="withValues">With their possible and current values.</param>
        /// <param name="onlyWritable">Only the settings that are not read-only.</param>
        public CollectionOf<BiosSetting> FromSystem(bool onlyVisible, bool withValues, bool onlyWritable)
        {
            Global.Log.TraceIn();
            CollectionOf<BiosSetting> settings = new CollectionOf<BiosSetting>();
            using (BiosConfiguration bios = new BiosConfiguration())
            {
                foreach (bioswmi.Models.BiosSetting read in bios.ReadSettings())
                {
                    BiosSetting setting = new BiosSetting
                    {
                        Name = read.Name,
                        AccessPermissions = read.Access == BiosSettingAccessModeType.ReadOnly ? AccessEnumeration.readonly_ : AccessEnumeration.readwrite,
                        IsVisibleInUI = read.Visibility == BiosSettingVisibilityType.Always,
                        Category = read.Category,
                        SequenceInUI = read.Sequence,
                        RequiresPhysicalPresence = read.RequiresPhysicalPresence,
                        Max = read.Max,
                        Min = read.Min,
                        ListOfEncodings = (read as BiosPasswordSetting)?.Encodings.ToList() ?? new List<string>(),
                        Prerequisites = new List<string>(),
                        ListOfValues = new List<SettingValue>()
                    };
                    List<string> values = new List<string>();
                    string current = null;
                    switch (read.Type)
                    {
                        case BiosSettingType.Enumeration:
                            setting.Type = TypeEnumeration.GenericEnumerationType;
                            setting.ValueType = DatatypeEnumeration.@enum;
                            values = ((BiosEnumerationSetting)read).PossibleValues;
                            current = ((BiosEnumerationSetting)read).Value;
                            break;
                        case BiosSettingType.OrderedList:
                            setting.Type = TypeEnumeration.GenericOrderedListType;
                            setting.ValueType = DatatypeEnumeration.list;
                            values = ((BiosOrderedListSetting)read).PossibleValues;
                            current = ((BiosOrderedListSetting)read).CurrentValueFormatted;
                            break;
                        case BiosSettingType.String:
                            setting.Type = TypeEnumeration.GenericStringType;
                            setting.ValueType = DatatypeEnumeration.@string;
                            current = ((BiosStringSetting)read).Value;
                            break;
                        case BiosSettingType.Integer:
                            setting.Type = TypeEnumeration.GenericIntegerType;
                            setting.ValueType = DatatypeEnumeration.@int;
                            current = ((BiosNumericSetting)read).Value.ToString();
                            break;
                        case BiosSettingType.Password:
                            setting.Type = TypeEnumeration.GenericPasswordType;
                            setting.ValueType = DatatypeEnumeration.password;
                            break;
                    }
                    if (withValues)
                    {
                        setting.ListOfValues = values.Select(v => new SettingValue { Name = v, Label = v, Values = new List<string> { v } }).ToList();
                        setting.Current = current;
                    }
                    if ((!onlyVisible || setting.IsVisibleInUI) && (!onlyWritable || setting.AccessPermissions != AccessEnumeration.readonly_))
                    {
                        settings.Add(setting);
                    }
                }
            }
            Global.Log.TraceOut("{0} settings", settings.Count);
            return settings;
        }

        /// <summary>The aliases of the embedded alias file.</summary>
        /// <param name="includeHidden">With the aliases that are not displayed (those the provider's own tasks use).</param>
        public CollectionOf<AliasSetting> FromEmbeddedAliasFile(bool includeHidden)
        {
            XDocument file;
            using (System.IO.Stream stream = typeof(Builder).Assembly.GetManifestResourceStream("aliases.xml"))
            {
                file = XDocument.Load(stream);
            }
            CollectionOf<AliasSetting> aliases = new CollectionOf<AliasSetting>();
            foreach (XElement alias in file.Root.Elements("alias"))
            {
                XElement display = alias.Element("display");
                bool visible = (bool?)display?.Attribute("visible") ?? true;
                if (!visible && !includeHidden)
                {
                    continue;
                }
                List<AliasSetting.SettingDefinition> settings = alias.Element("settings").Elements("setting").Select(s => new AliasSetting.SettingDefinition
                {
                    Name = (string)s.Attribute("name"),
                    Type = (DatatypeEnumeration)Enum.Parse(typeof(DatatypeEnumeration), (string)s.Attribute("type")),
                    Min = (uint?)s.Attribute("min"),
                    Max = (uint?)s.Attribute("max"),
                    Values = s.Elements("value").Select(v => new SettingValue
                    {
                        Name = (string)v.Attribute("id"),
                        Label = (string)v.Attribute("label") ?? (string)v.Attribute("id"),
                        Values = v.Elements("native").Select(n => n.Value).ToList(),
                        Cascade = v.Elements("cascade").Select(c => Tuple.Create((string)c.Attribute("alias"), (string)c.Attribute("value"), (string)c.Attribute("regex"))).ToList()
                    }).ToList()
                }).ToList();
                aliases.Add(new AliasSetting
                {
                    Name = (string)alias.Attribute("key"),
                    AccessPermissions = (string)alias.Attribute("access") == "readonly" ? AccessEnumeration.readonly_ : AccessEnumeration.readwrite,
                    PhysicalPresenceRequired = (bool?)alias.Attribute("physicalpresence") ?? false,
                    Labels = alias.Elements("label").ToDictionary(l => (string)l.Attribute("lang"), l => l.Value),
                    Descriptions = alias.Elements("description").ToDictionary(d => (string)d.Attribute("lang"), d => d.Value),
                    DisplayType = settings[0].Type,
                    Visible = visible,
                    Category = (string)display?.Attribute("parent"),
                    DisplayMask = (string)display?.Attribute("mask"),
                    InCategoryOrdering = (int?)display?.Attribute("order") ?? 0,
                    Template = (string)alias.Attribute("template"),
                    Settings = settings
                });
            }
            return aliases;
        }
    }
}
