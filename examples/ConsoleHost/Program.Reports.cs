// ConsoleHost commands for compliance, inventory and bulletin reports.
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string ReportsUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunReports(LANRAVANCore core, List<string> words)
        {
            return null;
        }
    }
}
