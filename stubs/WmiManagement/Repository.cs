// Stand-in for the WMI repository and its providers: one in-memory repository per machine, seeded from wmi.json
// (embedded): per namespace, classes (superclass, property defaults, property types other than uint32) and
// instances (a "__CLASS" and their properties). A query finds the instances of the class and of its subclasses;
// WQL as far as the parts' own queries go (select * from Class [where Prop = 'value' [and ...]]). Methods run in
// the devices listed in Methods (BiosDevice.cs, BiosCommandDevice.cs): a method gets the namespace, its in- and
// out-parameters and returns the out-parameter Return; a device's events go to the started event watchers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    internal class WmiNamespace
    {
        public readonly Dictionary<string, JObject> Classes = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        public readonly List<ManagementObject> Instances = new List<ManagementObject>();

        public string Superclass(string className)
        {
            JObject declaration;
            return Classes.TryGetValue(className, out declaration) ? (string)declaration["superclass"] : null;
        }

        /// <summary>Whether the class is the ancestor or a subclass of it.</summary>
        public bool IsA(string className, string ancestor)
        {
            for (string c = className; c != null; c = Superclass(c))
            {
                if (string.Equals(c, ancestor, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerable<ManagementObject> InstancesOf(string className)
        {
            return Instances.Where(i => IsA(i.ClassName, className));
        }
    }

    internal static class Repository
    {
        /// <summary>The devices' methods, by "Class.Method"; a subclass's instance runs its ancestors' methods.</summary>
        private static readonly Dictionary<string, Func<WmiNamespace, ManagementBaseObject, ManagementBaseObject, uint>> Methods =
            new Dictionary<string, Func<WmiNamespace, ManagementBaseObject, ManagementBaseObject, uint>>(StringComparer.OrdinalIgnoreCase)
            {
                { "HP_BIOSSettingInterface.SetBIOSSetting", BiosDevice.SetBIOSSetting },
                { "HP_BIOSSettingInterface.SetSystemDefaults", BiosDevice.SetSystemDefaults },
                { "BiosCommandInterface.BiosCommand0", (ns, inParameters, outParameters) => BiosCommandDevice.Execute(ns, inParameters, outParameters, 0) },
                { "BiosCommandInterface.BiosCommand4", (ns, inParameters, outParameters) => BiosCommandDevice.Execute(ns, inParameters, outParameters, 4) },
                { "BiosCommandInterface.BiosCommand128", (ns, inParameters, outParameters) => BiosCommandDevice.Execute(ns, inParameters, outParameters, 128) },
            };

        private static readonly Dictionary<string, Dictionary<string, WmiNamespace>> machines =
            new Dictionary<string, Dictionary<string, WmiNamespace>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The machine and namespace of a scope path: \\machine\namespace, or a namespace of this machine.</summary>
        private static WmiNamespace Namespace(string path, out string computer)
        {
            Match match = Regex.Match(path ?? "", @"^(?:\\\\([^\\]+)\\)?(.*)$");
            computer = match.Groups[1].Success && match.Groups[1].Value != "." ? match.Groups[1].Value : "localhost";
            return Namespace(computer, match.Groups[2].Value);
        }

        internal static WmiNamespace Namespace(string computer, string ns)
        {
            lock (machines)
            {
                Dictionary<string, WmiNamespace> machine;
                if (!machines.TryGetValue(computer, out machine))
                {
                    machine = machines[computer] = Seed(computer);
                }
                WmiNamespace found;
                if (!machine.TryGetValue(ns, out found))
                {
                    throw new ManagementException("Invalid namespace " + ns);
                }
                return found;
            }
        }

        /// <summary>A machine's namespaces as wmi.json seeds them.</summary>
        internal static Dictionary<string, WmiNamespace> Seed(string computer)
        {
            JObject seed;
            using (Stream stream = typeof(Repository).Assembly.GetManifestResourceStream("wmi.json"))
            using (StreamReader reader = new StreamReader(stream))
            {
                seed = JObject.Parse(reader.ReadToEnd());
            }
            Dictionary<string, WmiNamespace> machine = new Dictionary<string, WmiNamespace>(StringComparer.OrdinalIgnoreCase);
            foreach (JProperty nsEntry in seed.Properties())
            {
                WmiNamespace ns = machine[nsEntry.Name] = new WmiNamespace();
                foreach (JProperty c in ((JObject)nsEntry.Value["classes"] ?? new JObject()).Properties())
                {
                    ns.Classes[c.Name] = (JObject)c.Value;
                }
                foreach (JObject entry in (JArray)nsEntry.Value["instances"] ?? new JArray())
                {
                    string className = (string)entry["__CLASS"];
                    ManagementObject instance = new ManagementObject(className, ns.Superclass(className), computer, nsEntry.Name);
                    for (string c = className; c != null; c = ns.Superclass(c))
                    {
                        JObject declaration;
                        if (ns.Classes.TryGetValue(c, out declaration) && declaration["defaults"] != null)
                        {
                            foreach (JProperty p in ((JObject)declaration["defaults"]).Properties().Where(p => !instance.properties.ContainsKey(p.Name) && entry[p.Name] == null))
                            {
                                instance[p.Name] = Value(ns, className, p.Name, p.Value);
                            }
                        }
                    }
                    foreach (JProperty p in entry.Properties().Where(p => p.Name != "__CLASS"))
                    {
                        instance[p.Name] = Value(ns, className, p.Name, p.Value);
                    }
                    ns.Instances.Add(instance);
                }
            }
            return machine;
        }

        private static readonly Dictionary<string, Type> CimTypes = new Dictionary<string, Type>
        {
            { "string", typeof(string) }, { "boolean", typeof(bool) }, { "uint8", typeof(byte) }, { "uint16", typeof(ushort) },
            { "uint32", typeof(uint) }, { "uint64", typeof(ulong) }, { "sint16", typeof(short) }, { "sint32", typeof(int) },
            { "sint64", typeof(long) }, { "real64", typeof(double) },
        };

        /// <summary>A seed value as WMI hands it out: integers are uint32 unless the class names another type.</summary>
        private static object Value(WmiNamespace ns, string className, string property, JToken token)
        {
            string cimType = null;
            for (string c = className; c != null && cimType == null; c = ns.Superclass(c))
            {
                JObject declaration;
                if (ns.Classes.TryGetValue(c, out declaration))
                {
                    cimType = (string)declaration["types"]?[property];
                }
            }
            Type type = cimType != null ? CimTypes[cimType.TrimEnd('[', ']')] : null;
            switch (token.Type)
            {
                case JTokenType.Null:
                    return null;
                case JTokenType.Array:
                    JArray items = (JArray)token;
                    Type itemType = type ?? (items.Count > 0 && items[0].Type == JTokenType.Integer ? typeof(uint) : typeof(string));
                    Array array = Array.CreateInstance(itemType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i].ToObject(itemType), i);
                    }
                    return array;
                case JTokenType.Integer:
                    return token.ToObject(type ?? typeof(uint));
                default:
                    return token.ToObject(type ?? (token.Type == JTokenType.Boolean ? typeof(bool) : token.Type == JTokenType.Float ? typeof(double) : typeof(string)));
            }
        }

        private static ManagementObject Copy(ManagementObject instance)
        {
            ManagementObject copy = new ManagementObject(instance.ClassName, (string)instance["__SUPERCLASS"], instance.Computer, instance.Namespace);
            foreach (KeyValuePair<string, object> p in instance.properties)
            {
                copy.properties[p.Key] = p.Value is Array ? ((Array)p.Value).Clone() : p.Value;
            }
            return copy;
        }

        /// <summary>Whether an object is of the query's class (or a subclass) and meets its conditions.</summary>
        private static Func<ManagementBaseObject, bool> Selects(WmiNamespace ns, string queryString)
        {
            Match query = Regex.Match(queryString, @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.*))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!query.Success)
            {
                throw new ManagementException("Invalid query " + queryString);
            }
            List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
            foreach (Match condition in Regex.Matches(query.Groups[2].Value, @"(\w+)\s*=\s*(?:'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)""|(\S+))"))
            {
                string value = condition.Groups[2].Success ? condition.Groups[2].Value : condition.Groups[3].Success ? condition.Groups[3].Value : condition.Groups[4].Value;
                conditions.Add(new KeyValuePair<string, string>(condition.Groups[1].Value, Regex.Replace(value, @"\\(.)", "$1")));
            }
            return i => ns.IsA(i.ClassName, query.Groups[1].Value)
                && conditions.All(c => string.Equals(Convert.ToString(i[c.Key], Globalization.CultureInfo.InvariantCulture), c.Value, StringComparison.OrdinalIgnoreCase));
        }

        internal static List<ManagementObject> Query(string scopePath, string queryString)
        {
            string computer;
            WmiNamespace ns = Namespace(scopePath, out computer);
            Func<ManagementBaseObject, bool> selects = Selects(ns, queryString);
            lock (machines)
            {
                return ns.Instances.Where(i => selects(i)).Select(Copy).ToList();
            }
        }

        private static readonly List<ManagementEventWatcher> watchers = new List<ManagementEventWatcher>();

        internal static void Watch(ManagementEventWatcher watcher, bool started)
        {
            lock (watchers)
            {
                watchers.Remove(watcher);
                if (started)
                {
                    watchers.Add(watcher);
                }
            }
        }

        /// <summary>A device's event: it arrives, on a pool thread, at each started watcher of its namespace whose query selects it.</summary>
        internal static void Raise(WmiNamespace ns, ManagementBaseObject newEvent)
        {
            string computer;
            lock (watchers)
            {
                foreach (ManagementEventWatcher watcher in watchers.Where(w => Namespace(w.Scope.Path.Path, out computer) == ns && Selects(ns, w.Query.QueryString)(newEvent)))
                {
                    Threading.ThreadPool.QueueUserWorkItem(state => watcher.Deliver(newEvent));
                }
            }
        }

        internal static ManagementBaseObject Invoke(ManagementObject instance, string methodName, ManagementBaseObject inParameters)
        {
            WmiNamespace ns = Namespace(instance.Computer, instance.Namespace);
            for (string c = instance.ClassName; c != null; c = ns.Superclass(c))
            {
                Func<WmiNamespace, ManagementBaseObject, ManagementBaseObject, uint> method;
                if (Methods.TryGetValue(c + "." + methodName, out method))
                {
                    ManagementBaseObject outParameters = new ManagementBaseObject("__PARAMETERS", null, instance.Computer, instance.Namespace);
                    lock (machines)
                    {
                        outParameters["Return"] = method(ns, inParameters, outParameters);
                    }
                    return outParameters;
                }
            }
            throw new ManagementException("Method " + methodName + " not found on " + instance.ClassName);
        }
    }
}
