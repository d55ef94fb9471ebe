using System;
using System.Reflection;
using System.Xml;
using System.IO;

public class AssemblyBindingRedirector
{
    private readonly XmlDocument _config;

    public AssemblyBindingRedirector(string configPath)
    {
        _config = new XmlDocument();
        _config.Load(configPath);

        // The config is loaded before subscribing, so the handler never runs against an unloaded
        // document.
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        var name = new AssemblyName(args.Name);

        XmlNode node = null;
        foreach (XmlNode candidate in _config.SelectNodes("/configuration/assemblyBindings/dependentAssembly"))
        {
            // Only the simple name is compared, so the requested version, culture and key are
            // ignored. The first matching dependentAssembly wins.
            foreach (XmlNode identityName in candidate.SelectNodes("assemblyIdentity/@name"))
            {
                if (identityName.Value == name.Name)
                {
                    node = candidate;
                    break;
                }
            }

            if (node != null)
                break;
        }

        if (node != null)
        {
            string newVersion =
                node.SelectSingleNode("bindingRedirect")
                    .Attributes["newVersion"].Value;

            name.Version = new System.Version(newVersion);

            string path =
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    name.Name + ".dll");

            if (AssemblyName.GetAssemblyName(path).Version != name.Version)
                return null;

            return Assembly.LoadFrom(path);
        }

        // Returning null hands the failure back to the runtime.
        return null;
    }
}
