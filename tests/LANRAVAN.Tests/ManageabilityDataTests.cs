using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml.Serialization;
using IXVEVO.ManageabilityData;
using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.RawXml;
using Xunit;
using Version = IXVEVO.ManageabilityData.Utilities.Version;

namespace LANRAVAN.Tests
{
    public class ManageabilityDataTests
    {
        private static T FromXml<T>(string root, string xml)
        {
            return (T)new XmlSerializer(typeof(T), new XmlRootAttribute(root)).Deserialize(new StringReader(xml));
        }

        private static UpdateInfoXml Update(string id, string name, string category, string extra = "")
        {
            return FromXml<UpdateInfoXml>("UpdateInfo",
                $"<UpdateInfo><Id>{id}</Id><Name>{name}</Name><Category>{category}</Category>{extra}</UpdateInfo>");
        }

        [Fact]
        public void VersionsCompareNumericallyPartByPart()
        {
            Assert.True(Version.Compare("1.9", "1.10") < 0);
            Assert.True(Version.Compare("2.0.0.10", "2.0.0.9") > 0);
            Assert.Equal(-1, Version.Compare("1.2", "1.2.0"));
            Assert.Equal(0, Version.Compare("1.2", "1.2.0", true));
        }

        [Fact]
        public void UpdateRecordIsReadAndClassified()
        {
            var bios = Update("sp99001", "IXVEVO System BIOS Update", "BIOS",
                "<SSMCompliant>TRUE</SSMCompliant><Size>1234</Size><DateReleased>2021-03-04</DateReleased><ContentTypes>uwp</ContentTypes>");
            Assert.True(bios.IsBios());
            Assert.False(bios.IsFirmware());
            Assert.True(bios.SsmCompliant);
            Assert.Equal(1234UL, bios.Size);
            Assert.Equal(2021, bios.DateReleased.Year);
            Assert.Equal(UpdateInfo.ContentType.Uwp, bios.ContentTypes);
            Assert.Equal(System.DateTime.MinValue, Update("sp99005", "IXVEVO System BIOS Update", "BIOS", "<DateReleased>2021-13-04</DateReleased>").DateReleased);

            var firmware = Update("sp99002", "Network Firmware", "Firmware - Network");
            var pack = Update("sp99003", "Windows 10 Driver Pack", "Manageability - Driver Pack");
            Assert.True(firmware.IsFirmware());
            Assert.False(firmware.IsDriver());
            Assert.True(pack.IsDriverPack());
            Assert.False(Update("sp99004", "WinPE 10 Driver Pack", "Manageability - Driver Pack").IsDriverPack());
            Assert.Same(firmware, new IUpdateInfo[] { bios, firmware, pack }.Filter("SP99002"));
        }

        [Fact]
        public void OsDescriptionGivesTheReleaseBuildAndBitness()
        {
            Assert.Equal(new[] { "10.0.18363 (64-bit)" }, OsWindows.ParseDescriptions(new[] { "(64-bit) Windows 10 1909" }));
        }

        [Fact]
        public void MessageIsLocalizedFromTheEmbeddedEntries()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var msg = FromXml<LocalizedMsg>("Message",
                    "<Message><DefMsg>Restart required</DefMsg><Local><Id>fr</Id><Msg>Redemarrage</Msg></Local><Local><Id> DE </Id><Msg>Neustart</Msg></Local></Message>");
                msg.Localize();
                Assert.Equal("Neustart", msg.DisplayMsg);

                Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
                var other = FromXml<LocalizedMsg>("Message", "<Message><DefMsg>Restart required</DefMsg><Local><Id>fr</Id><Msg>Redemarrage</Msg></Local></Message>");
                other.Localize();
                Assert.Equal("Restart required", other.DisplayMsg);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void RequestGetsTheProxyOnlyWithAddressAndPort()
        {
            var proxy = Client.Instance.Proxy;
            try
            {
                var request = WebRequest.Create("http://localhost/ref/platformList.cab");
                var before = request.Proxy;
                proxy.Url = "localhost";
                Client.Instance.SetRequest(request);
                Assert.Same(before, request.Proxy);

                proxy.Port = 3128;
                Client.Instance.SetRequest(request);
                Assert.Equal(new System.Uri("http://localhost:3128/"), ((WebProxy)request.Proxy).Address);
            }
            finally
            {
                proxy.Url = null;
                proxy.Port = 0;
            }
        }
    }
}
