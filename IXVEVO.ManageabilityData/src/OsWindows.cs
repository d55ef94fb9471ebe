using System;
using System.Collections.Generic;
using System.Linq;

using IXVEVO.ManageabilityData.Interfaces;
using static IXVEVO.ManageabilityData.RawXml.PlatformListXml;
using static IXVEVO.ManageabilityData.RawXml.ReferenceFileXml;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Describes one Windows release by version numbers and a branch marker. The per-release
    /// subclasses supply the version values and parse their own release names.
    /// </summary>
    public class OsWindows
    {
        #region General Methods

        public static readonly string Architecture32 = "32";
        public static readonly string Architecture64 = "64";
        public static readonly string BranchEmbedded = "E";
        public const string Architecture32Bit = "32-bit";
        public const string Architecture64Bit = "64-bit";
        /// <summary>
        /// Largest word offset after the "Windows" word at which a bitness marker still counts.
        /// Words before "Windows" give a negative offset, so they always pass this check.
        /// </summary>
        protected static readonly int WindowsBitnessDistance = 5;
        protected static readonly int WindowsEditionDistance = 4;
        protected static readonly int WindowsRevisionDistance = 10;

        public struct VersionInfo
        {
            public int Major;
            public int Minor;
            public int Build;
            public int Release;
        }

        public VersionInfo Version { get; }
        public string Branch { get; }

        public OsWindows(int verMajor, int verMinor, int verBuild, int verRelease = 0, bool isIot = false)
        {
            // The branch is "E" for IoT or embedded releases and empty otherwise. FromOsInfo
            // treats any non-empty branch as embedded.
            Branch = isIot ? BranchEmbedded : string.Empty;

            Version = new VersionInfo
            {
                Major = verMajor,
                Minor = verMinor,
                Build = verBuild,
                Release = verRelease
            };
        }

        /// <summary>
        /// Any one of the four markers marks the description as the embedded branch.
        /// </summary>
        public static string BranchFromDescription(string description)
        {
            return
                description.IndexOf("Embedded", 0, StringComparison.OrdinalIgnoreCase) >= 0 || description.IndexOf("IoT", 0, StringComparison.CurrentCulture) >= 0 || description.IndexOf("LTSB", 0, StringComparison.OrdinalIgnoreCase) >= 0 || description.IndexOf("LTSC", 0, StringComparison.OrdinalIgnoreCase) >= 0 ?
                BranchEmbedded : string.Empty;
        }

        /// <summary>
        /// Turns free-text descriptions into distinct release names with an optional bitness
        /// suffix. A description without the exact word "Windows" adds nothing. One description can
        /// add up to three names, one from each release parser. For example, "Microsoft Windows 10
        /// Pro (64-bit)" gets the suffix " (64-bit)".
        /// </summary>
        public static string[] ParseDescriptions(string[] descriptions)
        {
            var res = new HashSet<string>();
            var separators = new[] { ' ', '\u00A0' };
            // A word matches a prefix if it starts or ends with it. The full-width parenthesis
            // forms cover descriptions written with CJK punctuation.
            var bitnessPrefixes = new[] { "(64-", "(64", "（64", "x64", "(32-", "(32", "（32" };

            foreach (var description in descriptions)
            {
                var words = description.Split(separators);
                var startIdx = Array.FindIndex(words, s => string.CompareOrdinal(s, "Windows") == 0);

                if (startIdx >= 0)
                {
                    var bitnessIdx = -1;
                    var bitnessValue = string.Empty;

                    foreach (var bitnessPrefix in bitnessPrefixes)
                    {
                        var prefixIdx = Array.FindIndex(words, s => s.StartsWith(bitnessPrefix, StringComparison.OrdinalIgnoreCase) || s.EndsWith(bitnessPrefix, StringComparison.OrdinalIgnoreCase));

                        if (prefixIdx >= 0 && prefixIdx - startIdx <= WindowsBitnessDistance)
                        {
                            // Across all prefixes, the qualifying word that comes earliest wins.
                            if (bitnessIdx < 0 || prefixIdx < bitnessIdx)
                                bitnessIdx = prefixIdx;
                        }
                    }

                    if (bitnessIdx >= 0)
                        bitnessValue = words[bitnessIdx].Contains(Architecture32) ? " (32-bit)" : " (64-bit)";

                    var res10 = OsWin10.ParseDescriptions(words, startIdx, bitnessIdx);

                    if (!string.IsNullOrEmpty(res10))
                        res.Add(res10 + bitnessValue);

                    var res81 = OsWin81.ParseDescriptions(words, startIdx, bitnessIdx);

                    if (!string.IsNullOrEmpty(res81))
                        res.Add(res81 + bitnessValue);

                    var res7 = OsWin7.ParseDescriptions(words, startIdx, bitnessIdx);

                    if (!string.IsNullOrEmpty(res7))
                        res.Add(res7 + bitnessValue);
                }
            }

            return res.ToArray();
        }

        /// <summary>
        /// Returns null if Version has no numeric major and minor part, or if ReleaseId is present
        /// but not numeric. The build number is always set to 0.
        /// </summary>
        public static OsWindows FromOsInfo(IOsInfo osInfo)
        {
            var isIot = !string.IsNullOrEmpty(BranchFromDescription(osInfo.Description));
            var parts = osInfo.Version.Split('.');

            if (parts.Length > 1 && int.TryParse(parts[0], out var major) && int.TryParse(parts[1], out var minor))
            {
                if (!string.IsNullOrEmpty(osInfo.ReleaseId))
                {
                    if (int.TryParse(osInfo.ReleaseId, out var rel))
                        return new OsWindows(major, minor, 0, rel, isIot);
                }
                else
                    return new OsWindows(major, minor, 0, 0, isIot);
            }

            return null;
        }

        /// <summary>
        /// Two OS entries are equal when their Ids are equal; no other field is compared.
        /// </summary>
        internal class OsInfoComparer : IEqualityComparer<IOsInfo>
        {
            public bool Equals(IOsInfo x, IOsInfo y)
            {
                if (x == null && y == null)
                    return true;
                if (x == null || y == null)
                    return false;
                return x.Id.Equals(y.Id);
            }
            public int GetHashCode(IOsInfo obj)
            {
                return obj.Id.GetHashCode();
            }
        }

        internal class OsInfo : IOsInfo
        {
            public string Id { get; }
            public string Version { get; }
            public string Description { get; }
            public string Architecture { get; }
            public string ReleaseId { get; }

            public OsInfo(Os os)
            {
                Id = os.Id;
                Version = os.OsVersion;
                Description = os.OsDescription;
                Architecture = os.OsArchitecture;
                ReleaseId = os.OsReleaseId;
            }

            /// <summary>
            /// The version is cut to major.minor, so "10.0.17763" becomes "10.0". Architecture
            /// stays null for any text other than the two known values.
            /// </summary>
            public OsInfo(ReferenceFileXmlRoot refFile)
            {
                var sys = refFile.SystemInfo?.System;
                if (sys != null)
                {
                    switch (sys.OsArchitecture)
                    {
                        case Architecture64Bit:
                            Architecture = OsWindows.Architecture64;
                            break;
                        case Architecture32Bit:
                            Architecture = OsWindows.Architecture32;
                            break;
                    }

                    var osVerArr = sys.OsVersion.Split('.');
                    Version = string.Join(".", osVerArr, 0, 2);
                    Description = sys.OsDescription;
                    ReleaseId = sys.ReleaseId;
                }
            }
        }
        #endregion
        #region Static Properties
        public static OsWindows Win7 { get; } = new OsWin7(false);
        public static OsWindows Win7Embedded { get; } = new OsWin7(true);
        public static OsWindows Win81 { get; } = new OsWin81();
        public static OsWindows Win10Th1 { get; } = new OsWin10(10240, 1507, false);
        public static OsWindows Win10Th2 { get; } = new OsWin10(10586, 1511, false);
        public static OsWindows Win10Rs1 { get; } = new OsWin10(14393, 1607, false);
        public static OsWindows Win10Rs1IoT { get; } = new OsWin10(14393, 1607, true);
        public static OsWindows Win10Rs2 { get; } = new OsWin10(15063, 1703, false);
        public static OsWindows Win10Rs3 { get; } = new OsWin10(16299, 1709, false);
        public static OsWindows Win10Rs4 { get; } = new OsWin10(17134, 1803, false);
        public static OsWindows Win10Rs5 { get; } = new OsWin10(17763, 1809, false);
        public static OsWindows Win10Rs5IoT { get; } = new OsWin10(17763, 1809, true);
        public static OsWindows Win10Rs6 { get; } = new OsWin10(18362, 1903, false);
        public static OsWindows Win10Rs7 { get; } = new OsWin10(18363, 1909, false);
        public static OsWindows Win10R20h1 { get; } = new OsWin10(19041, 2004, false);
        public static OsWindows Win10R20h2 { get; } = new OsWin10(19042, 2009, false);
        public static OsWindows Win10R21h1 { get; } = new OsWin10(19042, 2103, false);

        /// <summary>
        /// Static initializers run in textual order, so this line must stay below Win10Rs7 or it
        /// would read null.
        /// </summary>
        public static OsWindows Latest { get; } = Win10Rs7;
        #endregion
    }
}
