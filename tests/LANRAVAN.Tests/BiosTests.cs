using com.hp.dfm.bioswmi;
using com.hp.siam.biosconfig;
using Microsoft.Win32;
using Xunit;

namespace LANRAVAN.Tests
{
    public class BiosTests
    {
        [Fact]
        public void PasswordGetsTheUtf16MarkerOnce()
        {
            Assert.Equal("<utf-16/>secret", BiosPassword.FormatUTF16("secret"));
            Assert.Equal("<utf-16/>secret", BiosPassword.FormatUTF16("<utf-16/>secret"));
        }

        [Fact]
        public void RegistryValueIsWrittenReadAndDeleted()
        {
            const string path = @"SOFTWARE\LANRAVAN.Tests\Paths";
            Assert.Equal(0, WinRegistry.Write(RegistryHive.CurrentUser, path, "BcuBinaryPath", @"C:\BCU\BiosConfigUtility64.exe"));
            Assert.Equal(@"C:\BCU\BiosConfigUtility64.exe", WinRegistry.Read(RegistryHive.CurrentUser, path, "BcuBinaryPath"));
            Assert.Equal(0, WinRegistry.Delete(RegistryHive.CurrentUser, path, "BcuBinaryPath"));
            Assert.Null(WinRegistry.Read(RegistryHive.CurrentUser, path, "BcuBinaryPath"));
            Assert.Equal(-1, WinRegistry.Delete(RegistryHive.CurrentUser, path, "BcuBinaryPath"));
            Assert.Null(WinRegistry.Read(RegistryHive.CurrentUser, @"SOFTWARE\LANRAVAN.Tests\Missing", "BcuBinaryPath"));
        }
    }
}
