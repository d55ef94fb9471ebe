using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// Data Service Access such as local file or a data served through the net
    /// </summary>
    public interface IDataService
    {
        /// <summary>
        /// Data Source
        /// </summary>
        DataSource DataSource { get; }

        /// <summary>
        /// isProductionData
        /// </summary>
        bool IsProductionData { get; }

        /// <summary>
        /// Query parameters
        /// </summary>
        IRequestParam RequestParam { get; set; }

        /// <summary>
        /// Test connection
        /// </summary>
        /// <param name="cancellationToken">async cancellation token</param>
        /// <returns>Status</returns>
        Task<bool> TestConnectionAsync(CancellationToken cancellationToken);
    }
}
