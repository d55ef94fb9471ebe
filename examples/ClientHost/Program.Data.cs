// ClientHost commands for the data, catalog and compression libraries.
using System.Collections.Generic;

namespace ClientHost
{
    public static partial class Program
    {
        private const string DataUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunData(List<string> words)
        {
            return null;
        }
    }
}
