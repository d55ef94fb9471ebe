using System;
using IXVEVO.Server.LANRAVAN.Logger;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Class to encapsulate the hardware inventory of the TPM Firmware Update plugin log
    /// </summary>
    internal class TPMFirmwareUpdatePluginLogInventory: LANRAVANHardwareInventory
    {
        // Define Log object..
        private static ILogger log = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lanravanSCCM">LANRAVAN SCCM Object</param>
        public TPMFirmwareUpdatePluginLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            // Get instance of log class...
            log = LogService.GetInstance();

            // Specify hardware inventory filenames of MOF files
            m_sLogReportingClassMOFFile = "TPMFirmwareUpdateLogReportingClass.mof";
            m_sLogDataClassMOFFile = "TPMFirmwareUpdateLogDataClass.mof";
            m_sLogClientSettingsName = "IXVEVO TPM Firmware Update Plugin Log";
            m_sWMIClassNameSearchString = "Class HP_TPMFirmwareUpdatePluginLogEntry";
        }
    }
}
