/*
 * Holds the shared connection and the private query helpers that the report methods build on. Each
 * helper formats a WQL query, runs it through connectionManager.QueryProcessor and reads the
 * first, the last or every row. Collection names become IDs, IDs become client ResourceIDs, and
 * assignments become configuration item model names, which are matched against one device's
 * compliance history. GetDeviceInfo combines a joined inventory query with a summed memory total
 * into one DeviceInformation. Initialise must have run first, since every helper reads
 * connectionManager.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDKCore;


namespace IXVEVO.Server.LANRAVAN.Report
{
    public static partial class ReportUtils
    {
        /// <summary>
        /// Set once by Initialise and shared by every query in both parts of the class; any member
        /// that queries before Initialise runs finds it null.
        /// </summary>
        private static ConnectionManagerBase connectionManager;

        /// <summary>
        /// Doubles backslashes before escaping single quotes; in the reverse order the backslash
        /// just added for a quote would be doubled as well. Example: it's a\b becomes it\'s a\\b.
        /// Null passes through unchanged.
        /// </summary>
        private static string EscapeWqlString (string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Returns the CollectionID of the first collection whose Name equals the escaped name, or
        /// null when none matches; the report methods test for null or empty before using it.
        /// </summary>
        private static string GetCollectionIDFromName (string collectionName)
        {
            string query = String.Format("SELECT * FROM SMS_Collection WHERE Name ='{0}'", EscapeWqlString(collectionName));
            IResultObject collections = connectionManager.QueryProcessor.ExecuteQuery(query);
            string collectionID = null;
            foreach (IResultObject collection in collections)
            {
                collectionID = collection.PropertyList["CollectionID"];
                break;
            }

            return collectionID;
        }

        /// <summary>
        /// Returns ResourceIDs, as strings, of members with IsClient = 1, so devices without the
        /// client are left out; a null result gives an empty list.
        /// </summary>
        private static List<string> GetCollectionMembers (string collectionID)
        {
            List<string> collectionMembers = new List<string>();
            string query = String.Format("SELECT * FROM SMS_FullCollectionMembership WHERE CollectionID='{0}' and IsClient = 1", collectionID);
            IResultObject memberSet = connectionManager.QueryProcessor.ExecuteQuery(query);
            if (memberSet != null)
            {
                foreach (IResultObject member in memberSet)
                {
                    collectionMembers.Add(member.PropertyList["ResourceID"]);
                }
            }
            return collectionMembers;
        }

        /// <summary>
        /// For each baseline assigned to the collection, loads the baseline and asks LANRAVANCore
        /// for its configuration item of the given feature type, collecting that item's ModelName.
        /// A baseline without such an item adds nothing, so the list can be shorter than the
        /// assignment count or empty. An empty list makes both compliance checks report
        /// non-compliant.
        /// </summary>
        private static List <string> GetBaselineAssignments (string collectionID, FeatureType featureType)
        {
            List<string> baselineAssignmentList = new List<string>();
            string query = String.Format("SELECT * FROM SMS_BaselineAssignment where TargetCollectionID = '{0}'", collectionID);
            IResultObject baselineAssignmentSet = connectionManager.QueryProcessor.ExecuteQuery(query);
            LogService.GetInstance().Info(string.Format("Executed query {0}", query));

            if (baselineAssignmentSet == null)
            {
                LogService.GetInstance().Error(string.Format("Query did not return any object."));
                return baselineAssignmentList;
            }

            foreach (IResultObject baselineAssignment in baselineAssignmentSet)
            {
                string baseLineID = baselineAssignment.PropertyList["AssignedCI_UniqueID"];
                LogService.GetInstance().Info(string.Format("Checking baseline {0} for featuretype {1}", baseLineID, featureType.ToString()));
                // GetBaseline returns null when no baseline info row matches, and the as cast also
                // yields null for an item that is not a baseline; that null is passed on
                // unchanged.
                BaselineConfigurationItem baseline = GetBaseline(baseLineID) as BaselineConfigurationItem;
                ConfigurationItemInfo ci = LANRAVANCore.GetInstance(connectionManager).GetSpecificConfigurationItemFromBaseline(featureType, baseline);
                if (ci != null)
                {
                    baselineAssignmentList.Add( ci.configurationItem.ModelName);
                    LogService.GetInstance().Info(string.Format("Baseline contains featuretype {0}", featureType.ToString()));
                }
                else
                {
                    LogService.GetInstance().Info(string.Format("Baseline does not contain featuretype {0}", featureType.ToString()));
                }
            }
            return baselineAssignmentList;
        }

        /// <summary>
        /// Splits the unique ID on '/' into authorizing scope and name, takes CIVersion from the
        /// first matching info row, and loads that version through a DCM connection. Example:
        /// "Scope/Name" gives scope "Scope" and name "Name". No matching row returns null, and an
        /// ID without '/' throws to the caller.
        /// </summary>
        private static ConfigurationItem GetBaseline (string baselineUniqueId)
        {
            string baselineQuery = String.Format("SELECT * FROM SMS_ConfigurationBaselineInfo WHERE CI_UniqueID = '{0}'", baselineUniqueId);
            var dcmConnection = new ConsoleDcmConnection(connectionManager, null);
            IResultObject baselines = connectionManager.QueryProcessor.ExecuteQuery(baselineQuery);
            ConfigurationItem ci = null;
            foreach (IResultObject baseline in baselines)
            {
                string[] splitArray = baselineUniqueId.Split(new char[] { '/' });
                string authorizingScope = splitArray[0];
                string name = splitArray[1];
                int version = baseline["CIVersion"].IntegerValue;

                ci = dcmConnection.GetConfigurationItem(authorizingScope, name, version);
                break;
            }

            return ci;
        }

        /// <summary>
        /// Across all assigned model names, picks the compliance history record with the latest
        /// ComplianceStartDate and returns true only when its IsCompliant text is exactly "True".
        /// An empty list, no records, a null query result or any exception returns false. Dates not
        /// later than the starting floor value never win.
        /// </summary>
        private static bool IsDeviceCompliantWithPolicy (string deviceId, List<string>baseLineAssignmentList)
        {
            try
            {
                LogService.GetInstance().Info(string.Format("Determining compliance for device {0}", deviceId));
                DateTime latestLastComplianceDate = new DateTime(1900, 1, 1);
                IResultObject latestComplianceHistory = null;
                foreach (string baselineId in baseLineAssignmentList)
                {
                    LogService.GetInstance().Info(string.Format("Checking baseline assignment id  {0}", baselineId));
                    string query = String.Format("SELECT * FROM SMS_CI_ComplianceHistory where ModelName= '{0}' and ResourceID={1}", baselineId, deviceId);
                    IResultObject complianceHistoryList = connectionManager.QueryProcessor.ExecuteQuery(query);
                    LogService.GetInstance().Info(string.Format("Executed query: {0}", query));

                    if (complianceHistoryList == null)
                    {
                        LogService.GetInstance().Error(string.Format("Query did not return any object."));
                        return false;
                    }

                    System.Collections.IEnumerator complianceHistoryListEnumerator = complianceHistoryList.GetEnumerator();
                    IResultObject complianceHistory = null;
                    // Walks to the end, so complianceHistory holds the last row in the provider's
                    // order, which is taken as that item's latest record.
                    while (complianceHistoryListEnumerator.MoveNext())
                    {
                        complianceHistory = complianceHistoryListEnumerator.Current as IResultObject;
                    }
                    if (complianceHistory != null)
                    {
                        // The start date is parsed from its string form by Convert.ToDateTime
                        // using the current culture; a parse failure goes to the catch and returns
                        // false.
                        DateTime complianceDate = System.Convert.ToDateTime(complianceHistory.PropertyList["ComplianceStartDate"]);
                        if (complianceDate > latestLastComplianceDate)
                        {
                            latestLastComplianceDate = complianceDate;
                            latestComplianceHistory = complianceHistory;
                        }
                    }
                    else
                    {
                        LogService.GetInstance().Error(string.Format("Latest compliance history data is invalid"));
                    }
                }
                string compliance = "False";
 
                if (latestComplianceHistory != null)
                {
                    compliance = latestComplianceHistory.PropertyList["IsCompliant"];
                    LogService.GetInstance().Info(string.Format("Compliance status = {0}", compliance));
                }
                else
                {
                    LogService.GetInstance().Info("Unable to determine compliance status");
                }

                if (compliance == "True")
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(string.Format("Exception encountered : {0}", ex));
                return false;
            }
        }

        /// <summary>
        /// Uses the same selection as IsDeviceCompliantWithPolicy, but returns a
        /// DeviceComplianceStatus that also carries the start time and ModelName of the winning
        /// record. A null query result is only logged; enumerating it then throws, and the catch
        /// returns Status false along with any fields already set.
        /// </summary>
        private static DeviceComplianceStatus GetDeviceComplianceStatus (string deviceId, List<string> baseLineAssignmentList)
        {
            var result = new DeviceComplianceStatus() { Status = false };

            try
            {
                LogService.GetInstance().Info(string.Format("Determining compliance for device {0}", deviceId));
                DateTime latestLastComplianceDate = new DateTime(1900, 1, 1);
                IResultObject latestComplianceHistory = null;
                foreach (string baselineId in baseLineAssignmentList)
                {
                    LogService.GetInstance().Info(string.Format("Checking baseline assignment id  {0}", baselineId));
                    string query = String.Format("SELECT * FROM SMS_CI_ComplianceHistory where ModelName= '{0}' and ResourceID={1}", baselineId, deviceId);
                    IResultObject complianceHistoryList = connectionManager.QueryProcessor.ExecuteQuery(query);
                    LogService.GetInstance().Info(string.Format("Executed query: {0}", query));

                    if (complianceHistoryList == null)
                    {
                        LogService.GetInstance().Error(string.Format("Query did not return any object."));
                    }

                    System.Collections.IEnumerator complianceHistoryListEnumerator = complianceHistoryList.GetEnumerator();
                    IResultObject complianceHistory = null;
                    while (complianceHistoryListEnumerator.MoveNext())
                    {
                        complianceHistory = complianceHistoryListEnumerator.Current as IResultObject;
                    }
                    if (complianceHistory != null)
                    {
                        DateTime complianceDate = System.Convert.ToDateTime(complianceHistory.PropertyList["ComplianceStartDate"]);
                        if (complianceDate > latestLastComplianceDate)
                        {
                            latestLastComplianceDate = complianceDate;
                            result.ComplianceStartTime = complianceDate;
                            latestComplianceHistory = complianceHistory;
                            result.CI_ModelName = complianceHistory.PropertyList["ModelName"];
                        }
                    }
                    else
                    {
                        LogService.GetInstance().Error(string.Format("Latest compliance history data is invalid"));
                    }
                }
                string compliance = "False";

                if (latestComplianceHistory != null)
                {
                    compliance = latestComplianceHistory.PropertyList["IsCompliant"];
                    LogService.GetInstance().Info(string.Format("Compliance status = {0}", compliance));
                }
                else
                {
                    LogService.GetInstance().Info("Unable to determine compliance status");
                }

                if (compliance == "True") 
                {
                    result.Status = true;
                }
                else
                {
                    result.Status = false;
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(string.Format("Exception encountered : {0}", ex));
                result.Status = false;
            }

            return result;
        }

        /// <summary>
        /// Returns Model from the first computer system row, or an empty string when there is no
        /// row, the result is null or the query fails.
        /// </summary>
        private static string GetDeviceModel (string deviceId)
        {
            try
            {
                string query = String.Format("SELECT * FROM SMS_G_System_COMPUTER_SYSTEM WHERE ResourceID={0}", deviceId);
                IResultObject gComputerSystemList = connectionManager.QueryProcessor.ExecuteQuery(query);
                LogService.GetInstance().Info(string.Format("Executed query: {0}", query));

                if (gComputerSystemList == null)
                {
                    LogService.GetInstance().Error(string.Format("Query did not return any object."));
                    return "";
                }

                foreach (IResultObject gComputerSystem in gComputerSystemList)
                {
                    return gComputerSystem.PropertyList["Model"];
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(string.Format("Exception encountered : {0}", ex));
            }

            return "";
        }

        /// <summary>
        /// Joins computer system, processor, PC BIOS and operating system rows for the device and
        /// builds the result from the first joined row only. GenericsArray is read by position:
        /// computer system at 0, operating system at 1, PC BIOS at 2 and processor at 3, which is
        /// not the SELECT order. No row, a null result or any exception returns an object with only
        /// DeviceId set.
        /// </summary>
        private static DeviceInformation GetDeviceInfo (string deviceId)
        {
            try
            {
                string query = String.Format(@"
                SELECT 	SMS_G_System_COMPUTER_SYSTEM.Model, 
		                SMS_G_System_COMPUTER_SYSTEM.Name,
                        SMS_G_System_OPERATING_SYSTEM.Caption,
                        SMS_G_System_OPERATING_SYSTEM.Version,
                        SMS_G_System_PC_BIOS.SerialNumber,
		                SMS_G_System_PROCESSOR.Name                                       
                FROM SMS_G_System_COMPUTER_SYSTEM  
		                join SMS_G_System_PROCESSOR  on SMS_G_System_COMPUTER_SYSTEM.ResourceID =  SMS_G_System_PROCESSOR.ResourceID
		                join SMS_G_System_PC_BIOS  on SMS_G_System_COMPUTER_SYSTEM.ResourceID =  SMS_G_System_PC_BIOS.ResourceID
                        join SMS_G_System_OPERATING_SYSTEM  on SMS_G_System_COMPUTER_SYSTEM.ResourceID =  SMS_G_System_OPERATING_SYSTEM.ResourceID
                WHERE 	SMS_G_System_COMPUTER_SYSTEM.ResourceID={0} 
                ", deviceId);


                IResultObject gComputerSystemList = connectionManager.QueryProcessor.ExecuteQuery(query);
                LogService.GetInstance().Info(string.Format("Executed query: {0}", query));

                if (gComputerSystemList == null)
                {
                    LogService.GetInstance().Error(string.Format("Query did not return any object."));
                }

                foreach (IResultObject gComputerSystem in gComputerSystemList)
                {
                    return new DeviceInformation()
                    {
                        DeviceId = deviceId,
                        Model = gComputerSystem.GenericsArray[0].Properties["Model"].StringValue,
                        DeviceName = gComputerSystem.GenericsArray[0].Properties["Name"].StringValue,
                        Processor = gComputerSystem.GenericsArray[3].Properties["Name"].StringValue,
                        SerialNumber = gComputerSystem.GenericsArray[2].Properties["SerialNumber"].StringValue,
                        OSName = gComputerSystem.GenericsArray[1].Properties["Caption"].StringValue,
                        OSVersion = gComputerSystem.GenericsArray[1].Properties["Version"].StringValue,
                        PhysicalMemorySize = GetMemorySize(deviceId).ToString(),
                    };
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(string.Format("Exception encountered : {0}", ex));
            }
            return new DeviceInformation() { DeviceId = deviceId };

        }

        /// <summary>
        /// Sums Capacity over every physical memory row of the device and returns the total as
        /// read, with no unit conversion. For example, two rows of 8192 give 16384. No rows or a
        /// null result give 0, and an exception returns the sum reached so far.
        /// </summary>
        private static long GetMemorySize (string deviceId)
        {
            string query = string.Format("SELECT * FROM SMS_G_System_PHYSICAL_MEMORY WHERE ResourceID='{0}'", deviceId);
            LogService.GetInstance().Info(query);
            long memoryTotal = 0;
            try
            {
                IResultObject gPhysicalMemoryList = connectionManager.QueryProcessor.ExecuteQuery(query);

                if (gPhysicalMemoryList != null)
                {
                    foreach (IResultObject gPhysicalMemory in gPhysicalMemoryList)
                    {
                        LogService.GetInstance().Error(string.Format("Data type = {0}", gPhysicalMemory["Capacity"].DataType));
                        long memory = gPhysicalMemory["Capacity"].LongValue;
                        memoryTotal += memory;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex);
            }
            return memoryTotal;
        }

        /// <summary>
        /// Runs an unfiltered query over SMS_Collection and returns the raw result for callers to
        /// enumerate. A query exception returns null, which GetAllCollectionNames absorbs but
        /// IsCollectionPresent does not.
        /// </summary>
        public static IResultObject GetAllCollections ()
        {
            LogService.GetInstance().Info("Querying for the set of all collection pools");
            IResultObject getCollectionsResult;
            try
            {
                string query = @"select * from SMS_Collection";
                getCollectionsResult = connectionManager.QueryProcessor.ExecuteQuery(query);
            }
            catch(Exception)
            {
                return null;
            }
            return getCollectionsResult;
        }

        /// <summary>
        /// Fixed property list used in place of the class table for the "HPEC" group. All ten
        /// entries are typed String, so the value readers take StringValue for each one, including
        /// the dates, times and duration.
        /// </summary>
        private static List<HardwareInventoryProperty> GetEasyCleanPropertyList()
        {
            return new List<HardwareInventoryProperty>()
            {
                new HardwareInventoryProperty("Host_Name", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_Invocation_Method", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_Invoked_By_User_Name", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_Start_Date", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_Start_Time", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_End_Date", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_End_Time", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_Duration_In_Seconds", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Sanitization_Termination_Method", HardwareInventoryPropertyDataType.String),
                new HardwareInventoryProperty("Easy_Clean_Report_Data_ID", HardwareInventoryPropertyDataType.String),
            };
        }
    }
}
