// ConsoleHost commands for the secrets the SDK keeps in the site: BIOS password, IA certificate and policy version, security-provisioning keys.
using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.Win32;

namespace ConsoleHost
{
    public static partial class Program
    {
        private const string SecretsUsage =
            "  biospassword <pwd> [all]                      create and store the BIOS password (all: in every collection too)\n" +
            "  biospassword <pwd> collection <collection>    create and store the BIOS password for one collection\n" +
            "  getbiospassword [collection]                  the stored BIOS password (base64), global or the collection's\n" +
            "  iacert                                        read the stored IA certificate back\n" +
            "  iaversion <version>|update|read|next          store, count up or read the IA policy version, or read the next one\n" +
            "  p21check <sign|keys|kek>                      check for the stored P21 signing key, both keys or the KEK key\n";

        private const string PasswordUtilityPaths = @"SOFTWARE\IXVEVO\LANRAVAN\Paths";

        /// <summary>
        /// The host plays the BIOS password encoder's installer: when the registry value the SDK reads for the
        /// encoder's folder is absent (or names a folder without it), it names the host's folder, which holds the stand-in.
        /// </summary>
        static Program()
        {
            string folder = WinRegistry.Read(RegistryHive.LocalMachine, PasswordUtilityPaths, "BcuBinaryPath");
            if (folder == null || !File.Exists(Path.Combine(folder, "HPQPswd.exe")))
            {
                using (RegistryKey paths = Registry.LocalMachine.CreateSubKey(PasswordUtilityPaths))
                {
                    paths.SetValue("BcuBinaryPath", AppDomain.CurrentDomain.BaseDirectory);
                }
            }
        }

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunSecrets(LANRAVANCore core, List<string> words)
        {
            string value = "";
            switch (words[0].ToLowerInvariant())
            {
                case "biospassword":
                    return "CreateAndStoreBiosPassword: " + (words.Count > 3 && words[2] == "collection"
                        ? core.CreateAndStoreBiosPassword(words[1], words[3])
                        : core.CreateAndStoreBiosPassword(words[1], words.Count > 2 && words[2] == "all"));
                case "getbiospassword":
                    LANRAVANResult result = words.Count > 1 ? core.RetrieveBiosPassword(ref value, words[1]) : core.RetrieveBiosPassword(ref value);
                    return "RetrieveBiosPassword: " + result + " " + value;
                case "iacert":
                    return "RetrieveIACertificate: " + core.RetrieveIACertificate();
                case "iaversion":
                    switch (words[1])
                    {
                        case "update":
                            return "UpdateIAPolicyVersion: " + core.UpdateIAPolicyVersion();
                        case "read":
                            return "RetrieveIAPolicyVersion: " + core.RetrieveIAPolicyVersion(out value) + " " + value;
                        case "next":
                            return "RetrieveNextIAPolicyVersion: " + core.RetrieveNextIAPolicyVersion(out value) + " " + value;
                        default:
                            return "StoreIAPolicyVersion: " + core.StoreIAPolicyVersion(words[1]);
                    }
                case "p21check":
                    switch (words[1])
                    {
                        case "sign":
                            return "CheckForP21SigningKey: " + core.CheckForP21SigningKey();
                        case "keys":
                            return "CheckForP21Keys: " + core.CheckForP21Keys();
                        default:
                            return "CheckForP21KEKKey: " + core.CheckForP21KEKKey();
                    }
                default:
                    return null;
            }
        }
    }
}
