/*
 * Builds a task sequence step that runs a command line, optionally from a package. The constructor
 * sets defaults such as the success codes 0 and 3010. GetCommandLineStep creates an
 * SMS_TaskSequence_RunCommandLineAction embedded object, and SetCommandLineStep returns it, or
 * null before the build. Name, description, command line, success codes, enabled and
 * continue-on-error are always written, while the condition and package ID are written only when
 * set.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class RunCommandLineAction : TaskSequenceAction
    {
        public IResultObject cmdObject;
        private ConnectionManagerBase connection;

        public RunCommandLineAction(ConnectionManagerBase con, string name, string description, string commandLine)
            :base(name,description)
        {
            this.CommandLine = commandLine;
            this.connection = con;
            base.Name = name;
            base.Description = description;
            WorkingDirectory = "";
            // Success codes form one space-separated string. 3010 is the Windows exit code for
            // success with a restart required.
            SuccessCodes = "0 3010";
            //General
            base.Enabled = true;
            base.ContinueOnError = false;
            base.Conditions = null;
            //Options
            DisableWow64Redirection = false;
            PackageID = "";
            RunAsUser = false;
        }

        public string CommandLine { get; set; }

        public string WorkingDirectory { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        public bool RunAsUser { get; set; }

        public bool DisableWow64Redirection { get; set; }

        public string PackageID { get; set; }

        public string SuccessCodes { get; set; }

        public void GetCommandLineStep()
        {
            cmdObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");
            cmdObject["Name"].StringValue = Name;
            cmdObject["Description"].StringValue = Description;
            cmdObject["CommandLine"].StringValue = CommandLine;
            cmdObject["ContinueOnError"].BooleanValue = ContinueOnError;
            cmdObject["SuccessCodes"].StringValue = SuccessCodes;
            //General
            cmdObject["Enabled"].BooleanValue = Enabled;
            // A null condition is skipped here instead of being passed to SetSingleItem.
            if (Conditions != null)
                cmdObject.SetSingleItem("Condition", Conditions);

            // A null or empty PackageID leaves the step's PackageID property unset.
            if (!String.IsNullOrEmpty(PackageID))
                cmdObject["PackageID"].StringValue = PackageID;
        }

        public IResultObject SetCommandLineStep()
        {
            return cmdObject;
        }

        public IResultObject SetConditions()
        {
            return Conditions;
        }
    }
}
