/*
 * Code-behind for a WPF page that lets the user pick a product model, operating system and
 * language from a cached product catalog, list the matching SoftPaq packages, and download,
 * install or view their release notes and CVA files. Catalog data lives under C:\MySoftPaqs\Cache:
 * a small update XML holds the catalog version, date and MD5, and ProductCatalog.zip holds
 * modelcatalog.xml plus one XML file per product model, pulled out of the zip only when first
 * needed. Every download goes through a modal DownloadWindow given a list of URLs and a target
 * directory, and the page acts only when that dialog returns true. The product line, family and
 * model combo boxes cascade through their SelectionChanged handlers, so each assignment to a
 * parent list repopulates its children before the next line runs.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;
using SoftwareManagement.Softpaq;
using SoftwareManagement.Softpaq.ProductLine;
using SoftwareManagement.Helpers;
using Ionic.Zip;


namespace SoftwareManagement
{
    public partial class DownloadManagerPage
    {
        /// <summary>
        /// Downloaded packages, release notes and CVA files all land flat in this directory, and
        /// their local paths are rebuilt from the last segment of each URL.
        /// </summary>
        private const string DownloadFileDirectory = @"C:\MySoftPaqs\";
        private const string CacheDirectory = @"C:\MySoftPaqs\Cache\";
        /// <summary>
        /// Used only by the update check, so the freshly downloaded update XML can be compared
        /// against the one in the cache without overwriting it.
        /// </summary>
        private const string NewCacheDirectory = @"C:\MySoftPaqs\NewCache\";
        private const string ProductCatalogUpdateFilePath = @"C:\MySoftPaqs\Cache\ProductCatalogUpdate.xml";
        private const string NewProductCatalogUpdateFilePath = @"C:\MySoftPaqs\NewCache\ProductCatalogUpdate.xml";
        /// <summary>
        /// This path matches where ExtractFromZip writes the zip entry
        /// "ProductCatalog/modelcatalog.xml" under CacheDirectory, because the entry's folder
        /// inside the zip is kept on extraction.
        /// </summary>
        private const string ProductLineCatalogFilePath = @"C:\MySoftPaqs\Cache\ProductCatalog\modelcatalog.xml";

        /// <summary>
        /// Null when modelcatalog.xml is missing or unreadable; UpdateControls uses this to enable
        /// or disable the Detect and Check Update buttons.
        /// </summary>
        private ProductCatalog ProductLineProductCatalog { get; set; }

        private SoftwareManagement.Softpaq.DownloadManager downloadManager = new SoftwareManagement.Softpaq.DownloadManager();

        public DownloadManagerPage()
        {
            // The catalog readers below write into named controls, so they can only run after
            // InitializeComponent has created them.
            InitializeComponent();

            ReadUpdateProductCatalog();
            ReadProductCatalog();
        }

        private void Log(string log)
        {
            // Each entry ends with CRLF so that successive log entries appear on separate lines in
            // the text box.
            LogTextBox.Text += log + "\r\n";
        }

        private void UpdateControls()
        {
            // The state of the Go button is only recomputed here, so it depends on the combo box
            // cascade having already selected a model by the time ReadProductCatalog calls this.
            DetectButton.IsEnabled = CheckUpdateButton.IsEnabled = (ProductLineProductCatalog != null);
            GoButton.IsEnabled = (ProductModelComboBox.SelectedItem != null);
        }

        private string GetFilenameFromUrl(string url)
        {
            return url.Substring(url.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Sets the download flag on every listed package from whether its file exists on disk, so
        /// packages fetched in earlier sessions show as downloaded.
        /// </summary>
        private void UpdateIsDownloaded()
        {
            int count = SoftpaqsListView.Items.Count;
            for (int i = 0; i < count; ++i)
            {
                var item = (SoftpaqEx)SoftpaqsListView.Items[i];
                var filepath = DownloadFileDirectory + GetFilenameFromUrl(item.Url);
                item.IsDownloaded = File.Exists(filepath);
            }
        }

        /// <summary>
        /// Shows the cached catalog's version and release date; if the file is missing or cannot be
        /// parsed, the text blocks are left unchanged.
        /// </summary>
        private void ReadUpdateProductCatalog()
        {
            if (File.Exists(ProductCatalogUpdateFilePath))
            {
                var updateProductCatalog = SoftwareManagement.Softpaq.DownloadManager.ReadUpdateProductCatalog(ProductCatalogUpdateFilePath);
                if (updateProductCatalog != null)
                {
                    ProductCatalogVersionTextBlock.Text = updateProductCatalog.CatalogVersion;
                    ProductCatalogDateTextBlock.Text = updateProductCatalog.DateReleased.ToString("MM/dd/yyy");
                }
            }
        }

        /// <summary>
        /// Downloads the update XML and the catalog zip into the cache, then extracts
        /// modelcatalog.xml only if the zip's MD5 matches the value published in the update XML.
        /// </summary>
        private void UpdateProductCatalog()
        {
            var links = new string[] { SoftwareManagement.Softpaq.DownloadManager.CatalogUrl + "ProductCatalogUpdate.xml", SoftwareManagement.Softpaq.DownloadManager.CatalogUrl + "ProductCatalog.zip" };

            var downloadWindow = new DownloadWindow(links, CacheDirectory) { Owner = Application.Current.MainWindow }; ;
            var ok = downloadWindow.ShowDialog();
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a failed or cancelled download.
            if (ok == true)
            {
                var updateProductCatalog = SoftwareManagement.Softpaq.DownloadManager.ReadUpdateProductCatalog(ProductCatalogUpdateFilePath);
                // The hash bytes become a dash-separated hex string such as "AB-01-FF", and
                // removing the dashes gives "AB01FF", which matches the plain hex form expected in
                // CatalogMd5.
                var md5 = BitConverter.ToString(ProcessHelper.CalculateMd5(@"C:\MySoftPaqs\Cache\ProductCatalog.zip")).Replace("-", "");
                // The comparison ignores case, so an MD5 published in lowercase still matches the
                // uppercase hex produced by BitConverter.
                if (updateProductCatalog != null && string.Compare(md5, updateProductCatalog.CatalogMd5, true) == 0)
                {
                    ExtractFromZip(@"C:\MySoftPaqs\Cache\ProductCatalog.zip", @"ProductCatalog/modelcatalog.xml", CacheDirectory);
                    // Reread only after extraction so the displayed version and date reflect the
                    // catalog that actually passed the hash check.
                    ReadUpdateProductCatalog();
                }
                else
                {
                    MessageBox.Show(Application.Current.MainWindow, "MD5 Check failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Extracts every entry whose name matches zipFileToExtract, ignoring case, keeping the
        /// entry's folder path below extractedDirectory and overwriting any existing file; the
        /// elapsed milliseconds are written to the log.
        /// </summary>
        private void ExtractFromZip(string zipPackagePath, string zipFileToExtract, string extractedDirectory)
        {
            var watch = new Stopwatch();
            watch.Start();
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
            watch.Stop();
            Log(watch.ElapsedMilliseconds.ToString());
        }

        /// <summary>
        /// Setting each ItemsSource and selecting index 0 fires SelectionChanged right away, so the
        /// product line choice fills the family list and the family choice fills the model list
        /// before UpdateControls runs.
        /// </summary>
        private void ReadProductCatalog()
        {
            ProductLineProductCatalog = SoftwareManagement.Softpaq.DownloadManager.ReadProductLineProductCatalog(ProductLineCatalogFilePath);
            if (ProductLineProductCatalog != null)
            {
                ProductLineComboBox.ItemsSource = ProductLineProductCatalog.ProductLine;
                ProductLineComboBox.SelectedIndex = 0;
                OsComboBox.ItemsSource = ProductLineProductCatalog.OperatingSystem;
                OsComboBox.SelectedIndex = 0;
                LangComboBox.ItemsSource = ProductLineProductCatalog.Language;
                LangComboBox.SelectedIndex = 0;
            }

            UpdateControls();
        }

        /// <summary>
        /// Returns true when the version string in the newly downloaded update XML differs in any
        /// way from the cached one, not only when it is newer; a cancelled download or an
        /// unreadable file on either side gives false.
        /// </summary>
        private bool CheckForUpdates()
        {
            bool update = false;
            var links = new string[] { SoftwareManagement.Softpaq.DownloadManager.CatalogUrl + "ProductCatalogUpdate.xml" };

            // The new update XML goes into NewCache so that the cached copy stays in place as the
            // baseline for the comparison.
            var downloadWindow = new DownloadWindow(links, NewCacheDirectory) { Owner = Application.Current.MainWindow }; ;
            var ok = downloadWindow.ShowDialog();
            if (ok == true)
            {
                var updateProductCatalog = SoftwareManagement.Softpaq.DownloadManager.ReadUpdateProductCatalog(ProductCatalogUpdateFilePath);
                var newUpdateProductCatalog = SoftwareManagement.Softpaq.DownloadManager.ReadUpdateProductCatalog(NewProductCatalogUpdateFilePath);
                if (updateProductCatalog != null && newUpdateProductCatalog != null)
                {
                    if (updateProductCatalog.CatalogVersion != newUpdateProductCatalog.CatalogVersion)
                    {
                        update = true;
                    }
                }
            }

            return update;
        }

        private void CheckUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (CheckForUpdates())
            {
                if (MessageBox.Show(Application.Current.MainWindow, "Update found - download?", "Check Updates", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    // UpdateProductCatalog downloads the update XML again into the main cache; the
                    // copy in NewCache is used only for the comparison above.
                    UpdateProductCatalog();
                    // Rebinds the combo boxes from the newly extracted modelcatalog.xml.
                    ReadProductCatalog();
                }
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "No update found", "Check Updates", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void ForceUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            Log("Update");
            // Downloads and checks the catalog without comparing versions first.
            UpdateProductCatalog();
            ReadProductCatalog();
        }

        private void SoftpaqsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewCvaFileButton.IsEnabled = ViewReleaseNotesButton.IsEnabled = DownloadButton.IsEnabled = (SoftpaqsListView.SelectedItem != null);
            // Install needs a downloaded package, while viewing and downloading only need a
            // selection.
            InstallButton.IsEnabled = (SoftpaqsListView.SelectedItem != null) && (((SoftpaqEx)SoftpaqsListView.SelectedItem).IsDownloaded);
        }

        /// <summary>
        /// Changing the product line replaces the family list and selects its first entry, which in
        /// turn fires the family handler and refreshes the model list.
        /// </summary>
        private void ProductLineComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProductLineComboBox.SelectedItem != null)
            {
                var productLine = (ProductLineType)ProductLineComboBox.SelectedItem;
                ProductFamilyComboBox.ItemsSource = productLine.ProductFamily;
                ProductFamilyComboBox.SelectedIndex = 0;
            }
            else
            {
                ProductFamilyComboBox.ItemsSource = null;
            }
        }

        private void ProductFamilyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProductFamilyComboBox.SelectedItem != null)
            {
                var productFamily = (ProductFamilyType)ProductFamilyComboBox.SelectedItem;
                ProductModelComboBox.ItemsSource = productFamily.ProductModel;
                ProductModelComboBox.SelectedIndex = 0;
            }
            else
            {
                ProductModelComboBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// Loads the catalog for a single model from Cache\ProductCatalog\{id}.xml; on first use
        /// the file is extracted from the catalog zip, and null is returned if the zip has no entry
        /// for that model.
        /// </summary>
        private SoftwareManagement.Softpaq.ProductModel.ProductCatalog GetProductModelProductCatalog(string productModelId)
        {
            SoftwareManagement.Softpaq.ProductModel.ProductCatalog productCatalog = null;
            var path = CacheDirectory + @"ProductCatalog\" + productModelId + ".xml";
            if (!File.Exists(path))
            {
                ExtractFromZip(@"C:\MySoftPaqs\Cache\ProductCatalog.zip", @"ProductCatalog/" + productModelId + ".xml", CacheDirectory);
            }

            // Checked again because extraction writes nothing when the zip has no matching entry.
            if (File.Exists(path))
            {
                productCatalog = SoftwareManagement.Softpaq.DownloadManager.ReadProductModelProductCatalog(path);
            }

            return productCatalog;
        }

        private void GoButton_Click(object sender, RoutedEventArgs e)
        {
            if ((ProductModelComboBox.SelectedItem != null) && (OsComboBox.SelectedItem != null) && (LangComboBox.SelectedItem != null))
            {
                var productModel = (ProductModelType)ProductModelComboBox.SelectedItem;
                var productCatalog = GetProductModelProductCatalog(productModel.Id);
                var os = (OperatingSystemType)OsComboBox.SelectedItem;
                var lang = (LanguageType)LangComboBox.SelectedItem;
                // IsChecked is a nullable bool, so an indeterminate check box counts as unchecked
                // here.
                SoftpaqsListView.ItemsSource = SoftwareManagement.Softpaq.DownloadManager.GetSoftPaqs(ProductLineProductCatalog, productCatalog, os.Id, lang.Id, LatestOnlyCheckBox.IsChecked == true);
                // The list has just been replaced, so download flags must be recomputed from disk
                // for the new items.
                UpdateIsDownloaded();
            }
        }

        /// <summary>
        /// Selects the language, OS and product model that match the running machine; any value
        /// with no match in the catalog becomes a null selection, which clears that combo box.
        /// </summary>
        private void DetectButton_Click(object sender, RoutedEventArgs e)
        {
            if ((ProductModelComboBox.SelectedItem != null) && (OsComboBox.SelectedItem != null) && (LangComboBox.SelectedItem != null))
            {
                var currentLangId = SoftwareManagement.Softpaq.DownloadManager.GetCurrentLangId(ProductLineProductCatalog);
                LanguageType currentLang = null;
                foreach (var lang in ProductLineProductCatalog.Language)
                {
                    if (lang.Id == currentLangId)
                    {
                        currentLang = lang;
                        break;
                    }
                }
                LangComboBox.SelectedItem = currentLang;

                var currentOsId = SoftwareManagement.Softpaq.DownloadManager.GetCurrentOsId(ProductLineProductCatalog);
                OperatingSystemType currentOs = null;
                foreach (var os in ProductLineProductCatalog.OperatingSystem)
                {
                    if (os.Id == currentOsId)
                    {
                        currentOs = os;
                        break;
                    }
                }
                OsComboBox.SelectedItem = currentOs;

                var sysId = SoftwareManagement.Softpaq.DownloadManager.GetSysId();
                ProductLineType productLine = null;
                ProductFamilyType productFamily = null;
                ProductModelType productModel = null;

                // The scan does not stop at the first hit, so if several models list the same
                // system ID, the last one found in the catalog wins.
                foreach (var line in ProductLineProductCatalog.ProductLine)
                {
                    foreach (var family in line.ProductFamily)
                    {

                        foreach (var model in family.ProductModel)
                        {
                            // SystemID is a comma-separated list matched by whole element: with
                            // "1234,5678", a sysId of "5678" matches but "567" does not.
                            if (model.SystemID.Split(new char[] { ',' }).Contains(sysId))
                            {
                                productLine = line;
                                productFamily = family;
                                productModel = model;
                            }
                        }

                    }
                }

                // Order matters: setting the line repopulates the family list and setting the
                // family repopulates the model list, so selecting in reverse would let the cascade
                // overwrite the model choice.
                ProductLineComboBox.SelectedItem = productLine;
                ProductFamilyComboBox.SelectedItem = productFamily;
                ProductModelComboBox.SelectedItem = productModel;
            }
        }

        /// <summary>
        /// Builds one download batch for all selected packages; for each package its release notes
        /// and CVA file come first, each skipped when its URL is the literal "None", followed by
        /// the package itself.
        /// </summary>
        private void DownloadSelectedSoftpaqs()
        {
            if ((SoftpaqsListView.SelectedItems != null) && (SoftpaqsListView.SelectedItems.Count > 0))
            {
                var links = new List<string>();
                foreach (var obj in SoftpaqsListView.SelectedItems)
                {
                    var spaq = (SoftpaqEx)obj;
                    if (spaq.ReleaseNotesUrl != "None")
                    {
                        links.Add(spaq.ReleaseNotesUrl);
                    }
                    if (spaq.CvaFileUrl != "None")
                    {
                        links.Add(spaq.CvaFileUrl);
                    }
                    links.Add(spaq.Url);
                }

                var downloadWindow = new DownloadWindow(links.ToArray(), DownloadFileDirectory) { Owner = Application.Current.MainWindow }; ;
                var ok = downloadWindow.ShowDialog();
                // After a successful dialog, every selected item is marked as downloaded without
                // checking the files on disk, and Install is enabled.
                if (ok == true)
                {
                    foreach (var obj in SoftpaqsListView.SelectedItems)
                    {
                        var spaq = (SoftpaqEx)obj;
                        spaq.IsDownloaded = true;
                    }
                    InstallButton.IsEnabled = true;
                }
            }
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            DownloadSelectedSoftpaqs();
        }

        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            InstallSoftpaq();
        }

        /// <summary>
        /// Acts only on SelectedItem, so with several rows selected only that one package is
        /// launched; the file must also still exist on disk.
        /// </summary>
        private void InstallSoftpaq()
        {
            if ((SoftpaqsListView.SelectedItem != null) && (((SoftpaqEx)SoftpaqsListView.SelectedItem).IsDownloaded))
            {
                var spaq = (SoftpaqEx)SoftpaqsListView.SelectedItem;
                var filepath = DownloadFileDirectory + GetFilenameFromUrl(spaq.Url);
                if (File.Exists(filepath))
                {
                    try
                    {
                        // Passing a file path to Process.Start opens it through its shell
                        // association, so an executable package runs directly.
                        Process.Start(filepath);
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(Application.Current.MainWindow, exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the release notes on demand when they are not already on disk, then opens them
        /// with their associated program.
        /// </summary>
        private void ViewReleaseNotes()
        {
            if (SoftpaqsListView.SelectedItem != null)
            {
                var spaq = (SoftpaqEx)SoftpaqsListView.SelectedItem;
                if (spaq.ReleaseNotesUrl != "None")
                {
                    var filepath = DownloadFileDirectory + GetFilenameFromUrl(spaq.ReleaseNotesUrl);
                    if (!File.Exists(filepath))
                    {
                        var links = new string[] { spaq.ReleaseNotesUrl };
                        var downloadWindow = new DownloadWindow(links, DownloadFileDirectory) { Owner = Application.Current.MainWindow };
                        downloadWindow.ShowDialog();
                    }

                    // Checked again because the dialog's result is ignored, and a cancelled or
                    // failed download leaves no file to open.
                    if (File.Exists(filepath))
                    {
                        try
                        {
                            Process.Start(filepath);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(Application.Current.MainWindow, exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same download-on-demand flow as ViewReleaseNotes, except the CVA file always opens in
        /// Notepad rather than through its file association.
        /// </summary>
        private void ViewCvaFile()
        {
            if (SoftpaqsListView.SelectedItem != null)
            {
                var spaq = (SoftpaqEx)SoftpaqsListView.SelectedItem;
                if (spaq.CvaFileUrl != "None")
                {
                    var filepath = DownloadFileDirectory + GetFilenameFromUrl(spaq.CvaFileUrl);
                    if (!File.Exists(filepath))
                    {
                        var links = new string[] { spaq.CvaFileUrl };
                        var downloadWindow = new DownloadWindow(links, DownloadFileDirectory) { Owner = Application.Current.MainWindow };
                        downloadWindow.ShowDialog();
                    }

                    if (File.Exists(filepath))
                    {
                        try
                        {
                            Process.Start(new ProcessStartInfo() { FileName = "Notepad.exe", Arguments = filepath });
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(Application.Current.MainWindow, exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        private void ViewReleaseNotesButton_Click(object sender, RoutedEventArgs e)
        {
            ViewReleaseNotes();
        }

        private void ViewCvaFileButton_Click(object sender, RoutedEventArgs e)
        {
            ViewCvaFile();
        }

        /// <summary>
        /// The context menu items and the buttons call the same helpers, so both follow the same
        /// rules for selection and downloading.
        /// </summary>
        private void ViewReleaseNotesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewReleaseNotes();
        }

        private void ViewCvaFileMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ViewCvaFile();
        }

        private void DownloadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DownloadSelectedSoftpaqs();
        }

        private void InstallMenuItem_Click(object sender, RoutedEventArgs e)
        {
            InstallSoftpaq();
        }

        private void LangComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
