using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Client interface for the tool-side Knowledge Base service
    /// </summary>
    public interface IKnowledgeBaseService: IContentService
    {
        /// <summary>
        /// Async Get Knowledge Base File for SupportedPlatforms matching requestParam.Key
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Knowledge Base for the specified SupportedPlatforms</returns>
        Task<IKnowledgeBase> GetAsync(CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get Knowledge Base File for SupportedPlatforms matching requestParam.Key
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Knowledge Base for the specified SupportedPlatforms</returns>
        Task<IKnowledgeBase> GetAsync(CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get Knowledge Base File for SupportedPlatforms matching requestParam.Key
        /// </summary>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Knowledge Base for the specified SupportedPlatforms</returns>
        Task<IKnowledgeBase> GetAsync(System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get Knowledge Base File for SupportedPlatforms matching requestParam.Key
        /// </summary>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Knowledge Base for the specified SupportedPlatforms</returns>
        Task<IKnowledgeBase> GetAsync(System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);
    }
}
