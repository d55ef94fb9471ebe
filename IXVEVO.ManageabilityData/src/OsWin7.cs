using System.Linq;

namespace IXVEVO.ManageabilityData
{
    /// <summary>
    /// Represent a particular Windows 7 implementation.
    /// </summary>
    public class OsWin7 : OsWindows
    {
        /// <summary>
        /// Identify the product this class represents.
        /// </summary>
        public static readonly string Description = "Microsoft Windows 7";

        /// <summary>
        /// The major version number of this class.
        /// </summary>
        public const int VerMajor = 6;

        /// <summary>
        /// The minor version number of this class.
        /// </summary>
        public const int VerMinor = 1;

        /// <summary>
        /// The registered alternate version for this class (OS build). Some older platforms report OS build = 6.1.7600 versus 6.1.7601.
        /// </summary>
        public const int VerBuild = 7601;

        /// <summary>
        /// Construct an object to represent this internal class.
        /// </summary>
        public OsWin7(bool isEmbedded = false) : base(VerMajor, VerMinor, VerBuild, 0, isEmbedded) { }

        /// <summary>
        /// Matches "Windows 7" and always reports build 7601, even for platforms listing 7600,
        /// giving "6.1.7601".
        /// </summary>
        public static new string ParseDescriptions(string[] descWords, int idxWindows, int idxBitness)
        {
            if (descWords.Length > idxWindows + 1 && descWords[idxWindows + 1] == "7")
            {
                // The version is built from the class constants, not from the description text.
                return string.Concat(VerMajor, ".", VerMinor, ".", VerBuild);
            }
            return null;
        }
    }
}
