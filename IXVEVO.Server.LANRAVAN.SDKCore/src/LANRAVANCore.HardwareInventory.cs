/*
 * Runs configuration-baseline-driven hardware inventory setup and deployment for the site, and
 * wraps BIOS password, certificate and policy-version storage calls so that exceptions become
 * result codes. Baselines are first expanded into a ConfigurationBaselineInfo, whose configuration
 * items are walked by feature type. A SURE_START_POLICY item's "AuditLog" property switches the SS
 * audit-log inventory on or off, and each item's feature type can also redeploy its matching
 * plugin-log inventory. Inventory must be created with CreateHardwareInventory before
 * DeployHardwareInventory can push its client settings to a collection. Every operation builds its
 * own helper object around the shared lanravanSCCM connection rather than keeping state here.
 */
using System;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.CSharp.RuntimeBinder;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        /// <summary>
        /// Expands a baseline item into its configuration items and hands them to the
        /// ConfigurationBaselineInfo overload with plugin-log redeployment left at its default of
        /// true; a baseline whose items cannot be fetched yields INVALID_BASELINE_NAME before
        /// anything is deployed.
        /// </summary>
        private LANRAVANResult IdentifyAndDeployHardwareInventory(BaselineConfigurationItem configurationBaseline, string sCollectionID)
        {
            ConfigurationBaselineInfo configurationBaselineInfo = GetAllConfigurationItemsFromBaseline(configurationBaseline);
            if (configurationBaselineInfo == null)
            {
                log.Error("Unable to fetch the configuation items from baseline");
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            return IdentifyAndDeployHardwareInventory(configurationBaselineInfo, sCollectionID);
        }

        /// <summary>
        /// Same as the BaselineConfigurationItem overload but starts from
        /// ConfigurationBaselineProperties; both converge on the ConfigurationBaselineInfo overload
        /// so the deployment rules live in one place.
        /// </summary>
        private LANRAVANResult IdentifyAndDeployHardwareInventory(ConfigurationBaselineProperties configurationBaselineProperties, string sCollectionID)
        {
            ConfigurationBaselineInfo configurationBaselineInfo = GetAllConfigurationItemsFromBaseline(configurationBaselineProperties);
            if (configurationBaselineInfo == null)
            {
                log.Error("Unable to fetch the configuation items from baseline");
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            return IdentifyAndDeployHardwareInventory(configurationBaselineInfo, sCollectionID);
        }

        /// <summary>
        /// Walks every configuration item of the baseline against one collection, returning SUCCESS
        /// once all items are handled. Only the audit-log deployment can stop the walk early;
        /// plugin-log redeployments that fail are not reported in the result. Passing
        /// redeployPolicyLogHardwareInventory as false limits the work to the audit-log switch,
        /// which is how RetriggerHardwareInventoryDeployment calls it.
        /// </summary>
        private LANRAVANResult IdentifyAndDeployHardwareInventory(ConfigurationBaselineInfo configurationBaselineInfo, string sCollectionID, bool redeployPolicyLogHardwareInventory = true)
        {
            MIKCI lanravanCI = new MIKCI(lanravanSCCM);
            if (lanravanCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return LANRAVANResult.INVALID_POLICY_NAME;
            }

            //Iterate through all the configuration items and see if plugin property 'AuditLog' exists
            //If exists then retrieve the value. Based on the value of 'AuditLog', enable or disable the SS hardware inventory
            foreach (var configurationItemInfo in configurationBaselineInfo.configurationItemInfoList)
            {
                // Maps the item's stored feature type to a FeatureType so the switch below and
                // DeployPolicyLogHardwareInventory can pick the inventory kind; feature types
                // other than SURE_START_POLICY skip the switch entirely.
                var featureType = LANRAVANPlugin.GetPluginType(configurationItemInfo.featureType);
                switch (featureType)
                {
                    case FeatureType.SURE_START_POLICY:
                        // Declared dynamic because the property value comes back untyped from the
                        // configuration item; the Equals check below is therefore resolved at
                        // runtime on whatever type was stored.
                        dynamic objAuditLog;
                        string sPropertyName = "AuditLog";
                        var bRet = lanravanCI.RetrieveConfigurationItemProperty(
                            configurationItemInfo.configurationItem, sPropertyName, out objAuditLog);

                        //If audit log property not exists or cannot be read, dont touch the SS hardware inventory
                        if (bRet == ReturnType.FAILED)
                        {
                            //If plugin property does not exists or something went wrong
                            log.Error(string.Format("Unable to retrieve the property name \"{0}\"", sPropertyName));
                        }
                        else
                        {
                            //If audit log property exists
                            LANRAVANResult auditLogResult;
                            // Only a value equal to "Enable" turns the audit-log inventory on; any
                            // other readable value, for example "Disable" or "enable" with a
                            // different case if the value is a string, deploys it with the enable
                            // flag false.
                            if (objAuditLog.Equals("Enable"))
                            {
                                auditLogResult = DeployHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, sCollectionID, true);
                            }
                            else
                            {
                                auditLogResult = DeployHardwareInventory(HardwareInventoryFeatureType.SS_AUDIT_LOG, sCollectionID, false);
                            }
                            // A failed audit-log deployment returns immediately, so configuration
                            // items after this one in the list are neither examined nor get their
                            // plugin-log inventory redeployed.
                            if (auditLogResult != LANRAVANResult.SUCCESS)
                            {
                                return auditLogResult;
                            }
                        }
                        break;
                }

                //Retrigger deployment only for plug-in related policy logs
                if (redeployPolicyLogHardwareInventory)
                {
                    // Runs for every item, including SURE_START_POLICY items whose AuditLog
                    // property could not be read; the returned result is discarded, so a failure
                    // here does not change this method's outcome.
                    DeployPolicyLogHardwareInventory(featureType, sCollectionID);
                }
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Replays the audit-log decision for every collection the baseline is assigned to, passing
        /// false so plugin-log inventories are not redeployed. The parameter is dynamic, so the
        /// GetAllConfigurationItemsFromBaseline overload is chosen at runtime from the actual
        /// baseline type. A baseline with no assignments returns SUCCESS without deploying
        /// anything; the first failing assignment stops the loop and its code is returned.
        /// </summary>
        private LANRAVANResult RetriggerHardwareInventoryDeployment(dynamic configurationBaseline)
        {
            ConfigurationBaselineInfo configurationBaselineInfo = GetAllConfigurationItemsFromBaseline(configurationBaseline);
            if (configurationBaselineInfo == null)
            {
                log.Error("Unable to fetch the configuation items from baseline");
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            //Loop through all the collections where the configuration baseline is deployed
            foreach (var baselineAssignment in configurationBaselineInfo.configurationBaseline.Assignments)
            {
                //Identify the assigned plug-in and enable or disable SS hardware inventory
                LANRAVANResult ret = IdentifyAndDeployHardwareInventory(configurationBaselineInfo, baselineAssignment.CollectionName, false);
                if (ret != LANRAVANResult.SUCCESS)
                {
                    return ret;
                }
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Public entry point that turns any exception from the internal call into
        /// FAILED_TO_RETRIEVE_POLICY with a null dictionary, so callers only need to check the
        /// returned code.
        /// </summary>
        public LANRAVANResult RetrievePluginProperties(FeatureType featureType, BaselineConfigurationItem configurationBaseline, out Dictionary<string, object> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            try
            {
                return RetrievePluginPropertiesInternalCall(featureType, configurationBaseline, out pluginPropertiesDictionary, removeNonPluginProperties);
            }
            catch (Exception e)
            {
                pluginPropertiesDictionary = null;
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }
        }

        /// <summary>
        /// Counterpart of the BaselineConfigurationItem overload for
        /// ConfigurationBaselineProperties, with the same exception-to-result handling.
        /// </summary>
        public LANRAVANResult RetrievePluginProperties(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties, out Dictionary<string, object> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            try
            {
                return RetrievePluginPropertiesInternalCall(featureType, configurationBaselineProperties, out pluginPropertiesDictionary, removeNonPluginProperties);
            }
            catch (Exception e)
            {
                pluginPropertiesDictionary = null;
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }
        }

        /// <summary>
        /// Locates the configuration item for featureType in the baseline, reads all its properties
        /// into the dictionary, then lets the feature's plugin package them, optionally removing
        /// non-plugin properties. Because configurationBaseline is dynamic,
        /// GetConfigurationItemInfoFromBaseline is bound at runtime to the overload matching the
        /// caller's baseline type. The dictionary starts as null; if a later step fails it holds
        /// whatever the property retrieval left in it.
        /// </summary>
        private LANRAVANResult RetrievePluginPropertiesInternalCall(FeatureType featureType, dynamic configurationBaseline, out Dictionary<string, object> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            pluginPropertiesDictionary = null;
            ConfigurationItemInfo configurationItemInfo;
            LANRAVANResult ret = GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out configurationItemInfo);
            if (ret != LANRAVANResult.SUCCESS)
            {
                return ret;
            }

            MIKCI lanravanCI = new MIKCI(lanravanSCCM);
            if (lanravanCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return LANRAVANResult.FAILED;
            }

            ret = lanravanCI.RetrieveConfigurationItemProperties(configurationItemInfo, out pluginPropertiesDictionary);
            if (ret != LANRAVANResult.SUCCESS)
            {
                return ret;
            }

            // The plugin is obtained only to package the already-read properties; an empty string
            // is passed as the third argument.
            LANRAVANPlugin lanravanPlugin = LANRAVANPluginFactory.GetPlugin(lanravanSCCM, featureType, "");
            if (lanravanPlugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }

            ReturnType retType = lanravanPlugin.PackagePluginProperties(pluginPropertiesDictionary, removeNonPluginProperties);
            if (retType == ReturnType.FAILED)
            {
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Prepares the site for one hardware inventory feature: it switches on the hardware
        /// inventory client agent at site level, then, if the feature's client settings do not
        /// exist yet and bEnableFlag is true, imports the reporting class MOF and creates the
        /// custom client settings. Existing client settings skip the import and creation. With
        /// bEnableFlag false and no client settings, nothing is created and SUCCESS is still
        /// returned. This must run before DeployHardwareInventory for the same feature type.
        /// </summary>
        public LANRAVANResult CreateHardwareInventory(HardwareInventoryFeatureType sFeatureType, bool bEnableFlag = true)
        {
            ConnectionManagerBase connection = lanravanSCCM.GetConnectionObject();

            log.Info("Processing the Hardware Inventory request");

            MsgEventArgs msgEventArgs = new MsgEventArgs();
            LANRAVANHardwareInventory lanravanInventory = LANRAVANHardwareInventory.CreateInventory(sFeatureType, lanravanSCCM);
            if (lanravanInventory == null)
            {
                log.Error(string.Format("Unable to instantiate hardware inventory class for feature type \"{0}\"", sFeatureType.ToString()));
                return LANRAVANResult.INVALID_INVENTORY_FEATURE_TYPE;
            }

            string sSiteCode = lanravanSCCM.GetSiteServerCode();
            // The client settings name and WMI search string come from the feature-specific
            // inventory object, so each HardwareInventoryFeatureType maps to its own client
            // settings.
            string sClientSettingsName = lanravanInventory.m_sLogClientSettingsName;
            string sReportName = lanravanInventory.m_sWMIClassNameSearchString;
            ReturnType ret;
            // Checked only after the inventory object is built; a missing site code stops the
            // request before any server change is made.
            if (sSiteCode == null)
            {
                return LANRAVANResult.INVALID_SITE_CODE;
            }

            //Enable Hardware Inventory At SCCM Server Level
            //If not enabled, the custom client settings will not come into effect
            HardwareInventoryStatus sHwInventory = HardwareInventoryStatus.ENABLE;
            // Runs even when bEnableFlag is false, so the site-level agent is enabled on every
            // call.
            ret = lanravanInventory.EnableOrDisableHardwareInventoryClientAgent(connection, sSiteCode, sHwInventory);
            if (ret == ReturnType.FAILED)
            {
                return LANRAVANResult.FAILED;
            }

            //Check if client settings exists
            bool bIsDone = lanravanInventory.CheckForExistenceOfClientSettings(sClientSettingsName);
            // The MOF import must come before creating the client settings, because the settings
            // refer to the class and report that the import adds.
            if (bIsDone == false && bEnableFlag)
            {
                //First import the WMI class and policy report to the inventory server as needed
                string sMofCompletePath = lanravanInventory.GetReportingClassMOFFilePath();
                if (sMofCompletePath == null)
                {
                    return LANRAVANResult.FAILED_TO_GET_MOF_FILE;
                }

                // Imports both the WMI class and its report in one call.
                ret = lanravanInventory.ImportInventoryReport(sSiteCode, sMofCompletePath,
                    "{00000000-0000-0000-0000-000000000001}", InventoryImportType.BOTH_CLASS_AND_REPORT);
                if (ret == ReturnType.FAILED)
                {
                    return LANRAVANResult.FAILED_TO_IMPORT_MOF_FILE;
                }

                //Now create custom client settings for the enabled report
                ret = lanravanInventory.CreateCustomClientSettings(connection, sClientSettingsName);
                if (ret == ReturnType.FAILED)
                {
                    return LANRAVANResult.FAILED_TO_CREATE_CUSTOM_CLIENT_SETTINGS;
                }
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Deploys one feature's client settings to each collection in the list. Unlike the
        /// single-collection overload, a failure does not stop the loop: every collection is tried,
        /// and any failure turns the overall result into the generic FAILED, losing the specific
        /// code. An empty list returns SUCCESS.
        /// </summary>
        public LANRAVANResult DeployHardwareInventory(HardwareInventoryFeatureType sFeatureType, List<string> sCollectionList, bool bEnableFlag = true)
        {
            bool bOneFailed = false;
            foreach (string item in sCollectionList)
            {
                LANRAVANResult ret = DeployHardwareInventory(sFeatureType, item, bEnableFlag);
                if (ret != LANRAVANResult.SUCCESS)
                {
                    bOneFailed = true;
                }
            }

            if (bOneFailed)
            {
                return LANRAVANResult.FAILED;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Deploys already-created custom client settings for the feature to one collection, with
        /// bEnableFlag passed through to set them enabled or disabled. It refuses with
        /// FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS when the settings do not exist, which is why
        /// CreateHardwareInventory has to be called first.
        /// </summary>
        public LANRAVANResult DeployHardwareInventory(HardwareInventoryFeatureType hardwareInventoryFeatureType, string sCollectionID, bool bEnableFlag = true)
        {
            ConnectionManagerBase connection = lanravanSCCM.GetConnectionObject();
            log.Info("Deploying the Hardware Inventory request");
            log.Info(string.Format("Collection Name = {0}", sCollectionID));

            MsgEventArgs msgEventArgs = new MsgEventArgs();
            // The null check comes after the connection is fetched and the collection is logged,
            // so a null collection still produces those log lines before the error.
            if (sCollectionID == null)
            {
                log.Error("Invalid collection pool");
                return LANRAVANResult.INVALID_COLLECTION_POOL;
            }

            LANRAVANHardwareInventory lanravanInventory = LANRAVANHardwareInventory.CreateInventory(hardwareInventoryFeatureType, lanravanSCCM);
            if (lanravanInventory == null)
            {
                log.Error(string.Format("Unable to instantiate hardware inventory class for feature type \"{0}\"", hardwareInventoryFeatureType.ToString()));
                return LANRAVANResult.INVALID_INVENTORY_FEATURE_TYPE;
            }

            string sSiteCode = lanravanSCCM.GetSiteServerCode();
            string sClientSettingsName = lanravanInventory.m_sLogClientSettingsName;

            if (sSiteCode == null)
            {
                return LANRAVANResult.INVALID_SITE_CODE;
            }

            //Check if client settings exists
            bool bExists = lanravanInventory.CheckForExistenceOfClientSettings(sClientSettingsName);
            if (bExists == false)
            {
                log.Error(string.Format("The client settings \"{0}\" is not yet created. Please create it before deploying", sClientSettingsName));
                return LANRAVANResult.FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS;
            }

            //Deploy the Custom Client Settings
            ReturnType RetType = lanravanInventory.DeployCustomClientSettings(connection, sClientSettingsName, sCollectionID, bEnableFlag);
            if (RetType == ReturnType.FAILED)
            {
                return LANRAVANResult.FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Maps a policy feature type to its plugin-log inventory type and deploys that to the
        /// collection. For example DEVICE_GUARD_POLICY deploys DEVICE_GUARD_PLUGIN_LOG. Feature
        /// types with no case here return SUCCESS without touching the server, so new policy types
        /// need a case added to get a log inventory.
        /// </summary>
        private LANRAVANResult DeployPolicyLogHardwareInventory(FeatureType featureType, string sCollectionID, bool bEnableFlag = true)
        {
            switch (featureType)
            {
                case FeatureType.SURE_START_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.DEVICE_GUARD_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.POWER_MGMT_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.CLIENT_SECURITY_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG, sCollectionID, bEnableFlag);
                case FeatureType.BCU_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.BCU_PLUGIN_LOG, sCollectionID, bEnableFlag);
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Delegates BIOS password creation to MIKBIOSPassword, which fills base64Password through
        /// the ref parameter. A non-success code from the helper is logged and returned unchanged,
        /// while an exception becomes FAILED_TO_CREATE_BIOS_PASSWORD.
        /// </summary>
        public LANRAVANResult CreateBiosPassword(string password, ref string base64Password)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                LANRAVANResult ret = lanravanBIOSPassword.CreateBiosPassword(password, ref base64Password);
                if (ret != LANRAVANResult.SUCCESS)
                {
                    log.Error("Failed to create BIOS password");
                    return ret;
                }

                return LANRAVANResult.SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_CREATE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Creates and stores the BIOS password, and applyPasswordToAllCollections is passed
        /// straight to the helper. Helper failures are logged and passed through, and exceptions
        /// map to FAILED_TO_STORE_BIOS_PASSWORD.
        /// </summary>
        public LANRAVANResult CreateAndStoreBiosPassword(string password, bool applyPasswordToAllCollections = false)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                LANRAVANResult ret = lanravanBIOSPassword.CreateAndStoreBiosPassword(password, applyPasswordToAllCollections);
                if (ret != LANRAVANResult.SUCCESS)
                {
                    log.Error("Failed to create & store BIOS password");
                    return ret;
                }

                return LANRAVANResult.SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_STORE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Collection-specific variant of CreateAndStoreBiosPassword with the same logging and
        /// exception mapping.
        /// </summary>
        public LANRAVANResult CreateAndStoreBiosPassword(string password, string collectionName)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                LANRAVANResult ret = lanravanBIOSPassword.CreateAndStoreBiosPassword(password, collectionName);
                if (ret != LANRAVANResult.SUCCESS)
                {
                    log.Error("Failed to create & store BIOS password");
                    return ret;
                }

                return LANRAVANResult.SUCCESS;
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_STORE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Returns the helper's result directly, so a non-success code is not logged here; only
        /// exceptions are logged, and they become FAILED_TO_RETRIEVE_BIOS_PASSWORD.
        /// </summary>
        public LANRAVANResult RetrieveBiosPassword(ref string base64Password)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                return lanravanBIOSPassword.RetrieveBiosPassword(ref base64Password);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Collection-specific variant of RetrieveBiosPassword with the same pass-through of the
        /// helper's result.
        /// </summary>
        public LANRAVANResult RetrieveBiosPassword(ref string base64Password, string collectionName)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                return lanravanBIOSPassword.RetrieveBiosPassword(ref base64Password, collectionName);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Stores the PFX file through the site control file under the key "IACertificate";
        /// RetrieveIACertificate reads the same key, so the two names must stay identical.
        /// </summary>
        public LANRAVANResult StoreIACertificate(string pfxPath, System.Security.SecureString password)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSiteControlFile.StorePfxCertificateInSCCM("IACertificate", pfxPath, password);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Only the result code reaches the caller; the certificate bytes read into pfxBytes are
        /// not returned.
        /// </summary>
        public LANRAVANResult RetrieveIACertificate()
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);
                byte[] pfxBytes;
                return lanravanSiteControlFile.RetrievePfxCertificateFromSCCM("IACertificate", out pfxBytes);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Stores the policy version under "IAPolicyVersion", the key shared with
        /// UpdateIAPolicyVersion, RetrieveIAPolicyVersion and RetrieveNextIAPolicyVersion.
        /// </summary>
        public LANRAVANResult StoreIAPolicyVersion(string policyVersion)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSiteControlFile.StorePropertyInSCCM("IAPolicyVersion", policyVersion);
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        /// <summary>
        /// Passes only the property name; the value written is decided inside the site control file
        /// helper.
        /// </summary>
        public LANRAVANResult UpdateIAPolicyVersion()
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSiteControlFile.UpdatePropertyInSCCM("IAPolicyVersion");
            }
            catch (Exception e)
            {
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        /// <summary>
        /// On an exception policyVersion is set to "0" so the out parameter is always assigned; on
        /// a helper failure it holds whatever the helper assigned.
        /// </summary>
        public LANRAVANResult RetrieveIAPolicyVersion(out string policyVersion)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSiteControlFile.RetrievePropertyFromSCCM("IAPolicyVersion", out policyVersion);
            }
            catch (Exception e)
            {
                policyVersion = "0";
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }

        /// <summary>
        /// Reads the stored version and returns it plus one as a string. For example "4" gives "5".
        /// A value Convert.ToInt32 cannot parse, such as "abc" or one beyond int range like
        /// "2147483648", is treated as 0 and gives "1", as does null, which Convert.ToInt32 turns
        /// into 0. The helper's result code is returned even when it is not SUCCESS, and the
        /// version is still incremented in that case.
        /// </summary>
        public LANRAVANResult RetrieveNextIAPolicyVersion(out string policyVersion)
        {
            LANRAVANResult ret = LANRAVANResult.SUCCESS;
            policyVersion = "0";
            try
            {
                LANRAVANSiteControlFile lanravanSiteControlFile = new LANRAVANSiteControlFile(lanravanSCCM);
                ret = lanravanSiteControlFile.RetrievePropertyFromSCCM("IAPolicyVersion", out policyVersion);
                int policyVer = 0;
                try
                {
                    policyVer = Convert.ToInt32(policyVersion);

                }
                catch (Exception)
                {
                    policyVer = 0; //If convert fails, start number from 1
                }
                policyVer++;    //Increment version number by 1

                policyVersion = policyVer.ToString();
                return ret;
            }
            catch (Exception e)
            {
                // An exception outside the number conversion, such as one from creating the site
                // control file object, returns "1" as the next version together with
                // FAILED_TO_RETRIEVE_PROPERTY.
                policyVersion = "1";
                log.Error("Exception occurred", e);
                return LANRAVANResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }
    }
}
