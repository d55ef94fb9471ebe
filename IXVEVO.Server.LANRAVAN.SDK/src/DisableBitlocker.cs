/*
 * Builds a task sequence step that disables BitLocker, optionally for one named drive. Both
 * constructors set the same defaults and differ only in TargetDrive. GetDisableBitlocker creates
 * an SMS_TaskSequence_DisableBitLockerAction embedded object from the current property values, and
 * SetDisableBitlocker returns it. Values are read only at build time, so properties changed after
 * construction still take effect.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class DisableBitlocker : TaskSequenceAction
    {
        IResultObject obj;
        ConnectionManagerBase connection;

        public DisableBitlocker(ConnectionManagerBase con, string name, string description)
            :base(name,description)
        {
            connection = con;
            // The three-argument constructor leaves TargetDrive null, and the build writes that
            // null unchanged to the step's TargetDrive property.
            TargetDrive = null;
            Enabled = true;
            ContinueOnError = false;
            Conditions = null;
            SupportedEnvironmet = "FullOS";
            Timeout = 120;
        }

        public DisableBitlocker(ConnectionManagerBase con, string name, string description, string targetdrive)
            :base(name,description)
        {
            connection = con;
            TargetDrive = targetdrive;
            Enabled = true;
            ContinueOnError = false;
            Conditions = null;
            SupportedEnvironmet = "FullOS";
            Timeout = 120;
        }

        public string TargetDrive { get; set; }

        public void GetDisableBitlocker()
        {
            obj = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_DisableBitLockerAction");
            obj["Name"].StringValue = Name;
            obj["SupportedEnvironment"].StringValue = SupportedEnvironmet;
            obj["TargetDrive"].StringValue = TargetDrive;
            obj["Timeout"].IntegerValue = Timeout;
            obj.SetSingleItem("Condition", Conditions);
            obj["ContinueOnError"].BooleanValue = ContinueOnError;
            obj["Enabled"].BooleanValue = Enabled;
            obj["Description"].StringValue = Description;
        }

        /// <summary>
        /// Returns the object from the most recent build, or null if GetDisableBitlocker has not
        /// run yet.
        /// </summary>
        public IResultObject SetDisableBitlocker()
        {
            return obj;
        }
    }
}
