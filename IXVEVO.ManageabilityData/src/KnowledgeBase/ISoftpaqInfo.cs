using System;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// Softpaq identity and version data kept as strings; all members are settable so XML mapped
    /// classes can implement it.
    /// </summary>
    public interface ISoftpaqInfo
    {
        string Id{ set; get; }
        string Name { set; get; }
        string Category { set; get; }
        string Vendor { set; get; }
        string Version { set; get; }
        /// <summary>
        /// Holds From and To attribute pairs; may be null when no overrides are given.
        /// </summary>
        VersionOverride[] VersionOverrides { set; get; }
    }
}
