using IXVEVO.Manageability.BiosAlias;
namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Name of the core IXVEVO Client Management plugins
    /// </summary>
    public static class PluginNames
    {
        /// <summary>
        /// Name of the plugin 'BIOS Configuration'
        /// </summary>
        public const string BCUPluginName = "BIOS Configuration";

        /// <summary>Name of the plugin 'Power Management'</summary>
        public const string PowerMgmtPluginName = "Power Management";

        /// <summary>Name of the plugin 'Client Security'</summary>
        public const string ClientSecurityPluginName = "Client Security";

        /// <summary>Name of the plugin 'Device Access Manager'</summary>
        public const string DeviceAccessManagerPluginName = "Device Access Manager";

        /// <summary>Name of the plugin 'Security Provisioning'</summary>
        public const string P21ProvisionPluginName = "Security Provisioning";

        /// <summary>Name of the plugin 'Sure Start'</summary>
        public const string SureStartPluginName = "Sure Start";

        /// <summary>Name of the plugin 'Sure View'</summary>
        public const string SureViewPluginName = "Sure View";

        /// <summary>Name of the plugin 'Device Guard'</summary>
        public const string DeviceGuardPluginName = "Device Guard";

        /// <summary>Name of the plugin 'Collaboration Keyboard'</summary>
        public const string ConferencingKeyboardPluginName = "Collaboration Keyboard";

        /// <summary>Name of the plugin 'Velocity'</summary>
        public const string VelocityPluginName = "Velocity";

        /// <summary>Name of the plugin 'Trusted Platform Module'</summary>
        public const string TPMPluginName = "Trusted Platform Module";

        /// <summary>Name of the plugin 'BIOS Password'</summary>
        public const string BIOSPasswordPluginName = "BIOS Password";
        /// <summary>Name of the plugin 'Audio'</summary>
        public const string AudioPluginName = "Audio";
        /// <summary>Name of the plugin 'IXVEVO Sure Run'</summary>
        public const string HEPPluginName = "IXVEVO Sure Run";
        /// <summary>
        /// Name of the HPSR plugin
        /// </summary>
        public const string PlatformRecovery = "IXVEVO Sure Recover";
        /// <summary>
        /// Name of the Sure Click plugin
        /// </summary>
        public const string SureClickPluginName = "Sure Click";
        /// <summary>
        /// Name of the IXVEVO Image Assistant plugin
        /// </summary>
        public const string HPImageAssistantName = "Image Assistant";
        /// <summary>
        /// Name of the Sure Sense plugin
        /// </summary>
        public const string SureShieldPluginName = "Sure Sense";

        /// <summary>Name of the plugin 'Programmable Key' Plugin</summary>
        public const string ProgrammableKeyPluginName = "Programmable Key";

        /// <summary>Name of the plugin 'Time Of Flight'</summary>
        public const string TimeOfFlightPluginName = "Time Of Flight";
  
    }
    
}
