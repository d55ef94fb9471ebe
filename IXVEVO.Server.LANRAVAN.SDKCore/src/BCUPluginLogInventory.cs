using System;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class BCUPluginLogInventory: LANRAVANHardwareInventory
    {
        // Define Log object..
        private static ILogger log = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lanravanSCCM">LANRAVAN SCCM Object</param>
        public BCUPluginLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            // Get instance of log class...
            log = LogService.GetInstance();

            // Specify hardware inventory filenames of MOF files
            m_sLogReportingClassMOFFile = "BCULogReportingClass.mof";
            m_sLogDataClassMOFFile = "BCULogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO BCU Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_BCUPluginLogEntry";
        }
    }
}
