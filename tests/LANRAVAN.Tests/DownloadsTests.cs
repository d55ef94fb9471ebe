using System;
using System.IO;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The download manager's catalog jobs, run as ClientHost runs them, against a catalog server on 127.0.0.1.</summary>
    public class DownloadsTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Downloads");

        private static string Run(string line)
        {
            return ClientHost.Program.Run(ConsoleHost.Program.Split(line));
        }

        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "softpaqs-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void CatalogIsFetchedCheckedAndUnzipped()
        {
            string folder = NewFolder();
            using (var server = new FolderServer(Data))
            {
                Assert.Equal("ReadUpdateProductCatalog: 2026.12.1 12/01/2026", Run("catalogupdate " + server.Url + " \"" + folder + "\""));
            }
            Assert.True(File.Exists(Path.Combine(folder, "Cache", "ProductCatalog", "modelcatalog.xml")));
        }

        [Fact]
        public void CatalogWhoseChecksumFailsIsRefused()
        {
            string served = NewFolder();
            Directory.CreateDirectory(served);
            File.Copy(Path.Combine(Data, "ProductCatalogUpdate.xml"), Path.Combine(served, "ProductCatalogUpdate.xml"));
            File.Copy(Path.Combine(Data, "ProductCatalog.zip"), Path.Combine(served, "ProductCatalog.zip"));
            File.AppendAllText(Path.Combine(served, "ProductCatalog.zip"), " ");
            string folder = NewFolder();
            using (var server = new FolderServer(served))
            {
                Assert.Equal("MD5 Check failed", Run("catalogupdate " + server.Url + " \"" + folder + "\""));
                File.WriteAllText(Path.Combine(served, "ProductCatalogUpdate.xml"), "not a catalog");
                Assert.Equal("MD5 Check failed", Run("catalogupdate " + server.Url + " \"" + NewFolder() + "\""));
            }
            Assert.False(File.Exists(Path.Combine(folder, "Cache", "ProductCatalog", "modelcatalog.xml")));
        }

        [Fact]
        public void UpdateIsFoundWhenTheServedVersionDiffers()
        {
            string served = NewFolder();
            Directory.CreateDirectory(served);
            File.WriteAllText(Path.Combine(served, "ProductCatalogUpdate.xml"),
                File.ReadAllText(Path.Combine(Data, "ProductCatalogUpdate.xml")).Replace("2026.12.1", "2026.12.2"));
            string folder = NewFolder();
            using (var server = new FolderServer(Data))
            using (var newer = new FolderServer(served))
            {
                Run("catalogupdate " + server.Url + " \"" + folder + "\"");
                Assert.Equal("CheckForUpdates: False", Run("catalogcheck " + server.Url + " \"" + folder + "\""));
                Assert.Equal("CheckForUpdates: True", Run("catalogcheck " + newer.Url + " \"" + folder + "\""));
            }
        }

        [Fact]
        public void ThisMachinesPackagesArePicked()
        {
            string folder = NewFolder();
            using (var server = new FolderServer(Data))
            {
                Run("catalogupdate " + server.Url + " \"" + folder + "\"");
            }
            string[] all = Run("softpaqs \"" + folder + "\"").Split('\n');
            Assert.Equal("GetSoftPaqs: system 8549, model 1101, os W11x64, language en: 3", all[0]);
            Assert.StartsWith("  sp1001 System BIOS 01.02.00 2026-03-02", all[1]);
            Assert.StartsWith("  sp1003 Audio Driver", all[3]);
            string[] latest = Run("softpaqs \"" + folder + "\" latest").Split('\n');
            Assert.Equal(new[] { "sp1002", "sp1003" }, new[] { latest[1].Split(' ')[2], latest[2].Split(' ')[2] });
        }
    }
}
