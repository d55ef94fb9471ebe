using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace LANRAVAN.Tests
{
    public class CalraRioTests
    {
        [Fact]
        public void ListedAssemblyIsLoadedFromTheHostFolder()
        {
            var config = Path.GetTempFileName();
            File.WriteAllText(config,
                "<configuration><assemblyBindings><dependentAssembly><assemblyIdentity name=\"IXVEVO.HotKeySupportUWP.CalraRio\" />" +
                "<bindingRedirect oldVersion=\"0.0.0.0-99.0.0.0\" newVersion=\"1.0.0.0\" /></dependentAssembly></assemblyBindings></configuration>");
            var redirector = new AssemblyBindingRedirector(config);
            File.Delete(config);

            // the test host hooks AssemblyResolve before it, so the hook is called as the runtime would
            var resolve = typeof(AssemblyBindingRedirector).GetMethod("OnAssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance);
            var loaded = (Assembly)resolve.Invoke(redirector, new object[] { null, new ResolveEventArgs("IXVEVO.HotKeySupportUWP.CalraRio, Version=99.0.0.0") });
            Assert.Same(typeof(AssemblyBindingRedirector).Assembly, loaded);
            Assert.Null(resolve.Invoke(redirector, new object[] { null, new ResolveEventArgs("Unlisted.Assembly, Version=1.0.0.0") }));

            // a redirect to a version that the folder's file does not have hands the failure back
            File.WriteAllText(config,
                "<configuration><assemblyBindings><dependentAssembly><assemblyIdentity name=\"IXVEVO.HotKeySupportUWP.CalraRio\" />" +
                "<bindingRedirect oldVersion=\"0.0.0.0-99.0.0.0\" newVersion=\"2.0.0.0\" /></dependentAssembly></assemblyBindings></configuration>");
            var other = new AssemblyBindingRedirector(config);
            File.Delete(config);
            Assert.Null(resolve.Invoke(other, new object[] { null, new ResolveEventArgs("IXVEVO.HotKeySupportUWP.CalraRio, Version=99.0.0.0") }));
        }
    }
}
