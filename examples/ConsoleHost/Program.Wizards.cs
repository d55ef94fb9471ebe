// ConsoleHost commands for the plug-in wizards the console creates through the plug-in factory.
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string WizardsUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunWizards(LANRAVANCore core, List<string> words)
        {
            return null;
        }
    }
}
