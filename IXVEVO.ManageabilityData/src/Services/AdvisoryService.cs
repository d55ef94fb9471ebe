using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    /// <summary>
    /// Responsible for returning IXVEVO SoftPaq information, including:
    ///     - All notifications (a.k.a. SoftPaqs)
    ///     - Platform support for a notification
    /// </summary>
    internal class AdvisoryService : ReferenceFileTypeBaseService, IAdvisoryService, IContentService
    {
        /// <summary>
        /// Platforms supported, as loaded when the service was created.
        /// </summary>
        public IPlatform[] SupportedPlatforms { get; }

        /// <summary>
        /// Language applied when filtering each platform's advisories in the product-name
        /// overloads; the systemId overloads do not use it.
        /// </summary>
        public string FilterByLanguage { get; set; }

        #region Constructors
        internal AdvisoryService(IReferenceFileDataService service, ISupportedPlatformListService platformListService, CancellationToken cancellationToken) : base(service)
        {
            // The constructor blocks on the platform list so SupportedPlatforms is set before any
            // call; running it through Task.Run keeps the await off the caller's synchronization
            // context, which would otherwise deadlock on a UI thread.
            SupportedPlatforms = Task.Run(async delegate
                                               {
                                                   return await platformListService.GetAsync(cancellationToken, null, null);
                                               }).Result;
            // Seeds LastContentInfo from the platform list fetch so it is set even before the
            // first advisory request.
            LastContentInfo = platformListService.LastContentInfo;
        }
        #endregion

        #region IAdvisoryService implementation
        public async Task<IAdvisory[]> GetAsync(string systemId, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // The reference file is disposed once transformed, so the advisories must not depend
            // on it staying open.
            using (IReferenceFile softPaqFile = await base.GetAsync(new ReferenceFile.Key(systemId, Platform.Architecture.X64, null), cancellationToken, ifModifiedAfter, progressPercent, progressCompleted))
            {
                // Only a successful, new download is transformed; an error HResult or unchanged
                // content yields an empty array rather than null, so callers can always enumerate
                // the result.
                return softPaqFile.ContentInfo.HResult == 0 && softPaqFile.ContentInfo.IsNew ? (IAdvisory[])softPaqFile.Transform() : new IAdvisory[0];
            }
        }
        public async Task<IAdvisory[]> GetAsync(string systemId, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(systemId, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }

        public async Task<IAdvisory[]> GetAsync(string systemId, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(systemId, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IAdvisory[]> GetAsync(string systemId, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(systemId, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }

        public async Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // Materialized once because the names are enumerated again for every platform.
            string[] prodNames = productNames as string[] ?? productNames.ToArray();

            IPlatform[] platforms = SupportedPlatforms.Filter(prodNames);

            AdvisoryComparer comparer = new AdvisoryComparer();
            int platformCount = platforms.Length;
            IAdvisory[] advisories = new IAdvisory[0];

            foreach (IPlatform platform in platforms)
            {
                // Cancellation stops between platforms and returns what was merged so far.
                if (cancellationToken.IsCancellationRequested) break;

                // Each platform reports its share of progress, so the overall percentage stays
                // within 0 to 100. With 4 platforms, a platform at 80 reports 20. Integer division
                // drops fractions, and progressCompleted is not passed on so completion is
                // reported once for the whole run.
                IAdvisory[] newSet = await GetAsync(platform.SystemId, cancellationToken, ifModifiedAfter, new Progress<int>(p => progressPercent?.Report(p / platformCount)), null);
                newSet = newSet.Filter(platform.ProductNames, ifModifiedAfter, FilterByLanguage);
                // Advisories already collected that reappear for this platform get this platform's
                // matching product names added, so a shared advisory lists every requested model
                // it applies to.
                IAdvisory[] intersection = advisories.Intersect(newSet, comparer).ToArray();
                if (intersection.Length != 0)
                    foreach (IAdvisory x in intersection)
                        (x as Advisory)?.SetMatchingProductNames(prodNames, platform);

                // Only advisories not yet collected are appended; the comparer decides identity,
                // so an advisory is kept once even when several platforms return it.
                IAdvisory[] differences = newSet.Except(advisories, comparer).ToArray();
                foreach (IAdvisory diff in differences)
                    (diff as Advisory)?.SetMatchingProductNames(prodNames, platform);

                advisories = advisories.Concat(differences).ToArray();
            }

            // Reports false when cancelled, so a caller can tell a partial result from a complete
            // one.
            progressCompleted?.Report(!cancellationToken.IsCancellationRequested);

            return advisories;
        }
        public async Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productNames, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        public async Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productNames, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IAdvisory[]> GetAsync(IEnumerable<string> productNames, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productNames, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }

        public async Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // The set removes duplicate names before they are matched against platforms.
            HashSet<String> names = new HashSet<String>();
            foreach(IProductNameInfo p in productNames)
            {
                names.Add(p.Name);
            }
            return await GetAsync((IEnumerable<string>)names, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productNames, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        public async Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productNames, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IAdvisory[]> GetAsync(IEnumerable<IProductNameInfo> productNames, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productNames, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }


        #endregion
    }
}
