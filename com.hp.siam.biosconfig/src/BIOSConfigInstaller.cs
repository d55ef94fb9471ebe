/*
 * Installer class that InstallUtil finds through RunInstaller(true); it only adds entry and exit
 * tracing around the default WMI management installer's commit step.
 */
namespace com.hp.siam.biosconfig
{
    using System.Collections;
    using System.Management;
    using System.Management.Instrumentation;
    using System.ComponentModel;

    // This runs under the context of InstallUtil (.../BIOSConfigInstaller.exe HP_BiosConfig.dll)
    [RunInstaller(true)]
    public class BIOSConfigInstaller : DefaultManagementInstaller
    {
        protected override void OnCommitting(IDictionary savedState)
        {
            State.logger.tracein();

            // The base class does the commit itself, and savedState is handed on as it was
            // received.
            base.OnCommitting(savedState);
            State.logger.traceout();

        }

    }
}
