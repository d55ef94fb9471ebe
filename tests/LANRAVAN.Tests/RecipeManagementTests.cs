using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using IXVEVO.Server.LANRAVAN.Recipe.Management;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The recipe store's trusted-certificate folder and its reading of recipe files (the LiteDB catalogue runs in RecipesTests).</summary>
    public class RecipeManagementTests
    {
        [Fact]
        public void TrustedCertificatesAreReplacedFromTheZipAndHashedByContent()
        {
            string source = Path.Combine(Path.GetTempPath(), "lanravan-certs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.cer"), "first");
            File.WriteAllText(Path.Combine(source, "sub", "b.cer"), "second");
            string zip = source + ".zip";
            ZipFile.CreateFromDirectory(source, zip);

            CertManager certManager = new CertManager();
            string certPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXVEVO", "Recipe", "Certs");
            File.WriteAllText(Path.Combine(certPath, "stale.cer"), "stale");
            Assert.True(certManager.DownloadCert(new Uri(zip).AbsoluteUri));

            Assert.False(File.Exists(Path.Combine(certPath, "stale.cer")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(certPath, "sub", "b.cer")));
            using (MD5 md5 = MD5.Create())
            {
                string expected = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes("firstsecond"))).Replace("-", "").ToLower();
                Assert.Equal(expected, certManager.GetChecksum());
            }
        }

        [Fact]
        public void RecipeFileIsReadAsCompactJsonAndABrokenOneAsNull()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lanravan-recipes-" + Guid.NewGuid().ToString("N"));
            PackageManager packageManager = new PackageManager(folder);
            string manifest = Path.Combine(folder, "deployment.manifest");
            File.WriteAllText(manifest, "{\n  \"recipe\": { \"steps\": [ { \"type\": \"Restart Computer\" } ] }\n}");
            Assert.Equal("{\"recipe\":{\"steps\":[{\"type\":\"Restart Computer\"}]}}", packageManager.ReadFile(manifest));

            File.WriteAllText(manifest, "{ \"recipe\": ");
            Assert.Null(packageManager.ReadFile(manifest));
            Assert.Null(packageManager.ReadFile(Path.Combine(folder, "missing.json")));
        }
    }
}
