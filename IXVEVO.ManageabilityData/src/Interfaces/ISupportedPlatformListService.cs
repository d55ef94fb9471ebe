using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// SupportedPlatformsService
    /// SoftPaq Platform List
    /// </summary>
    public interface ISupportedPlatformListService: IContentService
    {
        /// <summary>
        /// GetSupportedPlatforms
        /// GetModels
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Supported Platforms for the specified platform and operating system</returns>
        Task<IPlatform[]> GetAsync(CancellationToken cancellationToken, System.DateTime ifModifiedAfter,  System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// GetSupportedPlatforms
        /// GetModels
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Supported Platforms for the specified platform and operating system</returns>
        Task<IPlatform[]> GetAsync(CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// GetSupportedPlatforms
        /// GetModels
        /// </summary>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Supported Platforms for the specified platform and operating system</returns>
        Task<IPlatform[]> GetAsync(System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// GetSupportedPlatforms
        /// GetModels
        /// </summary>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Supported Platforms for the specified platform and operating system</returns>
        Task<IPlatform[]> GetAsync(System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);
    }
}
