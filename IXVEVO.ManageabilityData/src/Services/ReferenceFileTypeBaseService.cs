using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Services
{
    /// <summary>
    /// Provides base functionality for all reference file type services (e.g. Advisory Service, Driver Package Service, etc.)
    /// </summary>
    internal class ReferenceFileTypeBaseService
    {
        private readonly IReferenceFileDataService _service;

        /// <summary>
        /// Describes the most recent fetch made through this instance; concurrent calls overwrite
        /// each other.
        /// </summary>
        public IContentInfo LastContentInfo { get; protected set; }
        public IRequestParam RequestParam { get; } = new ManageabilityData.RequestParam();

        #region Constructors
        protected ReferenceFileTypeBaseService(IReferenceFileDataService service)
        {
            _service = service;
            // The data service shares this RequestParam instance, so later changes to its values
            // apply to every request the service makes.
            _service.RequestParam = RequestParam;
        }
        #endregion

        #region Instance Methods
        internal async Task<IReferenceFile> GetAsync(ReferenceFile.Key inKey, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            IReferenceFile referenceFile = await _service.GetAsync(inKey, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted);
            // A clone is stored so LastContentInfo keeps its values after the reference file is
            // disposed.
            LastContentInfo = (ContentInfo)referenceFile.ContentInfo.Clone();
            return referenceFile;
        }
        internal async Task<IReferenceFile> GetAsync(ReferenceFile.Key inKey, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(inKey, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        internal async Task<IReferenceFile> GetAsync(ReferenceFile.Key inKey, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(inKey, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        internal async Task<IReferenceFile> GetAsync(ReferenceFile.Key inKey, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(inKey, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }

        public async Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            ReferenceFile.Key key = new ReferenceFile.Key(platform, osInfo);
            return new ReferenceImage(await GetAsync(key, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted), platform, osInfo);
        }
        public async Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(platform, osInfo, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        public async Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(platform, osInfo, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IReferenceImage> GetAsync(IPlatform platform, IOsInfo osInfo, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(platform, osInfo, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }

        public async Task<IReferenceImage> GetAsync(IProductNameInfo productName, IOsInfo osInfo, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            // A product name can map to several keys; their images are fetched in order and merged
            // into the first.
            ReferenceFile.Key[] keys = ReferenceFile.Key.FromProductNames(productName, osInfo);
            List<ReferenceImage> referenceImages = new List<ReferenceImage>();
            foreach (ReferenceFile.Key key in keys)
            {
                referenceImages.Add(new ReferenceImage(await GetAsync(key, cancellationToken, ifModifiedAfter, progressPercent, progressCompleted), productName, osInfo));
                // Stops after the first failed fetch. The failed image is already in the list, so
                // the merge below still includes it, and LastContentInfo describes that failure.
                if (LastContentInfo.HResult != 0) break;
            }

            ReferenceImage[] arr = referenceImages.ToArray();
            // Merging starts at index 1 because every later image is folded into arr[0].
            for (int i = 1; i < arr.Length; i++)
            {
                arr[0].Merge(arr[i]);
            }

            // Assumes at least one key; an empty key array leaves arr empty and this index throws.
            return arr[0];
        }
        public async Task<IReferenceImage> GetAsync(IProductNameInfo productName, IOsInfo osInfo, CancellationToken cancellationToken, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productName, osInfo, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        public async Task<IReferenceImage> GetAsync(IProductNameInfo productName, IOsInfo osInfo, DateTime ifModifiedAfter, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productName, osInfo, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        public async Task<IReferenceImage> GetAsync(IProductNameInfo productName, IOsInfo osInfo, IProgress<int> progressPercent = null, IProgress<bool> progressCompleted = null)
        {
            return await GetAsync(productName, osInfo, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }

        #endregion


        #region Instance Interface
        internal async Task<IReferenceFile[]> GetAsync(IEnumerable<ReferenceFile.Key> inKeys, CancellationToken cancellationToken, DateTime ifModifiedAfter, IProgress<Tuple<ReferenceFile.Key, int>> progressPercent = null, IProgress<Tuple<IReferenceFile, bool>> progressCompleted = null)
        {
            // Wraps the caller's completion progress so LastContentInfo follows each finished file
            // before the caller hears of it. Progress callbacks run on the captured context, so
            // after a multi-key fetch LastContentInfo holds whichever file completed last.
            return await _service.GetAsync(inKeys, cancellationToken, ifModifiedAfter, progressPercent, new Progress<Tuple<IReferenceFile, bool>>(p =>
            {
                LastContentInfo = (IContentInfo)p.Item1.ContentInfo.Clone();
                progressCompleted?.Report(p);
            }));
        }
        internal async Task<IReferenceFile[]> GetAsync(IEnumerable<ReferenceFile.Key> inKeys, CancellationToken cancellationToken, IProgress<Tuple<ReferenceFile.Key, int>> progressPercent = null, IProgress<Tuple<IReferenceFile, bool>> progressCompleted = null)
        {
            return await GetAsync(inKeys, cancellationToken, DateTime.MinValue, progressPercent, progressCompleted);
        }
        internal async Task<IReferenceFile[]> GetAsync(IEnumerable<ReferenceFile.Key> inKeys, DateTime ifModifiedAfter, IProgress<Tuple<ReferenceFile.Key, int>> progressPercent = null, IProgress<Tuple<IReferenceFile, bool>> progressCompleted = null)
        {
            return await GetAsync(inKeys, CancellationToken.None, ifModifiedAfter, progressPercent, progressCompleted);
        }
        internal async Task<IReferenceFile[]> GetAsync(IEnumerable<ReferenceFile.Key> inKeys, IProgress<Tuple<ReferenceFile.Key, int>> progressPercent = null, IProgress<Tuple<IReferenceFile, bool>> progressCompleted = null)
        {
            return await GetAsync(inKeys, CancellationToken.None, DateTime.MinValue, progressPercent, progressCompleted);
        }
        #endregion
    }
}
