// The TPM firmware flasher: runs the flash tool (TPMConfig.exe), which the LANRAVAN client installs beside this
// assembly (its original folder, also when the assembly runs from a shadow copy), on a firmware image from that folder.
using System;
using System.Diagnostics;
using System.IO;

namespace com.hp.dfm.tpmwmi
{
    public class TpmFirmware
    {
        private const string FlashTool = "TPMConfig.exe";

        /// <summary>The flash tool's exit code, or -104 (TPM_STATUS_MISSING_TPM_CONFIG) when the tool is not installed.</summary>
        public int UpdateTPMFirmware(string binFile)
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(TpmFirmware).Assembly.CodeBase).LocalPath);
            string tool = Path.Combine(folder, FlashTool);
            if (!File.Exists(tool))
            {
                return -104;
            }
            ProcessStartInfo startInfo = new ProcessStartInfo(tool, string.Format("-f\"{0}\"", Path.Combine(folder, binFile)))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
