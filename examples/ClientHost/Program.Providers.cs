// ClientHost commands for the WMI providers: HP_BIOSConfig get/put/exec, the BIOS setting and property instance providers, HP_TPMFirmware.
// The host does the WMI host's part: it binds the provider (its constructor registers it) and hands its tasks a
// request document in the form the server's scripts send (020's LANRAVANSiamXml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.hp.siam.biosconfig;
using com.hp.siam.tpm;
using Microsoft.Win32;

namespace ClientHost
{
    public static partial class Program
    {
        private const string ProvidersUsage =
            "  HP_BIOSConfig get <alias> [<alias> ...]            read BIOS settings by alias\n" +
            "  HP_BIOSConfig put <alias> <value> [<password>]     write a BIOS setting by alias (_SetupPassword sets the setup\n" +
            "                                                     password; passwords go encoded, as the server sends them:\n" +
            "                                                     base64 of their UTF-16LE bytes)\n" +
            "  HP_BIOSConfig exec <method> [<name>=<value> ...]   call a provider method (SetComponentManagedMode managed=true, ...)\n" +
            "  HP_BIOSConfig reset <option> [<password>]          reset the BIOS to its defaults (option 3: settings and security;\n" +
            "                                                     the password in plain text: Reset encodes it)\n" +
            "  HP_BIOSSettingInstance | HP_BIOSPropertyInstance | HP_BIOSCommandInstance   enumerate the instance provider\n" +
            "  HP_TPMFirmware get <name> [<name> ...]             read the TPM provider (CurrentTPMVersion, ID, Version, ...)\n" +
            "  HP_TPMFirmware exec <method> [<name>=<value> ...]  UpdateTPMFirmware targetVersion=TPM2.0 reboot=false\n";

        private static readonly XNamespace Siam = "urn:siam";

        private const string PasswordUtilityPaths = @"SOFTWARE\HP\LANRAVAN\Paths";

        private static readonly bool passwordUtilityInstalled = InstallPasswordUtility();

        /// <summary>
        /// The host plays the client installer: when the registry value that BiosPasswordHelper reads for the password
        /// encoder's folder is absent (or names a folder without it), it names the host's folder, which holds the stand-in.
        /// </summary>
        private static bool InstallPasswordUtility()
        {
            string folder = WinRegistry.Read(RegistryHive.LocalMachine, PasswordUtilityPaths, "BcuBinaryPath") as string;
            if (folder == null || !File.Exists(Path.Combine(folder, "HPQPswd.exe")))
            {
                return WinRegistry.Write(RegistryHive.LocalMachine, PasswordUtilityPaths, "BcuBinaryPath", AppDomain.CurrentDomain.BaseDirectory) == 0;
            }
            return true;
        }

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunProviders(List<string> words)
        {
            string xmlResponse;
            int code;
            switch (words[0].ToLower())
            {
                case "hp_biosconfig":
                    new HP_BIOSConfig();
                    switch (words.Count > 1 ? words[1].ToLower() : "")
                    {
                        case "get":
                            code = HP_BIOSConfig.get(SiamRequest(words.Skip(2).Select(name => SiamElement("get_value", "name", name))), out xmlResponse);
                            return "get: " + code + " " + xmlResponse;
                        case "put":
                            XElement put = SiamElement("put_value", "name", words[2], new XAttribute("interpretAs", "string"), words[3]);
                            if (words.Count > 4)
                            {
                                put.SetAttributeValue("password", words[4]);
                            }
                            code = HP_BIOSConfig.put(SiamRequest(new[] { put }), out xmlResponse);
                            return "put: " + code + " " + xmlResponse;
                        case "exec":
                            code = HP_BIOSConfig.exec(SiamExecRequest(words), out xmlResponse);
                            return "exec: " + code + " " + xmlResponse;
                        case "reset":
                            return "Reset: " + HP_BIOSConfig.Reset(int.Parse(words[2]), words.Count > 3 ? words[3] : "");
                    }
                    return ProvidersUsage;
                case "hp_biossettinginstance":
                    return Enumerate(BIOSSettingInstance.Instances(), (BIOSSettingInstance i) => i.Name + " (" + i.Category + ")");
                case "hp_biospropertyinstance":
                    return Enumerate(BIOSPropertyInstance.Instances(), (BIOSPropertyInstance i) => i.SettingsLable + " min " + i.Min + " max " + i.Max);
                case "hp_bioscommandinstance":
                    return Enumerate(BIOSCommandInstance.Instances(), (BIOSCommandInstance i) => i.SettingsProperty);
                case "hp_tpmfirmware":
                    new HP_TPMFirmware();
                    switch (words.Count > 1 ? words[1].ToLower() : "")
                    {
                        case "get":
                            code = HP_TPMFirmware.get(SiamRequest(words.Skip(2).Select(name => SiamElement("get_value", "name", name))), out xmlResponse);
                            return "get: " + code + " " + xmlResponse;
                        case "exec":
                            code = HP_TPMFirmware.exec(SiamExecRequest(words), out xmlResponse);
                            return "exec: " + code + " " + xmlResponse;
                    }
                    return ProvidersUsage;
            }
            return null;
        }

        private static string Enumerate<T>(IEnumerable instances, System.Func<T, string> describe)
        {
            List<string> lines = instances.Cast<T>().Select(describe).ToList();
            return "Instances: " + lines.Count + (lines.Count > 0 ? "\n" + string.Join("\n", lines) : "");
        }

        /// <summary>exec's document: words[2] the method, then name=value parameters.</summary>
        private static string SiamExecRequest(List<string> words)
        {
            return SiamRequest(new[]
            {
                SiamElement("exec", "method", words[2], words.Skip(3).Select(p => p.Split(new[] { '=' }, 2))
                    .Select(p => SiamElement("parameter", "name", p[0], p.Length > 1 ? p[1] : "")).ToArray())
            });
        }

        private static XElement SiamElement(string element, string key, string name, params object[] content)
        {
            return new XElement(Siam + element, new XAttribute(key, name), content);
        }

        private static string SiamRequest(IEnumerable<XElement> directives)
        {
            return new XElement(Siam + "request", new XAttribute(XNamespace.Xmlns + "si", Siam), directives).ToString(SaveOptions.DisableFormatting);
        }
    }
}
