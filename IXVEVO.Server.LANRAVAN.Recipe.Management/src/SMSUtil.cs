using System.Windows;
using Microsoft.ConfigurationManagement.ManagementProvider;
using global::IXVEVO.Server.LANRAVAN.SDK;

namespace IXVEVO.Server.LANRAVAN.Recipe.Management
{
    /// <summary>
    /// Class Name = SMSUtil<br></br>
    /// This is the class where all utility details stored to configure SCCM
    /// </summary>
    class SMSUtil
    {
        ConnectionManagerBase connection;
        private SMSUtil(ConnectionManagerBase connection)
        {
            this.connection = connection;
        }
    }
}
