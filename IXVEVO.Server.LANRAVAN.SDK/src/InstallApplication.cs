/*
 * Prepares an application install step by holding the application's name, path and description.
 * Creating an MSI, script or exe application with its deployment type is forwarded to the shared
 * LANRAVANCore instance. GetInstalledApplication looks the application up by display name, deploys
 * it to the "All Systems" collection and builds an SMS_TaskSequence_InstallApplicationAction
 * embedded object, which SetInstallApplication returns. That object stays null if the lookup finds
 * nothing or the method is never called.
 */
using System;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using IXVEVO.Server.LANRAVAN.SDK;

namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class InstallApplication : TaskSequenceAction
    {
        public LANRAVANCore lanravanCore;
        public IResultObject ro;
        ConnectionManagerBase connection;

        public InstallApplication(ConnectionManagerBase con, string stepName, string stepDescription, string appPath,string dpType)
            :base(stepName,stepDescription)
        {
            connection = con;
            DeployementType = dpType;
            lanravanCore = LANRAVANCore.GetInstance(null);
            AppPath = appPath;
            // The step name doubles as the application name that both the create methods and the
            // lookup use.
            AppName = stepName;
            Enabled = true;
            ContinueOnError = false;
        }

        public string DeployementType { get; set; }

        public string AppPath { get; set; }

        public string DesiredDestinationpath { get; set; }

        public string AppName { get; set; }

        public string AppDescription { get; set; }

        public string CollectionName { get; set; }

        public void CreateMsiApplication()
        {
            lanravanCore.CreateMsiApplicationandDeploymentType(AppName, AppDescription, AppPath);
        }

        public void CreateScriptApplication()
        {
            lanravanCore.CreateApplicationAndDeploymentType(AppName, AppDescription, AppPath);
        }

        public void CreateExeApplication()
        {
            lanravanCore.CreateExeAndDeploymentType(AppName, AppDescription, AppPath, DesiredDestinationpath);
        }

        [Obsolete("This method is depricated.",false)]
        public void GetInstalledApplication()
        {
            IResultObject query = connection.CreateInstance("SMS_Query");
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again. A null AppName becomes an empty string. Example:
            // O'Neil becomes O\'Neil inside the WQL literal.
            string escapedAppName = (AppName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            query["Expression"].StringValue = string.Format("SELECT SMS_Application.ModelName FROM SMS_Application where LocalizedDisplayName='{0}'", escapedAppName);
            // The query is saved as an SMS_Query instance and read back, and the stored Expression
            // is what gets executed.
            query.Put();
            query.Get();
            IResultObject executedQueries = connection.QueryProcessor.ExecuteQuery(query["Expression"].StringValue);
            string modelName = null;

            // If several applications match, the last one returned wins.
            foreach (IResultObject queryResult in executedQueries)
            {
                modelName = queryResult["ModelName"].StringValue;
            }
            if (modelName == null)
            {
                return;
            }
            lanravanCore.DeployApplication(modelName, "All Systems");
            ro = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallApplicationAction");
            ro["ApplicationName"].StringValue = modelName;
            ro["Name"].StringValue = "Install Application";
            ro["Enabled"].BooleanValue = Enabled;
            ro["ContinueOnError"].BooleanValue = ContinueOnError;
            ro.SetSingleItem("Condition", Conditions);
        }

        public IResultObject SetInstallApplication()
        {
            return ro;
        }
    }
}
