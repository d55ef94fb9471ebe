// ConsoleHost commands for the secrets the SDK keeps in the site: BIOS password, IA certificate and policy version, security-provisioning keys.
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string SecretsUsage = "";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunSecrets(LANRAVANCore core, List<string> words)
        {
            return null;
        }
    }
}
