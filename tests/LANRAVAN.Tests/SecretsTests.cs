using System;
using System.Linq;
using System.Text;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The site-wide secrets are one per site: these run alone, after the tests that run in parallel.</summary>
    [CollectionDefinition("Secrets", DisableParallelization = true)]
    public class SecretsCollection
    {
    }

    /// <summary>The secrets the server SDK keeps in the site, run as ConsoleHost runs them, against the site stand-in.</summary>
    [Collection("Secrets")]
    public class SecretsTests
    {
        private static readonly string Pfx = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSdk.pfx");
        private static readonly LANRAVANCore Core = SiteConnection.Connect();

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        /// <summary>The password that the stored value (the encoder's file, in base64) holds.</summary>
        private static string Decoded(string retrieved)
        {
            Assert.StartsWith("RetrieveBiosPassword: SUCCESS ", retrieved);
            return Encoding.Unicode.GetString(Convert.FromBase64String(retrieved.Substring("RetrieveBiosPassword: SUCCESS ".Length)));
        }

        [Fact]
        public void BiosPasswordIsEncodedStoredAndRetrievedForTheSite()
        {
            Assert.Equal("CreateAndStoreBiosPassword: SUCCESS", Run("biospassword \"site pw 1\""));
            Assert.Equal("site pw 1", Decoded(Run("getbiospassword")));
        }

        [Fact]
        public void BiosPasswordForAllCollectionsIsStoredInEachOneThatIsNotBuiltIn()
        {
            Assert.Equal("CreateAndStoreBiosPassword: SUCCESS", Run("biospassword all-pw all"));
            Assert.Equal("all-pw", Decoded(Run("getbiospassword")));
            Assert.Equal("all-pw", Decoded(Run("getbiospassword \"Pilot Devices\"")));
            Assert.Equal("all-pw", Decoded(Run("getbiospassword \"Engineering Users\"")));
            Assert.Equal("RetrieveBiosPassword: BIOS_PASSWORD_NOT_YET_SET ", Run("getbiospassword \"All Systems\""));
        }

        [Fact]
        public void BiosPasswordForOneCollectionIsStoredInThatCollectionOnly()
        {
            Run("biospassword site-pw");
            Assert.Equal("CreateAndStoreBiosPassword: SUCCESS", Run("biospassword \"pilot pw\" collection \"Pilot Devices\""));
            Assert.Equal("pilot pw", Decoded(Run("getbiospassword \"Pilot Devices\"")));
            Assert.Equal("site-pw", Decoded(Run("getbiospassword")));
        }

        [Fact]
        public void QuotesAndTrailingBackslashesReachTheEncoderIntact()
        {
            string encoded = "";
            Assert.Equal(LANRAVANResult.SUCCESS, Core.CreateBiosPassword("a \"b\\\" c\\", ref encoded));
            Assert.Equal("a \"b\\\" c\\", Encoding.Unicode.GetString(Convert.FromBase64String(encoded)));
        }

        [Fact]
        public void EmptyPasswordClearsItAndUnknownCollectionIsRefused()
        {
            Run("biospassword pw all");
            Assert.Equal("CreateAndStoreBiosPassword: SUCCESS", Run("biospassword \"\""));
            Assert.Equal("RetrieveBiosPassword: FAILED ", Run("getbiospassword"));
            Assert.Equal("CreateAndStoreBiosPassword: SUCCESS", Run("biospassword \"\" collection \"Pilot Devices\""));
            Assert.Equal("RetrieveBiosPassword: BIOS_PASSWORD_NOT_YET_SET ", Run("getbiospassword \"Pilot Devices\""));
            Assert.Equal("CreateAndStoreBiosPassword: INVALID_COLLECTION_POOL", Run("biospassword pw collection \"No Such Collection\""));
            Assert.Equal("RetrieveBiosPassword: INVALID_COLLECTION_POOL ", Run("getbiospassword \"No Such Collection\""));
        }

        [Fact]
        public void IACertificateIsReadBackOnceStored()
        {
            Core.lanravanSCCM.StorePropertyInSiteControlFile("IACertificate", "");
            Assert.Equal("RetrieveIACertificate: FAILED", Run("iacert"));
            Assert.Equal("StoreIACertificate: SUCCESS", Run("cert IA \"" + Pfx + "\" test"));
            Assert.Equal("RetrieveIACertificate: SUCCESS", Run("iacert"));
        }

        [Fact]
        public void IAPolicyVersionIsStoredCountedUpAndItsNextOneRead()
        {
            Assert.Equal("StoreIAPolicyVersion: SUCCESS", Run("iaversion 5"));
            Assert.Equal("RetrieveIAPolicyVersion: SUCCESS 5", Run("iaversion read"));
            Assert.Equal("UpdateIAPolicyVersion: SUCCESS", Run("iaversion update"));
            Assert.Equal("RetrieveNextIAPolicyVersion: SUCCESS 7", Run("iaversion next"));
            Assert.Equal("RetrieveIAPolicyVersion: SUCCESS 6", Run("iaversion read"));
        }

        [Fact]
        public void IAPolicyVersionThatIsNoNumberCountsFromNone()
        {
            Run("iaversion x");
            Assert.Equal("RetrieveNextIAPolicyVersion: SUCCESS 1", Run("iaversion next"));
            Run("iaversion \"\"");
            Assert.Equal("RetrieveNextIAPolicyVersion: FAILED 1", Run("iaversion next"));
            Run("iaversion update");
            Assert.Equal("RetrieveIAPolicyVersion: SUCCESS 1", Run("iaversion read"));
        }

        [Fact]
        public void P21ChecksFailUntilEachKeyIsStored()
        {
            Core.lanravanSCCM.StorePropertyInSiteControlFile("P21SignKey", "");
            Core.lanravanSCCM.StorePropertyInSiteControlFile("P21KEKey", "");
            Assert.Equal(new[] { "CheckForP21SigningKey: FAILED", "CheckForP21Keys: FAILED", "CheckForP21KEKKey: FAILED" },
                new[] { "sign", "keys", "kek" }.Select(k => Run("p21check " + k)));

            Assert.Equal("StoreP21Certificate: SUCCESS", Run("cert SIGN \"" + Pfx + "\" test"));
            Assert.Equal(new[] { "CheckForP21SigningKey: SUCCESS", "CheckForP21Keys: FAILED", "CheckForP21KEKKey: FAILED" },
                new[] { "sign", "keys", "kek" }.Select(k => Run("p21check " + k)));

            Assert.Equal("StoreP21Certificate: SUCCESS", Run("cert KEY_ENFORCEMENT \"" + Pfx + "\" test"));
            Assert.Equal(new[] { "CheckForP21SigningKey: SUCCESS", "CheckForP21Keys: SUCCESS", "CheckForP21KEKKey: SUCCESS" },
                new[] { "sign", "keys", "kek" }.Select(k => Run("p21check " + k)));
        }
    }
}
