// Stand-in for the BIOS behind the instrumented-BIOS WMI interface (HP_BIOSSettingInterface): SetBIOSSetting checks
// the setup password once one is set, checks the value against the setting's type (enumeration: one of
// PossibleValues; string and password: MinLength..MaxLength; integer: LowerBound..UpperBound; ordered list: items of
// Elements, the ones not named keep their order after the named ones) and stores it at once; SetSystemDefaults puts
// back the seeded values of every setting but the passwords. Return codes: 0 success, 1 not supported (no such
// setting), 5 invalid parameter, 6 access denied (wrong password, read-only setting).
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    internal static class BiosDevice
    {
        private const string Utf16 = "<utf-16/>";

        /// <summary>The passwords set, by their setting instance (WMI never hands them out).</summary>
        private static readonly Dictionary<ManagementObject, string> passwords = new Dictionary<ManagementObject, string>();

        private static string Plain(object password)
        {
            string text = password as string ?? "";
            return text.StartsWith(Utf16) ? text.Substring(Utf16.Length) : text;
        }

        /// <summary>Whether the password is the setup password, or no setup password is set.</summary>
        private static bool Authorized(WmiNamespace ns, object password)
        {
            ManagementObject setup = ns.InstancesOf("HP_BIOSPassword").FirstOrDefault(s => (string)s["Name"] == "Setup Password");
            string current;
            return setup == null || !passwords.TryGetValue(setup, out current) || current == "" || current == Plain(password);
        }

        internal static uint SetBIOSSetting(WmiNamespace ns, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            string name = (string)inParameters["Name"];
            string value = (string)inParameters["Value"] ?? "";
            ManagementObject setting = ns.InstancesOf("HP_BIOSSetting").FirstOrDefault(s => (string)s["Name"] == name);
            if (setting == null)
            {
                return 1;
            }
            if (!Authorized(ns, inParameters["Password"]) || Convert.ToUInt32(setting["IsReadOnly"]) == 1)
            {
                return 6;
            }
            if (ns.IsA(setting.ClassName, "HP_BIOSEnumeration"))
            {
                string[] possible = (string[])setting["PossibleValues"];
                if (!possible.Contains(value))
                {
                    return 5;
                }
                setting["CurrentValue"] = value;
                setting["Value"] = string.Join(",", possible.Select(v => v == value ? "*" + v : v));
            }
            else if (ns.IsA(setting.ClassName, "HP_BIOSString"))
            {
                if (value.Length < Convert.ToUInt32(setting["MinLength"]) || value.Length > Convert.ToUInt32(setting["MaxLength"]))
                {
                    return 5;
                }
                setting["Value"] = value;
            }
            else if (ns.IsA(setting.ClassName, "HP_BIOSInteger"))
            {
                long number;
                if (!long.TryParse(value, out number) || number < Convert.ToUInt32(setting["LowerBound"]) || number > Convert.ToUInt32(setting["UpperBound"]))
                {
                    return 5;
                }
                setting["Value"] = number.ToString();
            }
            else if (ns.IsA(setting.ClassName, "HP_BIOSOrderedList"))
            {
                string[] items = value.Split(',').Select(v => v.Trim()).Where(v => v != "").ToArray();
                string[] elements = (string[])setting["Elements"];
                if (items.Length == 0 || items.Distinct().Count() != items.Length || items.Any(v => !elements.Contains(v)))
                {
                    return 5;
                }
                string[] current = ((string)setting["Value"]).Split(',');
                setting["Value"] = string.Join(",", items.Concat(current.Except(items)));
            }
            else if (ns.IsA(setting.ClassName, "HP_BIOSPassword"))
            {
                string password = Plain(value);
                if (!value.StartsWith(Utf16) || (password != "" && (password.Length < Convert.ToUInt32(setting["MinLength"]) || password.Length > Convert.ToUInt32(setting["MaxLength"]))))
                {
                    return 5;
                }
                passwords[setting] = password;
                setting["IsSet"] = password == "" ? 0u : 1u;
            }
            return 0;
        }

        internal static uint SetSystemDefaults(WmiNamespace ns, ManagementBaseObject inParameters, ManagementBaseObject outParameters)
        {
            if (!Authorized(ns, inParameters["Password"]))
            {
                return 6;
            }
            ManagementObject first = ns.Instances.First();
            WmiNamespace seeded = Repository.Seed(first.Computer)[first.Namespace];
            foreach (ManagementObject setting in ns.InstancesOf("HP_BIOSSetting").Where(s => !ns.IsA(s.ClassName, "HP_BIOSPassword")))
            {
                ManagementObject seed = seeded.InstancesOf("HP_BIOSSetting").First(s => (string)s["Name"] == (string)setting["Name"]);
                foreach (string property in new[] { "Value", "CurrentValue" }.Where(seed.properties.ContainsKey))
                {
                    setting[property] = seed[property];
                }
            }
            return 0;
        }
    }
}
