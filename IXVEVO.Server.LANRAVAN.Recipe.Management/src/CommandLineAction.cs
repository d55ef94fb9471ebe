/*
 * Collects the settings of one ConfigMgr Run Command Line task sequence step and turns them into
 * an SMS_TaskSequence_RunCommandLineAction embedded object on the given connection. Callers set
 * the public properties after construction and then call CreateRunCommandLineAction. The object is
 * only built, not saved, so adding it to a sequence is left to the caller.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    class CommandLineAction
    {
        public object Condition { get; set; } = null;
        public bool ContinueOnError { get; set; } = false;
        public string Description { get; set; } = null;
        public bool DisableWow64Redirection { get; set; } = false;
        public bool Enabled { get; set; } = true;
        public string Name { get; set; } = "Run CommandLine Step";
        public string PackageID { get; set; } = null;
        public bool RunAsUser { get; set; } = false;
        /// <summary>
        /// Space-separated list of exit codes that the step treats as success.
        /// </summary>
        public string SuccessCodes { get; set; } = "0 3010";
        public string SupportedEnvironment { get; set; } = "WinPEandFullOS";
        /// <summary>
        /// Unsigned here but written as a signed integer; in the unchecked cast, values above
        /// int.MaxValue wrap to negative numbers.
        /// </summary>
        public uint Timeout { get; set; } = 15;
        public string UserName { get; set; } = null;
        public string UserPassword { get; set; } = null;
        public string WorkingDirectory { get; set; } = null;

        /// <summary>
        /// Private, so it can only be set through the constructor.
        /// </summary>
        private string CommandLine { get; set; } = "echo";

        private ConnectionManagerBase connection;



        public CommandLineAction(ConnectionManagerBase connection, String CommandLine)
        {
            this.connection = connection;
            this.CommandLine = CommandLine;

        }

        public IResultObject CreateRunCommandLineAction()
        {
            IResultObject objEmbeddedAction = null;
            // Each call creates a new embedded instance, so calling again after changing
            // properties yields a separate step object that copies the current property values.
            IResultObject EMBEDDEDACTION_RunCommandLine = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");

            EMBEDDEDACTION_RunCommandLine["CommandLine"].StringValue = CommandLine;
            EMBEDDEDACTION_RunCommandLine["Condition"].ObjectValue = Condition;
            EMBEDDEDACTION_RunCommandLine["ContinueOnError"].BooleanValue = ContinueOnError;
            EMBEDDEDACTION_RunCommandLine["Description"].StringValue = Description;
            EMBEDDEDACTION_RunCommandLine["DisableWow64Redirection"].BooleanValue = DisableWow64Redirection;
            EMBEDDEDACTION_RunCommandLine["Enabled"].BooleanValue = Enabled;
            EMBEDDEDACTION_RunCommandLine["Name"].StringValue = Name;
            EMBEDDEDACTION_RunCommandLine["PackageID"].StringValue = PackageID;
            EMBEDDEDACTION_RunCommandLine["RunAsUser"].BooleanValue = RunAsUser;
            EMBEDDEDACTION_RunCommandLine["SuccessCodes"].StringValue = SuccessCodes;
            EMBEDDEDACTION_RunCommandLine["SupportedEnvironment"].StringValue = SupportedEnvironment;
            EMBEDDEDACTION_RunCommandLine["Timeout"].IntegerValue = (int)Timeout;
            EMBEDDEDACTION_RunCommandLine["UserName"].StringValue = UserName;
            EMBEDDEDACTION_RunCommandLine["UserPassword"].StringValue = UserPassword;
            EMBEDDEDACTION_RunCommandLine["WorkingDirectory"].StringValue = WorkingDirectory;

            objEmbeddedAction = EMBEDDEDACTION_RunCommandLine;

            return objEmbeddedAction;
        }


    }
}
