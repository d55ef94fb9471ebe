// Stand-in for the site server's admin SDK (namespace Microsoft.ConfigurationManagement.ManagementProvider):
// the connection, result-object and exception types the server parts call. Written from the callers;
// the in-memory site behind them is in WqlConnectionManager.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>A connection to a site: creates, finds and queries its objects and runs its methods.</summary>
    public abstract class ConnectionManagerBase
    {
        public abstract QueryProcessorBase QueryProcessor { get; }
        public abstract IResultObject CreateInstance(string className);
        public abstract IResultObject CreateEmbeddedObjectInstance(string className);
        public abstract IResultObject GetInstance(string objectPath);
        public abstract IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> parameters);
    }

    public abstract class QueryProcessorBase
    {
        public abstract IResultObject ExecuteQuery(string query);
    }

    /// <summary>One site object, an embedded object, a method's out-parameters, or a query's result set (enumerable).</summary>
    public interface IResultObject : IEnumerable, IDisposable
    {
        ResultObjectProperty this[string propertyName] { get; }
        Dictionary<string, string> PropertyList { get; }
        List<IResultObject> GenericsArray { get; }
        IResultObject Properties { get; }
        Dictionary<string, IResultObject> EmbeddedProperties { get; set; }
        ConnectionManagerBase ConnectionManager { get; }
        void Put();
        void Get();
        void Delete();
        List<IResultObject> GetArrayItems(string propertyName);
        void SetArrayItems(string propertyName, List<IResultObject> items);
        void SetSingleItem(string propertyName, IResultObject item);
        IResultObject ExecuteMethod(string methodName, Dictionary<string, object> parameters);
    }

    /// <summary>One property of a result object, read or written as the type the caller names.</summary>
    public sealed class ResultObjectProperty
    {
        private readonly IDictionary<string, object> properties;
        private readonly string name;

        internal ResultObjectProperty(IDictionary<string, object> properties, string name)
        {
            this.properties = properties;
            this.name = name;
        }

        public object ObjectValue
        {
            get { object value; return properties.TryGetValue(name, out value) ? value : null; }
            set { properties[name] = value; }
        }

        public string StringValue { get { return Text(ObjectValue); } set { ObjectValue = value; } }
        public int IntegerValue { get { return Convert.ToInt32(ObjectValue, CultureInfo.InvariantCulture); } set { ObjectValue = (long)value; } }
        public long LongValue { get { return Convert.ToInt64(ObjectValue, CultureInfo.InvariantCulture); } set { ObjectValue = value; } }
        public bool BooleanValue { get { return ObjectValue is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(ObjectValue, CultureInfo.InvariantCulture); } set { ObjectValue = value; } }
        public DateTime DateTimeValue { get { return ToDateTime(ObjectValue); } set { ObjectValue = value; } }
        public int[] IntegerArrayValue { get { return ObjectValue as int[]; } set { ObjectValue = value; } }
        public byte[] ByteArrayValue { get { return ObjectValue as byte[]; } set { ObjectValue = value; } }
        public string DataType { get { return ObjectValue == null ? "Null" : ObjectValue.GetType().Name; } }

        internal static string Text(object value)
        {
            if (value == null || value is string)
            {
                return (string)value;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return value is IFormattable ? ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static DateTime ToDateTime(object value)
        {
            string text = value as string;
            if (text == null)
            {
                return value == null ? DateTime.MinValue : (DateTime)value;
            }
            // DMTF form yyyyMMddHHmmss.ffffff+UUU, as the code writes it through ManagementDateTimeConverter
            Match dmtf = Regex.Match(text, @"^(\d{14})\.\d{6}[+-]\d{3}$");
            return dmtf.Success ? DateTime.ParseExact(dmtf.Groups[1].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture)
                                : DateTime.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    public class SmsException : Exception
    {
        public SmsException(string message) : base(message)
        {
        }
    }
}
