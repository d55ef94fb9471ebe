using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// DependencyType (vendor independent)
    /// </summary>
    public enum DependencyType
    {
        /// <summary>
        /// Contains zero or more dependencies, any of which must evaluate True or Met to consider
        /// the Parent dependency as satisified
        /// </summary>
        Or,
        /// <summary>
        /// Groups zero or more dependencies. Unlike Or, it has no XmlEnum attribute, so XML uses
        /// the member name "And"; renaming the member changes the accepted XML text.
        /// </summary>
        And,
        /// <summary>
        /// Not currently implemented, for veto
        /// </summary>
        CustomMessage,
        /// <summary>
        /// Integrity and Presence check of a prerequisite .NET Framework
        /// </summary>
        [XmlEnum(Name = "DotNetFramework")]
        DotNetFramework,
        /// <summary>
        /// Integrity and Presence check of a prerequisite Device
        /// </summary>
        [XmlEnum(Name = "Device")]
        Device,
        /// <summary>
        /// Integrity and Presence check of a prerequisite Software
        /// </summary>
        [XmlEnum(Name = "Software")]
        Software,
        /// <summary>
        /// Integrity and Presence check of a prerequisite BIOS
        /// </summary>
        [XmlEnum(Name = "BIOS")]
        Bios,
        /// <summary>
        /// Integrity and Presence check of a prerequisite BIOS Setting not currently implemented
        /// </summary>
        [XmlEnum(Name = "BIOSSetting")]
        BiosSetting,
        /// <summary>
        /// Integrity and Presence check of a prerequisite Microsoft Windows Hot Fix (Quick Fix Engineering - QFE)
        /// </summary>
        [XmlEnum(Name = "QFE")]
        Qfe,
        /// <summary>
        /// Integrity and Presence check of a prerequisite Softpaq
        /// </summary>
        [XmlEnum(Name = "Softpaq")]
        Softpaq
    }

    /// <summary>
    /// KbItem Action
    /// </summary>
    public enum KbAction
    {
        /// <summary>
        /// Default value (0) of the enum, so an item with no action set reads as Undefined. XmlEnum
        /// names fix the XML text, so renaming a member does not change the accepted value.
        /// </summary>
        [XmlEnum(Name = "Undefined")]
        Undefined,
        /// <summary>
        /// Distinct from Add; the XML value must match "AddIfInReference" exactly, including case.
        /// </summary>
        [XmlEnum(Name = "AddIfInReference")]
        AddIfInReference, 
        /// <summary>
        /// Matching XML text is exact and case sensitive; an unknown value makes XmlSerializer fail
        /// the whole document.
        /// </summary>
        [XmlEnum(Name = "Add")]
        Add, 
        /// <summary>
        /// Matching XML text is exact and case sensitive.
        /// </summary>
        [XmlEnum(Name = "Remove")]
        Remove, 
        /// <summary>
        /// Matching XML text is exact and case sensitive.
        /// </summary>
        [XmlEnum(Name = "Update")]
        Update 
    }

    /// <summary>
    /// KbItem Type
    /// </summary>
    public enum KbType
    {
        /// <summary>
        /// Default value (0), so an item with no type set reads as Undefined. Members are declared
        /// from Informational to Critical; reordering changes their numeric values.
        /// </summary>
        [XmlEnum(Name = "Undefined")]
        Undefined,
        /// <summary>
        /// XML text must be exactly "Informational".
        /// </summary>
        [XmlEnum(Name = "Informational")]
        Informational, 
        /// <summary>
        /// XML text must be exactly "Recommended".
        /// </summary>
        [XmlEnum(Name = "Recommended")]
        Recommended, 
        /// <summary>
        /// XML text must be exactly "Critical".
        /// </summary>
        [XmlEnum(Name = "Critical")]
        Critical 
    }

    /// <summary>
    /// Comparison operation (from System.Version)
    /// </summary>
    public enum ComparisonOp
    {
        /// <summary>
        /// Undefined comparison operation
        /// </summary>
        [XmlEnum(Name = "Undefined")]
        Undefined, // 0

        /// <summary>
        /// CompareTo => 0 (default)
        /// </summary>
        [XmlEnum(Name = "EqualTo")]
        EqualTo, // 1

        /// <summary>
        /// CompareTo => +1
        /// </summary>
        [XmlEnum(Name = "GreaterThan")]
        GreaterThan, // 2

        /// <summary>
        /// CompareTo => -1
        /// </summary>
        [XmlEnum(Name = "LessThan")]
        LessThan, // 3

        /// <summary>
        /// CompareTo => +1, 0
        /// </summary>
        [XmlEnum(Name = "GreaterThanOrEqualTo")]
        GreaterThanOrEqualTo, // 4

        /// <summary>
        /// CompareTo => -1, 0 
        /// </summary>
        [XmlEnum(Name = "LessThanOrEqualTo")]
        LessThanOrEqualTo,//5

        /// <summary>
        /// CompareTo => +1, -1
        /// </summary>
        [XmlEnum(Name = "NotEqualTo")]
        NotEqualTo, // 6

        /// <summary>
        /// Target value exists
        /// </summary>
        [XmlEnum(Name = "Exist")]
        Exist, // 7

        /// <summary>
        /// Target value does not exist
        /// </summary>
        [XmlEnum(Name = "NotExist")]
        NotExist, // 8

        /// <summary>
        /// String Operators
        /// Target value contains value as a sub-string
        /// </summary>
        [XmlEnum(Name = "Contain")]
        Contain, // 9

        /// <summary>
        /// Target value starts with value as a sub-string
        /// </summary>
        [XmlEnum(Name = "StartWith")]
        StartWith, // 10

        /// <summary>
        /// Target value ends with value as a sub-string
        /// </summary>
        [XmlEnum(Name = "EndWith")]
        EndWith // 11
    }
}
