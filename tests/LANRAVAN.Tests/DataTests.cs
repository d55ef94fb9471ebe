using System;
using System.IO;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.KnowledgeBase;
using Xunit;

namespace LANRAVAN.Tests
{
    public class DataTests
    {
        private static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Data");

        private static string Run(string line)
        {
            return ClientHost.Program.Run(ConsoleHost.Program.Split(line));
        }

        private static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Serves the files under DataFolder on 127.0.0.1 while the action runs; gives the action the server's address.</summary>
        private static void WithServer(Action<string> action)
        {
            using (FolderServer server = new FolderServer(DataFolder))
            {
                action(server.Url);
            }
        }

        [Fact]
        public void PlatformListAndKnowledgeBaseComeFromTheDataServer()
        {
            WithServer(address =>
            {
                string platforms = Run("platforms " + address);
                Assert.StartsWith("SupportedPlatforms: 2\n", platforms);
                Assert.Contains("8549 103C_5336AN IXVEVO EliteBook: IXVEVO EliteBook 840 G6 Notebook PC (W10_1909_64)", platforms);
                Assert.Contains("8723 103C_53307F IXVEVO ProDesk: IXVEVO ProDesk 400 G7 Microtower PC (W10_2004_64)", platforms);

                string kb = Run("kb " + address);
                Assert.StartsWith("KnowledgeBase: 1 files\n", kb);
                Assert.Contains("BIOS 01.05.00 Critical: BIOS 01.05.00 or later is required for the TPM update", kb);
                Assert.Contains("Softpaq sp103 Thunderbolt Firmware 1.41", kb);
            });
        }

        [Fact]
        public void AdvisoriesAreFilteredByNameLanguageAndDate()
        {
            string all = Run("advisories " + DataFolder + " \"IXVEVO EliteBook 840 G6 Notebook PC\"");
            Assert.StartsWith("Advisories: 2\n", all);
            Assert.Contains("c0001 2021-01-15 Security Bulletin: BIOS Security Update for EliteBook https://support.example/us-en/document/ish_0001", all);

            string recent = Run("advisories " + DataFolder + " \"IXVEVO EliteBook 840 G6 Notebook PC\" 2021-02-01");
            Assert.Equal("Advisories: 1\n  c0002 2021-03-20 Advisory: Battery may not charge https://support.example/us-en/document/ish_0002", recent);

            Assert.StartsWith("Advisories: 1\n  c0004", Run("advisories " + DataFolder + " \"IXVEVO EliteBook 840 G6 Notebook PC\" 2021-01-01 de-DE"));
        }

        [Fact]
        public void ReferenceImageSortsTheUpdatesOfThePlatformsOs()
        {
            string image = Run("refimage " + DataFolder + " 8549 W10_1909_64");
            Assert.Equal("ReferenceImage: 3 latest, 1 superseded\n  BIOS: sp101 System BIOS 01.05.00\n  Drivers: sp102 Intel WLAN Driver 21.40.5\n  Firmware: sp103 Thunderbolt Firmware 1.41", image);
        }

        [Fact]
        public void MissingDataFileGivesTheServicesError()
        {
            string folder = TempFolder();
            Assert.StartsWith("SupportedPlatforms: 0 (Could not find file", Run("platforms " + folder));
            WithServer(address => Assert.StartsWith("Advisories: 0 (The remote server returned an error: (404)", Run("advisories " + address + " \"IXVEVO ProDesk 400 G7 Microtower PC\"")));
        }

        [Fact]
        public void ZipPackAndUnpackGiveBackTheFiles()
        {
            string source = TempFolder(), target = TempFolder(), zip = Path.Combine(TempFolder(), "files.zip");
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "bravo!");

            Assert.StartsWith("PackFiles: ", Run("zip pack " + source + " " + zip));
            Assert.Equal("ExtractFiles:\n  a.txt 5\n  sub/b.txt 6", Run("zip unpack " + zip + " " + target).Replace('\\', '/'));
            Assert.Equal("bravo!", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            string slashed = TempFolder(), slashedZip = Path.Combine(TempFolder(), "files.zip");
            Assert.StartsWith("PackFiles: ", Run("zip pack " + source + Path.DirectorySeparatorChar + " " + slashedZip));
            Assert.Equal("ExtractFiles:\n  a.txt 5\n  sub/b.txt 6", Run("zip unpack " + slashedZip + " " + slashed).Replace('\\', '/'));
            Assert.Equal("Unpack: not an archive", Run("zip unpack " + Path.Combine(source, "a.txt") + " " + target));
        }

        [Fact]
        public void CatalogIsDownloadedAndOneFileExtracted()
        {
            string target = TempFolder(), catalog = Path.Combine(TempFolder(), "catalog.zip");
            WithServer(address =>
                Assert.Equal("ExtractFileFromCatalog:\n  bios.xml 708", Run("catalog " + address + "kb/common/latest.cab " + catalog + " BIOS.xml " + target)));
            WithServer(address => Assert.Equal("DownloadFile: failed", Run("catalog " + address + "missing.cab " + catalog + " bios.xml " + target)));
        }

        private class Target : ITargetInformation, IRecommendations
        {
            public string BiosVersion { get; set; }
            public string BiosFamily { get; set; }
            public ITargetInformation TargetInformation => this;
        }

        [Fact]
        public void BiosConditionComparesVersionAndFamily()
        {
            var condition = new CondItemBios { Version = "01.05.00", Family = "R70", Comparison = ComparisonOp.GreaterThanOrEqualTo };
            Assert.True(condition.IsTrue(new Target { BiosVersion = "01.10.00", BiosFamily = "R70" }));
            Assert.False(condition.IsTrue(new Target { BiosVersion = "01.4.9", BiosFamily = "R70" }));
            Assert.False(condition.IsTrue(new Target { BiosVersion = "01.10.00", BiosFamily = "Q78" }));
            Assert.True(condition.IsTrue(new Target { BiosVersion = null, BiosFamily = null }));
        }

        [Fact]
        public void DependencyIsMetOnlyWhenItsOwnDependenciesAre()
        {
            var required = new IXVEVO.ManageabilityData.KnowledgeBase.Dependency.Bios { Version = "01.05.00", Comparison = ComparisonOp.GreaterThanOrEqualTo };
            var softpaq = new IXVEVO.ManageabilityData.KnowledgeBase.Dependency.Softpaq
            {
                Id = "sp103",
                DependencyItems = new[] { new DependencyItems { Bios = new[] { required } } }
            };
            Assert.False(softpaq.Evaluate(new Target { BiosVersion = "01.04.00" }));
            Assert.False(required.IsMet);
            Assert.True(softpaq.Evaluate(new Target { BiosVersion = "01.05.00" }));
            Assert.True(softpaq.IsMet);
        }
    }
}
