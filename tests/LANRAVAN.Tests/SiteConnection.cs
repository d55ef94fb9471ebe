using IXVEVO.Server.LANRAVAN.SDKCore;

// The SDK fills its plug-in tables on first use, as one console thread does: the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LANRAVAN.Tests
{
    /// <summary>A core on the site stand-in, connected as ConsoleHost connects.</summary>
    internal static class SiteConnection
    {
        internal static LANRAVANCore Connect()
        {
            return ConsoleHost.Program.Connect("localhost");
        }
    }
}
