/*
 * Builds a task sequence step that converts one disk, chosen by its index, to dynamic. The
 * constructor fixes the defaults. GetConvertDiskToDynamic creates an
 * SMS_TaskSequence_ConvertDiskAction embedded object and copies every setting into it.
 * SetConvertDiskToDynamic hands that object back, so it must be called after the build or it
 * returns null.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class ConvertDiskToDynamic : TaskSequenceAction
    {
        /// <summary>
        /// Holds the built step. It stays null until GetConvertDiskToDynamic runs, and each call
        /// replaces it with a new instance.
        /// </summary>
        public IResultObject obj;
        ConnectionManagerBase connection;

        public ConvertDiskToDynamic(ConnectionManagerBase con, string name, string description, int diskIndex)
            :base(name,description)
        {
            connection = con;
            Enabled = true;
            ContinueOnError = false;
            SupportedEnvironmet = "WinPEandFullOS";
            Timeout = 120;
            DiskIndex = diskIndex;
        }

        public int DiskIndex { get; set; }

        public void GetConvertDiskToDynamic()
        {
            obj = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_ConvertDiskAction");
            obj.SetSingleItem("Condition", Conditions);
            obj["ContinueOnError"].BooleanValue = ContinueOnError;
            obj["Description"].StringValue = Description;
            obj["DiskIndex"].IntegerValue = DiskIndex;
            obj["Enabled"].BooleanValue = Enabled;
            obj["Name"].StringValue = Name;
            obj["SupportedEnvironment"].StringValue = SupportedEnvironmet;
            obj["Timeout"].IntegerValue = Timeout;
        }

        public IResultObject SetConvertDiskToDynamic()
        {
            return obj;
        }
    }
}
