// ClientHost commands for the software package download manager: DownloadManagerPage's catalog jobs, run as the page
// runs them (files fetched one after another with FtpDownloadHelper, as DownloadWindow does), and DownloadWindow itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Examples;
using Ionic.Zip;
using SoftwareManagement;
using SoftwareManagement.Helpers;
using SoftwareManagement.Softpaq;
using SoftwareManagement.Softpaq.ProductLine;

namespace ClientHost
{
    public static partial class Program
    {
        private const string DownloadsUsage =
            "  catalogupdate <catalog url> <folder>   fetch ProductCatalogUpdate.xml and ProductCatalog.zip from the url into\n" +
            "                                         <folder>/Cache, check the zip's MD5 and unzip the product-line catalog\n" +
            "  catalogcheck <catalog url> <folder>    fetch ProductCatalogUpdate.xml into <folder>/NewCache: is its version another?\n" +
            "  softpaqs <folder> [latest]             detect this machine in the catalog and list its packages\n" +
            "  downloadwindow <folder> <url> ...      open the download window for the urls (where WPF runs)\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunDownloads(List<string> words)
        {
            switch (words[0].ToLowerInvariant())
            {
                case "catalogupdate":
                    return UpdateProductCatalog(words[1], CacheFolder(words[2]));
                case "catalogcheck":
                    return "CheckForUpdates: " + CheckForUpdates(words[1], CacheFolder(words[2]), Path.Combine(words[2], "NewCache") + Path.DirectorySeparatorChar);
                case "softpaqs":
                    return ListSoftpaqs(CacheFolder(words[1]), words.Count > 2 && words[2] == "latest");
                case "downloadwindow":
                    return Words.OnStaThread(() => "DownloadWindow: " + ShowDownloadWindow(words.Skip(2).ToArray(), words[1] + Path.DirectorySeparatorChar), "DownloadWindow: ");
                default:
                    return null;
            }
        }

        /// <summary>The page's Cache folder under the folder that stands for its C:\MySoftPaqs.</summary>
        private static string CacheFolder(string folder)
        {
            return Path.Combine(folder, "Cache") + Path.DirectorySeparatorChar;
        }

        /// <summary>The page's UpdateProductCatalog.</summary>
        private static string UpdateProductCatalog(string catalogUrl, string cache)
        {
            DownloadManager.CatalogUrl = catalogUrl;
            string error = Download(new[] { DownloadManager.CatalogUrl + "ProductCatalogUpdate.xml", DownloadManager.CatalogUrl + "ProductCatalog.zip" }, cache);
            if (error != null)
            {
                return "Download: " + error;
            }
            var updateProductCatalog = DownloadManager.ReadUpdateProductCatalog(cache + "ProductCatalogUpdate.xml");
            var md5 = BitConverter.ToString(ProcessHelper.CalculateMd5(cache + "ProductCatalog.zip")).Replace("-", "");
            if (updateProductCatalog == null || string.Compare(md5, updateProductCatalog.CatalogMd5, true) != 0)
            {
                return "MD5 Check failed";
            }
            ExtractFromZip(cache + "ProductCatalog.zip", "ProductCatalog/modelcatalog.xml", cache);
            return "ReadUpdateProductCatalog: " + updateProductCatalog.CatalogVersion + " " + updateProductCatalog.DateReleased.ToString("MM/dd/yyy");
        }

        /// <summary>The page's CheckForUpdates.</summary>
        private static bool CheckForUpdates(string catalogUrl, string cache, string newCache)
        {
            DownloadManager.CatalogUrl = catalogUrl;
            bool update = false;
            if (Download(new[] { DownloadManager.CatalogUrl + "ProductCatalogUpdate.xml" }, newCache) == null)
            {
                var updateProductCatalog = DownloadManager.ReadUpdateProductCatalog(cache + "ProductCatalogUpdate.xml");
                var newUpdateProductCatalog = DownloadManager.ReadUpdateProductCatalog(newCache + "ProductCatalogUpdate.xml");
                if (updateProductCatalog != null && newUpdateProductCatalog != null)
                {
                    update = updateProductCatalog.CatalogVersion != newUpdateProductCatalog.CatalogVersion;
                }
            }
            return update;
        }

        /// <summary>The page's ReadProductCatalog, DetectButton_Click and GoButton_Click.</summary>
        private static string ListSoftpaqs(string cache, bool latestOnly)
        {
            var productCatalog = DownloadManager.ReadProductLineProductCatalog(Path.Combine(cache, "ProductCatalog", "modelcatalog.xml"));
            if (productCatalog == null)
            {
                return "ReadProductLineProductCatalog: no catalog";
            }
            string langId = DownloadManager.GetCurrentLangId(productCatalog);
            string osId = DownloadManager.GetCurrentOsId(productCatalog);
            string sysId = DownloadManager.GetSysId();
            ProductModelType productModel = null;
            foreach (var model in productCatalog.ProductLine.SelectMany(line => line.ProductFamily).SelectMany(family => family.ProductModel))
            {
                if (model.SystemID.Split(new char[] { ',' }).Contains(sysId))
                {
                    productModel = model;
                }
            }
            string detected = "system " + sysId + ", model " + productModel?.Id + ", os " + osId + ", language " + langId;
            if (productModel == null || osId == null || langId == null)
            {
                return "Detect: " + detected;
            }
            var path = Path.Combine(cache, "ProductCatalog", productModel.Id + ".xml");
            if (!File.Exists(path))
            {
                ExtractFromZip(cache + "ProductCatalog.zip", "ProductCatalog/" + productModel.Id + ".xml", cache);
            }
            var modelCatalog = File.Exists(path) ? DownloadManager.ReadProductModelProductCatalog(path) : null;
            var softpaqs = DownloadManager.GetSoftPaqs(productCatalog, modelCatalog, osId, langId, latestOnly);
            return "GetSoftPaqs: " + detected + ": " + softpaqs.Count + string.Concat(softpaqs.Select(s =>
                "\n  " + s.Id + " " + s.Name + " " + s.Version + " " + s.DateReleased.ToString("yyyy-MM-dd") + " " + s.Url));
        }

        /// <summary>The page's ExtractFromZip.</summary>
        private static void ExtractFromZip(string zipPackagePath, string zipFileToExtract, string extractedDirectory)
        {
            using (ZipFile zipFile = ZipFile.Read(zipPackagePath))
            {
                foreach (var entry in zipFile)
                {
                    if (string.Compare(entry.FileName, zipFileToExtract, true) == 0)
                    {
                        entry.Extract(extractedDirectory, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            }
        }

        /// <summary>DownloadWindow's downloads: one file after another, stopping at the first error (its innermost message).</summary>
        private static string Download(string[] downloadUrls, string downloadDirectory)
        {
            Directory.CreateDirectory(downloadDirectory);
            foreach (string url in downloadUrls)
            {
                string path = downloadDirectory + url.Substring(url.LastIndexOf('/') + 1);
                Exception error = null;
                using (var completed = new ManualResetEvent(false))
                {
                    var ftpDownloadHelper = new FtpDownloadHelper(url, path);
                    ftpDownloadHelper.DownloadCompleted += (cancelled, e) => { error = e; completed.Set(); };
                    Task.Run(() => ftpDownloadHelper.StartAsync()).Wait();
                    completed.WaitOne();
                }
                if (error != null)
                {
                    File.Delete(path);
                    while (error.InnerException != null)
                    {
                        error = error.InnerException;
                    }
                    return error.Message;
                }
            }
            return null;
        }

        /// <summary>new DownloadWindow(...).ShowDialog(), called by reflection: this host has no WPF references.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ShowDownloadWindow(string[] downloadUrls, string downloadDirectory)
        {
            object window = new DownloadWindow(downloadUrls, downloadDirectory);
            return window.GetType().GetMethod("ShowDialog").Invoke(window, null);
        }
    }
}
