using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// AdvisoryService
    /// </summary>
    public interface IAdvisoryService : IContentService
    {
        /// <summary>
        /// Filter by language (default:null: no filter)
        /// </summary>
        string FilterByLanguage { set; get; }

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="systemId">SystemId (Platform)</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(string systemId, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="systemId">SystemId (Platform)</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(string systemId, CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="systemId">SystemId (Platform)</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(string systemId, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="systemId">SystemId (Platform)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(string systemId, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Id values</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Id values</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Id values</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Id values</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Ids & OSes</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, CancellationToken cancellationToken, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);


        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Ids & OSes</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, CancellationToken cancellationToken, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Ids & OSes</param>
        /// <param name="ifModifiedAfter">If modified after the specified time, else returns null (default = 1/1/1900)</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, System.DateTime ifModifiedAfter, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);

        /// <summary>
        /// Async Get for IAdvisory
        /// </summary>
        /// <param name="productNames">ProductName SupportedPlatform Ids & OSes</param>
        /// <param name="progressPercent">Percent complete</param>
        /// <param name="progressCompleted">Is completed</param>
        /// <returns>Advisory</returns>
        Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, System.IProgress<int> progressPercent = null, System.IProgress<bool> progressCompleted = null);
    }
}
