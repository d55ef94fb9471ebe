// Stand-in for System.Management (WMI on the local machine): the types and members the server SDK calls.
// This machine has no WMI repository: a query finds no instances. ManagementDateTimeConverter does its real work.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { object value; return properties.TryGetValue(propertyName, out value) ? value : null; }
            set { properties[propertyName] = value; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items = new List<ManagementObject>();

        public int Count { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementScope Scope { get; }

        public ObjectQuery Query { get; }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection();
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
