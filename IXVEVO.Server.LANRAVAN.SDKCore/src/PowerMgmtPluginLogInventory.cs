using System;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class PowerMgmtPluginLogInventory: LANRAVANHardwareInventory
    {
        // Define Log object..
        private static ILogger log = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lanravanSCCM">LANRAVAN SCCM Object</param>
        public PowerMgmtPluginLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            // Get instance of log class...
            log = LogService.GetInstance();

            // Specify hardware inventory filenames of MOF files
            m_sLogReportingClassMOFFile = "PowerMgmtLogReportingClass.mof";
            m_sLogDataClassMOFFile = "PowerMgmtLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Power Management Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_PowerMgmtPluginLogEntry";
        }
    }
}
