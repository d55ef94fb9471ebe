// ConsoleHost commands for applications, packages and task sequences: the calls that the console's
// application and recipe pages make into the SDK (LANRAVANCore, LANRAVANAppManagement, LANRAVANTaskSequence
// and its step and condition classes).
using System.Collections.Generic;
using System.Text;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ManagementProvider;

#pragma warning disable 618 // the console still calls the SDK's members that are marked obsolete

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string ApplicationsUsage =
            "  app <script|msi|exe> <title> <description> <file> [destination]  create an application whose deployment type installs the file\n" +
            "  appdistribute <title> [dp ...]                distribute the application (to every distribution point when none is named)\n" +
            "  appdeploy <title> <collection>                deploy the application to the collection\n" +
            "  package <name> <description> <folder> <program> <command line>  create a package of the folder with a program\n" +
            "  pkgdistribute <packageID> [dp]                distribute the package (to every distribution point when none is named)\n" +
            "  pkgdeploy <program> <collection>              advertise the package's program to the collection\n" +
            "  packages                                      the site's packages\n" +
            "  ts <name> <description> <step> ...            create a task sequence and its package (distributed to the site's points); steps:\n" +
            "     cmd <name> <command line> | var <name> <variable> <value> | restart <name> <message> | group <name> <count of next steps>\n" +
            "     | bios <name> <BIOS password> <count> <setting> <value> ... (a BIOS configuration step)\n" +
            "     before a step: if <variable> <operator> <value> (its condition; more than one: all of them), in <folder> (a cmd step's package)\n" +
            "  tsadvertise <packageID> <collection> <name>   advertise the task sequence to the collection\n" +
            "  tsdistribute <packageID> [dp ...]             distribute the packages its steps use (to every distribution point when none is named)\n" +
            "  tasksequences                                 the task sequence packages and their steps\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunApplications(LANRAVANCore core, List<string> words)
        {
            ConnectionManagerBase connection = core.lanravanSCCM.GetConnectionObject();
            StringBuilder result = new StringBuilder();
            switch (words[0].ToLowerInvariant())
            {
                case "app":
                    string kind = words[1].ToLowerInvariant();
                    return "Create" + (kind == "msi" ? "MsiApplicationandDeploymentType: " + core.CreateMsiApplicationandDeploymentType(words[2], words[3], words[4])
                                     : kind == "exe" ? "ExeAndDeploymentType: " + core.CreateExeAndDeploymentType(words[2], words[3], words[4], words.Count > 5 ? words[5] : null)
                                     : "ApplicationAndDeploymentType: " + core.CreateApplicationAndDeploymentType(words[2], words[3], words[4]));
                case "appdistribute":
                    foreach (string point in Points(core, words, 2))
                    {
                        result.Append("DistributeApplication " + point + ": " + core.DistributeApplication(words[1], point) + "\n");
                    }
                    return result.ToString().TrimEnd();
                case "appdeploy":
                    return "DeployApplication: " + core.DeployApplication(words[1], words[2]);
                case "package":
                    LANRAVANAppManagement packages = new LANRAVANAppManagement(connection);
                    IResultObject package = packages.CreatePackage(words[1], words[2], words[3]);
                    if (package == null)
                    {
                        return "CreatePackage: null";
                    }
                    IResultObject program = packages.CreateProgram(package["PackageID"].StringValue, words[4], words[2], words[5]);
                    return "CreatePackage: " + package["PackageID"].StringValue + "\nCreateProgram: " + (program == null ? "null" : program["ProgramName"].StringValue);
                case "pkgdistribute":
                    return words.Count > 2 ? "DistributePackageToSelectedPoint: " + new LANRAVANAppManagement(connection).DistributePackageToSelectedPoint(words[2], words[1])
                                           : "DistributePackage: " + new LANRAVANAppManagement(connection).DistributePackage(core.lanravanSCCM.GetSiteServerCode(), words[1]);
                case "pkgdeploy":
                    return "DeployPackage: " + new LANRAVANAppManagement(connection).DeployPackage(words[2], words[1], null);
                case "packages":
                    result.Append("GetAllPackages:");
                    foreach (IResultObject item in new LANRAVANAppManagement(connection).GetAllPackages())
                    {
                        result.Append("\n  " + item["PackageID"].StringValue + " " + item["Name"].StringValue + " <" + item["PkgSourcePath"].StringValue + ">");
                    }
                    return result.ToString();
                case "ts":
                    LANRAVANTaskSequence taskSequence = new LANRAVANTaskSequence(connection);
                    IResultObject sequence = taskSequence.CreateTaskSequence();
                    int next = 3;
                    List<IResultObject> steps = Steps(connection, taskSequence, words, ref next, int.MaxValue);
                    if (steps == null)
                    {
                        return "CreatePackage: null";
                    }
                    sequence.SetArrayItems("Steps", steps);
                    string packageID = taskSequence.CreateTaskSequencePackage(words[1], words[2], "TS", sequence);
                    return "CreateTaskSequencePackage: " + packageID + (packageID == null ? ""
                        : "\nDistributePackage: " + new LANRAVANAppManagement(connection).DistributePackage(core.lanravanSCCM.GetSiteServerCode(), packageID));
                case "tsadvertise":
                    return "CreateSWDAdvertisement: " + new LANRAVANTaskSequence(connection).CreateSWDAdvertisement(words[2], words[1], words[3], "Task Sequence", 0, "*");
                case "tsdistribute":
                    foreach (string point in Points(core, words, 2))
                    {
                        result.Append("DistributeTaskSequencePackage " + point + ": " + new LANRAVANTaskSequence(connection).DistributeTaskSequencePackage(point, words[1]) + "\n");
                    }
                    return result.ToString().TrimEnd();
                case "tasksequences":
                    result.Append("GetAllTaskSequencePackages:");
                    foreach (IResultObject item in new LANRAVANTaskSequenceHelper(core).GetAllTaskSequencePackages())
                    {
                        result.Append("\n  " + item["PackageID"].StringValue + " " + item["Name"].StringValue);
                        Describe(item["Sequence"].ObjectValue as IResultObject, "    ", result);
                    }
                    return result.ToString();
                default:
                    return null;
            }
        }

        /// <summary>The distribution points named from words[first] on, or else all the site's points, as the recipe page lists them.</summary>
        private static List<string> Points(LANRAVANCore core, List<string> words, int first)
        {
            List<string> points = words.GetRange(first, words.Count - first);
            if (points.Count == 0)
            {
                foreach (IResultObject point in core.GetAllDistributionPoints())
                {
                    points.Add(point["Name"].StringValue);
                }
            }
            return points;
        }

        /// <summary>
        /// The steps from words[next] on (count of them at most), each made as the recipe page makes it; null when a
        /// cmd step's package can't be made (CreatePackage returns null).
        /// </summary>
        private static List<IResultObject> Steps(ConnectionManagerBase connection, LANRAVANTaskSequence taskSequence, List<string> words, ref int next, int count)
        {
            List<IResultObject> steps = new List<IResultObject>();
            TaskSequenceCondition conditions = null;
            IResultObject condition = null;
            string folder = null;
            while (next < words.Count && steps.Count < count)
            {
                string name = words[next + 1];
                switch (words[next].ToLowerInvariant())
                {
                    case "if":
                        conditions = conditions ?? new TaskSequenceCondition(connection);
                        conditions.AddExpression(taskSequence.CreateTaskSequenceVariableCondition(new TaskSequenceVariable(connection, name, words[next + 3], words[next + 2])));
                        conditions.GetConditions();
                        condition = conditions.SetConditions();
                        next += 4;
                        continue;
                    case "in":
                        folder = name;
                        next += 2;
                        continue;
                    case "cmd":
                        RunCommandLineAction command = new RunCommandLineAction(connection, name, name, words[next + 2]) { Conditions = condition };
                        if (folder != null)
                        {
                            IResultObject package = new LANRAVANAppManagement(connection).CreatePackage(name, name, folder);
                            if (package == null)
                            {
                                return null;
                            }
                            command.PackageID = package["PackageID"].StringValue;
                        }
                        steps.Add(taskSequence.CreateRunCommandLineStep(command));
                        next += 3;
                        break;
                    case "var":
                        steps.Add(taskSequence.SetTaskSequenceVariableStep(new SetTaskSequenceVariable(connection, name, name, words[next + 2], words[next + 3]) { Conditions = condition }));
                        next += 4;
                        break;
                    case "restart":
                        steps.Add(taskSequence.CreateRestartComputerStep(new RestartComputerAction(connection, name, name, words[next + 2]) { Conditions = condition }));
                        next += 3;
                        break;
                    case "bios":
                        string password = words[next + 2];
                        Dictionary<string, string> settings = new Dictionary<string, string>();
                        for (int i = int.Parse(words[next + 3]); i > 0; i--, next += 2)
                        {
                            settings[words[next + 4]] = words[next + 5];
                        }
                        steps.Add(new BIOSConfigUtilityAction(name, name, password, settings, condition).CreateBIOSConfigUtilityStep());
                        next += 4;
                        break;
                    case "group":
                        int size = int.Parse(words[next + 2]);
                        next += 3;
                        List<IResultObject> members = Steps(connection, taskSequence, words, ref next, size);
                        if (members == null)
                        {
                            return null;
                        }
                        steps.Add(new TaskSequenceGroup(connection, name, name, members) { Conditions = condition }.CreateGroupStep());
                        break;
                    default:
                        throw new System.ArgumentException("Unknown step " + words[next]);
                }
                conditions = null;
                condition = null;
                folder = null;
            }
            return steps;
        }

        /// <summary>A task sequence's steps as the site keeps them, in order, each with its condition.</summary>
        private static void Describe(IResultObject sequence, string indent, StringBuilder text)
        {
            foreach (IResultObject step in sequence == null ? new List<IResultObject>() : sequence.GetArrayItems("Steps"))
            {
                text.Append("\n" + indent + step["Name"].StringValue + ": " + step["CommandLine"].StringValue + step["VariableName"].StringValue
                    + (step["VariableValue"].StringValue == null ? "" : "=" + step["VariableValue"].StringValue) + step["Message"].StringValue
                    + (string.IsNullOrEmpty(step["PackageID"].StringValue) ? "" : " (package " + step["PackageID"].StringValue + ")"));
                foreach (IResultObject expression in (step["Condition"].ObjectValue as IResultObject)?.GetArrayItems("Operands") ?? new List<IResultObject>())
                {
                    text.Append(" if " + expression["Variable"].StringValue + " " + expression["Operator"].StringValue + " " + expression["Value"].StringValue);
                }
                Describe(step, indent + "  ", text);
            }
        }
    }
}
