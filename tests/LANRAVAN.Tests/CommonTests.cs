using System;
using System.IO;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Report;
using Microsoft.Win32;
using Xunit;

namespace LANRAVAN.Tests
{
    public class CommonTests
    {
        [Fact]
        public void EveryFailureSpellingOfReturnTypeIsTheSameFailure()
        {
            foreach (var failure in new[] { ReturnType.FAILED, ReturnType.FAIL, ReturnType.ERROR, ReturnType.GENERALERROR, ReturnType.ERROR_OCCURED,
                ReturnType.UNEXPECTED_VALUE, ReturnType.FAILURE_DEFAULT, ReturnType.UNEXPECTED_ERROR })
            {
                Assert.True(failure == ReturnType.FAILURE);
            }
            Assert.NotEqual(ReturnType.SUCCESS, ReturnType.FAILED);
            Assert.NotEqual(ReturnType.CONNECTION_FAILURE, ReturnType.FAILED);
        }

        [Fact]
        public void FeatureTypeNumbersEachFeatureAsReportTypeDoes()
        {
            foreach (ReportType reportType in Enum.GetValues(typeof(ReportType)))
            {
                string expected = reportType == ReportType.NONE ? "INVALID_POLICY" : reportType == ReportType.SURE_SENSE_POLICY ? "SureShield" : reportType.ToString();
                Assert.Equal(expected, ((FeatureType)(int)reportType).ToString());
            }
            Assert.Equal(default(FeatureType), FeatureType.INVALID_POLICY);
        }

        [Fact]
        public void FolderHashFollowsContentNotLocation()
        {
            string first = Utils.GetTemporaryDirectory("lanravan-hash-" + Guid.NewGuid().ToString("N"));
            string second = Utils.GetTemporaryDirectory("lanravan-hash-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(Path.Combine(first, "BIOS Password.ps1"), "put");
            File.WriteAllText(Path.Combine(second, "BIOS Password.ps1"), "put");
            Assert.Equal(Utils.GetMD5Hash(first), Utils.GetMD5Hash(second));

            File.WriteAllText(Path.Combine(second, "BIOS Password.ps1"), "put2");
            Assert.NotEqual(Utils.GetMD5Hash(first), Utils.GetMD5Hash(second));
        }

        [Fact]
        public void EmbeddedResourceIsReadFromTheCallingAssembly()
        {
            Assert.Contains("class CommonTests", Resource.GetEmbeddedResourceStreamData("CommonTests.cs"));
            Assert.Null(Resource.GetEmbeddedResourceStreamData("Missing-Discovery.ps1"));
        }

        [Fact]
        public void RegistryValueIsReadAsTextAndMissingOnesAsNull()
        {
            string subKey = @"Software\LANRAVAN.Tests\" + Guid.NewGuid().ToString("N");
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(subKey))
            {
                key.SetValue("BaselineName", "Baseline A");
            }
            try
            {
                Assert.Equal("Baseline A", WinRegistry.Read(RegistryHive.CurrentUser, subKey, "BaselineName"));
                Assert.Null(WinRegistry.Read(RegistryHive.CurrentUser, subKey, "BaselineUniqueName"));
                Assert.Null(WinRegistry.Read(RegistryHive.CurrentUser, subKey + @"\Missing", "BaselineName"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(subKey);
            }
        }
    }
}
