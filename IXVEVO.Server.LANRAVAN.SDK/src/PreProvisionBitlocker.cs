/*
 * Builds a task sequence step that pre-provisions BitLocker on a destination given by disk and
 * partition number, by logical drive, or by a variable. Both constructors set the shared defaults.
 * The second also takes the destination fields and SkipWhenTPMInvalid, which the first leaves
 * false. GetPreProvisionBitlocker creates an SMS_TaskSequence_OfflineEnableBitLockerAction
 * embedded object, and SetPreProvisionBitlocker returns it, or null before the build.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class PreProvisionBitlocker : TaskSequenceAction
    {
        public IResultObject bitObject;
        ConnectionManagerBase connection;
        public PreProvisionBitlocker(ConnectionManagerBase con, string name, string description)
            :base(name,description)
        {
            connection = con;
            // Disk 0 with partition 0 makes the build skip both fields, because partition must be
            // above 0 for them to be written.
            DestinationDisk = 0;
            DestinationLogicalDrive = "";
            DestinationPartition = 0;
            DestinationVariable = "";
            Enabled = true;
            ContinueOnError = false;
            SupportedEnvironmet = "WinPEandFullOS";
            Timeout = 120;
        }

        public PreProvisionBitlocker(ConnectionManagerBase con, string name, string description, int destDisk, string destLogicalDrive, int diskPartition, string destVariable, bool skipTPMInvalid)
            :base(name,description)
        {
            connection = con;
            DestinationDisk = destDisk;
            DestinationLogicalDrive = destLogicalDrive;
            DestinationPartition = diskPartition;
            DestinationVariable = destVariable;
            SkipWhenTPMInvalid = skipTPMInvalid;
            Enabled = true;
            ContinueOnError = false;
            SupportedEnvironmet = "WinPEandFullOS";
            Timeout = 120;
        }

        public int DestinationDisk { get; set; }

        public string DestinationLogicalDrive { get; set; }
        
        public int DestinationPartition { get; set; }

        public string DestinationVariable { get; set; }

        public bool SkipWhenTPMInvalid { get; set; }

        public void GetPreProvisionBitlocker()
        {
            bitObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_OfflineEnableBitLockerAction");
            bitObject["Name"].StringValue = Name;
            bitObject["Description"].StringValue = Description;
            bitObject["DestinationLogicalDrive"].StringValue = DestinationLogicalDrive;
            bitObject["DestinationVariable"].StringValue = DestinationVariable;

            // Disk and partition are written only as a pair, and only when disk is 0 or more and
            // partition is 1 or more. Example: disk 0 with partition 2 writes both. The defaults,
            // disk 0 with partition 0, write neither.
            if (DestinationDisk >= 0 && DestinationPartition > 0)
            {
                bitObject["DestinationDisk"].IntegerValue = DestinationDisk;
                bitObject["DestinationPartition"].IntegerValue = DestinationPartition;
            }

            bitObject["SkipWhenTPMInvalid"].BooleanValue = SkipWhenTPMInvalid;
            bitObject["Enabled"].BooleanValue = Enabled;
            bitObject["ContinueOnError"].BooleanValue = ContinueOnError;
            bitObject["Timeout"].IntegerValue = Timeout;
            bitObject["SupportedEnvironment"].StringValue = SupportedEnvironmet;
            bitObject.SetSingleItem("Condition", Conditions);
        }

        public IResultObject SetPreProvisionBitlocker()
        {
            return bitObject;
        }
    }
}
