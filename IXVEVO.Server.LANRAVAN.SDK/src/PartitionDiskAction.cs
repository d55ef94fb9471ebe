/*
 * Builds a task sequence step that partitions one disk, given its index, its partition style and a
 * list of already built partition objects. The constructor defaults to an MBR layout on disk index
 * 1 in WinPE. GetPartitionDiskAction derives the GPT boot flag from the style, then creates an
 * SMS_TaskSequence_PartitionDiskAction embedded object. SetPartitionDiskAction returns that
 * object, which is null until the build runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class PartitionDiskAction : TaskSequenceAction
    {
        public IResultObject pObj;
        ConnectionManagerBase connection = null;

        /// <summary>
        /// Values for PartitionStyle (GPT, MBR) and for DiskType (DYNAMIC, BASIC).
        /// </summary>
        public static string GPT = "GPT";

        public static string MBR = "MBR";

        public static string Dynamic = "DYNAMIC";

        public static string Basic = "BASIC";

        public PartitionDiskAction(ConnectionManagerBase con, string name, string description)
            : base(name, description)
        {
            connection = con;
            Enabled = true;
            ContinueOnError = false;
            Conditions = null;
            Timeout = 120;
            SupportedEnvironmet = "WinPE";

            PartitionStyle = MBR;
            Partitions = null;
            GPTBootDisk = false;
            DiskpartBiosCompatibilityMode = false;
            DiskIndex = 1;
        }

        public int DiskIndex { get; set; }

        public bool DiskpartBiosCompatibilityMode { get; set; }

        public bool GPTBootDisk { get; set; }
        
        //DYNAMIC or BASIC
        public string DiskType { get; set; }

        public PartitionSettings partition { get; set; }

        /// <summary>
        /// Written as the step's Partitions array and meant to hold results of
        /// PartitionSettings.SetPartitionObject. It is null by default.
        /// </summary>
        public List<IResultObject> Partitions { get; set; }

        public string PartitionStyle { get; set; }

        public void GetPartitionDiskAction()
        {
            // The comparison is case sensitive, and PartitionStyle must not be null here.
            // GPTBootDisk is recomputed on every build and overwrites any value the caller set,
            // yet the build does not write it to the step.
            if (PartitionStyle.Equals(GPT))
            {
                GPTBootDisk = true;
            }
            else
            {
                GPTBootDisk = false;
            }

            pObj = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionDiskAction");
            pObj["Name"].StringValue = Name;
            pObj["Description"].StringValue = Description;
            pObj.SetSingleItem("Condition", Conditions);
            pObj["ContinueOnError"].BooleanValue = ContinueOnError;
            pObj["DiskIndex"].IntegerValue = DiskIndex;
            pObj["DiskpartBiosCompatibilityMode"].BooleanValue = DiskpartBiosCompatibilityMode;
            pObj.SetArrayItems("Partitions", Partitions);
            pObj["PartitionStyle"].StringValue = PartitionStyle;
            pObj["SupportedEnvironment"].StringValue = SupportedEnvironmet;
            pObj["Timeout"].IntegerValue = Timeout;
        }

        public IResultObject SetPartitionDiskAction()
        {
            return pObj;
        }
    }
}
