/*
 * Fetches security bulletins (advisories) for one hardware platform and optionally filters them by
 * title. The static constructor builds the supported-platform list and the advisory service once,
 * blocking until both are ready, and keeps them in static fields. GetBulletinsAsync then reads
 * those fields to match a product id and model to a product name and fetch that product's
 * advisories. FilterBulletinData decides which advisories are kept, and each kept advisory becomes
 * a BulletinInformation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.ManageabilityData;
using IXVEVO.ManageabilityData.Factory;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public static class BulletinHelper
    {
        /// <summary>
        /// Static constructor
        /// </summary>
        static BulletinHelper()
        {
            // Runs once, before the class is first used. An exception from either step is logged
            // and swallowed, so a field whose setup did not finish stays null for the rest of the
            // process.
            try
            {
                // Order matters: if the platform step throws, the advisory service is never
                // created either.
                InitPlatformsAsync();
                InitializeAdvisoryServiceAsync();
            }
            catch (Exception ex)
            {
                // Failures raised through Task.Result arrive wrapped in an AggregateException, and
                // that wrapper is what gets logged here.
                LogService.GetInstance().Error(ex);
            }
        }
        /// <summary>
        /// Filled once by InitPlatformsAsync and searched by every GetBulletinsAsync call. It stays
        /// null if the factory returned null or setup threw.
        /// </summary>
        private static IPlatform[] allSupportedPlatforms;
        /// <summary>
        /// Shared by all GetBulletinsAsync calls and configured with its request parameters only
        /// when the factory returned an instance.
        /// </summary>
        private static IAdvisoryService advisoryService;
        

        private static void InitPlatformsAsync()
        {
            // The factory runs on the thread pool and the caller blocks on Result, so this method
            // finishes synchronously even though its work is asynchronous.
            Task<ISupportedPlatformListService> task = Task.Run<ISupportedPlatformListService>(async () =>
             {
                return await SupportedPlatformListServiceFactory.CreateAsync(IXVEVO.ManageabilityData.DataSource.Remote_Cache, true, null);
            });

            var supportedPlatformService = task.Result;
            if (supportedPlatformService != null)
            {
                LogService.GetInstance().Info("ISupportedPlatformListService created successfully");
            }
            else
            {
                LogService.GetInstance().Info("ISupportedPlatformListService not created");
                // Leaves allSupportedPlatforms null, and the platform list is not requested.
                return;
            }
            allSupportedPlatforms = Task.Run<IPlatform[]>(async () =>
            {
                return await supportedPlatformService.GetAsync();
            }).Result;

            if (allSupportedPlatforms != null)
            {
                LogService.GetInstance().Info("Logging platforms:\n");
                // Writes every product name of every platform to the log, each followed by a
                // separate log entry holding a newline.
                foreach (IPlatform platform in allSupportedPlatforms)
                {
                    foreach (IProductNameInfo productNameInfo in platform.ProductNames)
                    {
                        LogService.GetInstance().Info(productNameInfo.Name);
                        LogService.GetInstance().Info("\n");
                    }
                }
            }
        }

        private static void InitializeAdvisoryServiceAsync()
        {
            // These client identity values are assigned before the factory is called.
            Client.Instance.ApplicationShortName = "hpia";
            Client.Instance.ApplicationVersion = new Version(3, 5, 8);
            Client.Instance.UserAgent = "HPIA 3.5.8";
            // Wrap with Task and Result to avoid error in async/await for method execution context as main thread
            Task<IAdvisoryService> task = Task.Run<IAdvisoryService>(async () =>
            {
                return await AdvisoryServiceFactory.CreateAsync(IXVEVO.ManageabilityData.DataSource.Remote_Cache, true, null);
            });
            advisoryService = task.Result;
            if (advisoryService != null)
            {
                LogService.GetInstance().Info("AdvisoryServiceFactory created successfully");
            }
            else
            {
                LogService.GetInstance().Info("AdvisoryServiceFactory not created");
                return;
            }
            // These request parameters are set only on a created service, and the values are used
            // as they stand.
            advisoryService.RequestParam.Workflow = 1;
            advisoryService.RequestParam.Operation = 3;
        }

        /// <summary>
        /// Returns a new list on every call. It is empty when no platform matches, when the first
        /// match is null, or when nothing passes the filter. If an exception occurs part-way, it
        /// holds whatever bulletins were added before the exception.
        /// </summary>
        public static async Task<List<BulletinInformation>> GetBulletinsAsync(string productId, string modelName, BulletinCondition condition, string filterString)
        {
            List<BulletinInformation> bulletins = new List<BulletinInformation>();
            try
            {
                // Matching productId and modelName against the platform list is done by
                // PlatformArrayMethods; only its first result is used below.
                IProductNameInfo[] productNameInfos = PlatformArrayMethods.ToProductNameInfo(allSupportedPlatforms, productId, modelName);
                // With no match, execution skips to the final return and hands back the empty
                // list.
                if (productNameInfos.Count() > 0)
                {
                    // First platform for matching baseboard productId and model
                    IProductNameInfo productNameInfo = productNameInfos[0];
                    if (productNameInfo != null)
                    {
                        LogService.GetInstance().Info("productNameInfo created successfully");
                    }
                    else
                    {
                        LogService.GetInstance().Info("productNameInfo not found");
                        return bulletins;
                    }
                    var productNames = new[] { productNameInfo.Name };
                    // Get Bulletin info for the platform
                    IAdvisory[] advisories = await advisoryService.GetAsync(productNames);

                    // An empty filter keeps every advisory, which matches what FilterBulletinData
                    // returns for an empty filter.
                    if (string.IsNullOrEmpty(filterString))
                    {
                        for(int i=0; i < advisories.Count(); i++)
                        {
                            bulletins.Add(new BulletinInformation(advisories[i]));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < advisories.Count(); i++)
                        {
                            // For example, with NotContain and filter "bios", an advisory titled
                            // "BIOS update" is dropped because the case-insensitive search finds
                            // the filter at index 0.
                            if (FilterBulletinData(advisories[i], condition, filterString))
                            {
                                bulletins.Add(new BulletinInformation(advisories[i]));
                            }
                        }
                    }
                   
                    return bulletins;
                }
            }
            catch (Exception e)
            {
                // Any exception is caught here, including one from a null advisoryService or a
                // null advisory array; it is logged and the list built so far is returned.
                LogService.GetInstance().Error(e, "GetBulletinsAsync");
            }
            return bulletins;
        }

        /// <summary>
        /// Contain and NotContain search FullTitle with an ordinal, case-insensitive IndexOf. Equal
        /// and NotEqual compare the whole title case-insensitively using the current culture. Any
        /// other condition, like an empty filter, keeps the advisory.
        /// </summary>
        private static bool FilterBulletinData(IAdvisory bulletin, BulletinCondition condition, string filterText)
        {
            if (string.IsNullOrEmpty(filterText))
            {
                return true;
            }
            switch (condition)
            {
                case BulletinCondition.Contain:
                    {
                        return bulletin.FullTitle.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
                    }
                case BulletinCondition.NotContain:
                    {
                        return !(bulletin.FullTitle.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                case BulletinCondition.Equal:
                    {
                        int rs = string.Compare(bulletin.FullTitle, filterText, true);
                        return rs == 0 ? true : false;
                    }
                case BulletinCondition.NotEqual:
                    {
                        int r = string.Compare(bulletin.FullTitle, filterText, true);
                        return r == 0 ? false : true;
                    }
                default:
                    {
                        return true;
                    }
            }
        }
    }
}
