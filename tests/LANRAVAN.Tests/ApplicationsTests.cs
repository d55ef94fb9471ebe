using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    /// <summary>Applications, packages and task sequences, made as ConsoleHost makes them, read back from the site stand-in.</summary>
    public class ApplicationsTests
    {
        private static readonly LANRAVANCore Core = SiteConnection.Connect();

        private static string Run(string line)
        {
            return ConsoleHost.Program.Run(Core, ConsoleHost.Program.Split(line));
        }

        private static List<IResultObject> Rows(string query)
        {
            return Core.lanravanSCCM.RunQuery(query).Cast<IResultObject>().ToList();
        }

        /// <summary>A new folder holding one file of that name with content no other folder has; returns the file's path.</summary>
        private static string NewFile(string name)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ApplicationsTests", Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, name), "rem " + folder);
            return Path.Combine(folder, name);
        }

        private static string NewName()
        {
            return "App " + Guid.NewGuid().ToString("N");
        }

        private static string NewApplication()
        {
            string title = NewName();
            Assert.Equal("CreateApplicationAndDeploymentType: 0", Run("app script \"" + title + "\" Hello \"" + NewFile("install.ps1") + "\""));
            return title;
        }

        private static string NewPackage(string folder, string program)
        {
            string created = Run("package \"" + NewName() + "\" Tools \"" + folder + "\" \"" + program + "\" \"run.cmd /quiet\"");
            Assert.EndsWith("\nCreateProgram: " + program, created);
            return created.Split('\n')[0].Substring("CreatePackage: ".Length);
        }

        private static List<string> DistributedTo(string packageID)
        {
            return Rows("select * from SMS_DistributionPoint where PackageID = '" + packageID + "'").Select(r => r["ServerNALPath"].StringValue).ToList();
        }

        private static readonly List<string> AllPoints = new[] { "localhost", "dp02.lab.example" }
            .Select(p => "[\"Display=\\\\" + p + "\\\"]MSWNET:[\"SMS_SITE=LAB\"]\\\\" + p + "\\").ToList();

        [Theory]
        [InlineData("script", "install.ps1", "", "powershell.exe -ExecutionPolicy Bypass -file \".\\install.ps1\"")]
        [InlineData("msi", "hello.msi", "", "msiexec.exe /i \"hello.msi\" /qn")]
        [InlineData("exe", "setup.exe", " \"C:\\Program Files\\Hello\"", "\"setup.exe\" \"C:\\Program Files\\Hello\"")]
        public void AnApplicationIsSavedWithTheDeploymentTypeThatInstallsTheFileFromItsFolder(string kind, string file, string destination, string commandLine)
        {
            string title = NewName();
            string path = NewFile(file);
            Assert.EndsWith(": 0", Run("app " + kind + " \"" + title + "\" Hello \"" + path + "\"" + destination));

            IResultObject saved = Rows("select * from SMS_Application where LocalizedDisplayName = '" + title + "'").Single();
            DeploymentType deploymentType = ((Application)saved["Application"].ObjectValue).DeploymentTypes.Single();
            Assert.Equal(commandLine, deploymentType.Installer.InstallCommandLine);
            Assert.Equal(Path.GetDirectoryName(path), deploymentType.Installer.Contents.Single().Location);
        }

        [Fact]
        public void AnApplicationIsSavedThroughItsOwnCoresConnectionWhenAnotherCoreHasClosedItsOwn()
        {
            WqlConnectionManager other = new WqlConnectionManager();
            other.Connect("localhost");
            LANRAVANCore.GetInstance(other);
            other.Close();
            NewApplication();
        }

        [Fact]
        public void DistributeApplicationSendsItsContentToEachDistributionPoint()
        {
            string title = NewApplication();
            Assert.Equal("DistributeApplication localhost: 0\nDistributeApplication dp02.lab.example: 0", Run("appdistribute \"" + title + "\""));
            string modelName = Rows("select * from SMS_Application where LocalizedDisplayName = '" + title + "'")[0]["ModelName"].StringValue;
            Assert.Equal(AllPoints, DistributedTo(Rows("select * from SMS_ObjectContentInfo where ObjectID = '" + modelName + "'")[0]["PackageID"].StringValue));
        }

        [Fact]
        public void DeployApplicationAssignsItToTheCollection()
        {
            string title = NewApplication();
            Assert.Equal("DeployApplication: 0", Run("appdeploy \"" + title + "\" \"Pilot Devices\""));
            IResultObject assignment = Rows("select * from SMS_ApplicationAssignment where ApplicationName = '" + title + "'").Single();
            Assert.Equal("LAB00010", assignment["TargetCollectionID"].StringValue);
            Assert.Equal(Rows("select * from SMS_Application where LocalizedDisplayName = '" + title + "'")[0]["CI_UniqueID"].StringValue, assignment["AssignedCI_UniqueID"].StringValue);
        }

        [Fact]
        public void APackageIsMadeOfItsFolderWithItsProgramAndReusedForTheSameContent()
        {
            string folder = Path.GetDirectoryName(NewFile("run.cmd"));
            string packageID = NewPackage(folder, "Install");
            Assert.Contains("\n  " + packageID + " ", Run("packages"));
            Assert.Equal(folder, Rows("select * from SMS_Package where PackageID = '" + packageID + "'").Single()["PkgSourcePath"].StringValue);
            Assert.Equal("run.cmd /quiet", Rows("select * from SMS_Program where PackageID = '" + packageID + "'").Single()["CommandLine"].StringValue);

            Assert.Equal(packageID, NewPackage(folder, "Repair"));
            Assert.Equal(2, Rows("select * from SMS_Program where PackageID = '" + packageID + "'").Count);
        }

        [Fact]
        public void DistributePackageSendsItToEveryPointOrTheNamedOne()
        {
            string everywhere = NewPackage(Path.GetDirectoryName(NewFile("run.cmd")), "Install");
            string one = NewPackage(Path.GetDirectoryName(NewFile("run.cmd")), "Install");
            Assert.Equal("DistributePackage: 0", Run("pkgdistribute " + everywhere));
            Assert.Equal("DistributePackageToSelectedPoint: True", Run("pkgdistribute " + one + " dp02.lab.example"));
            Assert.Equal(AllPoints, DistributedTo(everywhere));
            Assert.Equal(AllPoints.Skip(1), DistributedTo(one));
        }

        [Fact]
        public void DeployPackageAdvertisesTheProgramToTheCollection()
        {
            string program = "Install " + Guid.NewGuid().ToString("N");
            string packageID = NewPackage(Path.GetDirectoryName(NewFile("run.cmd")), program);
            Assert.Equal("DeployPackage: 0", Run("pkgdeploy \"" + program + "\" \"Pilot Devices\""));
            IResultObject advertisement = Rows("select * from SMS_Advertisement where ProgramName = '" + program + "'").Single();
            Assert.Equal(packageID, advertisement["PackageID"].StringValue);
            Assert.Equal("LAB00010", advertisement["CollectionID"].StringValue);
        }

        [Fact]
        public void ATaskSequenceKeepsItsStepsInOrderWithTheConditionOnItsStep()
        {
            string folder = Path.GetDirectoryName(NewFile("tool.cmd"));
            string name = NewName();
            string created = Run("ts \"" + name + "\" Rollout in \"" + folder + "\" cmd \"Run tool\" \"cmd.exe /c tool.cmd\" var \"Set stage\" Stage Pilot "
                + "if Stage equals Pilot restart Restart \"Restarting now\" group Finish 2 cmd Bye \"cmd.exe /c echo bye\" var Done Done 1");
            string packageID = created.Split('\n')[0].Substring("CreateTaskSequencePackage: ".Length);
            string toolPackage = Rows("select * from SMS_Package where PkgSourcePath = '" + folder.Replace("\\", "\\\\") + "'").Single()["PackageID"].StringValue;

            Assert.Equal("CreateTaskSequencePackage: " + packageID + "\nDistributePackage: 0", created);
            Assert.Contains("\n  " + packageID + " " + name + "\n    Run tool: cmd.exe /c tool.cmd (package " + toolPackage + ")\n    Set stage: Stage=Pilot"
                + "\n    Restart: Restarting now if Stage equals Pilot\n    Finish: \n      Bye: cmd.exe /c echo bye\n      Done: Done=1", Run("tasksequences"));
            Assert.Equal(AllPoints, DistributedTo(packageID));
        }

        [Fact]
        public void AStepKeepsItsOwnConnectionSuccessCodesAndDisk()
        {
            WqlConnectionManager other = new WqlConnectionManager();
            other.Connect("localhost");
            RunCommandLineAction command = new RunCommandLineAction(Core.lanravanSCCM.GetConnectionObject(), "Run tool", "Run tool", "cmd.exe /c tool.cmd") { SuccessCodes = "0 1641 3010" };
            new RunCommandLineAction(other, "Other", "Other", "cmd.exe /c other.cmd");
            command.GetCommandLineStep();
            Assert.Same(Core.lanravanSCCM.GetConnectionObject(), command.cmdObject.ConnectionManager);
            Assert.Equal("0 1641 3010", command.cmdObject["SuccessCodes"].StringValue);

            PreProvisionBitlocker bitlocker = new PreProvisionBitlocker(Core.lanravanSCCM.GetConnectionObject(), "Pre-provision", "Pre-provision", 0, "", 1, "", false);
            bitlocker.GetPreProvisionBitlocker();
            Assert.Equal(1, bitlocker.bitObject["DestinationPartition"].IntegerValue);
        }

        [Fact]
        public void ABiosConfigurationStepIsAGroupRunningOneScriptPerSettingFromItsPackage()
        {
            string name = NewName();
            string packageID = Run("ts \"" + name + "\" Rollout if Stage equals Pilot bios \"BIOS settings\" \"\" 2 \"Fast Boot\" Enable \"Wake On LAN\" Disable")
                .Split('\n')[0].Substring("CreateTaskSequencePackage: ".Length);
            IResultObject group = ((IResultObject)Rows("select * from SMS_TaskSequencePackage where PackageID = '" + packageID + "'")[0]["Sequence"].ObjectValue).GetArrayItems("Steps").Single();
            List<IResultObject> steps = group.GetArrayItems("Steps");
            string folder = Rows("select * from SMS_Package where PackageID = '" + steps[0]["PackageID"].StringValue + "'").Single()["PkgSourcePath"].StringValue;

            Assert.Equal("BIOS settings", group["Name"].StringValue);
            Assert.Equal(new[] { "Fast Boot", "Wake On LAN" }, steps.Select(s => s["Name"].StringValue).OrderBy(s => s));
            Assert.All(steps, s => Assert.Equal("Stage", ((IResultObject)s["Condition"].ObjectValue).GetArrayItems("Operands")[0]["Variable"].StringValue));
            Assert.Contains(steps, s => s["CommandLine"].StringValue == "Powershell.exe -ExecutionPolicy Bypass -file \"Fast Boot.ps1\"");
            Assert.Contains("<si:put_value name='Wake On LAN' interpretAs='string' password=''>Disable</si:put_value>", File.ReadAllText(Path.Combine(folder.Replace('\\', '/'), "Wake On LAN.ps1")));
        }

        [Fact]
        public void AnEnableBitLockerStepForTpmAndPinCarriesThePin()
        {
            ConnectionManagerBase connection = Core.lanravanSCCM.GetConnectionObject();
            IXVEVO.Server.LANRAVAN.SDK.EnableBitlocker step = new IXVEVO.Server.LANRAVAN.SDK.EnableBitlocker(connection, "BitLocker", "Enable BitLocker")
                { Mode = IXVEVO.Server.LANRAVAN.SDK.RecoveryPasswordMode.TPMAndPIN, PIN = "135790" };
            Assert.Equal("135790", new IXVEVO.Server.LANRAVAN.SDK.LANRAVANTaskSequence(connection).CreateEnableBitlockerStep(step)["PIN"].StringValue);
            // Left unset, the mode is TPM
            Assert.Equal(IXVEVO.Server.LANRAVAN.SDK.RecoveryPasswordMode.TPM, new IXVEVO.Server.LANRAVAN.SDK.LANRAVANTaskSequence(connection)
                .CreateEnableBitlockerStep(new IXVEVO.Server.LANRAVAN.SDK.EnableBitlocker(connection, "BitLocker", "Enable BitLocker"))["Mode"].StringValue);
        }

        [Fact]
        public void AdvertiseTaskSequenceOffersItToTheCollection()
        {
            string name = NewName();
            string packageID = Run("ts \"" + name + "\" Rollout var Stage Stage Pilot").Split('\n')[0].Substring("CreateTaskSequencePackage: ".Length);
            Assert.Equal("CreateSWDAdvertisement: True", Run("tsadvertise " + packageID + " \"All Systems\" \"" + name + "\""));
            IResultObject advertisement = Rows("select * from SMS_Advertisement where AdvertisementName = '" + name + "'").Single();
            Assert.Equal(packageID, advertisement["PackageID"].StringValue);
            Assert.Equal("SMS00001", advertisement["CollectionID"].StringValue);
        }

        [Fact]
        public void DistributeTaskSequenceSendsThePackagesItsStepsUse()
        {
            string folder = Path.GetDirectoryName(NewFile("tool.cmd"));
            string withPackage = Run("ts \"" + NewName() + "\" Rollout in \"" + folder + "\" cmd Tool tool.cmd").Split('\n')[0].Substring("CreateTaskSequencePackage: ".Length);
            string without = Run("ts \"" + NewName() + "\" Rollout var Stage Stage Pilot").Split('\n')[0].Substring("CreateTaskSequencePackage: ".Length);
            string toolPackage = Rows("select * from SMS_Package where PkgSourcePath = '" + folder.Replace("\\", "\\\\") + "'").Single()["PackageID"].StringValue;

            Assert.Equal("DistributeTaskSequencePackage dp02.lab.example: True", Run("tsdistribute " + withPackage + " dp02.lab.example"));
            Assert.Equal(AllPoints.Skip(1), DistributedTo(toolPackage));
            Assert.Equal("DistributeTaskSequencePackage localhost: False\nDistributeTaskSequencePackage dp02.lab.example: False", Run("tsdistribute " + without));
        }

        [Fact]
        public void AMissingSourceFolderOrAnUnknownCollectionComesBackAsTheSdksErrorCode()
        {
            string missing = Path.Combine(Path.GetTempPath(), "ApplicationsTests", Guid.NewGuid().ToString("N"));
            Assert.Equal("CreateApplicationAndDeploymentType: 2", Run("app script \"" + NewName() + "\" Hello \"" + Path.Combine(missing, "install.ps1") + "\""));
            Assert.Equal("CreatePackage: null", Run("package \"" + NewName() + "\" Tools \"" + missing + "\" Install run.cmd"));

            string title = NewApplication();
            Assert.Equal("DeployApplication: 1", Run("appdeploy \"" + title + "\" \"No Such Collection\""));
            Assert.Empty(Rows("select * from SMS_ApplicationAssignment where ApplicationName = '" + title + "'"));
            string program = "Install " + Guid.NewGuid().ToString("N");
            NewPackage(Path.GetDirectoryName(NewFile("run.cmd")), program);
            Assert.Equal("DeployPackage: 1", Run("pkgdeploy \"" + program + "\" \"No Such Collection\""));
            string packageID = Run("ts \"" + NewName() + "\" Rollout var Stage Stage Pilot").Split('\n')[0].Substring("CreateTaskSequencePackage: ".Length);
            Assert.Equal("CreateSWDAdvertisement: False", Run("tsadvertise " + packageID + " \"No Such Collection\" Rollout"));
            Assert.Empty(Rows("select * from SMS_Advertisement where PackageID = '" + packageID + "' or ProgramName = '" + program + "'"));
        }
    }
}
