// The knowledge base interfaces: the parsed knowledge base, its file, and the recommendations that dependencies are evaluated against.
using IXVEVO.ManageabilityData.KnowledgeBase;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Knowledge base
    /// </summary>
    public interface IKnowledgeBase
    {
        /// <summary>
        /// The roots read from the knowledge base file's XML entries
        /// </summary>
        KbRoot[] Items { get; }
    }

    /// <summary>
    /// Knowledge base file (a ZIP of XML entries)
    /// </summary>
    public interface IKnowledgeBaseFile : IContentZip
    {
    }

    /// <summary>
    /// Recommendations for a target: what dependencies are evaluated against
    /// </summary>
    public interface IRecommendations
    {
        /// <summary>
        /// The target system
        /// </summary>
        ITargetInformation TargetInformation { get; }
    }
}
