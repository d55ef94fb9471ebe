using IXVEVO.ManageabilityData.KnowledgeBase.Dependency;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// IComponentDependency
    /// </summary>
    public interface IComponentDependency
    {
        /// <summary>
        /// DependencyType
        /// </summary>
        DependencyType Type { get; set; }

        /// <summary>
        /// Display Name Reference Link
        /// </summary>
        string DisplayNameLink { get; set; }
        /// <summary>
        /// Display name version use to set the proper XmlAttribute
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// IsMet
        /// </summary>
        bool? IsMet { get; set; }

        /// <summary>
        /// LocalizedDisplayName
        /// </summary>
        DisplayNameLocalized LocalizedDisplayName { get; set; }

        /// <summary>
        /// ComponentDependency -- base class for this class
        /// </summary>
        ComponentDependency ComponentDependency { get; set; }

        /// <summary>
        /// Dependencies that can rely on this dependency
        /// </summary>
        List<IComponentDependency> Dependencies { get; set; }
        /// <summary>
        /// Local dependency dependenies
        /// </summary>
        DependencyItems[] DependencyItems { get; set; }

        /// <summary>
        /// Evaluate
        /// </summary>
        /// <param name="recommendations"></param>
        /// <returns>true, if all dependencies are met</returns>
        bool? Evaluate(IXVEVO.ManageabilityData.Interfaces.IRecommendations recommendations);
    }
}
