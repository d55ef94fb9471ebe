using System;
namespace IXVEVO.ManageabilityData.Interfaces
{
    /// <summary>
    /// UpdateInfo
    /// </summary>
    public interface IUpdateInfo
    {
        /// <summary>
        /// UpdateId (SoftpaqId)
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Category
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Version
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Vendor
        /// </summary>
        string Vendor { get; }

        /// <summary>
        /// Release Type
        /// </summary>
        string ReleaseType { get; }

        /// <summary>
        /// Demonstrates Client Management Solutions (DPB) compliance
        /// </summary>
        bool DpbCompliant { get; }

        /// <summary>
        /// Demonstrates System Software Manager (SSM) compliance
        /// </summary>
        bool SsmCompliant { get; }

        /// <summary>
        /// Silent Install
        /// </summary>
        string SilentInstall { get; }

        /// <summary>
        /// Url
        /// </summary>
        string Url { get; }

        /// <summary>
        /// ReleaseNotesUrl
        /// </summary>
        string ReleaseNotesUrl { get; }

        /// <summary>
        /// CvaUrl
        /// </summary>
        string CvaUrl { get; }

        /// <summary>
        /// Md5
        /// </summary>
        string Md5 { get; }

        /// <summary>
        /// Size
        /// </summary>
        ulong Size { get; }

        /// <summary>
        /// DateReleased
        /// </summary>
        DateTime DateReleased { get; }

        /// <summary>
        /// ContentTypes (bitmask)
        /// </summary>
        UpdateInfo.ContentType ContentTypes { get; }
    }
}
