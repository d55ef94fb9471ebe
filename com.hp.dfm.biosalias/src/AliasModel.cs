// The alias layer's model beside AliasSetting and BiosSetting: the setting enums, the value of a setting (its alias
// name and the native values it stands for), a setting that an alias maps to, and the collection Builder returns.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace com.hp.dfm.biosalias
{
    public enum AccessEnumeration
    {
        readwrite,
        readonly_
    }

    public enum TypeEnumeration
    {
        GenericEnumerationType,
        GenericOrderedListType,
        GenericStringType,
        GenericPasswordType,
        GenericIntegerType
    }

    public enum DatatypeEnumeration
    {
        @string,
        password,
        @int,
        list,
        @enum
    }

    public class CollectionOf<T> : List<T>
    {
    }

    /// <summary>One value of a setting: its name, its label, and the native values it stands for (one or more).</summary>
    public class SettingValue : IComparable<SettingValue>
    {
        public string Name { get; internal set; }

        public string Label { get; internal set; }

        public List<string> Values { get; internal set; }

        /// <summary>Settings that follow this value: (setting, value, regular expression).</summary>
        public IEnumerable<Tuple<string, string, string>> Cascade { get; internal set; }

        public int CompareTo(SettingValue other)
        {
            return string.CompareOrdinal(Name, other?.Name);
        }

        public override bool Equals(object obj)
        {
            SettingValue other = obj as SettingValue;
            return other != null && Name == other.Name && Values.SequenceEqual(other.Values);
        }

        public override int GetHashCode()
        {
            return (Name ?? "").GetHashCode();
        }
    }

    public partial class AliasSetting
    {
        /// <summary>
        /// Holds one setting's limits and choices, set only within the assembly, plus the user's pick and
        /// chosen flag, which raise PropertyChanged on every assignment.
        /// </summary>
        public class SettingDefinition : INotifyPropertyChanged
        {
            public string Name { get; internal set; }

            public DatatypeEnumeration Type { get; internal set; }

            public uint? Min { get; internal set; }

            public uint? Max { get; internal set; }

            public Tuple<string, string> Default { get; internal set; }

            public List<SettingValue> Values { get; internal set; }

            private object _selectedValue = string.Empty;

            public object SelectedValue
            {
                get { return _selectedValue; }
                set
                {
                    _selectedValue = value;
                    RaisePropertyChangedEvent("SelectedValue");
                }
            }

            private bool _isSelected;

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    RaisePropertyChangedEvent("IsSelected");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void RaisePropertyChangedEvent(string property)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
