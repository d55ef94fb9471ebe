// ClientHost commands for the client firmware SDK (hotkeys, privacy panel, platform, power, battery, BIOS events) and its COM server.
using System.Collections.Generic;

namespace ClientHost
{
    public static partial class Program
    {
        private const string FirmwareUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunFirmware(List<string> words)
        {
            return null;
        }
    }
}
