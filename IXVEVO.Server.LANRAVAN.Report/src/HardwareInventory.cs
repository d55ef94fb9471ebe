// The report node's hardware-inventory models: the site's inventory classes (by group name) and their properties.
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public class HardwareInventoryProperty
    {
        public HardwareInventoryProperty(string name, HardwareInventoryPropertyDataType dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public HardwareInventoryProperty(HardwareInventoryProperty property)
            : this(property.Name, property.DataType)
        {
            Value = property.Value;
        }

        public string Name { get; }
        public HardwareInventoryPropertyDataType DataType { get; }
        public string Value { get; set; }
    }

    public class HardwareInventoryClass
    {
        public string Name { get; set; }
        public List<HardwareInventoryProperty> Properties { get; set; }
    }

    /// <summary>A hardware-inventory criterion: the inventory class (group name) it reads.</summary>
    public class HardwareInventoryConditionStatement
    {
        public string ClassName { get; set; }
    }

    /// <summary>The site's hardware-inventory classes: each SMS_InventoryClass by group name, with the properties its SMS_G_System_ rows hold.</summary>
    public static class HardwareInventoryClassTable
    {
        public static List<HardwareInventoryClass> HardwareInventoryClasses { get; private set; } = new List<HardwareInventoryClass>();

        public static void InitializeHardwareInventoryTable(ConnectionManagerBase connection)
        {
            List<HardwareInventoryClass> classes = new List<HardwareInventoryClass>();
            try
            {
                foreach (IResultObject inventoryClass in connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_InventoryClass"))
                {
                    string[] classID = inventoryClass["SMSClassID"].StringValue.Split('|');
                    List<HardwareInventoryProperty> properties = new List<HardwareInventoryProperty>();
                    foreach (IResultObject row in connection.QueryProcessor.ExecuteQuery(string.Format("SELECT * FROM SMS_G_System_{0}", classID[1])))
                    {
                        foreach (string name in row.PropertyList.Keys.Where(k => k != "ResourceID"))
                        {
                            object value = row[name].ObjectValue;
                            properties.Add(new HardwareInventoryProperty(name, value is DateTime ? HardwareInventoryPropertyDataType.DateTime
                                : value is string || value == null ? HardwareInventoryPropertyDataType.String : HardwareInventoryPropertyDataType.Number));
                        }
                        break;
                    }
                    classes.Add(new HardwareInventoryClass { Name = inventoryClass["SMSGroupName"].StringValue, Properties = properties });
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
            HardwareInventoryClasses = classes;
        }
    }
}
