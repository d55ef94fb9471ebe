using System;
using System.IO;
using System.Security;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Xunit;

namespace LANRAVAN.Tests
{
    public class UITemplatesInterfacesTests
    {
        [Fact]
        public void IntelAuthenticateHelperFailsUntilInitThenStoresTheCertificateAndBumpsThePolicyVersion()
        {
            SecureString password = new SecureString();
            foreach (char c in "test")
            {
                password.AppendChar(c);
            }
            string pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSdk.pfx");
            string version;

            Assert.Equal(LANRAVANResult.FAILED, IntelAuthenticateHelper.StoreIACertificate(pfx, password));
            Assert.Equal(LANRAVANResult.FAILED, IntelAuthenticateHelper.RetrieveNextIAPolicyVersion(out version));
            Assert.Equal("", version);

            WqlConnectionManager connection = new WqlConnectionManager();
            connection.Connect("localhost");
            IntelAuthenticateHelper.Init(LANRAVANCore.GetInstance(connection));

            Assert.Equal(LANRAVANResult.SUCCESS, IntelAuthenticateHelper.StoreIACertificate(pfx, password));
            Assert.Equal(LANRAVANResult.SUCCESS, IntelAuthenticateHelper.RetrieveIACertificate());
            Assert.Equal(LANRAVANResult.SUCCESS, IntelAuthenticateHelper.UpdateIAPolicyVersion());
            Assert.Equal(LANRAVANResult.SUCCESS, IntelAuthenticateHelper.RetrieveNextIAPolicyVersion(out version));
            int next = int.Parse(version);
            Assert.Equal(LANRAVANResult.SUCCESS, IntelAuthenticateHelper.UpdateIAPolicyVersion());
            Assert.Equal(LANRAVANResult.SUCCESS, IntelAuthenticateHelper.RetrieveNextIAPolicyVersion(out version));
            Assert.Equal(next + 1, int.Parse(version));
        }
    }
}
