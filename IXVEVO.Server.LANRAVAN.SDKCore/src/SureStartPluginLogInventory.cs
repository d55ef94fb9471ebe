/*
 * Sets up the shared hardware inventory workflow for the Sure Start plugin log. It runs after the
 * base constructor has found configuration.mof and supplies the reporting and data class MOF
 * resource names, the client settings name and the WMI class search string for the base methods to
 * use.
 */
using System.Management;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.Win32;
using System.Security.Principal;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class SureStartPluginLogInventory : LANRAVANHardwareInventory
    {
        private static ILogger log;

        public SureStartPluginLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            log = LogService.GetInstance();
            this.m_sLogReportingClassMOFFile = "SureStartLogReportingClass.mof";
            this.m_sLogDataClassMOFFile = "SureStartLogDataClass.mof";
            this.m_sLogClientSettingsName = "IXVEVO Sure Start Plugin Log";
            this.m_sWMIClassNameSearchString = "Class HP_SureStartPluginLogEntry";
       }
    }
}
