/*
 * Builds device reports from Configuration Manager data through the shared connection that
 * Initialise stores. A collection name is resolved to its ID and then to the ResourceIDs of its
 * client members. Each member is then checked for baseline compliance, a WQL condition or
 * inventory values before GetDeviceInfo fills its row. Initialise must run first, because it sets
 * the connection, loads the hardware inventory class table that the property lookups read, and
 * imports the two inventory class definitions. Inventory values are read by resolving a group name
 * to its SMS_G_System_ view and querying one device at a time. Most failures are logged and turned
 * into empty strings, empty lists, null or false rather than thrown.
 */
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using IXVEVO.Server.LANRAVAN.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public static partial class ReportUtils
    {
        /// <summary>
        /// Keeps the first connection it is ever given; later calls leave the stored connection
        /// unchanged but still reload the inventory class table and import both definitions again.
        /// The connection is set before the table load and the imports because both of them use it.
        /// </summary>
        public static void Initialise(ConnectionManagerBase connection)
        {
            if (connectionManager == null)
            {
                connectionManager = connection;
            }

            // The table must be loaded here because GetHardwareInventoryClasses and
            // GetHardwareInventoryProperties only read it and never load it themselves.
            HardwareInventoryClassTable.InitializeHardwareInventoryTable(connectionManager);
            // Each name is first tried as a file path and, when no such file exists, read as an
            // embedded resource of the same name; a failed import is only logged, so Initialise
            // carries on to the next one.
            ImportHardwareInventoryFromFile("IXVEVO.Server.LANRAVAN.Report.MOFs.EasyCleanReportingData.mof");
            ImportHardwareInventoryFromFile("IXVEVO.Server.LANRAVAN.Report.MOFs.Win32Baseboard.mof");
        }

        /// <summary>
        /// Returns null, not an empty list, when the name matches no collection or the collection
        /// has no client members. ReportType is cast to FeatureType by numeric value to choose
        /// which configuration item of each assigned baseline is checked. A member is kept when its
        /// newest compliance record among those items says compliant; for NoPolicyReport every
        /// member is kept.
        /// </summary>
        public static List<DeviceInformation> GetCompliantDevicesList(string collectionName, ReportType reportType)
        {
            string collectionID = GetCollectionIDFromName(collectionName);
            if (string.IsNullOrEmpty(collectionID))
            {
                return null;
            }

            List<string> collectionMembers = GetCollectionMembers(collectionID);
            if (collectionMembers.Count == 0)
            {
                return null;
            }

            // The list holds configuration item model names, which IsDeviceCompliantWithPolicy
            // matches against ModelName in compliance history.
            List<string> baselineAssignmentList = GetBaselineAssignments(collectionID, (FeatureType)reportType);
            List<DeviceInformation> deviceInventory = new List<DeviceInformation>();
            foreach (string deviceId in collectionMembers)
            {
                LogService.GetInstance().Info(string.Format("Checking deviceid: {0}", deviceId));
                bool isDeviceCompliant = false;
                if (reportType != ReportType.NoPolicyReport)
                {
                    isDeviceCompliant = IsDeviceCompliantWithPolicy(deviceId, baselineAssignmentList);
                }
                else
                {
                    isDeviceCompliant = true;
                }

                LogService.GetInstance().Info(string.Format("Policy compliance = {0} ", isDeviceCompliant));
                if (isDeviceCompliant)
                {
                    // GetDeviceInfo does not return null; when its query fails the entry carries
                    // only DeviceId and still counts toward the report.
                    DeviceInformation devInfo = GetDeviceInfo(deviceId);
                    deviceInventory.Add(devInfo);
                    LogService.GetInstance().Info(string.Format("Device ID {0} included in report", deviceId));
                }
            }

            return deviceInventory;
        }

        /// <summary>
        /// Unlike GetCompliantDevicesList, this returns an empty list for an unknown or empty
        /// collection and lists every client member whatever its compliance. For NoPolicyReport
        /// ComplianceStatus stays null, so consumers must allow for a null status.
        /// </summary>
        public static List<DeviceComplianceInformation> GetComplianceInformationList (string collectionName, ReportType reportType)
        {
            string collectionID = GetCollectionIDFromName(collectionName);
            if (string.IsNullOrEmpty(collectionID))
            {
                return new List<DeviceComplianceInformation>();
            }

            List<string> collectionMembers = GetCollectionMembers(collectionID);
            if (collectionMembers.Count == 0)
            {
                return new List<DeviceComplianceInformation>();
            }

            List<string> baselineAssignmentList = GetBaselineAssignments(collectionID, (FeatureType)reportType);
            List<DeviceComplianceInformation> DeviceComplianceInformationList = new List<DeviceComplianceInformation>();
            foreach (string deviceId in collectionMembers)
            {
                LogService.GetInstance().Info(string.Format("Checking deviceid: {0}", deviceId));

                DeviceComplianceStatus complianceStatus = null;
                if (reportType != ReportType.NoPolicyReport)
                {
                    // Status is false when no compliance record exists or on error; the start time
                    // and model name come from the newest record found.
                    complianceStatus = GetDeviceComplianceStatus(deviceId, baselineAssignmentList);
                }

                LogService.GetInstance().Info(string.Format("Policy compliance = {0} ", complianceStatus));

                DeviceInformation devInfo = GetDeviceInfo(deviceId);
                DeviceComplianceInformation DeviceComplianceInformation = new DeviceComplianceInformation()
                {
                    ComplianceStatus = complianceStatus,
                    DeviceInfo = devInfo
                };
                DeviceComplianceInformationList.Add(DeviceComplianceInformation);
                LogService.GetInstance().Info(string.Format("Device ID {0} : Status = {1}", deviceId, complianceStatus));
            }

            return DeviceComplianceInformationList;
        }

        /// <summary>
        /// Only the first returned row decides: IsSet equal to the string "1" gives Set, and any
        /// other value gives NotSet. No rows, a null result or an exception all give Unknown.
        /// deviceID goes into the query unquoted, so it must be a numeric ResourceID.
        /// </summary>
        public static BiosPasswordResultStatus IsBiosPasswordSet(string deviceID)
        {

            try
            {
                string query = String.Format(
                @"SELECT * FROM SMS_G_System_HPBIOS_BIOSPASSWORD where ResourceID = {0} and Name = 'Setup Password'",
                     deviceID);

                IResultObject queryResult = connectionManager.QueryProcessor.ExecuteQuery(query);
                LogService.GetInstance().Info(string.Format("Executed query {0}: ", query));

                if (queryResult == null)
                {
                    LogService.GetInstance().Error(string.Format("Query did not return any object."));
                    return BiosPasswordResultStatus.Unknown;
                }

                foreach (IResultObject biosPassword in queryResult)
                {
                    string isSet = biosPassword.PropertyList["IsSet"];
                    LogService.GetInstance().Info(string.Format("DeviceID: {0} IsSet: {1}", biosPassword.PropertyList["ResourceID"], biosPassword.PropertyList["IsSet"]));
                    if(isSet == "1")
                    {
                        return BiosPasswordResultStatus.Set;
                    }
                    else
                    {
                        return BiosPasswordResultStatus.NotSet;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception encountered: ", ex);
            }

            return BiosPasswordResultStatus.Unknown;
        }
        /// <summary>
        /// Returns SMBIOSBIOSVersion from the first PC BIOS row for the device, or an empty string
        /// when there is no row, the result is null or the query fails.
        /// </summary>
        public static string GetBiosVersion(string deviceID)
        {
            try
            {
                string query = String.Format(
                    @"SELECT * FROM SMS_G_System_PC_BIOS  where ResourceID = {0}",
                    deviceID);

                IResultObject queryResult = connectionManager.QueryProcessor.ExecuteQuery(query);
                LogService.GetInstance().Info(string.Format("Executed query {0}: ", query));

                if (queryResult == null)
                {
                    LogService.GetInstance().Error(string.Format("Query did not return any object."));
                    return "";
                }

                foreach (IResultObject pcBios in queryResult)
                {
                    string biosVersion = pcBios.PropertyList["SMBIOSBIOSVersion"];
                    LogService.GetInstance().Info(string.Format("DeviceID: {0} SMBIOSBIOSVersion: {1}", pcBios.PropertyList["ResourceID"], pcBios.PropertyList["SMBIOSBIOSVersion"]));
                    return biosVersion;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception encountered: ", ex);
            }

            return "";
        }

        /// <summary>
        /// Turns per-model counts into whole percentages of devices.Count using integer division,
        /// so shares are rounded down and may sum to less than 100. Example: models A, A, B give
        /// counts A=2 and B=1, then A = 2*100/3 = 66 and B = 1*100/3 = 33. An empty list leaves the
        /// dictionary empty, so the second loop never runs and no division by zero occurs.
        /// </summary>
        public static Dictionary<string, int> ComputePlatformDistribution (List<DeviceInformation> devices)
        {
            Dictionary<string, int> modelVsCount = new Dictionary<string, int>();
            foreach (DeviceInformation device in devices)
            {
                string deviceModel = device.Model;
                if (!modelVsCount.ContainsKey(deviceModel))
                {
                    modelVsCount.Add(deviceModel, 1);
                }
                else
                {
                    modelVsCount[deviceModel] += 1;
                }
            }

            // ElementAt walks Keys and Values afresh on each pass; because only existing keys are
            // overwritten, the i-th key and the i-th value still belong together.
            for (int i = 0; i < modelVsCount.Count; i++)
            {
                string key = modelVsCount.Keys.ElementAt(i);
                int count = modelVsCount.Values.ElementAt(i) * 100 / devices.Count;
                modelVsCount[key] = count;
            }

            return modelVsCount;
        }

        /// <summary>
        /// GetAllCollections returns null when its query fails; enumerating that null throws, and
        /// the empty catch turns it into an empty list, as it does any other failure.
        /// </summary>
        public static List<string> GetAllCollectionNames()
        {
            List<string> collections = new List<string>();

            try
            {
                var allCollections = GetAllCollections();
                foreach (IResultObject collection in allCollections)
                {
                    collections.Add(collection.PropertyList["Name"]);
                }
            }
            catch { }

            return collections;
        }

        /// <summary>
        /// Compares names with ordinal, case-sensitive equality. A failed collection query gives
        /// null, and Cast then throws to the caller instead of returning false.
        /// </summary>
        public static bool IsCollectionPresent(string collectionName)
        {
            var collections = GetAllCollections().Cast<IResultObject>().Select(c => (string)c.PropertyList["Name"]);
            foreach (string c in collections)
            {
                if (c == collectionName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for an empty name, for a name that already exists or on any exception. The
        /// collection is saved before members are added. A later failure, such as a deviceId that
        /// int.Parse rejects, therefore leaves the saved collection with only the rules added so
        /// far, while the method returns false.
        /// </summary>
        public static bool CreateCollection(List<string> deviceIdList, string collectionName)
        {
            try
            {
                WqlConnectionManager connection = connectionManager as WqlConnectionManager;
                // The instance is created before the name checks, but nothing reaches the site
                // until Put.
                IResultObject newCollection = connection.CreateInstance("SMS_Collection");
                if (string.IsNullOrEmpty(collectionName))
                    return false;

                if (ReportUtils.IsCollectionPresent(collectionName))
                {
                    return false;
                }

                newCollection["Name"].StringValue = collectionName;
                newCollection["CollectionType"].IntegerValue = 2; // device type
                newCollection["LimitToCollectionID"].StringValue = "SMS00001";
                newCollection["LimitToCollectionName"].StringValue = "All Systems";
                newCollection.Put();
                // Get reloads the saved instance from the provider, so the AddMembershipRule calls
                // below run against the stored collection.
                newCollection.Get();
                foreach (string deviceId in deviceIdList)
                {
                    IResultObject NewCollectionRule = connection.CreateInstance("SMS_CollectionRuleDirect");
                    NewCollectionRule["ResourceClassName"].StringValue = "SMS_R_System";
                    // Each ID must parse as an int; a non-numeric ID throws, and the outer catch
                    // returns false.
                    NewCollectionRule["ResourceID"].IntegerValue = int.Parse(deviceId);

                    Dictionary<string, object> collectionRuleParams = new Dictionary<string, object>();
                    collectionRuleParams.Add("collectionRule", NewCollectionRule);
                    newCollection.ExecuteMethod("AddMembershipRule", collectionRuleParams);
                }

                Dictionary<string, object> Parameters = new Dictionary<string, object>();
                Parameters.Add("IncludeSubCollections", false);
                // Asks the site to re-evaluate membership so the direct rules take effect;
                // subcollections are not refreshed.
                newCollection.ExecuteMethod("RequestRefresh", Parameters);

                return true;

            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Lists names from the class table that Initialise loads, in table order, so the result
        /// depends on Initialise having run.
        /// </summary>
        public static List<string> GetHardwareInventoryClasses()
        {
            List<string> list = new List<string>();
            foreach (HardwareInventoryClass t in HardwareInventoryClassTable.HardwareInventoryClasses)
            {
                list.Add(t.Name);
            }
            return list;
        }

        /// <summary>
        /// The group name "HPEC" bypasses the table and returns the fixed list from
        /// GetEasyCleanPropertyList. Otherwise the first class whose Name matches exactly supplies
        /// its properties, and an unknown name yields an empty list. ToList builds a new list that
        /// holds the table's own property objects, so callers that set Value write into the shared
        /// table entries.
        /// </summary>
        public static List<HardwareInventoryProperty> GetHardwareInventoryProperties(string inventoryClassName)
        {
            LogService.GetInstance().Info(string.Format("Getting properties for {0} class", inventoryClassName));
            if (inventoryClassName == "HPEC")
            {
                return GetEasyCleanPropertyList();
            }

            foreach (HardwareInventoryClass hwrdInvClass in HardwareInventoryClassTable.HardwareInventoryClasses)
            {
                if (hwrdInvClass.Name == inventoryClassName)
                {
                    foreach (HardwareInventoryProperty hp in hwrdInvClass.Properties)
                    {
                        LogService.GetInstance().Info(string.Format("Property name: {0}", hp.Name));
                    }
                    return hwrdInvClass.Properties.ToList();
                }
            }
            return new List<HardwareInventoryProperty>();
        }

        /// <summary>
        /// Returns one Model per inventory row of each client member, in member order, with
        /// duplicates kept. Unlike the report methods, it does not check whether the collection
        /// name resolved, and query exceptions reach the caller.
        /// </summary>
        public static List<string> GetPlatforms(string collectionName)
        {
            List<string> list = new List<string>();
            string collectionId = GetCollectionIDFromName(collectionName);
            List<string> members = GetCollectionMembers(collectionId);
            foreach (string deviceId in members)
            {
                string query = string.Format("SELECT Model FROM SMS_G_System_COMPUTER_SYSTEM WHERE  ResourceID={0}", deviceId);
                IResultObject value = connectionManager.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject iresult in value)
                {
                    list.Add(iresult["Model"].StringValue);
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the query from the field, class and device ID exactly as given, with no quoting,
        /// and returns the first row's field as a string. No rows or a failed query give an empty
        /// string.
        /// </summary>
        public static string GetHardwareInventoryPropertyValue(string hardwareInventoryClassName, string fieldName, string deviceID)
        {
            string query = string.Format(@"SELECT {0}  FROM {1} where  ResourceID= {2}",
                fieldName, hardwareInventoryClassName, deviceID);

            string value = "";
            try
            {
                IResultObject resultObject = connectionManager.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject ro in resultObject)
                {
                    value = ro[fieldName].StringValue;
                    break;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
            return value;
        }

        /// <summary>
        /// Queries each property of the class separately and keys the results as "group.property",
        /// using the name passed in rather than the resolved SMS_G_System_ view. Each Value is
        /// cleared before reading, so a device with no rows gets an empty string; a failed query or
        /// read gives "Not found". A new HardwareInventoryProperty is stored because the working
        /// object belongs to the shared list and is overwritten on the next call.
        /// </summary>
        public static Dictionary<string, HardwareInventoryProperty> GetSingleHardwareInventoryPropertyValuesForClass(string hardwareInventoryClassName, string deviceID)
        {
            Dictionary<string, HardwareInventoryProperty> dictionary = new Dictionary<string, HardwareInventoryProperty>();
            List<HardwareInventoryProperty> properties = GetHardwareInventoryProperties(hardwareInventoryClassName);
            // The group name is resolved to its view name once, before the per-property loop.
            string originalClassName = GetHardareInventoryClassName(hardwareInventoryClassName);
            foreach (HardwareInventoryProperty hardwareInventoryProperty in properties)
            {
                string propertyName = hardwareInventoryProperty.Name;
                string query = string.Format(@"SELECT {0}  FROM {1} where  ResourceID= {2}", propertyName,
                    originalClassName, deviceID);
                LogService.GetInstance().Info(query);
                try
                {
                    IResultObject resultObject = connectionManager.QueryProcessor.ExecuteQuery(query);
                    hardwareInventoryProperty.Value = "";
                    foreach (IResultObject ro in resultObject)
                    {
                        string value = "";
                        if (hardwareInventoryProperty.DataType == HardwareInventoryPropertyDataType.DateTime)
                        {
                            value = ro[propertyName].DateTimeValue.ToString();
                        }
                        else if (hardwareInventoryProperty.DataType == HardwareInventoryPropertyDataType.Number)
                        {
                            // A Number property that cannot be read as an integer is logged and
                            // then read again as a string, instead of failing the whole property.
                            try
                            {
                                value = ro[propertyName].IntegerValue.ToString();
                            }
                            catch (Exception ex)
                            {
                                LogService.GetInstance().Error(ex);
                                string memberUsedForLogging = string.Format("{0}.{1}", hardwareInventoryClassName, propertyName);
                                LogService.GetInstance().Error(string.Format("Trying to read {0} as a string\n", memberUsedForLogging));
                                value = ro[propertyName].StringValue;
                            }
                        }
                        else
                        {
                            value = ro[propertyName].StringValue;
                        }
                        hardwareInventoryProperty.Value = value;
                        break;
                    }

                    string memberUsed = string.Format("{0}.{1}", hardwareInventoryClassName, propertyName);
                    dictionary.Add(memberUsed, new HardwareInventoryProperty(hardwareInventoryProperty));
                }
                catch (Exception ex)
                {
                    LogService.GetInstance().Error(ex);
                    string value = "Not found";
                    hardwareInventoryProperty.Value = value;
                    string memberUsedForLogging = string.Format("{0}.{1}", hardwareInventoryClassName, propertyName);
                    LogService.GetInstance().Error(string.Format("Value of {0} not found\n", memberUsedForLogging));
                    string memberUsed = string.Format("{0}.{1}", hardwareInventoryClassName, propertyName);
                    dictionary.Add(memberUsed, new HardwareInventoryProperty(hardwareInventoryProperty));
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns one dictionary per inventory row of the device, keyed like the single-row
        /// method. An unresolvable class name returns an empty list. Unlike the single-row method,
        /// a Number that fails the integer read is recorded as "Not found", and an exception from
        /// the query itself is not caught here.
        /// </summary>
        public static List<Dictionary<string, HardwareInventoryProperty>> GetAllHardwareInventoryPropertyValuesForClass(HardwareInventoryConditionStatement criteria,string deviceID)
        {
            List<Dictionary<string, HardwareInventoryProperty>> dictionaryList = new List<Dictionary<string, HardwareInventoryProperty>>();            
            string originalClassName = GetHardareInventoryClassName(criteria.ClassName);
            if (originalClassName == "")
            {
                LogService.GetInstance().Error("Unable to find Hardware inventory class name");
                return dictionaryList;
            }

            string query = string.Format(@"SELECT * FROM {0} WHERE ResourceId={1}", originalClassName, deviceID);
            LogService.GetInstance().Info(query);

            List<HardwareInventoryProperty> properties = GetHardwareInventoryProperties(criteria.ClassName);
            // Values are written into the shared property objects and then stored as new
            // instances, so each row's dictionary keeps its own values.
            foreach (IResultObject ro in connectionManager.QueryProcessor.ExecuteQuery(query))
            {
                Dictionary<string, HardwareInventoryProperty> dictionary = new Dictionary<string, HardwareInventoryProperty>();
                foreach (HardwareInventoryProperty hardwareInventoryProperty in properties)
                {
                    try
                    {
                        if (hardwareInventoryProperty.DataType == HardwareInventoryPropertyDataType.DateTime)
                        {
                            DateTime val = ro[hardwareInventoryProperty.Name].DateTimeValue;
                            hardwareInventoryProperty.Value = val.ToString();
                        }
                        else if (hardwareInventoryProperty.DataType == HardwareInventoryPropertyDataType.Number)
                        {
                            hardwareInventoryProperty.Value = ro[hardwareInventoryProperty.Name].IntegerValue.ToString();
                        }
                        else
                        {
                            hardwareInventoryProperty.Value = ro[hardwareInventoryProperty.Name].StringValue;
                        }                       
                        dictionary.Add(string.Format("{0}.{1}", criteria.ClassName, hardwareInventoryProperty.Name), new HardwareInventoryProperty(hardwareInventoryProperty));
                    }
                    catch (Exception ex)
                    {
                        LogService.GetInstance().Error(ex);
                        hardwareInventoryProperty.Value = "Not found";
                        dictionary.Add(string.Format("{0}.{1}", criteria.ClassName, hardwareInventoryProperty.Name), new HardwareInventoryProperty(hardwareInventoryProperty));
                    }
                }
                dictionaryList.Add(dictionary);
            }
            return dictionaryList;
        }

        /// <summary>
        /// Looks up SMS_InventoryClass by SMSGroupName and builds the view name from the second '|'
        /// field of SMSClassID; for example, a class ID "A|B|1.0" gives "SMS_G_System_B". When
        /// several rows match, the last one wins. No match or a null result gives an empty string,
        /// and an exception returns whatever value was built before it.
        /// </summary>
        public static string GetHardareInventoryClassName(string collectedObjectGroupName)
        {
            string originalClassName = "";
            try
            {
                string query = string.Format("SELECT * FROM SMS_InventoryClass where SMSGroupName  = '{0}'", EscapeWqlString(collectedObjectGroupName));
                IResultObject queryResult = connectionManager.QueryProcessor.ExecuteQuery(query);
                LogService.GetInstance().Info(string.Format("Executed query {0}: ", query));

                if (queryResult == null)
                {
                    LogService.GetInstance().Error(string.Format("Query did not return any object."));
                    return originalClassName;
                }

                foreach (IResultObject inventoryClass in queryResult)
                {
                    string [] splitArray = inventoryClass["SMSClassID"].StringValue.Split(new char[] {'|'});
                    originalClassName = string.Format("SMS_G_System_{0}", splitArray[1]);
                    LogService.GetInstance().Info(string.Format("Hardware inventory class name: {0}", originalClassName));
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception encountered: ", ex);
            }

            return originalClassName;
        }

        /// <summary>
        /// queryString must be a complete WQL statement that already ends in a WHERE condition,
        /// because " AND ResourceID = n" is appended to it, and its rows must expose ResourceID.
        /// Returns null for a missing or empty collection name, an unknown collection or one
        /// without client members. A device is added once for each returned row whose ResourceID
        /// text equals its ID. Errors for one device are logged, and that device is skipped.
        /// </summary>
        public static List<DeviceInformation> GenerateHardwareInventoryReport(string queryString, string collectionName)
        {
            if (string.IsNullOrEmpty(collectionName))
            {
                return null;
            }

            string collectionID = GetCollectionIDFromName(collectionName);

            if (string.IsNullOrEmpty(collectionID))
            {
                return null;
            }

            List<string> collectionMembers = GetCollectionMembers(collectionID);
            if (collectionMembers.Count == 0)
            {
                return null;
            }

            List<DeviceInformation> deviceInventory = new List<DeviceInformation>();

            try
            {
                foreach (string deviceId in collectionMembers)
                {
                    try
                    {
                        LogService.GetInstance().Info(string.Format("Checking deviceid: {0}", deviceId));

                        string query = string.Format("{0} AND ResourceID = {1}", queryString, deviceId);
                        foreach (IResultObject iresult in connectionManager.QueryProcessor.ExecuteQuery(query))
                        {
                            if (iresult["ResourceID"].StringValue == deviceId)
                            {
                                DeviceInformation devInfo = GetDeviceInfo(deviceId);
                                deviceInventory.Add(devInfo);
                                LogService.GetInstance().Info(string.Format("Device ID {0} included in report", deviceId));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.GetInstance().Info(string.Format("Exception \n{1}\n encountered while processing Device ID {0} included in report", deviceId, ex));
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }

            return deviceInventory;
        }

        /// <summary>
        /// Reads the MOF text from sFilePath and, only on FileNotFoundException, treats the same
        /// string as an embedded resource name. The text is passed to
        /// SMS_InventoryReport.ImportInventoryReport, where a StatusCode of 0 counts as success. A
        /// non-zero status is logged at Info level and, like any exception, returns false.
        /// </summary>
        public static bool ImportHardwareInventoryFromFile(string sFilePath)
        {
            try
            {
                var inventoryReportClass = (connectionManager as WqlConnectionManager).GetClassObject("SMS_InventoryReport");

                Dictionary<string, object> Parameters = new Dictionary<string, object>();

                string strHardwareInventoryItem = "";
                try
                {
                    strHardwareInventoryItem = File.ReadAllText(sFilePath);
                }
                catch (FileNotFoundException)
                {
                    strHardwareInventoryItem = Resource.GetEmbeddedResourceStreamData(sFilePath);
                }

                Parameters.Add("InventoryReportID", "{00000000-0000-0000-0000-000000000001}");
                Parameters.Add("ImportType", 3);
                Parameters.Add("MofBuffer", strHardwareInventoryItem);


                IResultObject importResult = inventoryReportClass.ExecuteMethod("ImportInventoryReport", Parameters);
                if (importResult["StatusCode"].IntegerValue == 0)
                {
                    LogService.GetInstance().Info(string.Format("Successfully imported hardware inventory class from {0}", sFilePath));
                    return true;
                }
                else
                {
                    LogService.GetInstance().Info(string.Format("Unable to import hardware inventory class from {0}", sFilePath));
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns LocalizedDisplayName of the first configuration item whose ModelName matches, or
        /// an empty string when none does or the query fails. The model name is escaped because it
        /// sits inside a quoted literal.
        /// </summary>
        public static string GetCINameFromModelName(string modelName)
        {
            try
            {
                string query = string.Format("SELECT * FROM SMS_ConfigurationItem WHERE ModelName='{0}'", EscapeWqlString(modelName));
                IResultObject queryResult = connectionManager.QueryProcessor.ExecuteQuery(query);
                LogService.GetInstance().Info(string.Format("Executed query {0}: ", query));

                if (queryResult == null)
                {
                    LogService.GetInstance().Error(string.Format("Query did not return any object."));
                    return "";
                }

                foreach (IResultObject configurationItem in queryResult)
                {
                    string localizedDisplayName = configurationItem.PropertyList["LocalizedDisplayName"];
                    LogService.GetInstance().Info(string.Format("LocalizedDisplayName: {0}", localizedDisplayName));
                    return localizedDisplayName;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error("Exception encountered: ", ex);
            }

            return "";
        }
        /// <summary>
        /// For each client member, reads every computer system Model and pairs it with that
        /// device's first baseboard Product, skipping rows that have no product. A pair is added
        /// only when Contains finds no equal entry, so de-duplication depends on how
        /// ComputerProduct defines equality. An exception while reading the product ends the model
        /// loop for that device only.
        /// </summary>
        public static List<ComputerProduct> GetComputerProductsFromDeviceCollection(string collectionName)
        {
            List<ComputerProduct> computerModelProducts = new List<ComputerProduct>();
            List<string> models = new List<string>();
            string collectionId = GetCollectionIDFromName(collectionName);
            List<string> members = GetCollectionMembers(collectionId);
            foreach (string deviceId in members)
            {
                string query = string.Format("SELECT Model FROM SMS_G_System_COMPUTER_SYSTEM WHERE  ResourceID={0}", deviceId);
                IResultObject value = connectionManager.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject iresult in value)
                {
                    string model = iresult["Model"].StringValue;

                    string product = "";
                    // The product is looked up again for every model row of the same device.
                    string sqlProductQuery = string.Format(@"SELECT Product FROM SMS_G_System_BASEBOARD WHERE  ResourceID='{0}'", deviceId);
                    IResultObject productResult = connectionManager.QueryProcessor.ExecuteQuery(sqlProductQuery);
                    try
                    {
                        foreach (IResultObject pmData in productResult)
                        {
                            product = pmData["Product"].StringValue;
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        break;
                    }

                    if (product == "")
                        continue;

                    ComputerProduct c = new ComputerProduct(product, model);
                    if (!computerModelProducts.Contains(c))
                        computerModelProducts.Add(c);
                    models.Add(model);
                }
            }
            return computerModelProducts;
        }
    }
}
