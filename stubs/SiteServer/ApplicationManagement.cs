// Stand-in for the site server's application model and the console's application wrapper:
// namespaces Microsoft.ConfigurationManagement.ApplicationManagement and
// Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation. The model objects keep what the code reads back;
// ApplicationFactory lists a saved application as an SMS_Application object of the in-memory site, and
// AppManWrapper.WrapExisting gives the application back from that object.
using System;
using System.Collections.ObjectModel;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;

namespace Microsoft.ConfigurationManagement.ApplicationManagement
{
    public class NamedObject
    {
        public string Scope { get; set; }
        public string Name { get; set; }
        public int? Version { get; set; }
    }

    public class Application : NamedObject
    {
        public Application()
        {
            Scope = "ScopeId_" + Guid.NewGuid();
            Name = "Application_" + Guid.NewGuid();
        }

        public string Title { get; set; }
        public AppDisplayInfoCollection DisplayInfo { get; } = new AppDisplayInfoCollection();
        public Collection<DeploymentType> DeploymentTypes { get; } = new Collection<DeploymentType>();
    }

    public class AppDisplayInfoCollection : Collection<AppDisplayInfo>
    {
        public string DefaultLanguage { get; set; }
    }

    public class AppDisplayInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
    }

    public class DeploymentType
    {
        public DeploymentType(ScriptInstaller installer, string technology, string hostType)
        {
            Installer = installer;
        }

        public ScriptInstaller Installer { get; }
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public enum DetectionMethod
    {
        Enhanced
    }

    public enum UserInteractionMode
    {
        Hidden
    }

    public enum ExecutionContext
    {
        System
    }

    public enum ContentHandlingMode
    {
        Download,
        DoNothing
    }

    public class ScriptInstaller
    {
        public bool RequiresElevatedRights { get; set; }
        public string InstallCommandLine { get; set; }
        public DetectionMethod DetectionMethod { get; set; }
        public EnhancedDetectionMethod EnhancedDetectionMethod { get; set; }
        public UserInteractionMode UserInteractionMode { get; set; }
        public ExecutionContext ExecutionContext { get; set; }
        public int ExecuteTime { get; set; }
        public Collection<Content> Contents { get; } = new Collection<Content>();
        public ContentRef InstallContent { get; set; }
    }

    public class EnhancedDetectionMethod
    {
        public Collection<SimpleSetting> Settings { get; } = new Collection<SimpleSetting>();
        public Rule Rule { get; set; }
    }

    public class Content
    {
        public string Location { get; set; }
        public ContentHandlingMode OnFastNetwork { get; set; }
        public ContentHandlingMode OnSlowNetwork { get; set; }
        public bool FallbackToUnprotectedDP { get; set; }
    }

    public class ContentRef
    {
        public ContentRef(Content content)
        {
            Content = content;
        }

        public Content Content { get; }
    }

    public static class ContentImporter
    {
        public static Content CreateContentFromFolder(string folder)
        {
            return new Content { Location = folder };
        }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation
{
    public interface IAppManFactory
    {
    }

    /// <summary>An application model object together with the site object it is saved as.</summary>
    public class AppManWrapper
    {
        private ConnectionManagerBase connection;

        public NamedObject InnerAppManObject { get; set; }
        public IResultObject InnerResultObject { get; internal set; }

        internal ConnectionManagerBase Connection { get { return connection; } }

        public static AppManWrapper Create(ConnectionManagerBase connection, IAppManFactory factory)
        {
            return new AppManWrapper { connection = connection };
        }

        public static AppManWrapper WrapExisting(IResultObject resultObject, IAppManFactory factory)
        {
            return new AppManWrapper
            {
                connection = resultObject.ConnectionManager,
                InnerResultObject = resultObject,
                InnerAppManObject = resultObject["Application"].ObjectValue as NamedObject
            };
        }
    }

    public class ApplicationFactory : IAppManFactory
    {
        /// <summary>Makes (or refreshes) the SMS_Application object that saves the wrapper's application as its next version.</summary>
        public void PrepareResultObject(AppManWrapper wrapper)
        {
            Application application = (Application)wrapper.InnerAppManObject;
            IResultObject resultObject = wrapper.InnerResultObject;
            if (resultObject == null || resultObject["Application"].ObjectValue != application)
            {
                resultObject = wrapper.Connection.CreateInstance("SMS_Application");
            }
            application.Version = application.Version.GetValueOrDefault() + 1;
            resultObject["LocalizedDisplayName"].StringValue = application.Title;
            resultObject["ModelName"].StringValue = application.Scope + "/" + application.Name;
            resultObject["CI_UniqueID"].StringValue = application.Scope + "/" + application.Name + "/" + application.Version;
            resultObject["CIVersion"].IntegerValue = application.Version.Value;
            resultObject["IsLatest"].BooleanValue = true;
            resultObject["Application"].ObjectValue = application;
            wrapper.InnerResultObject = resultObject;
        }
    }
}
