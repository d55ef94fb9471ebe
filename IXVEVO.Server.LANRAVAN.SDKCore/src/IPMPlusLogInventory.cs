/*
 * Sets up the shared hardware inventory workflow for the IPM+ event log by naming its reporting
 * and data class MOF resources, its client settings name and its WMI class search string, all of
 * which the base methods read.
 */
using System.Management;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.Win32;
using System.Security.Principal;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class IPMPlusLogInventory : LANRAVANHardwareInventory
    {
        private static ILogger log;

        public IPMPlusLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            log = LogService.GetInstance();
            this.m_sLogReportingClassMOFFile = "IPMPlusLogReportingClass.mof";
            this.m_sLogDataClassMOFFile = "IPMPlusLogDataClass.mof";
            this.m_sLogClientSettingsName = "IXVEVO IPM+ Event Log";
            // When given to AddDataClassToConfigurationMOF, this string is matched
            // case-insensitively inside the marker blocks.
            this.m_sWMIClassNameSearchString = "Class HP_IPMPlusLogEntry";
        }
    }
}
