using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using IXVEVO.ManageabilityData.Interfaces;

namespace IXVEVO.ManageabilityData.Utilities
{
    public class AppxBundleInfo : AppxInfo, IAppxBundleInfo
    {
        public static readonly string Extension = ".appxbundle";
        public static readonly string ExtensionMSIX = ".msixbundle";

        public IAppxInfo[] AppxItems { get; }

        [DllImport("MgmtApi", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        private static extern string GetAppxBundleManifest(string appxFilePath);

        /// <summary>
        /// The native call returns lines separated by '\r'. The first line describes the bundle
        /// itself, and each later line describes one package inside it.
        /// </summary>
        public AppxBundleInfo(string filePath)
        {
            var list = new List<IAppxInfo>();
            var bundleInfo = GetAppxBundleManifest(filePath).Split(new[] { '\r' });

            if (bundleInfo.Length > 0)
            {
                Set(bundleInfo[0]);

                for (var i = 1; i < bundleInfo.Length; i++)
                {
                    var info = new AppxInfo();
                    info.Set(bundleInfo[i]);
                    list.Add(info);
                }
            }

            AppxItems = list.ToArray();
        }

        /// <summary>
        /// Searches all subfolders for both bundle extensions, keyed by full path. Bundles rejected
        /// by IncludeAppxInfo are left out. A folder that does not exist gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, IAppxBundleInfo> Get(string folderPath)
        {
            var list = new Dictionary<string, IAppxBundleInfo>();

            if (Directory.Exists(folderPath))
            {
                var dir = new DirectoryInfo(folderPath);
                var appxFiles = dir.GetFiles("*" + Extension, SearchOption.AllDirectories);
                var msixFiles = dir.GetFiles("*" + ExtensionMSIX, SearchOption.AllDirectories);

                foreach (var file in appxFiles)
                {
                    var info = new AppxBundleInfo(file.FullName);

                    if (IncludeAppxInfo(info))
                        list[file.FullName] = info;
                }

                foreach (var file in msixFiles)
                {
                    var info = new AppxBundleInfo(file.FullName);

                    if (IncludeAppxInfo(info))
                        list[file.FullName] = info;
                }
            }

            return list;
        }
    }
}
