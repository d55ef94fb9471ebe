using System;
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Custom client settings (SMS_ClientSettings) on the site: whether one exists, creating one for the
    /// computer agent, and assigning one to a collection.
    /// </summary>
    public abstract class LANRAVANClientSettings
    {
        private static ILogger log;
        private MIKSCCM m_MIKSCCM;

        public LANRAVANClientSettings(MIKSCCM lanravanSCCM)
        {
            log = LogService.GetInstance();
            m_MIKSCCM = lanravanSCCM;
        }

        public bool CheckForExistenceOfClientSettings(string sClientSettingsName)
        {
            return GetClientSettingsID(sClientSettingsName) != 0;
        }

        /// <summary>
        /// Creates client settings whose computer agent lets the configuration items' PowerShell
        /// scripts run (execution policy Bypass).
        /// </summary>
        public ReturnType CreateCustomClientSettingsForComputerAgent(string sClientSettingsName)
        {
            log.Info(string.Format("Creating custom client settings with name \"{0}\"", sClientSettingsName));
            try
            {
                ConnectionManagerBase connection = m_MIKSCCM.GetConnectionObject();
                IResultObject computerAgent = connection.CreateEmbeddedObjectInstance("SMS_ComputerAgentConfig");
                computerAgent["PowerShellExecutionPolicy"].IntegerValue = 1;
                IResultObject clientSetting = connection.CreateInstance("SMS_ClientSettings");
                clientSetting["Name"].StringValue = sClientSettingsName;
                clientSetting.SetArrayItems("AgentConfigurations", new List<IResultObject> { computerAgent });
                clientSetting.Put();
                log.Info("Saved custom client settings");
                return ReturnType.SUCCESS;
            }
            catch (SmsException ex)
            {
                log.Error("Unable to create custom client settings", ex);
                return ReturnType.ERROR;
            }
        }

        public ReturnType DeployCustomClientSettings(string sClientSettingsName, string sTargetCollectionID)
        {
            log.Info(string.Format("Deploying custom client settings with name \"{0}\" on collection id \"{1}\"", sClientSettingsName, sTargetCollectionID));
            int settingsID = GetClientSettingsID(sClientSettingsName);
            if (settingsID == 0)
            {
                log.Error("Please create the client settings before deploying it");
                return ReturnType.ERROR;
            }
            try
            {
                IResultObject assignment = m_MIKSCCM.GetConnectionObject().CreateInstance("SMS_ClientSettingsAssignment");
                assignment["ClientSettingsID"].IntegerValue = settingsID;
                assignment["CollectionID"].StringValue = sTargetCollectionID;
                assignment.Put();
                return ReturnType.SUCCESS;
            }
            catch (SmsException ex)
            {
                log.Error("Unable to deploy custom client settings", ex);
                return ReturnType.ERROR;
            }
        }

        private int GetClientSettingsID(string sClientSettingsName)
        {
            IResultObject clientSettings = m_MIKSCCM.RunQuery(string.Format("select * from SMS_ClientSettings where Name = '{0}'",
                sClientSettingsName.Replace("\\", "\\\\").Replace("'", "\\'")));
            if (clientSettings != null)
            {
                foreach (IResultObject setting in clientSettings)
                {
                    return setting["SettingsID"].IntegerValue;
                }
            }
            return 0;
        }
    }
}
