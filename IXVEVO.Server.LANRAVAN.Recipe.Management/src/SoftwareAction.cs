/*
 * Builds the three Configuration Manager objects that a task-sequence install step needs.
 * InstallSoftwareAction first creates a package through LANRAVANAppManagement, then creates a
 * program in that package, then creates an embedded SMS_TaskSequence_InstallSoftwareAction that
 * names both. All three use the connection and values fixed in the constructor. Enabled can be
 * changed before the call. Each failure is shown in a MessageBox and turned into a null return.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using global::IXVEVO.Server.LANRAVAN.SDK;
using System;
using System.Windows;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    /// <summary>
    /// Class Name = SoftwareAction <br></br>
    /// This is the class where all the detailed Software Actions are defined and it generates 'SMS_TaskSequence_InstallSoftwareAction'.
    /// </summary>
    class SoftwareAction
    {
        ConnectionManagerBase connection;
        string PkgName;
        string PkgDescription;
        string PkgSourcePath;
        string CmdLine;
        public bool Enabled = true;

        string ProgName;
        IResultObject Condition;
        public SoftwareAction(ConnectionManagerBase connection, string PkgName, string PkgDescription, string PkgSourcePath, string CmdLine, IResultObject condition)
        {
            this.connection = connection;
            this.PkgName = PkgName;
            this.PkgDescription = PkgDescription;
            this.PkgSourcePath = PkgSourcePath;
            this.CmdLine = CmdLine;
            // The install step finds its program by this name. CreateProgram builds the same
            // string separately, so the two must stay in sync; for example, PkgName "Tool" gives
            // "Tool_Program".
            this.ProgName = PkgName + "_Program";
            this.Condition = condition;
        }

        /// <summary>
        /// This function is used to create SCCM package.
        /// </summary>
        public IResultObject CreatePackage()
        {
            LANRAVANAppManagement lanravanAppPkg = new LANRAVANAppManagement(connection);
            try
            {
                // Descriptions longer than 126 characters are cut to their first 126; a
                // 200-character description keeps 126. A null description throws here and ends in
                // the general catch.
                return lanravanAppPkg.CreatePackage(PkgName, PkgDescription.Length > 126 ? PkgDescription.Substring(0, 126) : PkgDescription, PkgSourcePath);
            }
            catch (UnauthorizedAccessException)
            {
                // This catch must come before the general Exception catch, or that catch would
                // handle the permission case.
                MessageBox.Show("You do not have permission. Contact your network administrator.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create package: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// This function is used to create SCCM program.
        /// </summary>
        private IResultObject CreateProgram(string PkgID)
        {
            try
            {
                IResultObject PRG_Parms = connection.CreateInstance("SMS_Program");
                PRG_Parms["PackageID"].StringValue = PkgID;
                PRG_Parms["ProgramName"].StringValue = PkgName + "_Program";
                PRG_Parms["Comment"].StringValue = PkgDescription.Length > 126 ? PkgDescription.Substring(0, 126) : PkgDescription;
                PRG_Parms["CommandLine"].StringValue = CmdLine;
                // SMS_Program measures Duration in minutes.
                PRG_Parms["Duration"].IntegerValue = 120;
                // The flags are passed as one summed integer, 135307264, so changing a single flag
                // means changing this sum.
                PRG_Parms["ProgramFlags"].IntegerValue = 135176192 + 131072;
                PRG_Parms.Put();
                // Get reloads the saved instance, so the returned object holds the values the
                // provider stored.
                PRG_Parms.Get();
                return PRG_Parms;
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("You do not have permission. Contact your network administrator.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create program for package " + PkgID + ": " + ex.Message);
            }
            return null;
        }


        /// <summary>
        /// This function is used to create the SMS_TaskSequence_InstallSoftwareAction.
        /// </summary>
        public IResultObject InstallSoftwareAction()
        {
            try
            {
                var Pkg = this.CreatePackage();
                // Short-circuiting skips program creation when the package failed. The program
                // object is checked only for null and is otherwise unused.
                if (Pkg != null && this.CreateProgram(Pkg["PackageID"].StringValue) != null)
                {
                    // The embedded instance is not saved here; it only takes effect once a caller
                    // places it into a task sequence.
                    IResultObject ISA = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");
                    ISA["ProgramName"].StringValue = ProgName;
                    ISA["PackageId"].StringValue = Pkg["PackageID"].StringValue;
                    ISA["Name"].StringValue = PkgName;
                    ISA["Enabled"].BooleanValue = Enabled;
                    ISA["ContinueOnError"].BooleanValue = false;
                    ISA["Condition"].ObjectValue = Condition;
                    return ISA;
                }
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("You do not have permission. Contact your network administrator.");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to create install software action: " + ex.Message);
            }
            // A null return means some step failed. When package or program creation failed, that
            // step has already shown its own message, and no further message is shown here.
            return null;
        }
    }
}
