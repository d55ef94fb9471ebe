using System.Globalization;
using System.IO;
using Microsoft.ConfigurationManagement.ApplicationManagement;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        /// <summary>
        /// Creates an application whose deployment type installs the MSI at sMsiPath silently. Return
        /// values as CreateApplicationAndDeploymentType.
        /// </summary>
        public int CreateMsiApplicationandDeploymentType(string sAppTitle, string sAppDescription, string sMsiPath)
        {
            log.Info("Creating MSI application & deployment type");
            return CreateApplicationAndDeploymentType(sAppTitle, sAppDescription, sMsiPath,
                "msiexec.exe /i \"" + Path.GetFileName(sMsiPath) + "\" /qn");
        }

        /// <summary>
        /// Creates an application whose deployment type runs the EXE at sExePath with the destination
        /// path as its argument. Return values as CreateApplicationAndDeploymentType.
        /// </summary>
        public int CreateExeAndDeploymentType(string sAppTitle, string sAppDescription, string sExePath, string sDestinationPath)
        {
            log.Info("Creating EXE application & deployment type");
            return CreateApplicationAndDeploymentType(sAppTitle, sAppDescription, sExePath,
                "\"" + Path.GetFileName(sExePath) + "\" \"" + sDestinationPath + "\"");
        }

        private int CreateApplicationAndDeploymentType(string sAppTitle, string sAppDescription, string sContentPath, string sInstallCommandLine)
        {
            log.Info(string.Format("sInstallCommandLine = {0}", sInstallCommandLine));
            Application app = CreateApplication(sAppTitle, sAppDescription, CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            DeploymentType deploymentType = CreateScriptDt(sAppTitle, sAppDescription, sInstallCommandLine, sContentPath);
            if (deploymentType == null)
            {
                return 2;
            }
            app.DeploymentTypes.Add(deploymentType);
            SaveApplication(app);
            return 0;
        }
    }
}
