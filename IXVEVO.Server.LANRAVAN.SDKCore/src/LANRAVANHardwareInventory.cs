/*
 * Manages getting one log type into Configuration Manager hardware inventory, with subclasses
 * chosen by CreateInventory that supply only resource and setting names. The constructor finds the
 * site's hardware inventory inbox and the configuration.mof inside it.
 * AddDataClassToConfigurationMOF writes an embedded data class MOF into that file between marker
 * tags. ImportInventoryReport sends an embedded reporting MOF to the site.
 * CreateCustomClientSettings creates named client settings, which DeployCustomClientSettings must
 * then find by name before it assigns them to a collection or removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.Win32;
using System.Security.Principal;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public abstract class LANRAVANHardwareInventory : LANRAVANClientSettings
    {
        /// <summary>
        /// Each subclass has its own static logger, and every construction assigns it again.
        /// </summary>
        private static ILogger log;

        private MIKSCCM lanravanSCCM;
        /// <summary>
        /// Default report ID for ImportInventoryReport; it is also the report that custom client
        /// settings point to.
        /// </summary>
        public const string sHardwareInventoryReportID = "{00000000-0000-0000-0000-000000000001}";
        /// <summary>
        /// Used only when the registry holds no override; the environment variable is expanded
        /// later in GetHardwareInventoryInboxPath.
        /// </summary>
        private string sHardwareInventoryInboxPath = @"%ProgramW6432%\Microsoft Configuration Manager\inboxes\clifiles.src\hinv";
        private string sConfigurationFilePath = "";
        /// <summary>
        /// These two tags mark the blocks in configuration.mof that AddDataClassToConfigurationMOF
        /// may replace or append.
        /// </summary>
        private string sExtensionStartTag = "//<<START IXVEVO LANRAVAN EXTENSION>>";
        private string sExtensionEndTag = "//<<END IXVEVO LANRAVAN EXTENSION>>";
        private const string sConfigurationFile = "configuration.mof";
        /// <summary>
        /// Resource names and the settings name are set by subclass constructors, which run after
        /// this base constructor, so they are null during base construction.
        /// </summary>
        protected string m_sLogReportingClassMOFFile;
        protected string m_sLogDataClassMOFFile;
        public string m_sWMIClassNameSearchString;
        public string m_sLogClientSettingsName;

        public LANRAVANHardwareInventory(MIKSCCM lanravanSCCM) : base(lanravanSCCM)
        {
            log = LogService.GetInstance();
            this.lanravanSCCM = lanravanSCCM;
            // The path is computed once, so a later change to the registry value has no effect on
            // an existing object.
            this.sConfigurationFilePath = Path.Combine(this.GetHardwareInventoryInboxPath(), sConfigurationFile);
        }

        public static LANRAVANHardwareInventory CreateInventory(HardwareInventoryFeatureType hardwareInventoryFeatureType, MIKSCCM lanravanSCCM)
        {
            switch (hardwareInventoryFeatureType)
            {
                case HardwareInventoryFeatureType.SS_AUDIT_LOG:
                    return new SSAuditLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.IPM_PLUS_LOG:
                    return new IPMPlusLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG:
                    return new SureStartPluginLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG:
                    return new DeviceGuardPluginLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG:
                    return new PowerMgmtPluginLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG:
                    return new ClientSecurityPluginLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG:
                    return new TPMFirmwareUpdatePluginLogInventory(lanravanSCCM);

                case HardwareInventoryFeatureType.BCU_PLUGIN_LOG:
                    return new BCUPluginLogInventory(lanravanSCCM);

                // Any other feature type yields null, and callers must check for it.
                default:
                    return null;
            }
        }
        private string GetHardwareInventoryInboxPath()
        {
            // A value under this key overrides the default inbox path. The raw path is logged
            // before expansion and again after.
            string sHardwareInventoryInboxPath1 = WinRegistry.Read(RegistryHive.LocalMachine, @"SOFTWARE\IXVEVO\LANRAVAN\Paths", "HardwareInventoryInboxPath");
            string sInboxPath = this.sHardwareInventoryInboxPath;
            if (sHardwareInventoryInboxPath1 != null)
            {
                sInboxPath = sHardwareInventoryInboxPath1;
            }
            log.Info(string.Format("sHardwareInventoryInboxPath = {0}", sInboxPath));            
            // For example, %ProgramW6432% becomes the 64-bit Program Files folder.
            sInboxPath = Environment.ExpandEnvironmentVariables(sInboxPath);
            log.Info(string.Format("Hardware Inventory Inbox Path = {0}", sInboxPath));
            return sInboxPath;
        }
        /// <summary>
        /// Checks only that the file exists; its contents are not read.
        /// </summary>
        public bool CheckForExistenceofConfigurationMOFFile()
        {
            if (!File.Exists(this.sConfigurationFilePath))
            {
                log.Error(string.Format("Configuration file \"{0}\" doesn't exist", this.sConfigurationFilePath));
                return false;
            }
            else
            {
                string sMessage = string.Format("Configuration file \"{0}\" exists", this.sConfigurationFilePath);
                log.Info(sMessage);
                return true;
            }
        }
        /// <summary>
        /// Loads configuration.mof and the embedded MOF, then walks the marker-tag pairs in the
        /// file. If a pair's body contains sSearchClassString, that whole block is rewritten with
        /// the new MOF; if no pair matches, a new block is appended at the end of the file. Errors
        /// while writing the file are not caught here.
        /// </summary>
        public bool AddDataClassToConfigurationMOF(string sSearchClassString, string sDataClassPath)
        {
            string sFileData = null;
            string sFileDataBck = null;
            string sInsertStr = null;
            string sBeginStr = null;
            string sEndStr = null;

            log.Info(string.Format("Adding Data Class present at \"{0}\" to configuration.mof", sDataClassPath));

            try
            {
                StreamReader stmReader = new StreamReader(this.sConfigurationFilePath);
                sFileData = stmReader.ReadToEnd();
                stmReader.Close();

                sInsertStr = Resource.GetEmbeddedResourceStreamData(sDataClassPath);
                if (sInsertStr == null)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource MOF file \"{0}\"", sDataClassPath));
                    return false;
                }
            }
            catch (Exception)
            {
                // Also reached when configuration.mof itself can't be read, though the log names
                // the resource.
                log.Error(string.Format("Unable to retrieve embedded resource MOF file \"{0}\"", sDataClassPath));
                return false;
            }

            int i;
            // Each pass looks for the next start tag and end tag at or after i. Tag matching
            // ignores case.
            for (i = 0; i < sFileData.Length; )
            {
                int iStart = sFileData.IndexOf(this.sExtensionStartTag, i, StringComparison.CurrentCultureIgnoreCase);
                int iEnd = sFileData.IndexOf(this.sExtensionEndTag, i, StringComparison.CurrentCultureIgnoreCase);
                if (iStart != -1 && iEnd != -1)
                {
                    sBeginStr = this.sExtensionStartTag + "\n";
                    sEndStr = this.sExtensionEndTag + "\n";

                    // Only the text between the start tag and the end tag is searched for the
                    // class string.
                    if (sFileData.IndexOf(sSearchClassString, iStart, iEnd - iStart, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        // Removes everything from the start tag through the end of the end tag,
                        // then inserts the start tag, the MOF and the end tag, each tag followed
                        // by a newline. Text after the old end tag stays in place.
                        sFileDataBck = sFileData.Remove(iStart, iEnd - iStart + this.sExtensionEndTag.Length);
                        sFileDataBck = sFileDataBck.Insert(iStart, sBeginStr);
                        sFileDataBck = sFileDataBck.Insert(iStart + sBeginStr.Length, sInsertStr);
                        sFileDataBck = sFileDataBck.Insert(iStart + sBeginStr.Length + sInsertStr.Length, sEndStr);
                        StreamWriter stmWrite = new StreamWriter(this.sConfigurationFilePath);
                        stmWrite.Write(sFileDataBck);
                        stmWrite.Close();
                        return true;
                    }

                    // Moves past this block so the next pass looks for a later pair.
                    i = iEnd + this.sExtensionEndTag.Length;
                }
                else
                {
                    //If requested data is not present then goto end of File to update the records
                    i = sFileData.Length;
                }
            }

            // Since i only stops at an end tag's end or at the file length, it always equals the
            // file length here, so this is an append. For example, the file "A" becomes "A", a
            // newline, the start tag, a newline, the MOF, a newline, the end tag and a newline; an
            // empty file gets the same block alone.
            sBeginStr = "\n" + this.sExtensionStartTag + "\n";
            sEndStr = "\n" + this.sExtensionEndTag + "\n";

            //Update the IXVEVO configurations data at the end of the file
            sFileDataBck = sFileData.Insert(i, sBeginStr);
            sFileDataBck = sFileDataBck.Insert(i + sBeginStr.Length, sInsertStr);
            sFileDataBck = sFileDataBck.Insert(sFileDataBck.Length, sEndStr);

            StreamWriter stmWriter = new StreamWriter(this.sConfigurationFilePath);
            stmWriter.Write(sFileDataBck);
            stmWriter.Close();
            return true;
        }

        /// <summary>
        /// Writes the numeric flag value into both Hardware Inventory Agent client component
        /// entries of the site. Only SmsException is caught; if the second update fails, the first
        /// stays changed.
        /// </summary>
        public ReturnType EnableOrDisableHardwareInventoryClientAgent(ConnectionManagerBase connection, string sSiteCode, HardwareInventoryStatus enableDisableFlag)
        {
            if (enableDisableFlag == HardwareInventoryStatus.DISABLE)
            {
                log.Info("Disabling the Hardware Inventory Client Agent");
            }
            else
            {
                log.Info("Enabling the Hardware Inventory Client Agent");
            }
            try
            {
                int[] fileTypeArray = new int[] { 1, 2 };
                foreach (int fileType in fileTypeArray)
                {
                    IResultObject clientComponent = connection.GetInstance(string.Format("SMS_SCI_ClientComp.FileType={0},ItemType='Client Component',SiteCode='{1}',ItemName='Hardware Inventory Agent'", fileType, sSiteCode));
                    // Format "D" writes the enum's integer value as plain decimal digits.
                    clientComponent["Flags"].StringValue = ((int)enableDisableFlag).ToString("D");
                    clientComponent.Put();
                }

                return ReturnType.SUCCESS;
            }
            catch (SmsException exc)
            {
                log.Error("Exception occurred while enabling/disabling hardware inventory client agent", exc);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        /// Loads the embedded MOF text and calls SMS_InventoryReport.ImportInventoryReport on the
        /// site, passing the report ID, the import type as an unsigned number and the MOF as a
        /// buffer. A StatusCode of 0 means success; any other code is logged and returns FAILURE.
        /// </summary>
        public ReturnType ImportInventoryReport(string sSiteCode, string sMOFFilePath, string sInventoryReportID = sHardwareInventoryReportID, InventoryImportType importOption = InventoryImportType.BOTH_CLASS_AND_REPORT)
        {
            string sMofFileData = null;
            try
            {
                sMofFileData = Resource.GetEmbeddedResourceStreamData(sMOFFilePath);
                if (sMofFileData == null)
                {
                    log.Error(string.Format("Unable to retrieve embedded resource MOF file \"{0}\"", sMOFFilePath));
                    return ReturnType.FAILURE;
                }
            }
            catch (Exception)
            {
                log.Error(string.Format("Unable to retrieve embedded resource MOF file \"{0}\"", sMOFFilePath));
                return ReturnType.FAILURE;
            }
            // Uses the connection held by this object, not one passed in, unlike the other site
            // methods.
            ConnectionManagerBase conn = this.lanravanSCCM.GetConnectionObject();
            try
            {
                Dictionary<string, object> arguments = new Dictionary<string, object>();
                arguments["InventoryReportID"] = sInventoryReportID;
                arguments["ImportType"] = (uint)importOption;
                arguments["MofBuffer"] = sMofFileData;
                IResultObject result = conn.ExecuteMethod("SMS_InventoryReport", "ImportInventoryReport", arguments);
                uint returnValue = (uint)result["StatusCode"].IntegerValue;
                if (returnValue == 0)
                {
                    log.Info(string.Format("ImportInventoryReport for file {0} succeed", sMOFFilePath));
                    return ReturnType.SUCCESS;
                }
                else
                {
                    log.Error(string.Format("ImportInventoryReport for file {0} failed with error code:{1} ", sMOFFilePath, returnValue));
                    return ReturnType.FAILURE;
                }
            }
            catch (Exception exc)
            {
                log.Error(string.Format("Failed to execute ImportInventoryReport for file {0}", sMOFFilePath), exc);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        /// Builds an embedded hardware inventory agent config tied to the default report ID, wraps
        /// it in a single-item list and saves it as the AgentConfigurations of a new
        /// SMS_ClientSettings object with the given name. Nothing reaches the site until Put.
        /// </summary>
        public ReturnType CreateCustomClientSettings(ConnectionManagerBase connection, string sClientSettingsName)
        {
            log.Info(string.Format("Creating custom client settings with name \"{0}\"", sClientSettingsName));
            try
            {
                IResultObject configAgent = connection.CreateEmbeddedObjectInstance("SMS_HardwareInventoryAgentConfig");
                configAgent["InventoryReportID"].StringValue = LANRAVANHardwareInventory.sHardwareInventoryReportID;
                configAgent["MIFCollection"].IntegerValue = 0x00000004;
                configAgent["Enabled"].IntegerValue = 1;
                configAgent["Schedule"].StringValue = "0001200000100008";
                List<IResultObject> listAgents = new List<IResultObject>();
                listAgents.Add(configAgent);
                
                IResultObject clientSetting = connection.CreateInstance("SMS_ClientSettings");
                clientSetting["Name"].StringValue = sClientSettingsName;
                clientSetting.SetArrayItems("AgentConfigurations", listAgents);
                clientSetting.Put();

                log.Info("Saved custom client settings");
                return ReturnType.SUCCESS;
            }
            catch (SmsException exc)
            {
                // A failure is logged at Info level and returns FAILURE; only SmsException is
                // caught.
                log.Info("Unable to apply custom client settings", exc);
                return ReturnType.FAILURE;
            }
        }

        /// <summary>
        /// With bEnableFlag true, assigns the named client settings to the collection; with false,
        /// deletes the existing assignment. The settings must already exist, as made by
        /// CreateCustomClientSettings.
        /// </summary>
        public ReturnType DeployCustomClientSettings(ConnectionManagerBase connection, string sClientSettingsName, string sTargetCollectionID, bool bEnableFlag = true)
        {
            log.Info(string.Format("Deploying custom client settings with name \"{0}\" on collection id \"{1}\"", sClientSettingsName, sTargetCollectionID));
            IResultObject allClientSettings;
            try
            {
                string s = "select * from SMS_ClientSettings";
                // A failed query returns FAILURE without logging.
                allClientSettings = this.lanravanSCCM.RunQuery(s);
            }
            catch (System.Exception)
            {
                return ReturnType.FAILURE;
            }

            int settingsID = 0;
            foreach (IResultObject setting in allClientSettings)
            {
                string settingsName = setting["Name"].StringValue;

                // Names are compared case-sensitively; the first match gives the SettingsID.
                if (settingsName.Equals(sClientSettingsName))
                {
                    settingsID = setting["SettingsID"].IntegerValue;
                    break;
                }
            }
            // A SettingsID of 0 means no settings with that name were found.
            if (settingsID == 0)
            {
                // Enabling needs the settings to exist; when disabling, missing settings mean
                // there is nothing to remove, so this counts as success.
                if (bEnableFlag)
                {
                    log.Info("Please create the client settings before deploying it");
                    return ReturnType.FAILURE;
                }
                else
                {
                    return ReturnType.SUCCESS;
                }
            }
            try
            {
                if (bEnableFlag)
                {
                    IResultObject deployInstance = connection.CreateInstance("SMS_ClientSettingsAssignment");
                    deployInstance["ClientSettingsID"].IntegerValue = settingsID;
                    deployInstance["CollectionID"].StringValue = sTargetCollectionID;
                    deployInstance.Put();
                }
                else
                {
                    // The existing assignment is fetched by its settings ID and collection ID,
                    // then deleted.
                    IResultObject removeInstace = connection.GetInstance(string.Format("SMS_ClientSettingsAssignment.ClientSettingsID={0},CollectionID='{1}'", settingsID, sTargetCollectionID));
                    removeInstace.Delete();
                }
                return ReturnType.SUCCESS;
            }
            catch (SmsException exc)
            {
                log.Error("Exception occurred", exc);
                return ReturnType.FAILURE;
            }            
        }

        /// <summary>
        /// Builds the manifest resource name from the namespace of LANRAVANPlugin, for example
        /// "&lt;namespace&gt;.MOFs.IPMPlusLogReportingClass.mof" for the IPM+ subclass. Returns
        /// null if no file name was set, as during base construction.
        /// </summary>
        public string GetReportingClassMOFFilePath()
        {
            if (this.m_sLogReportingClassMOFFile != null)
            {
                return String.Format("{0}.MOFs.{1}", typeof(LANRAVANPlugin).Namespace, this.m_sLogReportingClassMOFFile);
            }
            else
            {
                log.Error(string.Format("MOF File \"{0}\" doesn't exist", this.m_sLogReportingClassMOFFile));
                return null;
            }
        }

        /// <summary>
        /// Same naming rule as GetReportingClassMOFFilePath, applied to the data class MOF.
        /// </summary>
        public string GetDataClassMOFFilePath()
        {
            if (this.m_sLogDataClassMOFFile != null)
            {
                return String.Format("{0}.MOFs.{1}", typeof(LANRAVANPlugin).Namespace, this.m_sLogDataClassMOFFile);
            }
            else
            {
                log.Error(string.Format("MOF File \"{0}\" doesn't exist", this.m_sLogDataClassMOFFile));
                return null;
            }
        }
    }
}
