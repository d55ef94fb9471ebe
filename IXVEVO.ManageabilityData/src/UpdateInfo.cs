using IXVEVO.ManageabilityData.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace IXVEVO.ManageabilityData
{
    public class UpdateInfo
    {
        [Flags]
        public enum ContentType
        {
            Unknown = 0,
            Uwp = 0x001,
        }
    }

    /// <summary>
    /// This class provides a implementation of the IEqualityComparer interface for UpdateInfo class
    /// </summary>
    internal class UpdateInfoComparer : IEqualityComparer<IUpdateInfo>
    {
        /// <summary>
        /// Two updates are equal when their Ids match; Id is compared case-sensitively here and is
        /// assumed non-null.
        /// </summary>
        public bool Equals(IUpdateInfo x, IUpdateInfo y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(IUpdateInfo obj)
        {
            // Must agree with Equals, so the hash uses only Id.
            return obj.Id.GetHashCode();
        }
    }

    public static class UpdateInfoMethods
    {
        /// <summary>
        /// Needs both a category containing "bios" and a name containing one of the known BIOS
        /// phrases, all matched case-insensitively; null fields count as empty.
        /// </summary>
        public static bool IsBios(this IUpdateInfo updateInfo)
        {
            var name = updateInfo.Name ?? string.Empty;
            return (updateInfo.Category ?? string.Empty).IndexOf("bios", 0, StringComparison.OrdinalIgnoreCase) >= 0 &&
                (name.IndexOf("system bios", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("system rom", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("bios update", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("pc bios", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("firmware pack", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("rompaq firmware", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("systembios", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("rom firmware", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("system model", 0, StringComparison.OrdinalIgnoreCase) >= 0 ||
                name.IndexOf("elitedesk 705 g1", 0, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static bool IsFirmware(this IUpdateInfo updateInfo)
        {
            if (!string.IsNullOrEmpty(updateInfo.Category))
            {
                // Whitespace is removed first, so "Firmware - Network" becomes "Firmware-Network"
                // and matches the "firmware-" prefix.
                var category = Regex.Replace(updateInfo.Category, "\\s+", "");
                return string.Compare(category, "firmware", StringComparison.CurrentCultureIgnoreCase) == 0 ||
                    category.IndexOf("firmware-", StringComparison.CurrentCultureIgnoreCase) == 0;
            }
            return false;
        }

        public static bool IsDriver(this IUpdateInfo updateInfo)
        {
            if (!string.IsNullOrEmpty(updateInfo.Category))
            {
                var category = Regex.Replace(updateInfo.Category, "\\s+", "");
                return string.Compare(category, "driver", StringComparison.CurrentCultureIgnoreCase) == 0 ||
                    category.IndexOf("driver-", StringComparison.CurrentCultureIgnoreCase) == 0;
            }
            return false;
        }

        public static bool IsDock(this IUpdateInfo updateInfo)
        {
            if (!string.IsNullOrEmpty(updateInfo.Category))
            {
                var category = Regex.Replace(updateInfo.Category, "\\s+", "");
                return string.Compare(category, "dock", StringComparison.CurrentCultureIgnoreCase) == 0 ||
                    category.IndexOf("dock-", StringComparison.CurrentCultureIgnoreCase) == 0;
            }
            return false;
        }

        public static bool IsDriverPack(this IUpdateInfo updateInfo)
        {
            if (!string.IsNullOrEmpty(updateInfo.Category) && !string.IsNullOrEmpty(updateInfo.Name))
            {
                // The category test ignores case but the name tests are case-sensitive, and any
                // WinPE pack is excluded.
                return ((string.Compare(updateInfo.Category, "Manageability - Driver Pack", StringComparison.CurrentCultureIgnoreCase) == 0 || updateInfo.Name.EndsWith("Driver Pack")) &&
                    !updateInfo.Name.Contains("WinPE") && !updateInfo.Name.Contains("Windows PE"));
            }
            return false;
        }
    }

    public static class UpdateInfoArrayMethods
    {
        /// <summary>
        /// Returns the first update whose Id matches ignoring case, or null when none does.
        /// </summary>
        public static IUpdateInfo Filter(this IUpdateInfo[] updates, string id)
        {
            int idx = Array.FindIndex(updates, x => String.Compare(x.Id, id, StringComparison.OrdinalIgnoreCase) == 0);
            return idx < 0 ? null : updates[idx];
        }

        /// <summary>
        /// Null arrays are treated as empty; duplicates by Id are dropped and the first occurrence,
        /// from updates1, is kept.
        /// </summary>
        internal static IUpdateInfo[] Merge(this IUpdateInfo[] updates1, IUpdateInfo[] updates2)
        {
            // If both are null, the union is null.
            if (updates2 == null)
                return updates1;
            if (updates1 == null)
                return updates2;
            return updates1.Union(updates2, new UpdateInfoComparer()).ToArray();
        }
    }
}
