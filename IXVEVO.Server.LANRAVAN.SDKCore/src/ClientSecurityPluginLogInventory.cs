using System;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class ClientSecurityPluginLogInventory: LANRAVANHardwareInventory
    {
        // Define Log object..
        private static ILogger log = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lanravanSCCM">LANRAVAN SCCM Object</param>
        public ClientSecurityPluginLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            // Get instance of log class...
            log = LogService.GetInstance();
            // Specify hardware inventory filenames of MOF files
            m_sLogReportingClassMOFFile = "ClientSecurityLogReportingClass.mof";
            m_sLogDataClassMOFFile = "ClientSecurityLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Client Security Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_ClientSecurityPluginLogEntry";
        }
    }
}
