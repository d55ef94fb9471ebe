// com.hp.dfm.bioswmi.Models: the BIOS settings that BiosConfiguration reads from the instrumented-BIOS WMI classes
// (one class a setting type) and the codes of the BIOS setting interface's methods.
using System.Collections.Generic;
using System.Linq;

namespace com.hp.dfm.bioswmi.Models
{
    public enum BiosSettingType
    {
        Unknown,
        String,
        Enumeration,
        Password,
        OrderedList,
        Integer
    }

    /// <summary>The Return codes of SetBIOSSetting and SetSystemDefaults.</summary>
    public enum BiosMethodReturnCodes : uint
    {
        Success = 0,
        NotSupported = 1,
        UnspecifiedError = 2,
        TimeoutError = 3,
        FailedError = 4,
        InvalidParameterError = 5,
        AccessDeniedError = 6
    }

    public enum BiosSettingAccessModeType
    {
        ReadOnly,
        ReadWrite,
        WriteOnly
    }

    public enum BiosSettingVisibilityType
    {
        Always,
        Advanced
    }

    public abstract class BiosSetting
    {
        protected BiosSetting(BiosSettingType type)
        {
            Type = type;
        }

        public string Name { get; set; }

        public BiosSettingType Type { get; }

        public BiosSettingAccessModeType Access { get; set; }

        public uint? Max { get; set; }

        public uint? Min { get; set; }

        public bool Active { get; set; }

        public BiosSettingVisibilityType Visibility { get; set; }

        public uint Sequence { get; set; }

        public bool RequiresPhysicalPresence { get; set; }

        public string Category { get; set; }
    }

    /// <summary>An enumeration: its possible values, and the current one marked with a '*' in CurrentValueFormatted.</summary>
    public class BiosEnumerationSetting : BiosSetting
    {
        public BiosEnumerationSetting()
            : base(BiosSettingType.Enumeration)
        {
        }

        public List<string> PossibleValues { get; } = new List<string>();

        public string CurrentValueFormatted { get; set; }

        /// <summary>The current value: the one marked in CurrentValueFormatted.</summary>
        public string Value
        {
            get { return (CurrentValueFormatted ?? "").Split(',').Select(v => v.Trim()).Where(v => v.StartsWith("*")).Select(v => v.Substring(1)).FirstOrDefault(); }
        }
    }

    /// <summary>An ordered list: its elements, and the current order as a comma-separated CurrentValueFormatted.</summary>
    public class BiosOrderedListSetting : BiosSetting
    {
        public BiosOrderedListSetting()
            : base(BiosSettingType.OrderedList)
        {
        }

        public List<string> PossibleValues { get; } = new List<string>();

        public string CurrentValueFormatted { get; set; }

        public string Value { get { return CurrentValueFormatted; } }
    }

    public class BiosStringSetting : BiosSetting
    {
        public BiosStringSetting()
            : base(BiosSettingType.String)
        {
        }

        public string Value { get; set; }
    }

    public class BiosNumericSetting : BiosSetting
    {
        public BiosNumericSetting()
            : base(BiosSettingType.Integer)
        {
        }

        public int Value { get; set; }
    }

    /// <summary>A password: whether it is set and its encodings; Value is only what is to be written.</summary>
    public class BiosPasswordSetting : BiosSetting
    {
        public BiosPasswordSetting()
            : base(BiosSettingType.Password)
        {
        }

        public List<string> Encodings { get; } = new List<string>();

        public bool IsSet { get; set; }

        public string Value { get; set; }
    }
}
