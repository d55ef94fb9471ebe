/*
 * Supported platform list service: reads the platform list reference file into platforms, and
 * gives each product name the system ids of every platform that lists it.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.RawXml;

namespace IXVEVO.ManageabilityData.Services
{
    internal class SupportedPlatformListService : ReferenceFileTypeBaseService, ISupportedPlatformListService
    {
        internal SupportedPlatformListService(IReferenceFileDataService service) : base(service)
        {
        }

        public async Task<IPlatform[]> GetAsync(CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            using (IReferenceFile platformListFile = await GetAsync(new ReferenceFile.Key(), cancellationToken, ifModifiedAfter, progressPercent, progressCompleted))
            {
                if (platformListFile.ContentInfo.HResult != 0 || !platformListFile.ContentInfo.IsNew)
                {
                    return new IPlatform[0];
                }
                Platform[] platforms = (((PlatformListXml.Platform[])platformListFile.Transform()) ?? new PlatformListXml.Platform[0]).Select(x => new Platform(x)).ToArray();
                foreach (Platform platform in platforms)
                {
                    foreach (Platform other in platforms.Where(p => p != platform))
                    {
                        foreach (IProductNameInfo productName in other.ProductNames.Where(p => platform.Contains(p.Name)))
                        {
                            platform.AddSystemIdToProductName(productName, other.SystemId);
                        }
                    }
                }
                return platforms;
            }
        }
        public async Task<IPlatform[]> GetAsync(CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        public async Task<IPlatform[]> GetAsync(DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IPlatform[]> GetAsync(IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }
    }
}
