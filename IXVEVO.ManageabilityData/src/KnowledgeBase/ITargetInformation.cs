namespace IXVEVO.ManageabilityData.KnowledgeBase
{
    /// <summary>
    /// ITargetInformation
    /// </summary>
    public interface ITargetInformation
    {
        /// <summary>
        /// BiosVersion
        /// </summary>
        string BiosVersion { get; }

        /// <summary>
        /// BiosFamily
        /// </summary>
        string BiosFamily { get; }
    }
}
