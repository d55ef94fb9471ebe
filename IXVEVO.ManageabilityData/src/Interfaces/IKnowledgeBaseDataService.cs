using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Knowledge Base data access
    /// </summary>
    public interface IKnowledgeBaseDataService : IDataService
    {
        /// <summary>
        /// Async Get Knowledge Base File (by name) with URL from Key
        /// WebETag support with headers If-Modified-Since and Last-Modified
        /// </summary>
        /// <param name="inKey">File location</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>ReferenceFile or error status</returns>
        Task<IKnowledgeBaseFile> GetAsync(ReferenceFile.Key inKey, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);
    }
}
