/*
 * Sets up the shared hardware inventory workflow for the Sure Start audit log. The base
 * constructor first finds the configuration.mof path; this constructor then names the reporting
 * and data class MOF resources, the client settings name and the WMI class search string that the
 * base methods read.
 */
using System.Management;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;
using Microsoft.Win32;
using System.Security.Principal;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    internal class SSAuditLogInventory : LANRAVANHardwareInventory
    {
        private static ILogger log;

        public SSAuditLogInventory(MIKSCCM lanravanSCCM)
            : base(lanravanSCCM)
        {
            log = LogService.GetInstance();
            this.m_sLogReportingClassMOFFile = "SSAuditLogReportingClass.mof";
            this.m_sLogDataClassMOFFile = "SSAuditLogDataClass.mof";
            this.m_sLogClientSettingsName = "IXVEVO Sure Start Audit Log";
            this.m_sWMIClassNameSearchString = "Class HP_SureStartAuditLogEntry";
        }
    }
}
