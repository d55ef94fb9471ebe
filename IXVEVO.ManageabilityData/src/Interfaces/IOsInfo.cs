namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// OS info for specific platforms
    /// </summary>
    public interface IOsInfo
    {
        /// <summary>
        /// OSId
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Version
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Desrciption
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Processor Architecture
        /// </summary>
        string Architecture { get; }

        /// <summary>
        /// the release Id or tag
        /// </summary>
        string ReleaseId { get; }
    }
}
