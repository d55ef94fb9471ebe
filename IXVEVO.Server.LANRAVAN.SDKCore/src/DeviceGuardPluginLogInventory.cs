using System;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class DeviceGuardPluginLogInventory: LANRAVANHardwareInventory
    {
        // Define Log object..
        private static ILogger log = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lanravanSCCM">LANRAVAN SCCM Object</param>
        public DeviceGuardPluginLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            // Get instance of log class...
            log = LogService.GetInstance();
            // Specify hardware inventory filenames of MOF files
            m_sLogReportingClassMOFFile = "DeviceGuardLogReportingClass.mof";
            m_sLogDataClassMOFFile = "DeviceGuardLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO Device Guard Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_DeviceGuardPluginLogEntry";
        }
    }
}
