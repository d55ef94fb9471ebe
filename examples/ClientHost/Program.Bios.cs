// ClientHost commands for BIOS configuration: the BIOS WMI library and the BIOS alias layer.
using System.Collections.Generic;

namespace ClientHost
{
    public static partial class Program
    {
        private const string BiosUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunBios(List<string> words)
        {
            return null;
        }
    }
}
