/*
 * Exposes the SDK's public entry points for plugin properties, hardware inventory, BIOS passwords,
 * certificates, the IA policy version and configuration baselines. Each method builds a
 * short-lived helper object (MIKCI, MIKBIOSPassword, LANRAVANSiteControlFile, P21Utils,
 * LANRAVANHardwareInventory or a plugin) on the shared lanravanSCCM connection and turns helper
 * failures and most exceptions into LANRAVANResult codes or null. Hardware inventory has a
 * required order: CreateHardwareInventory makes the client settings that DeployHardwareInventory
 * will only deploy, never create. The IA policy version methods all read and write one site
 * property key, "IAPolicyVersion", stored as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;



using MfaPolicyCompiler;
using MfaPolicySigner;

using System.IO.Compression;

using System.Xml.XPath;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.Common;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// This is the main class for the LANRAVAN.SDK
    /// </summary>
    public partial class LANRAVANCore
    {
        /// <summary>
        /// Public wrapper around the internal call. Any exception is logged and reported as
        /// FAILED_TO_RETRIEVE_POLICY with a null dictionary. The typed baseline argument is passed
        /// on to a dynamic parameter, so the baseline lookup inside is bound at run time to the
        /// argument's actual type.
        /// </summary>
        public LANRAVANResult RetrievePluginProperties(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties, out Dictionary<string, object> pluginPropertiesDictionary, Boolean removeNonPluginProperties = true)
        {
            try
            {
                return RetrievePluginPropertiesInternalCall(featureType, configurationBaselineProperties, out pluginPropertiesDictionary, removeNonPluginProperties);
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned on every path, and null tells the caller no
                // usable properties came back, even if the internal call had already filled the
                // dictionary before throwing.
                pluginPropertiesDictionary = null;
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }
        }

        /// <summary>
        /// Runs three steps in order and stops at the first non-SUCCESS result: find the
        /// configuration item for featureType in the baseline, read its properties into the
        /// dictionary, then let the feature's plugin package that same dictionary. After the
        /// property read succeeds the dictionary is set, so if the plugin step fails it may still
        /// hold data; callers should trust the result code, not the dictionary alone.
        /// </summary>
        private LANRAVANResult RetrievePluginPropertiesInternalCall(FeatureType featureType, dynamic configurationBaseline, out Dictionary<string, object> pluginPropertiesDictionary, Boolean removeNonPluginProperties = true)
        {
            LANRAVANResult ret;
            // Assigned up front so the early return after a failed baseline lookup hands back
            // null.
            pluginPropertiesDictionary = null;

            ConfigurationItemInfo configurationItemInfo;
            ret = GetConfigurationItemInfoFromBaseline(featureType, configurationBaseline, out configurationItemInfo);
            if (ret != LANRAVANResult.SUCCESS)
            {
                return ret;
            }

            /* variable  configurationItemInfo will have a valid object */

            MIKCI lanravanCI = new MIKCI(lanravanSCCM);
            if (lanravanCI == null)
            {
                log.Error("Unable to create instance of MIKCI");
                return LANRAVANResult.FAILED;
            }
            // Passes the located item; this call is what first sets pluginPropertiesDictionary to
            // a value.
            ret = lanravanCI.RetrieveConfigurationItemProperties(configurationItemInfo, out pluginPropertiesDictionary);
            if (ret != LANRAVANResult.SUCCESS)
            {
                return ret;
            }

            LANRAVANPlugin LANRAVANPolicyPlugin;
            // A null plugin means the factory has no plugin for this feature type, which is
            // reported as a policy retrieval failure.
            LANRAVANPolicyPlugin = LANRAVANPluginFactory.GetPlugin(lanravanSCCM, featureType, "");
            if (LANRAVANPolicyPlugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }

            // The plugin works on the dictionary read above, and removeNonPluginProperties is
            // forwarded unchanged. Only ReturnType.FAILURE counts as an error; any other return
            // value ends in SUCCESS.
            ReturnType rett = LANRAVANPolicyPlugin.PackagePluginProperties(pluginPropertiesDictionary, removeNonPluginProperties);

            if (rett == ReturnType.FAILURE)
            {
                return LANRAVANResult.FAILED_TO_RETRIEVE_POLICY;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Prepares hardware inventory for a feature type. The site's client agent is enabled on
        /// every call that gets past the feature-type and site-code checks, whatever bEnableFlag
        /// says. The MOF import and custom client settings creation run only when the settings do
        /// not exist yet and bEnableFlag is true. A repeat call therefore finds the settings and
        /// skips those two steps, and with bEnableFlag false it stops after enabling the agent.
        /// </summary>
        public LANRAVANResult CreateHardwareInventory(HardwareInventoryFeatureType sFeatureType, bool bEnableFlag = true)
        {
            ConnectionManagerBase connectionManager = lanravanSCCM.GetConnectionObject();
            log.Info("Processing the Hardware Inventory request");

            MsgEventArgs msgEventArgs = new MsgEventArgs();
            // CreateInventory returns null for a feature type it cannot handle, which is reported
            // as INVALID_INVENTORY_FEATURE_TYPE before any site change is made.
            LANRAVANHardwareInventory hardwareInventoryObj = LANRAVANHardwareInventory.CreateInventory(sFeatureType, lanravanSCCM);
            if (hardwareInventoryObj == null)
            {
                log.Error(string.Format("Unable to instantiate hardware inventory class for feature type \"{0}\"", sFeatureType.ToString()));
                return LANRAVANResult.INVALID_INVENTORY_FEATURE_TYPE;
            }
            string siteCode = lanravanSCCM.GetSiteServerCode();
            // The client settings name and WMI class search string come from the inventory object,
            // so they differ per feature type.
            string sLogClientSettingsName = hardwareInventoryObj.m_sLogClientSettingsName;
            string sWMIClassNameSearchString = hardwareInventoryObj.m_sWMIClassNameSearchString;

            // Step 1: Enable the Site's Client Agent
            if (siteCode == null)
            {
                // A null site code stops the method here, before the client agent is touched.
                return LANRAVANResult.INVALID_SITE_CODE;
            }
            // The ENABLE status is fixed here, so this method only ever enables the agent.
            HardwareInventoryStatus ret = HardwareInventoryStatus.ENABLE;

            ReturnType rett = hardwareInventoryObj.EnableOrDisableHardwareInventoryClientAgent(connectionManager, siteCode, ret);
            if (rett == ReturnType.FAILURE)
            {
                return LANRAVANResult.FAILED;
            }

            // Step 1a: Check for existence of Client Settings. If not, then create the same
            bool sClientSettingsResult = hardwareInventoryObj.CheckForExistenceOfClientSettings(sLogClientSettingsName);

            // Both conditions must hold. Existing settings skip import and creation, so nothing is
            // imported twice, and bEnableFlag false skips them even when the settings are missing.
            if (!sClientSettingsResult && bEnableFlag)
            {
                string reportingClassMofFilePath = hardwareInventoryObj.GetReportingClassMOFFilePath();
                // A null MOF path ends the method before any import, leaving the agent enabled but
                // no settings created.
                if (reportingClassMofFilePath == null)
                {
                    return LANRAVANResult.FAILED_TO_GET_MOF_FILE;
                }
                // Step 2: Import the inventory reporting classes from the MOF file
                rett = hardwareInventoryObj.ImportInventoryReport(siteCode, reportingClassMofFilePath, "{00000000-0000-0000-0000-000000000001}", InventoryImportType.BOTH_CLASS_AND_REPORT);
                // A failed import returns before the settings are created, so a later call still
                // sees them as missing and retries the import.
                if (rett == ReturnType.FAILURE)
                {
                    return LANRAVANResult.FAILED_TO_IMPORT_MOF_FILE;
                }

                // Step 3: Create a Site custom client device setting with the Inventory Report category
                rett = hardwareInventoryObj.CreateCustomClientSettings(connectionManager, sLogClientSettingsName);
                if (rett == ReturnType.FAILURE)
                {
                    return LANRAVANResult.FAILED_TO_CREATE_CUSTOM_CLIENT_SETTINGS;
                }
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Deploys to each named collection in turn. A failure does not stop the loop, so later
        /// collections are still tried. The individual result codes are dropped and any failure
        /// gives plain FAILED. An empty list does no work and returns SUCCESS.
        /// </summary>
        public LANRAVANResult DeployHardwareInventory(HardwareInventoryFeatureType sFeatureType, List<string> sCollectionList, bool bEnableFlag = true)
        {
            bool bErrorReported = false;
            foreach (string sCollectionName in sCollectionList)
            {
                LANRAVANResult lanravanResult = DeployHardwareInventory(sFeatureType, sCollectionName, bEnableFlag);
                if (lanravanResult != LANRAVANResult.SUCCESS)
                {
                    bErrorReported = true;
                }
            }
            if (bErrorReported)
            {
                return LANRAVANResult.FAILED;
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Deploys an existing custom client settings object to one collection. The collection name
        /// is resolved to an ID first, and a null ID gives INVALID_COLLECTION_POOL before anything
        /// else is checked. The settings must already exist, made by CreateHardwareInventory; this
        /// method never creates them. bEnableFlag is forwarded to the deploy call.
        /// </summary>
        public LANRAVANResult DeployHardwareInventory(HardwareInventoryFeatureType hardwareInventoryFeatureType, string sCollectionName, bool bEnableFlag = true)
        {
            ConnectionManagerBase connectionManager = lanravanSCCM.GetConnectionObject();
            log.Info("Deploying the Hardware Inventory request");
            log.Info(string.Format("Collection Name = {0}", sCollectionName));

            MsgEventArgs msgEventArgs = new MsgEventArgs();
            // Step 4: Get the collection ID to which the client setting is to be deployed to
            string sCollectionID = GetCollectionID(sCollectionName);
            if (sCollectionID == null)
            {
                log.Error("Invalid collection pool");
                return LANRAVANResult.INVALID_COLLECTION_POOL;
            }

            LANRAVANHardwareInventory hardwareInventoryObj = LANRAVANHardwareInventory.CreateInventory(hardwareInventoryFeatureType, lanravanSCCM);
            if (hardwareInventoryObj == null)
            {
                log.Error(string.Format("Unable to instantiate hardware inventory class for feature type \"{0}\"", hardwareInventoryFeatureType.ToString()));
                return LANRAVANResult.INVALID_INVENTORY_FEATURE_TYPE;
            }
            string siteCode = lanravanSCCM.GetSiteServerCode();
            string sLogClientSettingsName = hardwareInventoryObj.m_sLogClientSettingsName;

            if (siteCode == null)
            {
                return LANRAVANResult.INVALID_SITE_CODE;
            }
            // Precondition check. Missing settings are logged and reported as a deploy failure
            // rather than being created here.
            bool sClientSettingsResult = hardwareInventoryObj.CheckForExistenceOfClientSettings(sLogClientSettingsName);
            if (!sClientSettingsResult)
            {
                log.Error(string.Format("The client settings \"{0}\" is not yet created. Please create it before deploying", sLogClientSettingsName));
                return LANRAVANResult.FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS;
            }
            // Only ReturnType.FAILURE is an error; the collection ID from the lookup above
            // identifies the target.
            ReturnType rett = hardwareInventoryObj.DeployCustomClientSettings(connectionManager, sLogClientSettingsName, sCollectionID, bEnableFlag);
            if (rett == ReturnType.FAILURE)
            {
                return LANRAVANResult.FAILED_TO_DEPLOY_CUSTOM_CLIENT_SETTINGS;
            }

            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Maps a policy feature type to its matching log inventory type and deploys that to one
        /// collection. Eight feature types are mapped. Any other feature type falls through to
        /// SUCCESS without deploying anything.
        /// </summary>
        private LANRAVANResult DeployPolicyLogHardwareInventory(FeatureType featureType, string sCollectionName, bool bEnableFlag = true)
        {
            switch (featureType)
            {
                case FeatureType.SURE_START_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG, sCollectionName, bEnableFlag);

                case FeatureType.DEVICE_GUARD_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG, sCollectionName, bEnableFlag);

                case FeatureType.POWER_MGMT_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG, sCollectionName, bEnableFlag);

                case FeatureType.CLIENT_SECURITY_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG, sCollectionName, bEnableFlag);

                case FeatureType.DEVICE_ACCESS_MANAGER_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.DEVICE_ACCESS_MANAGER_PLUGIN_LOG, sCollectionName, bEnableFlag);
                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG, sCollectionName, bEnableFlag);

                case FeatureType.WORK_WISE_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.WORK_WISE_PLUGIN_LOG, sCollectionName, bEnableFlag);

                case FeatureType.BCU_POLICY:
                    return DeployHardwareInventory(HardwareInventoryFeatureType.BCU_PLUGIN_LOG, sCollectionName, bEnableFlag);
            }
            return LANRAVANResult.SUCCESS;
        }

        /// <summary>
        /// Asks a new MIKBIOSPassword helper to build the password value and returns it through
        /// base64Password. A non-SUCCESS helper result is logged and passed back unchanged, and
        /// exceptions become FAILED_TO_CREATE_BIOS_PASSWORD.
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
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_CREATE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Creates and stores a BIOS password through the helper. applyPasswordToAllCollections is
        /// forwarded as given. The helper's failure code is returned unchanged, and exceptions
        /// become FAILED_TO_STORE_BIOS_PASSWORD.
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
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Same as the overload above, but the helper is given one collection name instead of the
        /// all-collections flag.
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
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Returns the helper's result as is, without extra logging on a non-SUCCESS code. Only
        /// exceptions are logged and mapped to FAILED_TO_RETRIEVE_BIOS_PASSWORD.
        /// </summary>
        public LANRAVANResult RetrieveBiosPassword(ref string base64Password)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                return lanravanBIOSPassword.RetrieveBiosPassword(ref base64Password);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Collection-specific form of the retrieval above, with the same result and exception
        /// handling.
        /// </summary>
        public LANRAVANResult RetrieveBiosPassword(ref string base64Password, string collectionName)
        {
            try
            {
                MIKBIOSPassword lanravanBIOSPassword = new MIKBIOSPassword(lanravanSCCM);
                return lanravanBIOSPassword.RetrieveBiosPassword(ref base64Password, collectionName);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_BIOS_PASSWORD;
            }
        }

        /// <summary>
        /// Stores the PFX file under the key "IACertificate", the same key RetrieveIACertificate
        /// reads.
        /// </summary>
        public LANRAVANResult StoreIACertificate(string pfxPath, SecureString password)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSCCMObj.StorePfxCertificateInSCCM("IACertificate", pfxPath, password);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        /// <summary>
        /// The retrieved bytes are not returned, only the result code, so the method acts as a
        /// check that the certificate can be read from the site.
        /// </summary>
        public LANRAVANResult RetrieveIACertificate()
        {
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                byte[] pfxBytes;
                return lanravanSCCMObj.RetrievePfxCertificateFromSCCM("IACertificate", out pfxBytes);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Writes the version string as given under "IAPolicyVersion", the key the other version
        /// methods use.
        /// </summary>
        public LANRAVANResult StoreIAPolicyVersion(string policyVersion)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSCCMObj.StorePropertyInSCCM("IAPolicyVersion", policyVersion);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        /// <summary>
        /// Only the key is passed, so the value written is decided inside UpdatePropertyInSCCM.
        /// </summary>
        public LANRAVANResult UpdateIAPolicyVersion()
        {
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSCCMObj.UpdatePropertyInSCCM("IAPolicyVersion");
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_PROPERTY;
            }
        }

        public LANRAVANResult RetrieveIAPolicyVersion(out string policyVersion)
        {
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                return lanravanSCCMObj.RetrievePropertyFromSCCM("IAPolicyVersion", out policyVersion);
            }
            catch (Exception ex)
            {
                // On an exception the caller still gets a defined version of "0" along with the
                // failure code.
                policyVersion = "0";
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }

        /// <summary>
        /// Reads the stored version and returns it plus one as a string. Example: a stored "7"
        /// gives "8". A non-numeric value makes Convert.ToInt32 throw, so it counts as 0 and gives
        /// "1". A null value converts to 0 and also gives "1". A value beyond Int32 range throws
        /// OverflowException and also gives "1".
        /// </summary>
        public LANRAVANResult RetrieveNextIAPolicyVersion(out string policyVersion)
        {
            LANRAVANResult ret = LANRAVANResult.SUCCESS;
            // Assigned first so the out parameter has a value on every path.
            policyVersion = "0";
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                // The retrieval result is kept and returned at the end, so a failed read still
                // yields an incremented version, normally "1", together with that failure code.
                ret = lanravanSCCMObj.RetrievePropertyFromSCCM("IAPolicyVersion", out policyVersion);
                //update policy version number by incrementing by 1
                int iPolVer = 0;
                try
                {
                    iPolVer = Convert.ToInt32(policyVersion);
                }
                catch (Exception)
                {
                    iPolVer = 0;
                }
                iPolVer++;
                policyVersion = iPolVer.ToString();
                return ret;
            }
            catch (Exception ex)
            {
                // An exception outside the parse also yields "1", so callers always receive a
                // version to use.
                policyVersion = "1";
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_PROPERTY;
            }
        }

        /// <summary>
        /// Maps the certificate kind to its storage key and stores the file through P21Utils. A
        /// kind outside the two handled cases leaves the key empty, which is rejected before any
        /// storage call.
        /// </summary>
        public LANRAVANResult StoreP21Certificate(P21Certificate p21Certificate,
                                             string filePath, SecureString password)
        {
            string p21CertKey = "";
            switch (p21Certificate)
            {
                case P21Certificate.SIGN:
                    p21CertKey = P21Data.sP21CertificateSKKey;
                    break;
                case P21Certificate.KEY_ENFORCEMENT:
                    p21CertKey = P21Data.sP21CertificateKEKey;
                    break;
            }
            if (p21CertKey.Equals(""))
            {
                log.Error("Invalid request to store certificate");
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }

            try
            {
                P21Utils p21Utils = new P21Utils(lanravanSCCM);
                // A non-SUCCESS code from P21Utils is returned to the caller unchanged. Only
                // exceptions become FAILED_TO_STORE_CERTIFICATE.
                LANRAVANResult lanravanResult = p21Utils.StoreP21Certificate(p21CertKey, filePath, password);
                if (lanravanResult != LANRAVANResult.SUCCESS)
                {
                    return lanravanResult;
                }
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_STORE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Reads the certificate stored under the KEK key and reports only the result code, so
        /// SUCCESS means the certificate could be read.
        /// </summary>
        public LANRAVANResult CheckForP21KEKKey()
        {
            try
            {
                LANRAVANSiteControlFile lanravanSCCMObj = new LANRAVANSiteControlFile(lanravanSCCM);
                byte[] pfxBytes;
                return lanravanSCCMObj.RetrievePfxCertificateFromSCCM(P21Data.sP21CertificateKEKey, out pfxBytes);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }
        }

        /// <summary>
        /// Returns whatever list the helper sets. Null comes back on an exception and whenever the
        /// helper leaves the list null, so callers must check for it.
        /// </summary>
        public List<BaselineConfigurationItem> GetAllConfigurationBaselines()
        {
            List<BaselineConfigurationItem> configurationBaselines = null;
            try
            {
                MIKCI lanravanCI = new MIKCI(lanravanSCCM);
                if (lanravanCI == null)
                {
                    log.Error("Unable to create instance of MIKCI");
                    return configurationBaselines;
                }
                lanravanCI.GetAllConfigurationBaselines(out configurationBaselines);
                return configurationBaselines;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return configurationBaselines;
            }
        }

        /// <summary>
        /// Loads all baselines and then filters the list in place by whether each contains a
        /// configuration item for featureType. By default, baselines without such an item are
        /// removed. With enableNotCondition true, baselines that have one are removed instead.
        /// Example: three baselines, one containing the item, give a list of one by default and a
        /// list of two with the flag set.
        /// </summary>
        public List<BaselineConfigurationItem> GetSpecificConfigurationBaselines(FeatureType featureType, Boolean enableNotCondition = false)
        {
            List<BaselineConfigurationItem> configurationBaselines = null;
            try
            {
                MIKCI lanravanCI = new MIKCI(lanravanSCCM);
                if (lanravanCI == null)
                {
                    log.Error("Unable to create instance of MIKCI");
                    return configurationBaselines;
                }
                lanravanCI.GetAllConfigurationBaselines(out configurationBaselines);

                if (configurationBaselines != null)
                {
                    // Walks from the end so that RemoveAt only shifts entries already visited and
                    // no baseline is skipped.
                    for (int i = configurationBaselines.Count - 1; i > -1; i--)
                    {
                        ConfigurationItemInfo configurationItemInfo = GetSpecificConfigurationItemFromBaseline(featureType, configurationBaselines[i]);
                        if (!enableNotCondition)
                        {
                            if (configurationItemInfo == null) //not found, so remove it from the list
                            {
                                configurationBaselines.RemoveAt(i);
                            }
                        }
                        else
                        {
                            if (configurationItemInfo != null) //found, so remove it from the list
                            {
                                configurationBaselines.RemoveAt(i);
                            }
                        }
                    }
                }
                return configurationBaselines;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return configurationBaselines;
            }
        }

        /// <summary>
        /// Finds the items in a baseline chosen from the list returned by the baseline queries. Any
        /// exception is logged and returns null.
        /// </summary>
        public ConfigurationBaselineInfo GetAllConfigurationItemsFromBaseline(BaselineConfigurationItem configurationBaseline)
        {
            try
            {
                return GetAllConfigurationItemsFromBaselineInternalCall(configurationBaseline);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }

        /// <summary>
        /// Same lookup for a baseline given as properties; both overloads share the internal call
        /// and return null on any exception.
        /// </summary>
        public ConfigurationBaselineInfo GetAllConfigurationItemsFromBaseline(ConfigurationBaselineProperties configurationBaselineProperties)
        {
            try
            {
                return GetAllConfigurationItemsFromBaselineInternalCall(configurationBaselineProperties);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return null;
            }
        }
    }
}
