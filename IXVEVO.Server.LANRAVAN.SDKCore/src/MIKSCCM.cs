/*
 * Wraps a Configuration Manager WQL connection and uses it to read and write data on the site
 * server. OpenConnection must succeed first. It takes the manager passed to the constructor, or
 * else reads the server name and site code from the current user's console MRU registry entry and
 * connects itself. The site code it records is used by the later queries. Passwords are kept as
 * bytes in a collection's ISVData field, found by name through RunQuery. Other settings and
 * counters live as embedded properties on the site's 'Client Agent' SMS_SCI_ClientComp object.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    using IXVEVO.Server.LANRAVAN.Common;
    using IXVEVO.Server.LANRAVAN.Logger;

    public class MIKSCCM
    {
        /// <summary>
        /// Manager handed in by the caller; when it is non-null, CloseConnection drops the
        /// reference without closing it.
        /// </summary>
        protected ConnectionManagerBase m_ConnectionManager = null;
        protected WqlConnectionManager m_SCCMConnection = null;
        /// <summary>
        /// Set only by OpenConnection and cleared by CloseConnection; CreateQuery, RunQuery and the
        /// password methods check it before using the connection.
        /// </summary>
        public bool m_bIsConnected = false;
        /// <summary>
        /// Static, so every instance shares one logger; each constructor reassigns it from
        /// LogService.
        /// </summary>
        private static ILogger log;
        /// <summary>
        /// Filled by OpenConnection from either source; the site code is spliced into the
        /// SMS_SCI_ClientComp queries below, so those queries need OpenConnection to have run
        /// first.
        /// </summary>
        private string m_sSiteServerName = null;
        private string m_sSiteServerCode = null;

        public MIKSCCM(ConnectionManagerBase connectionManager = null)
        {
            log = LogService.GetInstance();
            m_ConnectionManager = connectionManager;
        }
        /// <summary>
        /// The finalizer runs CloseConnection, so a connection this instance opened itself is
        /// closed if the caller never closed it.
        /// </summary>
        ~MIKSCCM()
        {
            CloseConnection();
        }

        /// <summary>
        /// Returns the live WQL connection, or null before OpenConnection succeeds or after
        /// CloseConnection.
        /// </summary>
        public ConnectionManagerBase GetConnectionObject()
        {
            return m_SCCMConnection;
        }

        public string GetSiteServerName()
        {
            return m_sSiteServerName;
        }

        public string GetSiteServerCode()
        {
            return m_sSiteServerCode;
        }

        /// <summary>
        /// Returns SUCCESS at once when already connected. Otherwise it tries the supplied manager
        /// first. If that manager is null, or the cast or lookups throw, control falls through to
        /// the registry path. A missing registry value returns FAILURE before any connect attempt.
        /// </summary>
        public ReturnType OpenConnection()
        {
            if (!m_bIsConnected)
            {
                // Retrieve the SCCM connection object from SmsCustomDialog ConnectionManager property
                try
                {
                    log.Info(string.Format("Retrieving SCCM Connection Object from SmsCustomDialog ConnectionManager property"));
                    if (m_ConnectionManager != null)
                    {
                        // The cast throws InvalidCastException if the supplied manager is not a
                        // WqlConnectionManager; the catch below then lets the registry path run.
                        m_SCCMConnection = (WqlConnectionManager)m_ConnectionManager;
                        // Reads from the connection's NamedValueDictionary; the site code key here
                        // is ConnectedSiteCode, while the registry path below reads SiteCode.
                        m_sSiteServerName = GetConnectionInfoFromConnectionObject("ServerName");
                        m_sSiteServerCode = GetConnectionInfoFromConnectionObject("ConnectedSiteCode");
                        log.Info(string.Format("\tSite Server Name = {0}, Site Server Code = {1}", m_sSiteServerName, m_sSiteServerCode));
                        m_bIsConnected = true;
                        return ReturnType.SUCCESS;
                    }
                    else
                    {
                        // No exception is thrown here, so control still reaches the registry
                        // fallback below.
                        log.Error("m_ConnectionManager = null");
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Unable to retrieve SCCM Connection Object from SmsCustomDialog ConnectionManager property. Retrying by reading values from registry", ex);
                }
            }

            // If connection is not yet established, retrieve the SCCM connection object from registry
            if (!m_bIsConnected)
            {
                // Retrieve the SCCM Sever details from registry
                try
                {
                    log.Info(string.Format("Retrieving the SCCM site server details from registry"));
                    // Both values come from the first MRU entry of the console settings under
                    // HKEY_CURRENT_USER; a null from either read is treated as not configured.
                    m_sSiteServerName = GetConnectionInfoFromRegistry("ServerName");
                    m_sSiteServerCode = GetConnectionInfoFromRegistry("SiteCode");
                    if (m_sSiteServerName == null || m_sSiteServerCode == null)
                    {
                        log.Error(string.Format("Unable to retrieve the SCCM site server details"));
                        return ReturnType.FAILURE;
                    }
                    log.Info(string.Format("\tSite Server Name = {0}, Site Server Code = {1}", m_sSiteServerName, m_sSiteServerCode));
                    log.Info(string.Format("Trying to connect to \"{0}\" server", m_sSiteServerName));

                    // Initialize the connection manager based on the results
                    m_SCCMConnection = new WqlConnectionManager();
                    // Connect may throw SmsException or UnauthorizedAccessException; each is
                    // logged separately and mapped to FAILURE, leaving m_bIsConnected false.
                    m_SCCMConnection.Connect(m_sSiteServerName);

                    m_bIsConnected = true;

                    log.Info(string.Format("Successfully connected to \"{0}\" server", m_sSiteServerName));
                    return ReturnType.SUCCESS;
                }
                catch (SmsException smsException)
                {
                    log.Error("Failed to connect with error", smsException);
                    return ReturnType.FAILURE;
                }
                catch (UnauthorizedAccessException accessException)
                {
                    log.Error("Failed to authenticate with error", accessException);
                    return ReturnType.FAILURE;
                }
                catch (Exception ex)
                {
                    log.Error("Failed to connect with error", ex);
                    return ReturnType.FAILURE;
                }
            }
            else
            {
                return ReturnType.SUCCESS;
            }
        }

        /// <summary>
        /// Closes the connection only when this instance created it, meaning no manager was
        /// supplied; otherwise it just drops the reference. A second call does nothing because the
        /// flag is already cleared.
        /// </summary>
        public void CloseConnection()
        {
            if (m_bIsConnected)
            {
                if (m_ConnectionManager == null)
                {
                    log.Info("Closing the SCCM Connection");
                    m_SCCMConnection.Close();
                }
                m_SCCMConnection = null;
                m_bIsConnected = false;
            }
        }

        /// <summary>
        /// Returns dynamic and passes WinRegistry.Read's value through unchanged; OpenConnection
        /// assigns the result to string fields.
        /// </summary>
        public dynamic GetConnectionInfoFromRegistry(String sValueName)
        {
            return WinRegistry.Read(Microsoft.Win32.RegistryHive.CurrentUser, @"Software\Microsoft\ConfigMgr10\AdminUI\MRU\1", sValueName);
        }

        /// <summary>
        /// Returns null when no connection has been assigned yet; OpenConnection calls it only
        /// after setting m_SCCMConnection.
        /// </summary>
        public dynamic GetConnectionInfoFromConnectionObject(String sValueName)
        {
            if (m_SCCMConnection != null)
            {
                return m_SCCMConnection.NamedValueDictionary[sValueName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, because the reverse order would
        /// double the backslash just added for each quote. Example: a\b's becomes a\\b\'s. Null is
        /// returned unchanged.
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Creates an SMS_Query instance holding the expression, saves it with Put and reloads it
        /// with Get, so the returned object carries the server's copy. Returns null when not
        /// connected; an SmsException is logged and rethrown.
        /// </summary>
        private IResultObject CreateQuery(String query)
        {
            if (m_bIsConnected)
            {
                try
                {
                    IResultObject queryObject = m_SCCMConnection.CreateInstance("SMS_Query");
                    queryObject["Expression"].StringValue = query;
                    queryObject.Put();
                    queryObject.Get();
                    return queryObject;
                }
                catch (SmsException smsException)
                {
                    log.Error("Exception occurred. Failed to run the query", smsException);
                    throw smsException;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the expression stored in the temporary SMS_Query object and then deletes that
        /// object, also when the execute fails. Any exception, including the rethrown SmsException,
        /// ends in a null return, so callers get null both with no connection and on failure.
        /// </summary>
        public IResultObject RunQuery(String query)
        {
            try
            {
                IResultObject queryResult = null;
                IResultObject queryObject = CreateQuery(query);
                if (m_bIsConnected)
                {
                    try
                    {
                        queryResult = m_SCCMConnection.QueryProcessor.ExecuteQuery(queryObject["Expression"].StringValue);
                    }
                    catch (SmsException smsException)
                    {
                        queryObject.Delete();
                        log.Error("Exception occurred. Failed to run the query", smsException);
                        throw smsException;
                    }

                }
                // queryObject is null when not connected, so this guard skips the delete.
                if (queryObject != null)
                {
                    queryObject.Delete();
                }
                return queryResult;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up the collection ID by name, loads that collection, and overwrites its ISVData
        /// with the password's ASCII bytes and ISVDataSize with their count. A null result from
        /// RunQuery makes the foreach throw, and the catch reports that as FAILED.
        /// </summary>
        public LANRAVANResult StorePasswordInSMSCollection(String base64Password, String collectionName)
        {
            if (m_bIsConnected)
            {
                try
                {
                    String ID = "";
                    String sQuery = String.Format(@"select * from SMS_Collection where Name = '{0}'", EscapeWqlString(collectionName));
                    IResultObject queryResults = RunQuery(sQuery);
                    // Only the first matching collection is used; an empty result leaves ID empty
                    // and returns INVALID_COLLECTION_POOL.
                    foreach (IResultObject result in queryResults)
                    {
                        ID = result["CollectionID"].StringValue;
                        break;
                    }
                    if (ID.Equals(""))
                    {
                        log.Error(String.Format("Cannot store password. Invalid collection name \"{0}\"", collectionName));
                        return LANRAVANResult.INVALID_COLLECTION_POOL;
                    }
                    IResultObject resource =  m_SCCMConnection.GetInstance(String.Format(@"SMS_Collection.CollectionID='{0}'", ID));
                    // Base64 text is all ASCII, so these bytes read back unchanged through the
                    // UTF8 decoding in RetrievePasswordFromSMSCollection. Example: "QUJD" is
                    // stored as 4 bytes with ISVDataSize 4.
                    byte[] binaryValue = System.Text.Encoding.ASCII.GetBytes(base64Password);
                    resource[@"ISVData"].ByteArrayValue = binaryValue;
                    resource[@"ISVDataSize"].IntegerValue = binaryValue.Length;
                    resource.Put();
                }
                catch (Exception e)
                {
                    log.Error("Exception occurred",e);
                    return LANRAVANResult.FAILED;
                }
            }
            else
            {
                log.Error("Unable to store password as no connection found to SCCM server");
                return LANRAVANResult.FAILED;
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Does the same name lookup as StorePasswordInSMSCollection, then reads ISVData back.
        /// base64Password changes only on SUCCESS; a null or empty ISVData gives
        /// BIOS_PASSWORD_NOT_YET_SET.
        /// </summary>
        public LANRAVANResult RetrievePasswordFromSMSCollection(ref String base64Password, String collectionName)
        {
            if (m_bIsConnected)
            {
                try
                {
                    String ID = "";
                    String sQuery = String.Format(@"select * from SMS_Collection where Name = '{0}'", EscapeWqlString(collectionName));
                    IResultObject queryResults = RunQuery(sQuery);
                    foreach (IResultObject result in queryResults)
                    {
                        ID = result["CollectionID"].StringValue;
                        break;
                    }
                    if (ID.Equals(""))
                    {
                        log.Error(String.Format("Password not yet stored for the collection. Invalid collection name \"{0}\"", collectionName));
                        return LANRAVANResult.INVALID_COLLECTION_POOL;
                    }
                    IResultObject resource = m_SCCMConnection.GetInstance(String.Format(@"SMS_Collection.CollectionID='{0}'", ID));
                    byte[] binaryValue = resource[@"ISVData"].ByteArrayValue;
                    int binarySize = resource[@"ISVDataSize"].IntegerValue;
                    if (binaryValue != null && binaryValue.Length > 0)
                    {
                        base64Password = System.Text.Encoding.UTF8.GetString(binaryValue);
                        return LANRAVANResult.SUCCESS;
                    }
                    else
                    {
                        log.Error(String.Format("Password not yet set for the collection \"{0}\"", collectionName));
                        return LANRAVANResult.BIOS_PASSWORD_NOT_YET_SET;
                    }
                }
                catch (Exception e)
                {
                    log.Error("Exception occurred", e);
                    return LANRAVANResult.FAILED;
                }                
            }
            else
            {
                log.Error("Unable to retrieve the stored password as no connection found to SCCM server");
                return LANRAVANResult.FAILED;
            }
        }

        /// <summary>
        /// Works on the first 'Client Agent' component object for the current site code. A
        /// non-empty value is written with Value 1. An empty value first writes Value 0, then
        /// removes the property and saves again. No matching object, or an SmsException, ends in
        /// LANRAVANInSufficientPrivilegesException rather than a result code.
        /// </summary>
        public LANRAVANResult StorePropertyInSiteControlFile(string propertyName, string propertyValue)
        {
            // Construct the WQL query that will find the appropriate resource
            try
            {
                string query = @"SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";

                // Execute the query and enumerate the query results
                WqlQueryResultsObject results =
                            GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;

                if (results != null)
                {
                    foreach (IResultObject resource in results)
                    {
                        // propertyValue must not be null, since Equals is called on it.
                        if (propertyValue.Equals(""))
                        {
                            if (!WriteScfEmbeddedProperty(resource, propertyName, 0, propertyValue, ""))
                            {
                                return LANRAVANResult.FAILED;
                            }
                            Dictionary<String, IResultObject> objSCI_EmbeddedProperty = resource.EmbeddedProperties;
                            objSCI_EmbeddedProperty.Remove(propertyName);
                            resource.EmbeddedProperties = objSCI_EmbeddedProperty;
                            resource.Put();
                            return LANRAVANResult.SUCCESS;
                        }
                        else
                        {
                            if (WriteScfEmbeddedProperty(resource, propertyName, 1, propertyValue, ""))
                                return LANRAVANResult.SUCCESS;
                            else
                                return LANRAVANResult.FAILED;

                        }

                    }
                }
            }
            catch (SmsException smsException)
            {
                log.Error("Failed to write Site Control File property: ", smsException);
                throw new LANRAVANInSufficientPrivilegesException();
            }
            throw new LANRAVANInSufficientPrivilegesException();
        }

        /// <summary>
        /// Value 1 marks a set property, as written by StorePropertyInSiteControlFile, and only
        /// then does propertyValue receive Value1. A missing property, or Value 0 on the first
        /// object, gives FAILED and leaves propertyValue unchanged; no object at all throws.
        /// </summary>
        public LANRAVANResult RetrievePropertyInSiteControlFile(string propertyName, ref string propertyValue)
        {
            // Construct the WQL query that will find the appropriate resource
            try
            {
                string query = @"SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";

                // Execute the query and enumerate the query results
                WqlQueryResultsObject results =
                            GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;

                if (results != null)
                {
                    foreach (IResultObject resource in results)
                    {
                        int value = 0;
                        string value1 = "";
                        string value2 = "";
                        if (GetScfEmbeddedProperty(resource, propertyName, ref value, ref value1, ref value2))
                        {
                            if (value == 1)
                            {
                                propertyValue = value1;
                                return LANRAVANResult.SUCCESS;
                            }
                        }
                        return LANRAVANResult.FAILED;
                    }
                }
            }
            catch (SmsException smsException)
            {
                log.Error("Failed to read Site Control File property: ", smsException);
                throw new LANRAVANInSufficientPrivilegesException();
            }
            throw new LANRAVANInSufficientPrivilegesException();
        }

        /// <summary>
        /// Clears all three outputs first, so a false return leaves them at 0, "" and "". Returns
        /// true only when the key exists; an SmsException becomes
        /// LANRAVANInSufficientPrivilegesException.
        /// </summary>
        public bool GetScfEmbeddedProperty(IResultObject resource, string propertyName, ref int value, ref string value1, ref string value2)
        {
            value = 0;
            value1 = "";
            value2 = "";
            try
            {
                if (resource.EmbeddedProperties.ContainsKey(propertyName))
                {
                    value = resource.EmbeddedProperties[propertyName]["Value"].IntegerValue;
                    value1 = resource.EmbeddedProperties[propertyName]["Value1"].StringValue;
                    value2 = resource.EmbeddedProperties[propertyName]["Value2"].StringValue;
                    return true;
                }
            }
            catch (SmsException smsException)
            {
                log.Error("Error while retrieving the property: ", smsException);
                throw new LANRAVANInSufficientPrivilegesException();
            }

            return false;
        }

        /// <summary>
        /// Reuses the named SMS_EmbeddedProperty, or creates one through the resource's own
        /// connection, then sets its four fields and saves the resource with Put. Returns true on
        /// every path that does not throw.
        /// </summary>
        public bool WriteScfEmbeddedProperty(IResultObject resource, string propertyName, int value, string value1, string value2)
        {
            try
            {
                Dictionary<String, IResultObject> objSCI_EmbeddedProperty = resource.EmbeddedProperties;
                IResultObject SCI_EmbeddedProperty;
                if (objSCI_EmbeddedProperty.ContainsKey(propertyName))
                {
                    SCI_EmbeddedProperty = objSCI_EmbeddedProperty[propertyName];
                }
                else
                {
                    ConnectionManagerBase ConMgr = resource.ConnectionManager;
                    SCI_EmbeddedProperty = ConMgr.CreateEmbeddedObjectInstance("SMS_EmbeddedProperty");
                    objSCI_EmbeddedProperty.Add(propertyName, SCI_EmbeddedProperty);
                }
                SCI_EmbeddedProperty["PropertyName"].StringValue = propertyName;
                SCI_EmbeddedProperty["Value"].IntegerValue = value;
                SCI_EmbeddedProperty["Value1"].StringValue = value1;
                SCI_EmbeddedProperty["Value2"].StringValue = value2;
                // Assigning the edited dictionary back before Put makes the new or changed entry
                // part of what is saved.
                resource.EmbeddedProperties = objSCI_EmbeddedProperty;
                resource.Put();
            }
            catch (SmsException smsException)
            {
                log.Error("Failed to write property: ", smsException);
                throw new LANRAVANInSufficientPrivilegesException();
            }
            return true;
        }

        /// <summary>
        /// An iterator: the query runs only when the caller starts enumerating. It uses the given
        /// connection and the site code from OpenConnection, and yields each object as the results
        /// are walked.
        /// </summary>
        public IEnumerable<IResultObject> GetSciByClientComponentName(ConnectionManagerBase connection, string clientComponentName)
        {
            string query = " SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = '" + EscapeWqlString(clientComponentName) + "' AND SiteCode = '" + m_sSiteServerCode + "'";
            WqlQueryResultsObject resources = (WqlQueryResultsObject)connection.QueryProcessor.ExecuteQuery(query);
            foreach (IResultObject resource in resources)
            {
                yield return resource;
            }
        }

        /// <summary>
        /// Works like WriteScfEmbeddedProperty but sets only Value1 and Value2, leaving Value as it
        /// was, or unset on a new entry. Only the first 'Client Agent' object is written; if none
        /// is found the method throws.
        /// </summary>
        public LANRAVANResult StoreARCounter(string propertyName, string value1, string value2)
        {
            string query = @"SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";

            // Execute the query and enumerate the query results
            WqlQueryResultsObject results =
                        GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;

            if (results != null)
            {
                foreach (IResultObject resource in results)
                {
                    try
                    {
                        Dictionary<String, IResultObject> objSCI_EmbeddedProperty = resource.EmbeddedProperties;
                        IResultObject SCI_EmbeddedProperty;
                        if (objSCI_EmbeddedProperty.ContainsKey(propertyName))
                        {
                            SCI_EmbeddedProperty = objSCI_EmbeddedProperty[propertyName];
                        }
                        else
                        {
                            ConnectionManagerBase ConMgr = resource.ConnectionManager;
                            SCI_EmbeddedProperty = ConMgr.CreateEmbeddedObjectInstance("SMS_EmbeddedProperty");
                            objSCI_EmbeddedProperty.Add(propertyName, SCI_EmbeddedProperty);
                        }
                        SCI_EmbeddedProperty["PropertyName"].StringValue = propertyName;
                        SCI_EmbeddedProperty["Value1"].StringValue = value1;
                        SCI_EmbeddedProperty["Value2"].StringValue = value2;
                        resource.EmbeddedProperties = objSCI_EmbeddedProperty;
                        resource.Put();
                        return LANRAVANResult.SUCCESS;
                    }
                    catch (SmsException smsException)
                    {
                        log.Error("Failed to write property: ", smsException);
                        throw new LANRAVANInSufficientPrivilegesException();
                    }
                }
            }
            throw new LANRAVANInSufficientPrivilegesException();
        }

        /// <summary>
        /// Walks the 'Client Agent' objects and parses Value1 and Value2 of the first one holding
        /// propertyName as uint; for example "12" becomes 12, and a null string gives 0. Objects
        /// without the key are skipped, and if none has it the method throws instead of returning
        /// false. A FormatException from a non-numeric value is not caught here.
        /// </summary>
        public bool RetriveARCounter(string propertyName, ref uint value1, ref uint value2)
        {
            // Construct the WQL query that will find the appropriate resource
            string query = @"SELECT * FROM SMS_SCI_ClientComp WHERE ClientComponentName = 'Client Agent' AND SiteCode = '" + m_sSiteServerCode + "'";

            // Execute the query and enumerate the query results
            WqlQueryResultsObject results =
                            GetConnectionObject().QueryProcessor.ExecuteQuery(query) as WqlQueryResultsObject;

            if (results != null)
            {
                foreach (IResultObject resource in results)
                {
                    try
                    {
                        Dictionary<String, IResultObject> objSCI_EmbeddedProperty = resource.EmbeddedProperties;
                        if (objSCI_EmbeddedProperty.ContainsKey(propertyName))
                        {
                            string sValue1 = objSCI_EmbeddedProperty[propertyName]["Value1"].StringValue;
                            string sValue2 = objSCI_EmbeddedProperty[propertyName]["Value2"].StringValue;
                            value1 = Convert.ToUInt32(sValue1);
                            value2 = Convert.ToUInt32(sValue2);
                            return true;
                        }
                    }
                    catch (SmsException smsException)
                    {
                        log.Error("Error while retrieving the property: ", smsException);
                        throw new LANRAVANInSufficientPrivilegesException();
                    }
                }
            }
            throw new LANRAVANInSufficientPrivilegesException();
        }
    }
}
