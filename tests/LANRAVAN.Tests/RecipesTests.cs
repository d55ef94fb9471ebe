using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using IXVEVO.Server.LANRAVAN.Recipe.Management;
using IXVEVO.Server.LANRAVAN.SDKCore;
using LiteDB;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>
    /// The recipe store's jobs, run as ConsoleHost runs them, against the site stand-in and a store on 127.0.0.1.
    /// In RecipeManagementTests' collection: both replace the trusted-certificate folder.
    /// </summary>
    [Collection("Test collection for LANRAVAN.Tests.RecipeManagementTests")]
    public class RecipesTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Recipes");
        private static readonly LANRAVANCore Core = SiteConnection.Connect();

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        /// <summary>The recipe, unpacked into RecipeManager's download folder under a new id.</summary>
        private static string Unpacked()
        {
            string id = "pilot-" + Guid.NewGuid().ToString("N");
            ZipFile.ExtractToDirectory(Package(), RecipeFolder(id));
            return id;
        }

        private static string RecipeFolder(string id)
        {
            string installDir = Core.lanravanSCCM.RunQuery("SELECT InstallDir from SMS_Site").Cast<IResultObject>().Single()["InstallDir"].StringValue;
            return Path.Combine(installDir, "IXVEVO", "Recipe", "Downloads", id);
        }

        private static string Package()
        {
            string package = Path.Combine(Path.GetTempPath(), "recipe-" + Guid.NewGuid().ToString("N") + ".zip");
            ZipFile.CreateFromDirectory(Path.Combine(Data, "Pilot"), package);
            return package;
        }

        [Fact]
        public void DownloadedPackageWhoseSignatureDoesNotVerifyIsRefused()
        {
            // The package is not signed, so the signature check refuses it; under Mono that check can't run at all
            // (PackageDigitalSignatureManager throws NotImplementedException) and refuses every package.
            string certs = Path.Combine(Path.GetTempPath(), "recipe-certs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(certs);
            File.Copy(Path.Combine(Data, "trusted.cer"), Path.Combine(certs, "trusted.cer"));
            ZipFile.CreateFromDirectory(certs, certs + ".zip");
            string root = Path.Combine(Path.GetTempPath(), "recipe-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "store"));
            File.Copy(Package(), Path.Combine(root, "store", "pilot.zip"));
            File.Copy(certs + ".zip", Path.Combine(root, "store", "certs.zip"));
            FolderServer server = new FolderServer(root);
            string store = server.Url + "store/";
            Environment.SetEnvironmentVariable("RECIPE_ENV", store);
            string id = "pilot-" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.Equal("DownloadCert: True\nFileDownload: False", Run("recipedownload " + id + " pilot.zip certs.zip"));
            }
            finally
            {
                server.Dispose();
            }

            Assert.Equal(new[] { "/store/certs.zip", "/store/pilot.zip" }, server.Served);
            // Certificates that can't be fetched are reported so
            Assert.StartsWith("DownloadCert: False\n", Run("recipedownload " + id + " pilot.zip certs.zip"));
            Assert.False(Directory.Exists(RecipeFolder(id)));
            // The refused download leaves no temporary copy behind
            Assert.DoesNotContain(Directory.GetDirectories(Path.Combine(Path.GetTempPath(), "IXVEVO")), folder => File.Exists(Path.Combine(folder, id)));
            Assert.EndsWith("\nVerifyCert: False", Run("recipeverify \"" + Package() + "\""));
        }

        [Fact]
        public void RecipeStepsBecomeATaskSequencePackage()
        {
            string name = "Pilot " + Guid.NewGuid().ToString("N");
            string[] result = Run("recipets " + Unpacked() + " \"" + name + "\"").Split('\n');

            string packageId = result[0].Substring("CreateTaskSequencePackage: ".Length);
            Assert.Equal(name, Core.lanravanSCCM.RunQuery("SELECT * FROM SMS_TaskSequencePackage WHERE PackageID='" + packageId + "'").Cast<IResultObject>().Single()["Name"].StringValue);
            Assert.Contains(packageId, result[1].Substring("GetTSList: ".Length).Split(' '));
        }

        [Fact]
        public void RecipeConfigurationItemIsCreatedInTheBaselineModifiedAndRemoved()
        {
            string id = Unpacked();
            string baseline = "Recipes " + Guid.NewGuid().ToString("N");
            Run("baseline \"" + baseline + "\"");

            Assert.Equal("CreateRecipePolicy: FAILED_TO_CREATE_POLICY", Run("recipeci create " + id + " \"" + baseline + "\" Pilot Volume=50"));
            Assert.Equal("CreateRecipePolicy: SUCCESS", Run("recipeci create " + id + " \"" + baseline + "\" Pilot withPassword=pw Volume=50"));
            Assert.Equal("GetConfigurationItem: " + baseline + "-Pilot\n  Volume=50\n  RecipeType=RECIPE-Pilot", Run("recipeciread \"" + baseline + "\" Pilot"));
            ScriptSetting volume = Core.GetConfigurationItem(baseline + "-Pilot").Settings.ChildSimpleSettings.OfType<ScriptSetting>().Single(s => s.Name == "Volume");
            Assert.Contains("-Namespace \"root\\IXVEVO\\InstrumentedServices\\v1\" -ClassName \"SW_Recipe\"", volume.DiscoveryScript.Script);
            Assert.Contains("\"Setting Volume to 50 for " + baseline + "-Pilot\"", volume.RemediationScript.Script);

            Assert.Equal("ModifyRecipePolicy: SUCCESS", Run("recipeci modify " + id + " \"" + baseline + "\" Pilot withPassword=pw Volume=80"));
            Assert.Equal("GetConfigurationItem: " + baseline + "-Pilot\n  Volume=80\n  RecipeType=RECIPE-Pilot", Run("recipeciread \"" + baseline + "\" Pilot"));

            Assert.Equal("RemoveConfigurationItem: SUCCESS", Run("recipeciremove \"" + baseline + "\" Pilot"));
            Assert.Empty(Core.GetAllConfigurationItemsFromBaseline(Core.GetSpecificConfigurationBaseline(baseline)).configurationItemInfoList);
        }

        [Fact]
        public void CatalogueKeepsRecipesAndTaskSequencePackagesWhileASecondConnectionIsOpen()
        {
            // DatabaseManager's methods that name WPF's MessageBox don't load under Mono; their LiteDB calls run here as
            // they stand there, on the file that the DatabaseManager (which stays open, as CheckUpdate's does) keeps.
            string db = "recipe-" + Guid.NewGuid().ToString("N") + ".db";
            DatabaseManager catalogue = new DatabaseManager(db, "recipes");
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IXVEVO", "Recipe", "LiteDb", db);
            using (LiteDatabase database = new LiteDatabase(new ConnectionString(path) { Password = "SECRET", Connection = ConnectionType.Shared }))
            {
                ILiteCollection<Recipe> recipes = database.GetCollection<Recipe>("recipes");
                recipes.Upsert(new Recipe { id = "pilot", title = "Pilot", latest = "1.0" });
                recipes.EnsureIndex(x => x.id);
                database.GetCollection("TSPackage").Insert(Guid.NewGuid().ToString(), BsonMapper.Global.ToDocument(new Dictionary<string, string> { { "id", "pilot" }, { "name", "Pilot TS" }, { "pkgId", "LAB00042" } }));

                Assert.True(catalogue.UpdateVersion("pilot"));
                Assert.True(recipes.FindAll().Single().update);
                Assert.Equal("Pilot TS", catalogue.GetTSPackage("pilot").Single().name);
                Assert.Equal(new List<string> { "LAB00042" }, catalogue.GetTSPID());

                database.GetCollection<Package>("TSPackage").DeleteMany(Query.EQ("pkgId", "LAB00042"));
                Assert.True(recipes.Delete("pilot"));
                Assert.Empty(catalogue.GetTSPID());
            }
        }
    }
}
