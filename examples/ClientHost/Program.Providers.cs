// ClientHost commands for the WMI providers: HP_BIOSConfig get/put/exec, the BIOS setting and property instance providers, HP_TPMFirmware.
using System.Collections.Generic;

namespace ClientHost
{
    public static partial class Program
    {
        private const string ProvidersUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunProviders(List<string> words)
        {
            return null;
        }
    }
}
