using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// ReferenceFile data access
    /// </summary>
    public interface IReferenceFileDataService : IDataService
    {
        /// <summary>
        /// Denotes the Content type (filename)
        /// </summary>
        ReferenceFile.Type FileType { get; }

        /// <summary>
        /// Async Get ReferenceFile with URI from Key (requestParam) populated during construction
        /// WebETag support with headers If-Modified-Since and Last-Modified
        /// </summary>>
        /// <param name="inKey">File location</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>ReferenceFile or error status</returns>
        Task<IReferenceFile> GetAsync(ReferenceFile.Key inKey, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get ReferenceFile with URI from Key (requestParam) populated during construction
        /// WebETag support with headers If-Modified-Since and Last-Modified
        /// </summary>
        /// <param name="inKeys">File locations (can be more than one)</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete - Tuple of Key and progress percent complete</param>
        /// <param name="progressCompleted">Is completed - Tuple of ReferenceFile and progress percent complete</param>
        /// <returns>ReferenceFile or error status</returns>
        Task<IReferenceFile[]> GetAsync(IEnumerable<ReferenceFile.Key> inKeys, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<System.Tuple<ReferenceFile.Key, int>> progressPercent = null, System.IProgress<System.Tuple<IReferenceFile, bool>> progressCompleted = null);
    }
}
