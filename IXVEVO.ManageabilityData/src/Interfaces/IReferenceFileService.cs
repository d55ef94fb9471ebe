using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Service to get and cache reference files from a predetermined communications channel
    /// </summary>
    public interface IReferenceFileService: IContentService
    {
        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for platform and os specified
        /// </summary>
        /// <param name="platform">SupportedPlatforms entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="ifModifiedAfter">If ModifiedAfter, return ReferenceImage</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for platform and os specified
        /// </summary>
        /// <param name="platform">SupportedPlatforms entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for platform and os specified
        /// </summary>
        /// <param name="platform">SupportedPlatforms entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="ifModifiedAfter">If ModifiedAfter, return ReferenceImage</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for platform and os specified
        /// </summary>
        /// <param name="platform">SupportedPlatforms entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for productName and os specified
        /// </summary>
        /// <param name="platform">ProductName entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="ifModifiedAfter">If ModifiedAfter, return ReferenceImage</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IProductNameInfo platform, IOsInfo osInfo, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for productName and os specified
        /// </summary>
        /// <param name="platform">ProductName entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IProductNameInfo platform, IOsInfo osInfo, CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for productName and os specified
        /// </summary>
        /// <param name="platform">ProductName entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="ifModifiedAfter">If ModifiedAfter, return ReferenceImage</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IProductNameInfo platform, IOsInfo osInfo, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get ReferenceFile.Key.ReferenceImage for productName and os specified
        /// </summary>
        /// <param name="platform">ProductName entry</param>
        /// <param name="osInfo">OS entry</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Reference Image for the specified SupportedPlatforms</returns>
        Task<IReferenceImage> GetAsync(IProductNameInfo platform, IOsInfo osInfo, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

    }
}
