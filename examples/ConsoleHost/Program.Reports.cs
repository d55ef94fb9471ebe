// ConsoleHost commands for compliance, inventory and bulletin reports: each calls ReportUtils (after
// ReportUtils.Initialise with the site connection, once) as the console's report node does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Examples;
using IXVEVO.Server.LANRAVAN.Report;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string ReportsUsage =
            "  compliance <report> <collection>              each member's compliance with the report's policy (report = ReportType name)\n" +
            "  compliant <report> <collection>               the compliant members and their platform distribution (NoPolicyReport: all)\n" +
            "  bios <deviceId>                               BIOS version and setup password state\n" +
            "  hwclasses [class]                             hardware inventory classes, or one class's properties\n" +
            "  hwvalues <class> <deviceId>                   a device's values of the class's properties (first row, all rows)\n" +
            "  hwvalue <inventory class> <property> <deviceId>  one value of a device's inventory row (e.g. SMS_G_System_PC_BIOS)\n" +
            "  hwreport <wql> <collection>                   the members the inventory query matches\n" +
            "  platforms <collection>                        the members' models and baseboard products\n" +
            "  collection <name> <deviceId> ...              create a device collection of the devices\n" +
            "  bulletin server <url>                         the advisory data server's address\n" +
            "  bulletin generate [(] <collection> <model> <condition> <text> [)] [and|or ...]\n" +
            "                                                the advisories for the platforms whose titles meet the criteria\n" +
            "  bulletin save|load <name>                     save the bulletin report, or load a saved one and generate it\n" +
            "  bulletin export <file>                        the generated bulletin report as CSV\n" +
            "  bulletinpage                                  open the bulletin report page (where WPF runs)\n";

        private static bool reportsInitialised;

        private static readonly BulletinReport bulletinReport = new BulletinReport();

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunReports(LANRAVANCore core, List<string> words)
        {
            string command = words[0].ToLowerInvariant();
            if (!new[] { "compliance", "compliant", "bios", "hwclasses", "hwvalue", "hwvalues", "hwreport", "platforms", "collection", "bulletin", "bulletinpage" }.Contains(command))
            {
                return null;
            }
            if (!reportsInitialised)
            {
                ReportUtils.Initialise(core.lanravanSCCM.GetConnectionObject());
                reportsInitialised = true;
            }
            StringBuilder text = new StringBuilder();
            switch (command)
            {
                case "compliance":
                    List<DeviceComplianceInformation> compliance = ReportUtils.GetComplianceInformationList(words[2], Report(words[1]));
                    text.Append("GetComplianceInformationList: " + compliance.Count + " devices");
                    foreach (DeviceComplianceInformation device in compliance)
                    {
                        text.Append("\n  " + Device(device.DeviceInfo) + ": " + (device.ComplianceStatus == null ? "no policy"
                            : (device.ComplianceStatus.Status ? "compliant" : "not compliant") + (device.ComplianceStatus.CI_ModelName == null ? ""
                            : " since " + device.ComplianceStatus.ComplianceStartTime.ToString("yyyy-MM-dd HH:mm") + " (" + ReportUtils.GetCINameFromModelName(device.ComplianceStatus.CI_ModelName) + ")")));
                    }
                    return text.ToString();
                case "compliant":
                    List<DeviceInformation> devices = ReportUtils.GetCompliantDevicesList(words[2], Report(words[1]));
                    if (devices == null)
                    {
                        return "GetCompliantDevicesList: none";
                    }
                    text.Append("GetCompliantDevicesList: " + devices.Count + " devices");
                    foreach (DeviceInformation device in devices)
                    {
                        text.Append("\n  " + Device(device));
                    }
                    text.Append("\nComputePlatformDistribution:");
                    foreach (KeyValuePair<string, int> share in ReportUtils.ComputePlatformDistribution(devices))
                    {
                        text.Append("\n  " + share.Key + " " + share.Value + "%");
                    }
                    return text.ToString();
                case "bios":
                    return "GetBiosVersion: " + ReportUtils.GetBiosVersion(words[1]) + "\nIsBiosPasswordSet: " + ReportUtils.IsBiosPasswordSet(words[1]);
                case "hwclasses":
                    return words.Count < 2 ? "GetHardwareInventoryClasses: " + string.Join(", ", ReportUtils.GetHardwareInventoryClasses())
                        : "GetHardwareInventoryProperties: " + string.Join(", ", ReportUtils.GetHardwareInventoryProperties(words[1]).Select(p => p.Name + " (" + p.DataType + ")"));
                case "hwvalue":
                    return "GetHardwareInventoryPropertyValue: " + ReportUtils.GetHardwareInventoryPropertyValue(words[1], words[2], words[3]);
                case "hwvalues":
                    text.Append("GetSingleHardwareInventoryPropertyValuesForClass: " + string.Join(", ",
                        ReportUtils.GetSingleHardwareInventoryPropertyValuesForClass(words[1], words[2]).Select(p => p.Key + "=" + p.Value.Value)));
                    text.Append("\nGetAllHardwareInventoryPropertyValuesForClass:");
                    foreach (Dictionary<string, HardwareInventoryProperty> row in ReportUtils.GetAllHardwareInventoryPropertyValuesForClass(new HardwareInventoryConditionStatement { ClassName = words[1] }, words[2]))
                    {
                        text.Append("\n  " + string.Join(", ", row.Select(p => p.Key + "=" + p.Value.Value)));
                    }
                    return text.ToString();
                case "hwreport":
                    List<DeviceInformation> matched = ReportUtils.GenerateHardwareInventoryReport(words[1], words[2]);
                    return "GenerateHardwareInventoryReport: " + (matched == null ? "none" : matched.Count + " devices" + string.Concat(matched.Select(d => "\n  " + Device(d))));
                case "platforms":
                    return "GetPlatforms: " + string.Join(", ", ReportUtils.GetPlatforms(words[1])) + "\nGetComputerProductsFromDeviceCollection: "
                        + string.Join(", ", ReportUtils.GetComputerProductsFromDeviceCollection(words[1]));
                case "collection":
                    return "CreateCollection: " + ReportUtils.CreateCollection(words.Skip(2).ToList(), words[1]);
                case "bulletinpage":
                    return Words.OnStaThread(() =>
                    {
                        ShowBulletinReportPage();
                        return "BulletinReportPage: closed";
                    }, "BulletinReportPage: ");
            }
            switch (words[1].ToLowerInvariant())
            {
                case "server":
                    IXVEVO.ManageabilityData.Client.Instance.ServerUrl = words[2];
                    return "ServerUrl: " + words[2];
                case "generate":
                    bulletinReport.CriteriaList = BulletinCriteria(words.Skip(2).ToList());
                    return GenerateBulletinReport();
                case "save":
                    return "Save: " + bulletinReport.Save(words[2]);
                case "load":
                    // As the page runs a saved report: load its criteria, then generate it
                    bool loaded = bulletinReport.Load(words[2]);
                    bulletinReport.CollectionName = "";
                    return "Load: " + loaded + (loaded ? "\n" + GenerateBulletinReport() : "");
                default:
                    return "Export: " + bulletinReport.Export(words[2]);
            }
        }

        /// <summary>The criteria as the page's editor holds them: [and|or] [(] collection, the collection's platform of that model, condition, text [)].</summary>
        private static List<IReportConditionStatement> BulletinCriteria(List<string> words)
        {
            List<IReportConditionStatement> criteria = new List<IReportConditionStatement>();
            for (int i = 0; i < words.Count;)
            {
                LogicalOperator logicalOperator = criteria.Count == 0 ? LogicalOperator.And : (LogicalOperator)Enum.Parse(typeof(LogicalOperator), words[i++], true);
                ConditionSelectionGroup group = words[i] == "(" ? ConditionSelectionGroup.Start : ConditionSelectionGroup.None;
                i += group == ConditionSelectionGroup.Start ? 1 : 0;
                string collection = words[i], model = words[i + 1];
                ComputerProduct platform = ReportUtils.GetComputerProductsFromDeviceCollection(collection).FirstOrDefault(p => p.ModelName == model);
                criteria.Add(new BulletinConditionStatement(group, logicalOperator, collection, platform,
                    (BulletinCondition)Enum.Parse(typeof(BulletinCondition), words[i + 2], true), words[i + 3]));
                i += 4;
                if (i < words.Count && words[i] == ")")
                {
                    ((BulletinConditionStatement)criteria[criteria.Count - 1]).SelectionGroup = ConditionSelectionGroup.End;
                    i++;
                }
            }
            return criteria;
        }

        /// <summary>As the page's Generate Report button: check the criteria, generate, show the rows.</summary>
        private static string GenerateBulletinReport()
        {
            if (!bulletinReport.IsValid)
            {
                return "IsValid: False";
            }
            BulletinReportResult result = bulletinReport.Generate() as BulletinReportResult;
            return bulletinReport.QueryString + "\nGenerate: " + result.Data.Count + " bulletins" + string.Concat(result.Data.Select(b =>
                "\n  " + string.Join(" | ", b.Types, b.ProductCount, b.LastUpdateTime.ToString("yyyy-MM-dd"), b.Title, b.Softpaqs)));
        }

        /// <summary>The bulletin report page in its window; it names WPF types, so it opens only where WPF runs.</summary>
        private static void ShowBulletinReportPage()
        {
            new Window { Title = "Bulletin report", Width = 1024, Height = 720, Content = new BulletinReportPage() }.ShowDialog();
        }

        private static ReportType Report(string name)
        {
            return (ReportType)Enum.Parse(typeof(ReportType), name, true);
        }

        private static string Device(DeviceInformation device)
        {
            return string.Join(" | ", device.DeviceId, device.DeviceName, device.Model, device.Processor, device.SerialNumber,
                device.OSName + " " + device.OSVersion, device.PhysicalMemorySize + " MB");
        }
    }
}
