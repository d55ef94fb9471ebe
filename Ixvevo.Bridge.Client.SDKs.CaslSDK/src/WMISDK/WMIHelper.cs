// The client SDKs' access to WMI: BIOS commands through the BIOS command interface (BiosCommandInterface in root\WMI, one
// method a size of answer), property reads of any class, and BIOS event subscriptions (BiosEvent in root\WMI).
namespace Ixvevo.Bridge.Client.SDKs.WMISDK
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A BIOS command's return codes.
    /// </summary>
    public enum ApiResults
    {
        Success = 0,
    }

    public static class WMIHelper
    {
        private const string szBiosNameSpace = @"root\WMI";

        private static ManagementObject biosInterface;

        private static readonly Dictionary<int, ManagementEventWatcher> eventWatchers = new Dictionary<int, ManagementEventWatcher>();

        /// <summary>
        /// Runs a BIOS command: the answer holds "returnCode", the BIOS's return code (0 is success), and
        /// "returnData", the sizeOut bytes it returns (null when sizeOut is 0).
        /// </summary>
        public static Task<JObject> ExecuteBiosWmiCommandAsync(int command, int commandType, int sizeIn, byte[] dataIn, int sizeOut)
        {
            return Task.Run(() =>
            {
                ManagementObject inData = new ManagementClass(szBiosNameSpace + ":BiosCommandDataIn").CreateInstance();
                inData["Sign"] = Encoding.ASCII.GetBytes("BCMD");
                inData["Command"] = (uint)command;
                inData["CommandType"] = (uint)commandType;
                inData["Size"] = (uint)sizeIn;
                inData["Data"] = dataIn;

                string method = "BiosCommand" + sizeOut;
                ManagementObject bios = BiosInterface();
                ManagementBaseObject inParameters = bios.GetMethodParameters(method);
                inParameters["InData"] = inData;
                ManagementBaseObject outData = (ManagementBaseObject)bios.InvokeMethod(method, inParameters, null)["OutData"];

                return new JObject
                {
                    { "returnCode", Convert.ToInt32(outData["ReturnCode"]) },
                    { "returnData", new JValue(outData["Data"]) },
                };
            });
        }

        /// <summary>
        /// The property of the first instance of the class that the filter (a WQL condition, or null) selects.
        /// </summary>
        public static Task<T> GetWmiPropertyValueAsync<T>(string property, string wmiClass, string filter, string wmiNamespace)
        {
            return Task.Run(() => JToken.FromObject(GetValues(property, wmiClass, filter, wmiNamespace).First()).ToObject<T>());
        }

        /// <summary>
        /// The property of each instance of the class that the filter (a WQL condition, or null) selects.
        /// </summary>
        public static Task<T> GetWmiPropertyMultiValuesAsync<T>(string property, string wmiClass, string filter, string wmiNamespace)
        {
            return Task.Run(() => JToken.FromObject(GetValues(property, wmiClass, filter, wmiNamespace)).ToObject<T>());
        }

        /// <summary>
        /// Hands each BIOS event with this id to the handler as JSON: eventId and eventData (as T).
        /// </summary>
        public static Task StartBiosEventListeningAsync<T>(Action<string> handler, int eventId)
        {
            return Task.Run(() =>
            {
                ManagementEventWatcher watcher = new ManagementEventWatcher(new ManagementScope(szBiosNameSpace),
                    new EventQuery("select * from BiosEvent where eventId = " + eventId));
                watcher.EventArrived += (sender, e) => handler(new JObject
                {
                    { "eventId", Convert.ToInt32(e.NewEvent["eventId"]) },
                    { "eventData", JToken.FromObject(Convert.ChangeType(e.NewEvent["eventData"], typeof(T))) },
                }.ToString());
                watcher.Start();
                lock (eventWatchers)
                {
                    eventWatchers[eventId] = watcher;
                }
            });
        }

        public static Task StopBiosEventListeningAsync<T>(int eventId)
        {
            return Task.Run(() =>
            {
                ManagementEventWatcher watcher;
                lock (eventWatchers)
                {
                    if (eventWatchers.TryGetValue(eventId, out watcher))
                    {
                        eventWatchers.Remove(eventId);
                        watcher.Stop();
                        watcher.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// Lets go of the BIOS command interface; the next command finds it again.
        /// </summary>
        public static void CloseWMIConnection()
        {
            lock (eventWatchers)
            {
                biosInterface?.Dispose();
                biosInterface = null;
            }
        }

        private static ManagementObject BiosInterface()
        {
            lock (eventWatchers)
            {
                if (biosInterface == null)
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(szBiosNameSpace, "select * from BiosCommandInterface"))
                    {
                        biosInterface = searcher.Get().Cast<ManagementObject>().First();
                    }
                }
                return biosInterface;
            }
        }

        private static List<object> GetValues(string property, string wmiClass, string filter, string wmiNamespace)
        {
            string query = "select * from " + wmiClass + (string.IsNullOrEmpty(filter) ? "" : " where " + filter);
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiNamespace, query))
            {
                return searcher.Get().Cast<ManagementBaseObject>().Select(instance => instance[property]).ToList();
            }
        }
    }
}
