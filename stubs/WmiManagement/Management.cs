// Stand-in for System.Management (WMI): the types and members the parts call. Queries and method calls go to
// the in-memory repository of Repository.cs (one per machine, seeded from wmi.json); ManagementDateTimeConverter
// does its real work.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = new ManagementPath(path);
        }

        public ManagementPath Path { get; }
    }

    public class ObjectQuery
    {
        private readonly string queryString;

        public ObjectQuery(string queryString)
        {
            this.queryString = queryString;
        }

        public virtual string QueryString { get { return queryString; } }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string className)
            : base(null)
        {
            ClassName = className;
        }

        public string ClassName { get; set; }

        public string Condition { get; set; }

        public override string QueryString
        {
            get { return "select * from " + ClassName + (string.IsNullOrEmpty(Condition) ? "" : " where " + Condition); }
        }
    }

    public class InvokeMethodOptions
    {
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message)
            : base(message)
        {
        }
    }

    public class PropertyData
    {
        private readonly ManagementBaseObject owner;
        private readonly string name;

        internal PropertyData(ManagementBaseObject owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        public object Value
        {
            get { return owner[name]; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            this.owner = owner;
        }

        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(owner, propertyName); }
        }
    }

    /// <summary>A WMI object: an instance's properties, its class and where it lives, or a method's parameters.</summary>
    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(string className, string superclass, string computer, string ns)
        {
            properties["__CLASS"] = className;
            properties["__SUPERCLASS"] = superclass;
            properties["__SERVER"] = computer;
            properties["__NAMESPACE"] = ns;
        }

        internal string ClassName { get { return (string)properties["__CLASS"]; } }

        internal string Computer { get { return (string)properties["__SERVER"]; } }

        internal string Namespace { get { return (string)properties["__NAMESPACE"]; } }

        public object this[string propertyName]
        {
            get { object value; return properties.TryGetValue(propertyName, out value) ? value : null; }
            set { properties[propertyName] = value; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(this); }
        }

        public PropertyDataCollection SystemProperties
        {
            get { return new PropertyDataCollection(this); }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, string superclass, string computer, string ns)
            : base(className, superclass, computer, ns)
        {
        }

        /// <summary>An empty in-parameters object for the method; the caller sets the parameters on it.</summary>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject("__PARAMETERS", null, Computer, Namespace);
        }

        /// <summary>Runs the method of the device behind this instance's class; its out-parameters come back.</summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            return Repository.Invoke(this, methodName, inParameters);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementObjectSearcher(string scope, string queryString)
            : this(new ManagementScope(scope), new ObjectQuery(queryString))
        {
        }

        public ManagementScope Scope { get; }

        public ObjectQuery Query { get; }

        /// <summary>Copies of the instances that the query selects, subclasses' instances included.</summary>
        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Repository.Query(Scope.Path.Path, Query.QueryString));
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A class of the repository; CreateInstance makes an instance that is not stored (e.g. a method's embedded in-parameter).</summary>
    public class ManagementClass
    {
        private readonly string path;

        /// <summary>A class by its path: namespace:Class.</summary>
        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObject CreateInstance()
        {
            string[] parts = path.Split(':');
            return new ManagementObject(parts[1], null, "localhost", parts[0]);
        }
    }

    public class EventQuery : ObjectQuery
    {
        public EventQuery(string query)
            : base(query)
        {
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>Between Start and Stop, the events that the devices raise and the query selects arrive on a pool thread.</summary>
    public class ManagementEventWatcher : IDisposable
    {
        public ManagementEventWatcher(ManagementScope scope, EventQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementScope Scope { get; }

        public EventQuery Query { get; }

        public event EventArrivedEventHandler EventArrived;

        internal void Deliver(ManagementBaseObject newEvent)
        {
            EventArrived?.Invoke(this, new EventArrivedEventArgs(newEvent));
        }

        public void Start()
        {
            Repository.Watch(this, true);
        }

        public void Stop()
        {
            Repository.Watch(this, false);
        }

        public void Dispose()
        {
            Stop();
        }
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>DMTF form yyyyMMddHHmmss.ffffff+UUU, UUU being the offset from UTC in minutes.</summary>
        public static string ToDmtfDateTime(DateTime date)
        {
            TimeSpan offset = date.Kind == DateTimeKind.Utc ? TimeSpan.Zero : TimeZoneInfo.Local.GetUtcOffset(date);
            return date.ToString("yyyyMMddHHmmss.ffffff", System.Globalization.CultureInfo.InvariantCulture)
                + (offset < TimeSpan.Zero ? "-" : "+") + ((int)Math.Abs(offset.TotalMinutes)).ToString("000");
        }
    }
}
