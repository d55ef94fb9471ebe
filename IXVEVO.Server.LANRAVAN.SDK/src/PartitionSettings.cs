/*
 * Describes one partition of a partition disk step: size and unit, file system, type, formatting,
 * and the volume letter and name. Both constructors default to a 1024 MB primary NTFS partition
 * that is quick formatted, not bootable and gets a volume letter. The second constructor also
 * takes the volume name and the letter variable. GetPartitionSettings creates an
 * SMS_TaskSequence_PartitionSettings embedded object from the current values, and
 * SetPartitionObject returns it for use in PartitionDiskAction.Partitions.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class PartitionSettings
    {
        ConnectionManagerBase connection = null;
        IResultObject partitionObject;

        public PartitionSettings(ConnectionManagerBase con)
        {
            connection = con;
            AssignVolumeLetter = true;
            Bootable = false;
            FileSystem = NTFS;
            QuickFormat = true;
            Size = 1024;
            SizeUnits = Megabytes;
            Type = PartitionType.Primary;
            // The parameterless constructor targets C: and leaves the volume name empty.
            VolumeLetterVariable = "C:";
            VolumeName = "";
        }

        public PartitionSettings(ConnectionManagerBase con, string volumeName, string volumeLetter)
        {
            connection = con;
            AssignVolumeLetter = true;
            Bootable = false;
            FileSystem = NTFS;
            QuickFormat = true;
            Size = 1024;
            SizeUnits = Megabytes;
            Type = PartitionType.Primary;
            VolumeLetterVariable = volumeLetter;
            VolumeName = volumeName;
        }

         /// <summary>
         /// Values for FileSystem and SizeUnits. Size is a count in the chosen unit, so the
         /// defaults give 1024 MB.
         /// </summary>
         public static string FAT32 = "FAT32";
         public static string NTFS = "NTFS";
         public static string Megabytes = "MB";
         public static string Gigabytes = "GB";
         public static string Percentage = "Percent";

        public bool AssignVolumeLetter { get; set; }

        public bool Bootable { get; set; }

        public string FileSystem { get; set; }
        
        public bool QuickFormat { get; set; }

        public int Size { get; set; }

        public string SizeUnits { get; set; }

        public string Type { get; set; }

        public string VolumeLetterVariable { get; set; }

        public string VolumeName { get; set; }

        public void GetPartitionSettings()
        {
            partitionObject = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_PartitionSettings");
            partitionObject["AssignVolumeLetter"].BooleanValue = AssignVolumeLetter;
            partitionObject["Bootable"].BooleanValue = Bootable;
            partitionObject["FileSystem"].StringValue = FileSystem;
            partitionObject["QuickFormat"].BooleanValue = QuickFormat;
            partitionObject["Size"].IntegerValue = Size;
            partitionObject["SizeUnits"].StringValue = SizeUnits;
            partitionObject["Type"].StringValue = Type;
            partitionObject["VolumeLetterVariable"].StringValue = VolumeLetterVariable;
            partitionObject["VolumeName"].StringValue = VolumeName;
        }

        /// <summary>
        /// Returns null until GetPartitionSettings has run. Each build makes a new object, so
        /// objects returned earlier are not updated.
        /// </summary>
        public IResultObject SetPartitionObject()
        {
            return partitionObject;
        }
    }
}
