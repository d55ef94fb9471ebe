/*
 * Holds the display strings for the three installer kinds as static fields; the class has no
 * instance state.
 */
namespace IXVEVO.Server.LANRAVAN.SDK
{
    public class InstalltionType
    {
        public InstalltionType()
        {
        }

        public static string MsiInstaller = "Windows Msi Installer";

        public static string ScriptInstaller = "Script Installer";

        public static string ExeInstaller = "Exe Installer";
    }
}
