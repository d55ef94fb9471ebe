// ConsoleHost commands for the Client Security wizard's logic: Intel Authenticate policy, credentials, the Sure Run manifest.
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string ClientSecurityUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunClientSecurity(LANRAVANCore core, List<string> words)
        {
            return null;
        }
    }
}
