/*
 * Holds one setting's limits and choices, set only within the assembly, plus the user's pick and
 * chosen flag, which raise PropertyChanged on every assignment.
 */
namespace IXVEVO.Manageability.BiosAlias
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class SettingDefinition : INotifyPropertyChanged
    {
        public string Name { get; internal set; }

        public DatatypeEnumeration Type { get; internal set; }

        public uint? Min { get; internal set; }

        public uint? Max { get; internal set; }

        public List<string> Encodings { get; internal set; }

        public Tuple<string, string> Default { get; internal set; }

        public List<SettingValue> Values { get; internal set; }

        public Object SelectedValue
        {
            get => _selectedValue;
            // The event fires even when the new value equals the old one, since nothing compares
            // them.
            set
            {
                _selectedValue = value;
                RaisePropertyChangedEvent("SelectedValue");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so readers see a value before anything is
        /// picked.
        /// </summary>
        private object _selectedValue = string.Empty;

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                RaisePropertyChangedEvent("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChangedEvent(string property)
        {
            // With no handler attached, ?. skips the call; the name passed must match the property
            // for listeners to react.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
