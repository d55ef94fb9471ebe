using System;

using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.SDK.Helper.Rsa;

using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public enum DiskType { BASIC, DYNAMIC }
    public enum FileSystem { FAT32, NTFS }
    enum PackageSourceFlag { STORAGE_NEEDS_SPECIFYING, STORAGE_NO_SOURCE, STORAGE_DIRECT, STORAGE_COMPRESS, STORAGE_LOCAL }

    public static class PartitionSizeUnit
    {
        public const string Megabytes = "MB";
        public const string Gigabytes = "GB";
    }

    public enum PartitionStyle { MBR, GPT }

    /// <summary>
    /// Different env that can be associated with a Task Sequence step.
    /// </summary>
    public enum SupportedEnvironment
    {
        /// <summary>
        /// For Windows Pre-installation environment.
        /// </summary>
        WinPE,

        /// <summary>
        /// For compatibility with 'any' full OS.
        /// </summary>
        FullOS,

        /// <summary>
        /// For compatibility with both Windows Pre-installation Environment and Full OS.
        /// </summary>
        WinPEandFullOS,

        HD
    }
}
