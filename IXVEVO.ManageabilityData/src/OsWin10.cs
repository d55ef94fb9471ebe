using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Represent a particular Windows 10 implementation.
    /// </summary>
    public class OsWin10 : OsWindows
    {
        /// <summary>
        /// Identify the product this class represents.
        /// </summary>
        public static readonly string Description = "Microsoft Windows 10";

        /// <summary>
        /// The major version number of this class.
        /// </summary>
        public const int VerMajor = 10;

        /// <summary>
        /// The minor version number of this class.
        /// </summary>
        public const int VerMinor = 0;

        /// <summary>
        /// List of known releases of Win10. Guidance on release versions is documented here:
        /// https://docs.microsoft.com/en-us/windows/release-health/release-information 
        /// </summary>
        public static readonly ReleaseInfo[] Releases = new[]
        {
            new ReleaseInfo { Id = ReleaseId.TH1, Version = "1507",  VersionDisplay = "1507",    Build = "10240" },
            new ReleaseInfo { Id = ReleaseId.TH2, Version = "1511",  VersionDisplay = "1511",    Build = "10586" },
            new ReleaseInfo { Id = ReleaseId.RS1, Version = "1607",  VersionDisplay = "1607",    Build = "14393" },
            new ReleaseInfo { Id = ReleaseId.RS2, Version = "1703",  VersionDisplay = "1703",    Build = "15063" },
            new ReleaseInfo { Id = ReleaseId.RS3, Version = "1709",  VersionDisplay = "1709",    Build = "16299" },
            new ReleaseInfo { Id = ReleaseId.RS4, Version = "1803",  VersionDisplay = "1803",    Build = "17134" },
            new ReleaseInfo { Id = ReleaseId.RS5, Version = "1809",  VersionDisplay = "1809",    Build = "17763" },
            new ReleaseInfo { Id = ReleaseId.RS6, Version = "1903",  VersionDisplay = "1903",    Build = "18362" },
            new ReleaseInfo { Id = ReleaseId.RS7, Version = "1909",  VersionDisplay = "1909",    Build = "18363" },
            new ReleaseInfo { Id = ReleaseId.R20H1, Version = "2004",  VersionDisplay = "2004",    Build = "19041" },
            new ReleaseInfo { Id = ReleaseId.R20H2, Version = "2009",  VersionDisplay = "2009",    Build = "19042" },
            new ReleaseInfo { Id = ReleaseId.R21H1, Version = "21H1",  VersionDisplay = "21H1",    Build = "19043" },
        };

        /// <summary>
        /// Releases of Windows 10.
        /// </summary>
        public enum ReleaseId
        {
            UNKNOWN = 0,
            TH1,
            TH2,
            RS1,
            RS2,
            RS3,
            RS4,
            RS5,
            RS6,
            RS7,
            R20H1,
            R20H2,
            R21H1,
        };

        /// <summary>
        /// A description of a Release of Windows 10.
        /// </summary>
        public struct ReleaseInfo
        {
            /// <summary>
            /// Release.
            /// </summary>
            public ReleaseId Id;

            /// <summary>
            /// Release version (used to generate version numbers programmatically per UWP docs: https://docs.microsoft.com/en-us/windows/release-health/release-information ).
            /// </summary>
            public string Version;

            /// <summary>
            /// Release version used for display purposes.
            /// </summary>
            public string VersionDisplay;

            /// <summary>
            /// Release OS build.
            /// </summary>
            public string Build;
        };

        /// <summary>
        /// Construct an object to represent this internal class.
        /// </summary>
        public OsWin10(int verBuild, int verRelease, bool isIot = false) : base(VerMajor, VerMinor, verBuild, verRelease, isIot) { }

        /// <summary>
        /// Returns a version string such as "10.0.19043" or "10.0 IoT", or null when the words do
        /// not describe Windows 10 or describe a Mobile edition.
        /// </summary>
        public static new string ParseDescriptions(string[] descWords, int idxWindows, int idxBitness)
        {
            // Win10 products do not state a minor revision number, therefore use the OS build number instead.
            int idxMobile = Array.FindIndex(descWords, s => string.CompareOrdinal(s, "Mobile") == 0);
            // Mobile is excluded only when it appears close enough after "Windows"; index 0 counts
            // as absent.
            if (idxMobile <= 0 || idxMobile - idxWindows >= WindowsEditionDistance)
            {
                // Lookups are case-sensitive and match whole words; IoT counts only when it is
                // close to "Windows".
                int idxIot = Array.FindIndex(descWords, s => s.StartsWith("IoT"));
                bool isIot = idxIot > 0 && idxIot - idxWindows < WindowsEditionDistance;
                string verBuild = null;

                // Releases are searched in table order and the first version found near "Windows"
                // wins, e.g. "1909" gives build 18363.
                foreach (var relInfo in Releases)
                {
                    int i = Array.FindIndex(descWords, s => string.CompareOrdinal(s, relInfo.Version) == 0);
                    if (i > 0 && i - idxWindows < WindowsRevisionDistance)
                    {
                        verBuild = relInfo.Build;
                        break;
                    }
                }

                // The word right after "Windows" must be exactly "10"; otherwise any build found
                // is discarded.
                if (descWords.Length > idxWindows + 1 && descWords[idxWindows + 1] == "10")
                {
                    var verStr = new StringBuilder();
                    verStr.Append("10.0");
                    if (!string.IsNullOrEmpty(verBuild))
                        verStr.AppendFormat(".{0}", verBuild);
                    if (isIot)
                        verStr.Append(" IoT");
                    return verStr.ToString();
                }
            }
            return null;
        }
    }
}
