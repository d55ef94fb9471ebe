using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Binary File Download service
    /// </summary>
    public interface IDownloadService
    {
        /// <summary>
        /// Async Get File from Uri
        /// </summary>
        /// <param name="uri">uri</param>
        /// <param name="outStream">Output stream</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <param name="ifModifiedAfter">if modified after a specified time, otherwise null</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns></returns>
        Task<IContentInfo> GetAsync(Uri uri, Stream outStream, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Test connection
        /// </summary>
        /// <param name="uri">uri</param>
        /// <param name="cancellationToken">cancellation token</param>
        /// <returns>content info object</returns>
        Task<IContentInfo> TestConnectionAsync(Uri uri, CancellationToken cancellationToken);
    }
}
