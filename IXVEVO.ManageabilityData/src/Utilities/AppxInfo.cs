using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Utilities
{
    /// <summary>
    /// Within this implementation we have used the Manageability API to parse the MANIFEST.xml file as the .Net library produced different results
    /// </summary>
    public class AppxInfo : IAppxInfo
    {
        public static readonly string AppxPackageArchitecture2Unknown = "UNKNOWN";
        public static readonly string AppxPackageArchitecture2X86 = "X86";
        public static readonly string AppxPackageArchitecture2Arm = "ARM";
        public static readonly string AppxPackageArchitecture2X64 = "X64";
        public static readonly string AppxPackageArchitecture2Neutral = "NEUTRAL";
        public static readonly string AppxPackageArchitecture2Arm64 = "ARM64";
        public static readonly string AppxPackageArchitecture2X86OnArm64 = "X86_ON_ARM64";
        public static readonly string Extension = ".appx";
        public static readonly string ExtensionMSIX = ".msix";
        [DllImport("MgmtApi", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)] [return: MarshalAs(UnmanagedType.BStr)]
        private static extern string GetAppxManifest (string appxFilePath);

        public string Name { get; set; }
        public string FamilyName { get; set; }
        public string FullName { get; set; }
        public string Publisher { get; set; }
        public string ResourceId { get; set; }
        public string Version { get; set; }
        public string Architecture { get; set; }

        public AppxInfo (string filePath)
        {
            // The native call returns the manifest fields as one tab-separated string, which Set
            // splits by position.
            Set(GetAppxManifest(filePath));     //Returns <Name>\t<FamilyName>\t<FullName>\t<Publisher>\t<ResourceId>\t<Version>\t<Architecture>
        }

        /// <summary>
        /// For Mocking only.
        /// </summary>
        internal AppxInfo()
        {}

        internal void Set (string strInfo)
        {
            // Fields are read by position; any field the string lacks becomes an empty string
            // rather than throwing. A null string from the native call would throw here.
            var fields = strInfo.Split(new char[] {'\t'});
            Name = fields.Length > 0 ? fields[0] : String.Empty;
            FamilyName = fields.Length > 1 ? fields[1] : String.Empty;
            FullName = fields.Length > 2 ? fields[2] : String.Empty;
            Publisher = fields.Length > 3 ? fields[3] : String.Empty;
            ResourceId = fields.Length > 4 ? fields[4] : String.Empty;
            Version = fields.Length > 5 ? fields[5] : String.Empty;
            Architecture = fields.Length > 6 ? fields[6] : String.Empty;
        }


        /// <summary>
        /// For a family name like "App_abc123" this returns "abc123". A family name with no
        /// underscore, or with more than one, gives null.
        /// </summary>
        public string PublisherId()
        {
            if (!String.IsNullOrEmpty(FamilyName))
            {
                //PackageFamilyName has format Name_PublisherId
                var familyName = FamilyName.Split(new char[] {'_'});
                if (familyName.Length == 2 && !String.IsNullOrEmpty(familyName[1]))
                {
                    return familyName[1];
                }
            }
            return null;
        }

        /// <summary>
        /// Only NEUTRAL, X64 and X86 can match. ARM, ARM64, X86_ON_ARM64 and UNKNOWN always give
        /// false, and an X86 package never matches a 64-bit OS here.
        /// </summary>
        public bool IsArchitectureApplicable(string osArchitecture, out bool isNeutral)
        {
            isNeutral = false;
            if (Architecture == AppxPackageArchitecture2Neutral)
            {
                isNeutral = true;
                return true;
            }

            if (Architecture == AppxPackageArchitecture2X64)
            {
                return osArchitecture == OsWindows.Architecture64;
            }

            return Architecture == AppxPackageArchitecture2X86 && osArchitecture == OsWindows.Architecture32;
        }

        /// <summary>
        /// Get the package information for all Appx's within the specified folder.
        /// In Memory Dictionary
        /// Key = AppxFilePath
        /// Value = AppxInfo object read from the Appx manifest
        /// </summary>
        /// <param name="folderPath">Folder location of the Appx and Msix files</param>
        /// <returns>Dictionary of the Appx information found within the folder</returns>
        public static Dictionary<string, IAppxInfo> Get(string folderPath)
        {
            var appxItems = new Dictionary<string, IAppxInfo>();
            if (Directory.Exists(folderPath))
            {
                var dirInfo = new DirectoryInfo(folderPath);
                // The search includes subfolders. The .appx and .msix files are read in separate
                // passes over the same tree.
                var appxFiles = dirInfo.GetFiles("*" + AppxInfo.Extension, SearchOption.AllDirectories);
                var msixFiles = dirInfo.GetFiles("*" + AppxInfo.ExtensionMSIX, SearchOption.AllDirectories);

                foreach (var file in appxFiles)
                {
                    var appxInfo = new AppxInfo(file.FullName);
                    if (IncludeAppxInfo(appxInfo))
                    {
                        // Keys are full file paths, so the same package found at two paths gives
                        // two entries. The indexer overwrites a repeated key instead of throwing.
                        appxItems[file.FullName] = appxInfo;
                    }
                }

                foreach (var file in msixFiles)
                {
                    var appxInfo = new AppxInfo(file.FullName);
                    if (IncludeAppxInfo(appxInfo))
                    {
                        appxItems[file.FullName] = appxInfo;
                    }
                }
            }
            return appxItems;
        }

        /// <summary>
        /// Ignore the Microsoft Appx items and ensure Name, FullName and Version is populated
        /// </summary>
        /// <param name="appxInfo">Appx information</param>
        /// <returns>Flag indicating status.  True = Appx can be included</returns>
        protected static bool IncludeAppxInfo(IAppxInfo appxInfo)
        {
            // Publisher is read without a null check, so a null Publisher throws here. The Set
            // path always gives a string, never null.
            return !appxInfo.Publisher.Contains("CN=Microsoft") &&
                   !String.IsNullOrEmpty(appxInfo.FullName) &&
                   !String.IsNullOrEmpty(appxInfo.Name) &&
                   !String.IsNullOrEmpty(appxInfo.Version);
        }

        /// <summary>
        /// Collect all of the Appx (InBox and Store) package full name information
        /// </summary>
        /// <param name="folderPath">Folder location of the Appx bundles and packages</param>
        /// <returns>Array of Appx items in format {PackageFullName}={BundleFullName}</returns>
        public static string[] CvaStorePackageInfo(string folderPath)
        {
            var packages = new List<String>();      //Full package names that contain IXVEVO Custom Value Add Apps

            var appxBundleItems = AppxBundleInfo.Get(folderPath);
            foreach (var bundle in appxBundleItems.Values)
            {
                foreach (var appxItem in bundle.AppxItems)
                {
                    packages.Add(appxItem.FullName+"="+bundle.FullName);
                }
            }

            var appxItems = Get(folderPath);
            foreach (var appxItem in appxItems.Values)
            {
                packages.Add(appxItem.FullName+"=");
            }

            return packages.ToArray();
        }
    }

    /// <summary>
    /// Two packages are equal when their FullName values match. Two nulls are equal, and null never
    /// equals a non-null package.
    /// </summary>
    public class AppxInfoComparer : IEqualityComparer<AppxInfo>
    {
        public bool Equals(AppxInfo x, AppxInfo y)
        {
            if ((x == null) && (y == null))
            {
                return true;
            }

            if ((x == null) || (y == null))
            {
                return false;
            }

            return x.FullName == y.FullName;
        }

        public int GetHashCode(AppxInfo x)
        {
            // A null or empty FullName hashes to 0, which keeps the hash in line with Equals for
            // empty names.
            return (!String.IsNullOrEmpty(x.FullName)) ? x.FullName.GetHashCode() : 0;
        }
    }
}
