// Stand-in for the site server's admin SDK (namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine):
// the result objects of the in-memory site. An object read from the site is a copy bound to the stored
// instance: Put writes it back, Get reads it again, Delete removes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public abstract class WqlResultObjectBase : IResultObject
    {
        internal readonly WqlConnectionManager connection;
        internal readonly string className;
        internal Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal Dictionary<string, IResultObject> embeddedProperties = new Dictionary<string, IResultObject>(StringComparer.OrdinalIgnoreCase);
        internal List<IResultObject> parts = new List<IResultObject>();
        internal WqlResultObject stored;
        internal bool isEmbedded;

        internal WqlResultObjectBase(WqlConnectionManager connection, string className)
        {
            this.connection = connection;
            this.className = className;
        }

        internal object Value(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) ? value : null;
        }

        public ResultObjectProperty this[string propertyName] { get { return new ResultObjectProperty(properties, propertyName); } }

        public Dictionary<string, string> PropertyList
        {
            get { return properties.ToDictionary(p => p.Key, p => ResultObjectProperty.Text(p.Value), StringComparer.OrdinalIgnoreCase); }
        }

        /// <summary>The parts of a joined row, one object per class, in the order the select list names them.</summary>
        public List<IResultObject> GenericsArray { get { return parts; } }

        public IResultObject Properties { get { return this; } }

        public Dictionary<string, IResultObject> EmbeddedProperties { get { return embeddedProperties; } set { embeddedProperties = value; } }

        public ConnectionManagerBase ConnectionManager { get { return connection; } }

        public void Put()
        {
            connection.Site.Put(this);
        }

        public void Get()
        {
            connection.Site.Get(this);
        }

        public void Delete()
        {
            connection.Site.Delete(this);
        }

        public void Dispose()
        {
        }

        public List<IResultObject> GetArrayItems(string propertyName)
        {
            object items;
            properties.TryGetValue(propertyName, out items);
            return new List<IResultObject>((items as List<IResultObject>) ?? new List<IResultObject>());
        }

        public void SetArrayItems(string propertyName, List<IResultObject> items)
        {
            properties[propertyName] = items;
        }

        public void SetSingleItem(string propertyName, IResultObject item)
        {
            properties[propertyName] = item;
        }

        public IResultObject ExecuteMethod(string methodName, Dictionary<string, object> parameters)
        {
            return connection.Site.ExecuteMethod(connection, className, methodName, parameters, this);
        }

        public virtual IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<IResultObject>().GetEnumerator();
        }

        /// <summary>A copy that shares nothing changeable with this object; the site binds it where it hands it out.</summary>
        internal WqlResultObject Copy(WqlConnectionManager owner)
        {
            WqlResultObject copy = new WqlResultObject(owner, className) { isEmbedded = isEmbedded };
            foreach (KeyValuePair<string, object> property in properties)
            {
                copy.properties[property.Key] = CopyValue(property.Value, owner);
            }
            foreach (KeyValuePair<string, IResultObject> property in embeddedProperties)
            {
                copy.embeddedProperties[property.Key] = (IResultObject)CopyValue(property.Value, owner);
            }
            return copy;
        }

        internal static object CopyValue(object value, WqlConnectionManager owner)
        {
            if (value is WqlResultObjectBase)
            {
                return ((WqlResultObjectBase)value).Copy(owner);
            }
            if (value is List<IResultObject>)
            {
                return ((List<IResultObject>)value).Select(item => (IResultObject)CopyValue(item, owner)).ToList();
            }
            return value is Array ? ((Array)value).Clone() : value;
        }
    }

    /// <summary>One object of the site (an instance, an embedded object, a class object or a method's out-parameters).</summary>
    public class WqlResultObject : WqlResultObjectBase
    {
        internal WqlResultObject(WqlConnectionManager connection, string className) : base(connection, className)
        {
        }
    }

    /// <summary>The objects a query returns, in the site's order.</summary>
    public class WqlQueryResultsObject : WqlResultObjectBase
    {
        private readonly List<IResultObject> results;

        internal WqlQueryResultsObject(WqlConnectionManager connection, List<IResultObject> results) : base(connection, "")
        {
            this.results = results;
        }

        public override IEnumerator GetEnumerator()
        {
            return results.GetEnumerator();
        }
    }
}
