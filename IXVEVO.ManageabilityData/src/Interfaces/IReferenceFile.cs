namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// IReferenceFile
    /// </summary>
    public interface IReferenceFile : IContentXml
    {
        /// <summary>
        /// Denotes the Content type (filename)
        /// </summary>
        ReferenceFile.Type FileType { get; }
    }
}
