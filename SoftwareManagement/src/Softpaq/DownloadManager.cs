// Reads the package catalogs (XmlSerializer), tells this machine's system id, operating system and language
// (WMI: Win32_BaseBoard, Win32_OperatingSystem) and picks the model's packages for an operating system and language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml.Serialization;

namespace SoftwareManagement.Softpaq
{
    public class DownloadManager
    {
        /// <summary>The folder the catalog files are fetched from; a run points it at another server.</summary>
        public static string CatalogUrl = @"ftp://ftp.hp.com/pub/caps-softpaq/";

        /// <summary>The update record, or null when the file can't be read.</summary>
        public static ProductCatalogUpdate ReadUpdateProductCatalog(string path)
        {
            return Read<ProductCatalogUpdate>(path);
        }

        public static ProductLine.ProductCatalog ReadProductLineProductCatalog(string path)
        {
            return Read<ProductLine.ProductCatalog>(path);
        }

        public static ProductModel.ProductCatalog ReadProductModelProductCatalog(string path)
        {
            return Read<ProductModel.ProductCatalog>(path);
        }

        private static T Read<T>(string path) where T : class
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The model's packages that support the operating system and the language, from the product line's records;
        /// with latestOnly, only the newest release of each package name.
        /// </summary>
        public static List<SoftpaqEx> GetSoftPaqs(ProductLine.ProductCatalog productLineCatalog, ProductModel.ProductCatalog productModelCatalog, string osId, string langId, bool latestOnly)
        {
            var ids = productModelCatalog == null ? new List<string>() : productModelCatalog.Softpaq.Select(s => s.Id).ToList();
            var softpaqs = productLineCatalog.Softpaq.Where(s => ids.Contains(s.Id) && s.SupportedOS.Contains(osId) && s.SupportedLanguages.Contains(langId));
            if (latestOnly)
            {
                softpaqs = softpaqs.GroupBy(s => s.Name).Select(g => g.OrderByDescending(s => s.DateReleased).First());
            }
            return softpaqs.Select(s => new SoftpaqEx(s)).ToList();
        }

        /// <summary>The catalog's id of this machine's operating system language, or null.</summary>
        public static string GetCurrentLangId(ProductLine.ProductCatalog productCatalog)
        {
            var lcid = Convert.ToInt32(Query("Win32_OperatingSystem", "OSLanguage"));
            return productCatalog.Language.Where(l => l.Lcid == lcid).Select(l => l.Id).FirstOrDefault();
        }

        /// <summary>The catalog's id of this machine's operating system (by caption and architecture), or null.</summary>
        public static string GetCurrentOsId(ProductLine.ProductCatalog productCatalog)
        {
            var caption = Convert.ToString(Query("Win32_OperatingSystem", "Caption"));
            var architecture = Convert.ToString(Query("Win32_OperatingSystem", "OSArchitecture"));
            return productCatalog.OperatingSystem.Where(os => caption.Contains(os.Name) && os.Architecture == architecture).Select(os => os.Id).FirstOrDefault();
        }

        /// <summary>This machine's system id: the baseboard's product.</summary>
        public static string GetSysId()
        {
            return Convert.ToString(Query("Win32_BaseBoard", "Product"));
        }

        private static object Query(string className, string property)
        {
            var searcher = new ManagementObjectSearcher(@"root\cimv2", "SELECT * FROM " + className);
            foreach (ManagementObject instance in searcher.Get())
            {
                return instance[property];
            }
            return null;
        }
    }
}
