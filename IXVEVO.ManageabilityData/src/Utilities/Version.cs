using System;

namespace IXVEVO.ManageabilityData.Utilities
{
    public class Version
    {
        /// <summary>
        /// Returns a negative value, 0 or a positive value, with the sign from an ordinal string
        /// compare and not always -1 or 1. Parts are compared by position.
        /// </summary>
        public static int Compare (string str1, string str2, bool ignoreMissingVerParts = false)
        {
            var ver1Parts = str1.Split(new [] {'.'});
            var ver2Parts = str2.Split(new [] {'.'});
            var cnt = ver1Parts.Length > ver2Parts.Length ? ver2Parts.Length : ver1Parts.Length;

            // Ensure that each version part within ver1Parts and ver2Parts have same number of characters by padding the smaller part with leading 0's.
            for (var i = 0; i < cnt; i++)           
            {
                if (ver1Parts[i].Length > ver2Parts[i].Length)
                {
                    // Pad ver2 part[i] with leading zero(s)
                    ver2Parts[i] = new String('0', ver1Parts[i].Length - ver2Parts[i].Length) + ver2Parts[i];
                }
                else if (ver2Parts[i].Length > ver1Parts[i].Length)
                {
                    // Pad ver1 part[i] with leading zero(s)
                    ver1Parts[i] = new String('0', ver2Parts[i].Length - ver1Parts[i].Length) + ver1Parts[i];
                }

                // After zero-padding, an ordinal compare orders digit strings by number. For
                // example "9" and "10" become "09" and "10", so "09" sorts before "10". Parts that
                // are not digits are still compared character by character.
                var compare = String.Compare(ver1Parts[i], ver2Parts[i], StringComparison.Ordinal);
                if (compare != 0)
                {
                    return compare;
                }
            }

            // When all shared parts are equal, the version with more parts is greater. For example
            // "1.2" is less than "1.2.0" unless ignoreMissingVerParts is set.
            if (ver1Parts.Length == ver2Parts.Length || ignoreMissingVerParts)
            {
                return 0;
            }

            return ver1Parts.Length > ver2Parts.Length ? 1 : -1;
        }
    }
}
