using System;
using System.Collections.Generic;
using System.Linq;

using IXVEVO.ManageabilityData.Interfaces;
using static IXVEVO.ManageabilityData.RawXml.PlatformListXml;

namespace IXVEVO.ManageabilityData
{
    public static class PlatformMethods
    {
        /// <summary>
        /// Product names are compared case-insensitively.
        /// </summary>
        public static bool Contains(this IPlatform platform, string productName)
        {
            return Array.Exists(platform.ProductNames, pn => string.Compare(pn.Name, productName, StringComparison.OrdinalIgnoreCase) == 0);
        }
        public static bool Contains(this IPlatform platform, IOsInfo osInfo)
        {
            return Array.Exists(platform.Oses, os => string.Compare(os.Id, osInfo.Id, StringComparison.OrdinalIgnoreCase) == 0);
        }
        public static bool Contains(this IPlatform platform, IProductNameInfo productNameInfo)
        {
            return Array.Exists(platform.ProductNames, pn => string.Compare(pn.Id, productNameInfo.Id, StringComparison.OrdinalIgnoreCase) == 0);
        }
    }

    public static class PlatformArrayMethods
    {
        public static IPlatform[] Filter(this IPlatform[] platforms, string productName)
        {
            return Array.FindAll(platforms, p => p.Contains(productName));
        }
        public static IPlatform[] Filter(this IPlatform[] platforms, IEnumerable<string> productNames)
        {
            // A platform is kept if it matches any of the given names. An empty sequence keeps no
            // platform.
            return Array.FindAll(platforms, p => productNames.Any(p.Contains));
        }
        public static IPlatform[] Filter(this IPlatform[] platforms, IOsInfo osInfo)
        {
            return Array.FindAll(platforms, p => p.Contains(osInfo));
        }
        public static IPlatform[] Filter(this IPlatform[] platforms, IEnumerable<IOsInfo> oses)
        {
            return Array.FindAll(platforms, p => oses.Any(p.Contains));
        }
        public static IPlatform[] Filter(this IPlatform[] platforms, IProductNameInfo productNameInfo)
        {
            return Array.FindAll(platforms, p => p.Contains(productNameInfo));
        }
        public static IPlatform[] Filter(this IPlatform[] platforms, IEnumerable<IProductNameInfo> productNameInfoList)
        {
            return Array.FindAll(platforms, p => productNameInfoList.Any(p.Contains));
        }

        /// <summary>
        /// Only the first platform whose SystemId matches is used. If none match, the result is an
        /// empty array, never null.
        /// </summary>
        public static IProductNameInfo[] ToProductNameInfo(this IPlatform[] platforms, string systemId)
        {
            var arr = Array.FindAll(platforms, p => string.Compare(p.SystemId, systemId, StringComparison.OrdinalIgnoreCase) == 0);
            return arr.Length == 0 ? new IProductNameInfo[] { } : arr[0].ProductNames;
        }
        /// <summary>
        /// When more than one product shares the system id, this keeps those whose names share the
        /// most words with systemProductName. For example, "Latitude 7490" scores 2 against
        /// "Latitude 7490" and 1 against "Latitude 5490", so only the first is kept. Ties keep
        /// every tied product.
        /// </summary>
        public static IProductNameInfo[] ToProductNameInfo(this IPlatform[] platforms, string systemId, string systemProductName)
        {
            var res = ToProductNameInfo(platforms, systemId);
            var splitParams = new[] { ' ', '-', ';', ':' };

            if (res.Length > 1 && !string.IsNullOrEmpty(systemProductName))
            {
                var matches = new int[res.Length];
                var splitWords = systemProductName.Split(splitParams, StringSplitOptions.RemoveEmptyEntries);

                for (var i = 0; i < res.Length; i++)
                {
                    var prodNameParts = res[i].Name.Split(splitParams, StringSplitOptions.RemoveEmptyEntries);
                    matches[i] = splitWords.Count(word => prodNameParts.Contains(word, StringComparer.OrdinalIgnoreCase));
                }

                // The added 0 keeps Max from running on an empty sequence. If no words match at
                // all, the maximum is 0 and every product is kept.
                var maxMatchNumber = matches.Concat(new int[] { 0 }).Max();
                var list = new List<IProductNameInfo>();

                for (var i = 0; i < matches.Length; ++i)
                {
                    if (matches[i] == maxMatchNumber)
                        list.Add(res[i]);
                }

                res = list.ToArray();
            }
            return res;
        }
        public static IProductNameInfo[] ToProductNameInfo(this IPlatform[] platforms, IEnumerable<string> systemIds)
        {
            var res = new IProductNameInfo[] { };
            var comparer = new Platform.ProductNameInfoComparer();
            // Merges the product lists of all system ids. Entries with the same Id are dropped,
            // and the first one seen is kept.
            return systemIds.Aggregate(res, (current, systemId) => current.Union(ToProductNameInfo(platforms, systemId), comparer).ToArray());
        }

        /// <summary>
        /// Platforms with a null OS list are skipped. Among OS entries with the same Id, the first
        /// one seen is kept.
        /// </summary>
        public static IOsInfo[] DistinctOses(this IPlatform[] platforms)
        {
            var res = new HashSet<IOsInfo>(new OsWindows.OsInfoComparer());

            foreach (var platform in platforms)
            {
                if (platform.Oses != null)
                {
                    foreach (var os in platform.Oses)
                    {
                        res.Add(os);
                    }
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// A null osInfo means every platform counts. Platforms missing either list are always
        /// skipped.
        /// </summary>
        public static IProductNameInfo[] DistinctProductNames(this IPlatform[] platforms, IOsInfo osInfo = null)
        {
            var res = new HashSet<IProductNameInfo>(new Platform.ProductNameInfoComparer());

            foreach (var platform in platforms)
            {
                if (platform.ProductNames != null && platform.Oses != null)
                {
                    if (osInfo == null || platform.Contains(osInfo))
                    {
                        foreach (var pn in platform.ProductNames)
                            res.Add(pn);
                    }
                }
            }

            return res.ToArray();
        }
    }

    public class Platform : IPlatform
    {
        public enum Architecture
        {
            Any,
            X32,
            X64
        }

        public string SystemId { get; }
        public string SystemFamily { get; }
        public IProductNameInfo[] ProductNames { get; }
        public IOsInfo[] Oses { get; }

        /// <summary>
        /// Every product name is tagged with this platform's SystemId. Each OS is then linked to a
        /// product if the OS lists no supported ids or lists that product's id.
        /// </summary>
        internal Platform(RawXml.PlatformListXml.Platform xmlDoc)
        {
            SystemId = xmlDoc.SystemId;
            SystemFamily = xmlDoc.SystemFamily;

            var prodNameList = new List<ProductNameInfo>();

            if (xmlDoc.ProductNames != null)
            {
                foreach (var x in xmlDoc.ProductNames)
                    prodNameList.Add(new ProductNameInfo(x.Id, x.Name, x.DpbCompliant, new[] { SystemId }));
            }

            var osList = new List<IOsInfo>();

            if (xmlDoc.OSes != null)
            {
                foreach (var x in xmlDoc.OSes)
                    osList.Add(new OsWindows.OsInfo(x));
            }

            // Oses must be filled before linking, because the links below point to these OsInfo
            // objects rather than to raw XML entries.
            Oses = osList.ToArray();

            if (xmlDoc.OSes != null)
            {
                foreach (var prodName in prodNameList)
                {
                    foreach (var os in xmlDoc.OSes)
                    {
                        if (os.SupportedProductNames?.Ids != null)
                        {
                            if (!os.SupportedProductNames.Ids.Any(prodId => prodName.Id == prodId))
                                continue;
                        }

                        prodName.AddOs(Array.Find(Oses, x => x.Id == os.Id));
                    }
                }
            }

            ProductNames = prodNameList.ToArray();
        }

        /// <summary>
        /// Replaces the first product with the same name (ignoring case) by a copy that also
        /// carries systemId.
        /// </summary>
        internal void AddSystemIdToProductName(IProductNameInfo pni, string systemId)
        {
            var idx = Array.FindIndex(ProductNames, p => string.Compare(p.Name, pni.Name, StringComparison.OrdinalIgnoreCase) == 0);

            if (idx >= 0)
                ProductNames[idx] = new ProductNameInfo(ProductNames[idx], systemId);
        }

        internal class ProductNameInfo : IProductNameInfo
        {
            public string Id { get; }
            public string Name { get; }
            public bool DpbCompliant { get; }
            public string[] SystemIds { get; }
            public IOsInfo[] Oses { get; private set; }

            public ProductNameInfo(string id, string name, bool dpbCompliant, string[] systemIds)
            {
                Id = id;
                Name = name;
                DpbCompliant = dpbCompliant;
                SystemIds = systemIds;
            }

            /// <summary>
            /// Copy constructor that adds one system id. That id is added only if it is not already
            /// present.
            /// </summary>
            public ProductNameInfo(IProductNameInfo pni, string additionalSystemId)
            {
                Id = pni.Id;
                Name = pni.Name;
                DpbCompliant = pni.DpbCompliant;
                Oses = pni.Oses;

                if (pni.SystemIds == null)
                {
                    SystemIds = new[] { additionalSystemId };
                }
                else
                {
                    if (!pni.SystemIds.Contains(additionalSystemId))
                        SystemIds = pni.SystemIds.Concat(new[] { additionalSystemId }).ToArray();
                    else
                        SystemIds = pni.SystemIds;
                }
            }

            /// <summary>
            /// Each addition builds a new array. Contains uses the default equality of the OS
            /// objects, not their Id.
            /// </summary>
            internal void AddOs(IOsInfo osInfo)
            {
                if (Oses == null)
                    Oses = new[] { osInfo };
                else
                {
                    if (!Oses.Contains(osInfo))
                        Oses = Oses.Concat(new[] { osInfo }).ToArray();
                }
            }
        }
        internal class ProductNameInfoComparer : IEqualityComparer<IProductNameInfo>
        {
            public bool Equals(IProductNameInfo x, IProductNameInfo y)
            {
                if (x == null && y == null)
                    return true;
                if (x == null || y == null)
                    return false;
                return x.Id.Equals(y.Id);
            }
            public int GetHashCode(IProductNameInfo obj)
            {
                // A null or empty Id hashes to 0.
                return string.IsNullOrEmpty(obj.Id) ? 0 : obj.Id.GetHashCode();
            }
        }
    }
}
