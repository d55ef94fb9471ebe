using IXVEVO.ManageabilityData.Interfaces;
using IXVEVO.ManageabilityData.RawXml;
using System;
using System.Linq;
using System.Collections.Generic;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// This class encapsulates the contents of a cloud Reference File.
    /// </summary>
    public class ReferenceFile : ContentXml, IReferenceFile
    {
        /// <summary>
        /// Use this to request data that is in production.
        /// </summary>
        public const bool DefaultUseProductionData = true;

        public Type FileType { get; }

        public struct Key
        {
            public string SystemId { get; }
            public Platform.Architecture PlatformArchitecture { get; }
            public OsWindows Os { get; }

            // Default values facilitate maximum coverage of reference file entries.
            public Key(string systemId = null, Platform.Architecture platformArchitecture = Platform.Architecture.X64, OsWindows os = null)
            {
                SystemId = systemId;
                PlatformArchitecture = platformArchitecture;
                Os = os ?? OsWindows.Latest;
            }

            public Key(string systemId, IOsInfo osInfo)
            {
                SystemId = systemId;
                // Any architecture other than the 32-bit marker is treated as x64.
                PlatformArchitecture = (osInfo.Architecture == OsWindows.Architecture32) ? Platform.Architecture.X32 : Platform.Architecture.X64;
                Os = OsWindows.FromOsInfo(osInfo);
            }

            public Key(IPlatform platform, IOsInfo osInfo)
            {
                SystemId = platform.SystemId;
                PlatformArchitecture = (osInfo.Architecture == OsWindows.Architecture32) ? Platform.Architecture.X32 : Platform.Architecture.X64;
                Os = OsWindows.FromOsInfo(osInfo);
            }

            /// <summary>
            /// Factory pattern to create a Key based on a supplied platform and operating system.
            /// </summary>
            /// <param name="platform">Platform (can be a platform list entry).</param>
            /// <param name="os">The OS typically returned by OsWmi.GetOsInfo() for platform list entry,
            /// or OsWmi.GetLatestOsInfo() for other platform.</param>
            /// <param name="architecture">Only relevant when platform is a platform list entry.</param>
            public Key(IPlatform platform, OsWindows os, Platform.Architecture architecture)
            {
                SystemId = platform.SystemId;
                // An unknown architecture falls back to x64 as the other constructors do.
                PlatformArchitecture = architecture == Platform.Architecture.Any ? Platform.Architecture.X64 : architecture;
                Os = os;
            }

            /// <summary>
            /// Builds one key for each system id, all sharing the same OS and architecture.
            /// </summary>
            internal static Key[] FromProductNames(IProductNameInfo pni, IOsInfo osInfo)
            {
                var keys = new List<Key>();
                foreach (var id in pni.SystemIds)
                {
                    keys.Add(new Key(id, osInfo));
                }
                return keys.ToArray();
            }
        }

        internal ReferenceFile(IContentInfo contentInfo, System.IO.MemoryStream dataStream, Type fileType) : base(contentInfo, dataStream)
        {
            FileType = fileType;
        }

        /// <summary>
        /// Returns a type that depends on FileType, or null for a type that is not handled;
        /// advisories come back as an array.
        /// </summary>
        public override object Transform()
        {
            if (FileType == Type.PlatformList)
            {
                return PlatformListXml.Deserialize(this);
            }
            else if (FileType == Type.ReferenceFile)
            {
                return ReferenceFileXml.Deserialize(this);
            }
            else if (FileType == Type.Advisory)
            {
                return AdvisoryXml.Deserialize(this).Select(xmlDoc => new Advisory(xmlDoc)).ToArray();
            }
            return null;
        }

        public enum Type
        {
            ReferenceFile = 0,
            Advisory,
            PlatformList
        }



    }
}
