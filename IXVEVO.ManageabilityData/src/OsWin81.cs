using System;
using System.Linq;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Represent the Windows 8.1 implementation.
    /// </summary>
    public class OsWin81 : OsWindows
    {
        /// <summary>
        /// Identify the product this class represents.
        /// </summary>
        public static readonly string Description = "Microsoft Windows 8.1";

        /// <summary>
        /// The major version number of this class.
        /// </summary>
        public const int VerMajor = 6;

        /// <summary>
        /// The minor version number of this class.
        /// </summary>
        public const int VerMinor = 3;

        /// <summary>
        /// Version build reflection for this class.
        /// </summary>
        public const int VerBuild = 9600;

        /// <summary>
        /// Construct an object to represent this internal class.
        /// </summary>
        public OsWin81() : base(VerMajor, VerMinor, VerBuild, 0, false) { }

        /// <summary>
        /// Accepts "8.1" or "8.x" right after "Windows" and returns "6.3.9600"; plain "8" does not
        /// match.
        /// </summary>
        public static new string ParseDescriptions(string[] descWords, int idxWindows, int idxBitness)
        {
            if (descWords.Length > idxWindows + 1)
            {
                if (descWords[idxWindows + 1] == "8.1" || descWords[idxWindows + 1] == "8.x")
                {
                    return string.Concat(VerMajor, ".", VerMinor, ".", VerBuild);
                }
            }
            return null;
        }
    }
}
