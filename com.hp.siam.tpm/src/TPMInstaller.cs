/*
 * Registers the assembly's WMI instrumentation through the default management installer, adding
 * logger trace calls around the commit step.
 */
using System.Collections.Generic;
using System.Management.Instrumentation;
using System.ComponentModel;
namespace com.hp.siam.tpm
{
    /// <summary>
    /// RunInstaller(true) lets InstallUtil find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class TPMInstaller : System.Management.Instrumentation.DefaultManagementInstaller
    {
        protected override void OnCommitting(System.Collections.IDictionary savedState)
        {
            State.logger.tracein();
            base.OnCommitting(savedState);
            State.logger.traceout();
        }
    }
}
