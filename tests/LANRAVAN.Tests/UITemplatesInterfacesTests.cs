using System;
using System.IO;
using System.Reflection;
using System.Security;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using Xunit;

namespace LANRAVAN.Tests
{
    [Collection("Secrets")]
    public class UITemplatesInterfacesTests
    {
        /// <summary>
        /// Before Init (the Client Security wizard's constructor) the helper has no connection: the certificate is
        /// not stored and the policy version is empty. The calls after Init run in ClientSecurityIntelAuthenticateTests.
        /// </summary>
        [Fact]
        public void IntelAuthenticateHelperFailsUntilInit()
        {
            SecureString password = new SecureString();
            foreach (char c in "test")
            {
                password.AppendChar(c);
            }
            string pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerSdk.pfx");
            string version;
            // the helper holds its core for the process: the other tests may have made the wizard already
            FieldInfo core = typeof(IntelAuthenticateHelper).GetField("_lanravanCore", BindingFlags.NonPublic | BindingFlags.Static);
            object initialised = core.GetValue(null);
            core.SetValue(null, null);
            try
            {
                Assert.Equal(LANRAVANResult.FAILED, IntelAuthenticateHelper.StoreIACertificate(pfx, password));
                Assert.Equal(LANRAVANResult.FAILED, IntelAuthenticateHelper.RetrieveNextIAPolicyVersion(out version));
                Assert.Equal("", version);
            }
            finally
            {
                core.SetValue(null, initialised);
            }
        }
    }
}
