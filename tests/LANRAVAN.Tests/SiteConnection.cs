using IXVEVO.Server.LANRAVAN.SDKCore;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace LANRAVAN.Tests
{
    /// <summary>A core on the site stand-in, connected as ConsoleHost connects.</summary>
    internal static class SiteConnection
    {
        internal static LANRAVANCore Connect()
        {
            WqlConnectionManager connection = new WqlConnectionManager();
            connection.Connect("localhost");
            return LANRAVANCore.GetInstance(connection);
        }
    }
}
