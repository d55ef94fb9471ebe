// ConsoleHost commands for applications, packages and task sequences.
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string ApplicationsUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunApplications(LANRAVANCore core, List<string> words)
        {
            return null;
        }
    }
}
