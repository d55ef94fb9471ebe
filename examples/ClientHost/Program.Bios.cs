// ClientHost commands for BIOS configuration: the WMI providers' get/put/exec and the BIOS WMI and alias libraries.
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
