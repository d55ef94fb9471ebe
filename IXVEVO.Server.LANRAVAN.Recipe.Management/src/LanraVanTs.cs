/*
 * Talks to the ConfigMgr site through the connection held by the LANRAVANCore singleton. GetTSList
 * reads the PackageID of every task sequence package, which DatabaseManager uses to prune stale
 * records. CreateTsPackage builds and submits a one-step task sequence from fixed literal values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using System.Windows;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    public class LANRAVANTs
    {
        private ConnectionManagerBase connection;

        /// <summary>
        /// Field initializers run before the constructor body, so the core singleton is fetched
        /// before the connection is read from it.
        /// </summary>
        private LANRAVANCore lanravanCore = LANRAVANCore.GetInstance(null);
        private static ILogger log;
        public LANRAVANTs()
        {
            log = LogService.GetInstance();
            connection = lanravanCore.lanravanSCCM.GetConnectionObject();

        }


        public bool CreateTsPackage()
        {
            try
            {

                IResultObject taskSequence = connection.CreateInstance("SMS_TaskSequence");


                //Create sequence steps using the different embedded actions:

                IResultObject EMBEDDED_StepHPProgram = connection.CreateEmbeddedObjectInstance("SMS_TaskSequence_InstallSoftwareAction");


                EMBEDDED_StepHPProgram["ProgramName"].StringValue = "TestProgram";
                EMBEDDED_StepHPProgram["packageId"].StringValue = "0010001E";
                EMBEDDED_StepHPProgram["Name"].StringValue = "TestProgram1";
                EMBEDDED_StepHPProgram["Enabled"].BooleanValue = true;
                EMBEDDED_StepHPProgram["ContinueOnError"].BooleanValue = false;

                // The step list is read, extended and written back with SetArrayItems, so the new
                // step is stored on the task sequence object.
                List<IResultObject> steps = taskSequence.GetArrayItems("Steps");
                steps.Add(EMBEDDED_StepHPProgram);
                taskSequence.SetArrayItems("Steps", steps);

                Dictionary<string, object> inParams = new Dictionary<string, object>();

                IResultObject objTSPackage = connection.CreateInstance("SMS_TaskSequencePackage");




                objTSPackage["Name"].StringValue = "New task sequence package";
                objTSPackage["Description"].StringValue = "A brand new task sequence package";
                objTSPackage["Category"].StringValue = "A custom category";

                inParams.Add("TaskSequence", taskSequence);
                inParams.Add("TaskSequencePackage", objTSPackage);
                // SetSequence is invoked on the class with the sequence and package passed in as
                // parameters; any failure while building or calling returns false.
                connection.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", inParams);
            }
            catch(Exception e)
            {
                return false;
            }
            return true;

        }

        public List<string> GetTSList()
        {
            List<string> pidList = new List<string>();
            // WQL query returning one row per task sequence package; query errors are not caught
            // here and reach the caller.
            var tsPkgList = connection.QueryProcessor.ExecuteQuery(@"select SMS_TaskSequencePackage.PackageID from SMS_TaskSequencePackage");
            foreach (IResultObject ts in tsPkgList)
            {
                pidList.Add(ts["PackageID"].StringValue);
            }

            return pidList;

        }
    }
}
