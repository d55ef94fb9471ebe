// ClientHost commands for the software package download manager.
using System.Collections.Generic;

namespace ClientHost
{
    public static partial class Program
    {
        private const string DownloadsUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunDownloads(List<string> words)
        {
            return null;
        }
    }
}
