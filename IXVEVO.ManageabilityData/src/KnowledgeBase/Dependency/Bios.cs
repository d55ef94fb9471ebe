using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase.Dependency
{
    /// <summary>
    /// Bios Dependency
    /// </summary>
    public partial class Bios : CondItemBios, IComponentDependency
    {
        /// <inheritdoc />
        [XmlIgnore]
        public DependencyType Type { get; set; }

        /// <summary>
        /// Display Name Reference Link
        /// </summary>
        [XmlAttribute]
        public string DisplayNameLink { get; set; }
        /// <summary>
        /// For XmlSerializer only
        /// </summary>
        [XmlAttribute]
        public string DisplayName { get; set; }
        /// <summary>
        /// Localized Display Name
        /// </summary>
        [XmlElement]
        public DisplayNameLocalized LocalizedDisplayName { get; set; }

        /// <summary>
        /// IsMet
        /// </summary>
        [XmlIgnore]
        public bool? IsMet { get; set; }

        /// <inheritdoc />
        [XmlIgnore]
        public ComponentDependency ComponentDependency { get; set; }
        /// <inheritdoc />
        [XmlIgnore]
        public List<IComponentDependency> Dependencies { get; set; }

        /// <summary>
        /// XML appropriate version of Dependencies
        /// </summary>
        [XmlElement("Dependencies")]
        public DependencyItems[] DependencyItems { get; set; }

        /// <summary>
        /// Bios Constructor
        /// </summary>
        public Bios()
        {
            // Type is XmlIgnore, so it is set here rather than read from XML; XmlSerializer calls
            // this parameterless constructor.
            Type = DependencyType.Bios;
            // The ComponentDependency helper receives this instance, so it is created once per
            // object and stays bound to it; replacing it breaks that link.
            ComponentDependency = new ComponentDependency(this);
        }
    }
}
