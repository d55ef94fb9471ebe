using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXVEVO.Server.LANRAVAN;
using IXVEVO.Server.LANRAVAN.Report;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>The bulletin report sets the data library's one server address for the process: nothing runs beside it.</summary>
    [CollectionDefinition("Reports", DisableParallelization = true)]
    public class ReportsCollection
    {
    }

    /// <summary>The report node's jobs, run as ConsoleHost runs them, against the site stand-in's seeded devices.</summary>
    [Collection("Reports")]
    public class ReportsTests
    {
        private static readonly WqlConnectionManager Connection = Connect();
        private static readonly LANRAVANCore Core = LANRAVANCore.GetInstance(Connection);

        private static WqlConnectionManager Connect()
        {
            WqlConnectionManager connection = new WqlConnectionManager();
            connection.Connect("localhost");
            return connection;
        }

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        /// <summary>What a client reports for a configuration item: one compliance state from a start time.</summary>
        private static void ClientReports(string modelName, long resourceID, DateTime start, bool compliant)
        {
            IResultObject history = Connection.CreateInstance("SMS_CI_ComplianceHistory");
            history["ModelName"].StringValue = modelName;
            history["ResourceID"].LongValue = resourceID;
            history["ComplianceStartDate"].DateTimeValue = start;
            history["IsCompliant"].BooleanValue = compliant;
            history.Put();
        }

        [Fact]
        public void ComplianceReportGivesEachMembersLatestStateOfTheDeployedPolicy()
        {
            string name = Guid.NewGuid().ToString("N");
            Assert.Equal("CreateCollection: True", Run("collection \"Devices " + name + "\" 16777220 16777221"));
            Assert.Equal("CreatePolicy: SUCCESS", Run("create POWER_MGMT_POLICY \"Baseline " + name + "\" PeakPower=Enable"));
            Assert.Equal("DeployPolicy: SUCCESS", Run("deploy \"Baseline " + name + "\" \"Devices " + name + "\""));
            BaselineConfigurationItemInfo(name, out string modelName, out string ciName);
            ClientReports(modelName, 16777220, new DateTime(2026, 12, 10, 8, 0, 0), false);
            ClientReports(modelName, 16777220, new DateTime(2026, 12, 11, 8, 0, 0), true);
            ClientReports(modelName, 16777221, new DateTime(2026, 12, 11, 9, 0, 0), false);

            string report = Run("compliance POWER_MGMT_POLICY \"Devices " + name + "\"");
            Assert.Contains("16777220 | PC-0001 | Notebook 14 G1 | Example CPU 8 cores 2.4 GHz | SN0001 | Windows 11 Enterprise 10.0.22631 | 16384 MB: compliant since 2026-12-11 08:00 (" + ciName + ")", report);
            Assert.Contains("16777221 | PC-0002 | Notebook 14 G1 | Example CPU 8 cores 2.4 GHz | SN0002 | Windows 11 Enterprise 10.0.22631 | 16384 MB: not compliant since 2026-12-11 09:00", report);
            Assert.Equal("GetCompliantDevicesList: 1 devices\n  16777220 | PC-0001 | Notebook 14 G1 | Example CPU 8 cores 2.4 GHz | SN0001 | Windows 11 Enterprise 10.0.22631 | 16384 MB"
                + "\nComputePlatformDistribution:\n  Notebook 14 G1 100%", Run("compliant POWER_MGMT_POLICY \"Devices " + name + "\""));
        }

        private static void BaselineConfigurationItemInfo(string name, out string modelName, out string ciName)
        {
            Microsoft.ConfigurationManagement.DesiredConfigurationManagement.BaselineConfigurationItem baseline = null;
            foreach (var item in Core.GetAllConfigurationBaselines())
            {
                if (item.Name == "Baseline " + name)
                {
                    baseline = item;
                }
            }
            ConfigurationItemInfo info = Core.GetSpecificConfigurationItemFromBaseline(FeatureType.POWER_MGMT_POLICY, baseline);
            modelName = info.configurationItem.ModelName;
            ciName = info.configurationItem.Name;
        }

        [Fact]
        public void ReportsWithoutAPolicyOrOverAnUnknownCollection()
        {
            Assert.Equal("GetComplianceInformationList: 2 devices"
                + "\n  16777220 | PC-0001 | Notebook 14 G1 | Example CPU 8 cores 2.4 GHz | SN0001 | Windows 11 Enterprise 10.0.22631 | 16384 MB: no policy"
                + "\n  16777221 | PC-0002 | Notebook 14 G1 | Example CPU 8 cores 2.4 GHz | SN0002 | Windows 11 Enterprise 10.0.22631 | 16384 MB: no policy",
                Run("compliance NoPolicyReport \"Pilot Devices\""));
            Assert.StartsWith("GetCompliantDevicesList: 2 devices", Run("compliant NoPolicyReport \"Pilot Devices\""));
            Assert.Equal("GetComplianceInformationList: 0 devices", Run("compliance SURE_CLICK_POLICY \"No Such Devices\""));
            Assert.Equal("GetCompliantDevicesList: none", Run("compliant SURE_CLICK_POLICY \"No Such Devices\""));
            Assert.Equal("GenerateHardwareInventoryReport: none", Run("hwreport \"SELECT * FROM SMS_G_System_PC_BIOS WHERE SerialNumber = 'SN0001'\" \"No Such Devices\""));
        }

        [Fact]
        public void BiosReportTellsTheVersionAndWhetherTheSetupPasswordIsSet()
        {
            Assert.Equal("GetBiosVersion: T70 Ver. 01.10.00\nIsBiosPasswordSet: Set", Run("bios 16777220"));
            Assert.Equal("GetBiosVersion: T70 Ver. 01.09.02\nIsBiosPasswordSet: NotSet", Run("bios 16777221"));
            Assert.Equal("GetBiosVersion: S22 Ver. 02.03.00\nIsBiosPasswordSet: Unknown", Run("bios 16777222"));
        }

        [Fact]
        public void HardwareInventoryReportReadsTheClassesAndMatchesMembersByQuery()
        {
            Assert.Contains("PC BIOS", Run("hwclasses"));
            Assert.Equal("GetHardwareInventoryProperties: SerialNumber (String), SMBIOSBIOSVersion (String)", Run("hwclasses \"PC BIOS\""));
            Assert.Equal("GetSingleHardwareInventoryPropertyValuesForClass: PC BIOS.SerialNumber=SN0002, PC BIOS.SMBIOSBIOSVersion=T70 Ver. 01.09.02"
                + "\nGetAllHardwareInventoryPropertyValuesForClass:\n  PC BIOS.SerialNumber=SN0002, PC BIOS.SMBIOSBIOSVersion=T70 Ver. 01.09.02", Run("hwvalues \"PC BIOS\" 16777221"));
            // A device without inventory rows shows no values, not the previous device's
            Assert.Equal("GetSingleHardwareInventoryPropertyValuesForClass: PC BIOS.SerialNumber=, PC BIOS.SMBIOSBIOSVersion=\nGetAllHardwareInventoryPropertyValuesForClass:", Run("hwvalues \"PC BIOS\" 16777299"));
            Assert.EndsWith("Physical Memory.Capacity=32768", Run("hwvalues \"Physical Memory\" 16777222"));
            Assert.Equal("GetHardwareInventoryPropertyValue: S22 Ver. 02.03.00", Run("hwvalue SMS_G_System_PC_BIOS SMBIOSBIOSVersion 16777222"));
            // The sanitization class comes from the embedded MOF that Initialise imports
            Assert.Contains("HPEC.Sanitization_Invoked_By_User_Name=alice, ", Run("hwvalues HPEC 16777221"));
            Assert.EndsWith("\nGetAllHardwareInventoryPropertyValuesForClass:", Run("hwvalues HPEC 16777220"));
            string report = Run("hwreport \"SELECT * FROM SMS_G_System_PC_BIOS WHERE SMBIOSBIOSVersion LIKE 'T70%'\" \"All Systems\"");
            Assert.StartsWith("GenerateHardwareInventoryReport: 2 devices\n  16777220 | PC-0001", report);
            Assert.Contains("\n  16777221 | PC-0002", report);
            // Comparisons select the members by their values
            Assert.StartsWith("GenerateHardwareInventoryReport: 3 devices", Run("hwreport \"SELECT * FROM SMS_G_System_PHYSICAL_MEMORY WHERE Capacity >= 16384\" \"All Systems\""));
            report = Run("hwreport \"SELECT * FROM SMS_G_System_PHYSICAL_MEMORY WHERE Capacity < 32768\" \"All Systems\"");
            Assert.StartsWith("GenerateHardwareInventoryReport: 2 devices", report);
            Assert.DoesNotContain("16777222", report);
        }

        [Fact]
        public void PlatformsAndCollectionsFromListedDevices()
        {
            string name = "Devices " + Guid.NewGuid().ToString("N");
            Assert.Equal("CreateCollection: True", Run("collection \"" + name + "\" 16777221 16777222"));
            Assert.Equal("CreateCollection: False", Run("collection \"" + name + "\" 16777220"));
            Assert.Equal("GetPlatforms: Notebook 14 G1, Desktop Mini G2\nGetComputerProductsFromDeviceCollection: Notebook 14 G1 (8A1B), Desktop Mini G2 (8C2D)",
                Run("platforms \"" + name + "\""));
        }

        [Fact]
        public void ListExpressionJoinsAndBeforeOrAndGroupsInParentheses()
        {
            List<int> a = new List<int> { 1, 2, 3 }, b = new List<int> { 2, 3, 4 }, c = new List<int> { 5 };
            ListExpression<int> plain = new ListExpression<int>();
            plain.Add(a);
            plain.Add(LogicalOperator.Or);
            plain.Add(c);
            plain.Add(LogicalOperator.And);
            plain.Add(b);
            Assert.Equal(new[] { 1, 2, 3 }, plain.Evaluate2());

            ListExpression<int> grouped = new ListExpression<int>();
            grouped.Add(ConditionSelectionGroup.Start);
            grouped.Add(a);
            grouped.Add(LogicalOperator.Or);
            grouped.Add(c);
            grouped.Add(ConditionSelectionGroup.End);
            grouped.Add(LogicalOperator.And);
            grouped.Add(b);
            Assert.Equal(new[] { 2, 3 }, grouped.Evaluate2());
        }

        private const string NotebookBios = "\"Pilot Devices\" \"Notebook 14 G1\" Contain BIOS";
        private const string MiniNotBios = "\"All Systems\" \"Desktop Mini G2\" NotContain BIOS";
        private const string SecurityUpdate = "\n  Security Bulletin | 2 | 2026-11-02 | BIOS Security Update | sp1001";
        private const string Docking = "\n  Customer Advisory | 1 | 2026-09-20 | BIOS update improves docking | sp1003";
        private const string Network = "\n  Customer Advisory | 1 | 2026-08-05 | Network adapter firmware update | sp2002";

        /// <summary>Runs the action with the advisory data (Data/Reports) served on 127.0.0.1 and the console in English, the advisories' language.
        /// The bulletin helper is made once a process and keeps the address it was first given, so one test runs all bulletin reports.</summary>
        private static void WithDataServer(Action action)
        {
            CultureInfo culture = CultureInfo.CurrentCulture, threadCulture = CultureInfo.DefaultThreadCurrentCulture;
            using (FolderServer server = new FolderServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Reports")))
            {
                string address = server.Url;
                try
                {
                    CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                    Assert.Equal("ServerUrl: " + address, Run("bulletin server " + address));
                    action();
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                    CultureInfo.DefaultThreadCurrentCulture = threadCulture;
                }
            }
        }

        [Fact]
        public void BulletinReportJoinsCriteriaByAndAndOrThenSavesLoadsAndExports()
        {
            WithDataServer(() =>
            {
                Assert.Equal("Bulletins on Notebook 14 G1 (8A1B) Contains \"BIOS\"\nAnd Bulletins on Desktop Mini G2 (8C2D) Contains \"Security\"\nGenerate: 1 bulletins" + SecurityUpdate,
                    Run("bulletin generate " + NotebookBios + " and \"All Systems\" \"Desktop Mini G2\" Contain Security"));
                string or = "Bulletins on Notebook 14 G1 (8A1B) Contains \"BIOS\"\nOr Bulletins on Desktop Mini G2 (8C2D) Does not contain \"BIOS\"\nGenerate: 3 bulletins" + SecurityUpdate + Docking + Network;
                Assert.Equal(or, Run("bulletin generate " + NotebookBios + " or " + MiniNotBios));

                string name = "Bulletins " + Guid.NewGuid().ToString("N");
                string csv = Path.GetTempFileName();
                try
                {
                    Assert.Equal("Save: True", Run("bulletin save \"" + name + "\""));
                    Assert.Equal("Export: True", Run("bulletin export \"" + csv + "\""));
                    Assert.Equal(new[] { "Type, Number of Products, Last Update, Title, Softpaqs",
                        "Security Bulletin,2,\"Monday, 02 November 2026\",\"BIOS Security Update\",sp1001",
                        "Customer Advisory,1,\"Sunday, 20 September 2026\",\"BIOS update improves docking\",sp1003",
                        "Customer Advisory,1,\"Wednesday, 05 August 2026\",\"Network adapter firmware update\",sp2002" }, File.ReadAllLines(csv));
                    Run("bulletin generate " + MiniNotBios);
                    Assert.Equal("Load: True\n" + or, Run("bulletin load \"" + name + "\""));
                    // A name is a file in the report folder, never a path
                    Assert.Equal("Load: False", Run("bulletin load \"../Reports/" + name + "\""));
                    Assert.Equal("Save: False", Run("bulletin save \"../" + name + "\""));
                }
                finally
                {
                    File.Delete(csv);
                    File.Delete(Path.Combine(ReportIOUtils.GetReportFolderPath(), name + ".hwreport"));
                }
                Assert.Equal("Load: False", Run("bulletin load \"" + name + "\""));
                Assert.Equal("IsValid: False", Run("bulletin generate \"No Such Devices\" \"Notebook 14 G1\" Contain BIOS"));

                // Equal and NotEqual compare the whole title ignoring case; no text takes every advisory
                Assert.EndsWith("Generate: 1 bulletins" + SecurityUpdate, Run("bulletin generate \"Pilot Devices\" \"Notebook 14 G1\" Equal \"bios security update\""));
                Assert.EndsWith("Generate: 2 bulletins" + SecurityUpdate + Docking,
                    Run("bulletin generate \"Pilot Devices\" \"Notebook 14 G1\" NotEqual \"battery may not charge\""));
                Assert.EndsWith("Generate: 3 bulletins" + SecurityUpdate + "\n  Customer Advisory | 1 | 2026-10-15 | Battery may not charge | sp1002" + Docking,
                    Run("bulletin generate \"Pilot Devices\" \"Notebook 14 G1\" Equal \"\""));
            });
        }
    }
}
