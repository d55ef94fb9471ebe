// Stand-in for the site server (a server that commands other machines) and for its admin SDK's connection
// (namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine). Connect opens one in-memory
// site per process, seeded from site.json (embedded in this assembly). What the code creates and puts is what
// later queries and GetInstance return; the site's methods do only what the code relies on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Newtonsoft.Json.Linq;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlConnectionManager : ConnectionManagerBase
    {
        private Site site;

        public Dictionary<string, object> NamedValueDictionary { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Connect(string server)
        {
            if (string.IsNullOrEmpty(server))
            {
                throw new SmsException("No site server named");
            }
            site = Site.Open();
            NamedValueDictionary["ServerName"] = server;
            NamedValueDictionary["ConnectedSiteCode"] = site.SiteCode;
        }

        public void Close()
        {
            site = null;
        }

        internal Site Site
        {
            get
            {
                if (site == null)
                {
                    throw new SmsException("Not connected to a site server");
                }
                return site;
            }
        }

        public override QueryProcessorBase QueryProcessor { get { return new WqlQueryProcessor(this); } }

        public override IResultObject CreateInstance(string className)
        {
            return new WqlResultObject(this, className);
        }

        public override IResultObject CreateEmbeddedObjectInstance(string className)
        {
            return new WqlResultObject(this, className) { isEmbedded = true };
        }

        public override IResultObject GetInstance(string objectPath)
        {
            return Site.GetInstance(this, objectPath);
        }

        /// <summary>The class itself, on which the class's static methods run.</summary>
        public IResultObject GetClassObject(string className)
        {
            return new WqlResultObject(this, className);
        }

        public override IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> parameters)
        {
            return Site.ExecuteMethod(this, className, methodName, parameters, null);
        }
    }

    /// <summary>The in-memory site: its objects by class, the keys the seed declares for each class, and the DCM store.</summary>
    internal sealed class Site
    {
        private static readonly object openGate = new object();
        private static Site shared;

        internal readonly object Gate = new object();
        internal readonly string SiteCode;
        internal readonly Dictionary<string, object> DcmItems = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<WqlResultObject>> instances = new Dictionary<string, List<WqlResultObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly JObject classes;

        private Site(JObject seed)
        {
            classes = (JObject)seed["classes"];
            foreach (JProperty seededClass in ((JObject)seed["instances"]).Properties())
            {
                foreach (JObject item in seededClass.Value)
                {
                    All(seededClass.Name).Add(FromJson(seededClass.Name, item));
                }
            }
            SiteCode = (string)All("SMS_Site")[0].Value("SiteCode");
        }

        internal static Site Open()
        {
            lock (openGate)
            {
                if (shared == null)
                {
                    using (Stream stream = typeof(Site).Assembly.GetManifestResourceStream("site.json"))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        shared = new Site(JObject.Parse(reader.ReadToEnd()));
                    }
                }
                return shared;
            }
        }

        private static WqlResultObject FromJson(string className, JObject item)
        {
            WqlResultObject instance = new WqlResultObject(null, className);
            foreach (JProperty property in item.Properties())
            {
                if (property.Name == "EmbeddedProperties")
                {
                    foreach (JProperty embedded in ((JObject)property.Value).Properties())
                    {
                        WqlResultObject embeddedProperty = FromJson("SMS_EmbeddedProperty", (JObject)embedded.Value);
                        embeddedProperty.isEmbedded = true;
                        instance.embeddedProperties[embedded.Name] = embeddedProperty;
                    }
                }
                else
                {
                    instance.properties[property.Name] = ((JValue)property.Value).Value;
                }
            }
            return instance;
        }

        /// <summary>The stored objects of one class (call under Gate).</summary>
        internal List<WqlResultObject> All(string className)
        {
            List<WqlResultObject> list;
            if (!instances.TryGetValue(className, out list))
            {
                instances[className] = list = new List<WqlResultObject>();
            }
            return list;
        }

        internal WqlResultObject Find(string className, string propertyName, object value)
        {
            lock (Gate)
            {
                return All(className).FirstOrDefault(i => WqlQuery.Compare(i.Value(propertyName), value) == 0);
            }
        }

        internal IResultObject Query(WqlConnectionManager connection, string query)
        {
            WqlQuery parsed = new WqlQuery(query);
            lock (Gate)
            {
                return parsed.Run(this, connection);
            }
        }

        internal static WqlResultObject Bind(WqlResultObject instance, WqlConnectionManager connection)
        {
            WqlResultObject copy = instance.Copy(connection);
            copy.stored = instance;
            return copy;
        }

        /// <summary>Writes an object into the site: over the stored object with the same keys (or the one it was read from), else as a new one.</summary>
        internal void Put(WqlResultObjectBase item)
        {
            if (item.isEmbedded || item is WqlQueryResultsObject)
            {
                return;
            }
            lock (Gate)
            {
                if (item.className.Equals("SMS_Advertisement", StringComparison.OrdinalIgnoreCase) && Find("SMS_Collection", "CollectionID", item.Value("CollectionID")) == null)
                {
                    throw new SmsException("The site has no collection " + item.Value("CollectionID"));
                }
                WqlResultObject target = item.stored;
                JObject spec = classes.GetValue(item.className, StringComparison.OrdinalIgnoreCase) as JObject;
                if (spec != null)
                {
                    string[] keys = spec["keys"].ToObject<string[]>();
                    if (spec["auto"] != null && string.IsNullOrEmpty(ResultObjectProperty.Text(item.Value(keys[0]))))
                    {
                        item.properties[keys[0]] = NewKey(keys[0], (string)spec["auto"]);
                    }
                    target = All(item.className).FirstOrDefault(i => keys.All(k => WqlQuery.Compare(i.Value(k), item.Value(k)) == 0));
                }
                if (target == null || !All(item.className).Contains(target))
                {
                    target = new WqlResultObject(null, item.className);
                    foreach (JProperty value in (spec?["defaults"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    {
                        if (!item.properties.ContainsKey(value.Name))
                        {
                            item.properties[value.Name] = ((JValue)value.Value).Value;
                        }
                    }
                    All(item.className).Add(target);
                }
                int[] assignedCIs = item.Value("AssignedCIs") as int[];
                if (assignedCIs != null && assignedCIs.Length > 0 && item.Value("AssignedCI_UniqueID") == null)
                {
                    WqlResultObject assigned = All("SMS_ConfigurationItem").Concat(All("SMS_Application")).FirstOrDefault(i => WqlQuery.Compare(i.Value("CI_ID"), assignedCIs[0]) == 0);
                    item.properties["AssignedCI_UniqueID"] = assigned?.Value("CI_UniqueID");
                }
                WqlResultObject saved = item.Copy(null);
                target.properties = saved.properties;
                target.embeddedProperties = saved.embeddedProperties;
                item.stored = target;
                AddContentPackage(item);
            }
        }

        /// <summary>An application whose deployment types carry content gets the site's content package for it (once).</summary>
        private void AddContentPackage(WqlResultObjectBase item)
        {
            Application application = item.Value("Application") as Application;
            object modelName = item.Value("ModelName");
            if (application != null && application.DeploymentTypes.Any(d => d.Installer.Contents.Count > 0)
                && !All("SMS_ObjectContentInfo").Any(c => WqlQuery.Compare(c.Value("ObjectID"), modelName) == 0))
            {
                Add("SMS_ObjectContentInfo", "ObjectID", modelName, "PackageID", NewKey("PackageID", "site"));
            }
        }

        /// <summary>A new key: the next number over all objects' values of that key, or the site code and the next five hex digits.</summary>
        private object NewKey(string keyName, string kind)
        {
            IEnumerable<object> used = instances.Values.SelectMany(list => list).Select(i => i.Value(keyName)).Where(v => v != null);
            if (kind == "number")
            {
                return used.Select(v => Convert.ToInt64(v)).DefaultIfEmpty(0).Max() + 1;
            }
            int last = used.OfType<string>().Where(v => v.Length == SiteCode.Length + 5 && v.StartsWith(SiteCode, StringComparison.OrdinalIgnoreCase))
                           .Select(v => Convert.ToInt32(v.Substring(SiteCode.Length), 16)).DefaultIfEmpty(0).Max();
            return SiteCode + (last + 1).ToString("X5");
        }

        internal void Get(WqlResultObjectBase item)
        {
            lock (Gate)
            {
                if (item.stored == null || !All(item.className).Contains(item.stored))
                {
                    throw new SmsException("The object is not in the site");
                }
                WqlResultObject current = item.stored.Copy(item.connection);
                item.properties = current.properties;
                item.embeddedProperties = current.embeddedProperties;
            }
        }

        internal void Delete(WqlResultObjectBase item)
        {
            lock (Gate)
            {
                if (item.stored == null || !All(item.className).Remove(item.stored))
                {
                    throw new SmsException("The object is not in the site");
                }
                item.stored = null;
            }
        }

        /// <summary>Finds an object by its path, for example SMS_Collection.CollectionID='LAB00010'.</summary>
        internal IResultObject GetInstance(WqlConnectionManager connection, string objectPath)
        {
            int dot = objectPath.IndexOf('.');
            string className = dot < 0 ? objectPath : objectPath.Substring(0, dot);
            List<Match> keys = Regex.Matches(dot < 0 ? "" : objectPath.Substring(dot + 1), @"(\w+)\s*=\s*(?:'((?:\\.|[^'\\])*)'|""((?:\\.|[^""\\])*)""|([^,]+))").Cast<Match>().ToList();
            lock (Gate)
            {
                WqlResultObject found = All(className).FirstOrDefault(i => keys.All(k => WqlQuery.Compare(i.Value(k.Groups[1].Value),
                    WqlQuery.Unescape(k.Groups[2].Value + k.Groups[3].Value + k.Groups[4].Value.Trim())) == 0));
                if (found == null)
                {
                    throw new SmsException("Object not found: " + objectPath);
                }
                return Bind(found, connection);
            }
        }

        internal IResultObject ExecuteMethod(WqlConnectionManager connection, string className, string methodName, Dictionary<string, object> parameters, WqlResultObjectBase target)
        {
            WqlResultObject outParameters = new WqlResultObject(connection, "__PARAMETERS");
            outParameters.properties["ReturnValue"] = 0L;
            switch (className + "." + methodName)
            {
                case "SMS_TaskSequencePackage.SetSequence":
                    // Saves the package with its sequence, and records the packages its steps reference
                    WqlResultObjectBase package = (WqlResultObjectBase)parameters["TaskSequencePackage"];
                    package.properties["Sequence"] = parameters["TaskSequence"];
                    Put(package);
                    object packageID = package.Value("PackageID");
                    lock (Gate)
                    {
                        All("SMS_TaskSequencePackageReference").RemoveAll(r => WqlQuery.Compare(r.Value("PackageID"), packageID) == 0);
                        foreach (object referenced in ReferencedPackages((WqlResultObjectBase)parameters["TaskSequence"]).Distinct())
                        {
                            Add("SMS_TaskSequencePackageReference", "PackageID", packageID, "RefPackageID", referenced);
                        }
                    }
                    outParameters.properties["SavedTaskSequencePackagePath"] = "SMS_TaskSequencePackage.PackageID=\"" + packageID + "\"";
                    break;
                case "SMS_InventoryReport.ImportInventoryReport":
                    outParameters.properties["StatusCode"] = ImportInventoryClasses(parameters["MofBuffer"] as string) > 0 ? 0L : 1L;
                    break;
                case "SMS_Collection.AddMembershipRule":
                    List<IResultObject> rules = target.GetArrayItems("CollectionRules");
                    rules.Add((IResultObject)parameters["collectionRule"]);
                    target.SetArrayItems("CollectionRules", rules);
                    target.Put();
                    break;
                case "SMS_Collection.RequestRefresh":
                    RefreshMembers(target);
                    break;
                default:
                    throw new SmsException("The stand-in site has no method " + className + "." + methodName);
            }
            return outParameters;
        }

        private static IEnumerable<object> ReferencedPackages(WqlResultObjectBase step)
        {
            object packageID = step?.Value("PackageID");
            if (!string.IsNullOrEmpty(ResultObjectProperty.Text(packageID)))
            {
                yield return packageID;
            }
            foreach (WqlResultObjectBase child in step?.GetArrayItems("Steps") ?? new List<IResultObject>())
            {
                foreach (object referenced in ReferencedPackages(child))
                {
                    yield return referenced;
                }
            }
        }

        private void Add(string className, params object[] namesAndValues)
        {
            WqlResultObject instance = new WqlResultObject(null, className);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                instance.properties[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            All(className).Add(instance);
        }

        /// <summary>Registers each reporting class of a MOF (one that carries an SMS_Class_ID qualifier) as an SMS_InventoryClass.</summary>
        private int ImportInventoryClasses(string mof)
        {
            int imported = 0;
            lock (Gate)
            {
                foreach (Match reportingClass in Regex.Matches(mof ?? "", @"\[(?<q>[^\[\]]*)\]\s*class\s+(?<name>\w+)"))
                {
                    string qualifiers = reportingClass.Groups["q"].Value;
                    Match classID = Regex.Match(qualifiers, @"SMS_Class_ID\s*\(\s*""([^""]*)""", RegexOptions.IgnoreCase);
                    if (!classID.Success)
                    {
                        continue;
                    }
                    Match groupName = Regex.Match(qualifiers, @"SMS_Group_Name\s*\(\s*""([^""]*)""", RegexOptions.IgnoreCase);
                    All("SMS_InventoryClass").RemoveAll(c => WqlQuery.Compare(c.Value("SMSClassID"), classID.Groups[1].Value) == 0);
                    Add("SMS_InventoryClass", "ClassName", reportingClass.Groups["name"].Value, "SMSClassID", classID.Groups[1].Value,
                        "SMSGroupName", groupName.Success ? groupName.Groups[1].Value : reportingClass.Groups["name"].Value);
                    imported++;
                }
            }
            return imported;
        }

        /// <summary>Makes the collection's members the resources its direct rules name.</summary>
        private void RefreshMembers(WqlResultObjectBase collection)
        {
            List<IResultObject> rules = collection.GetArrayItems("CollectionRules");
            if (rules.Count == 0)
            {
                return;
            }
            object collectionID = collection.Value("CollectionID");
            lock (Gate)
            {
                All("SMS_FullCollectionMembership").RemoveAll(m => WqlQuery.Compare(m.Value("CollectionID"), collectionID) == 0);
                foreach (WqlResultObjectBase rule in rules)
                {
                    WqlResultObject resource = All(rule.Value("ResourceClassName") as string ?? "SMS_R_System").FirstOrDefault(r => WqlQuery.Compare(r.Value("ResourceID"), rule.Value("ResourceID")) == 0);
                    if (resource != null)
                    {
                        Add("SMS_FullCollectionMembership", "CollectionID", collectionID, "ResourceID", resource.Value("ResourceID"),
                            "Name", resource.Value("Name"), "IsClient", resource.Value("Client"));
                    }
                }
                collection.properties["MemberCount"] = (long)All("SMS_FullCollectionMembership").Count(m => WqlQuery.Compare(m.Value("CollectionID"), collectionID) == 0);
            }
            collection.Put();
        }
    }
}
