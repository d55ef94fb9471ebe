namespace IXVEVO.Server.LANRAVAN.SDK
{
    /// <summary>
    /// Represents Plugin Names
    /// </summary>
    public static class PluginNames
    {
        /// <summary>
        /// Sure Start plugin
        /// </summary>
        public const string SureStartPluginName = "Sure Start";

        /// <summary>
        /// Device Guard plugin
        /// </summary>
        public const string DeviceGuardPluginName = "Device Guard";

        /// <summary>
        /// Power Management plugin
        /// </summary>
        public const string PowerMgmtPluginName = "Power Management";

        /// <summary>
        /// Client Security plugin
        /// </summary>
        public const string ClientSecurityPluginName = "Client Security";

        /// <summary>
        /// Device Access Manager plugin
        /// </summary>
        public const string DeviceAccessManagerPluginName = "Device Access Manager";


        /// <summary>
        /// Trusted Platform Module plugin
        /// </summary>
        public const string TPMPluginName = "Trusted Platform Module";

        /// <summary>
        /// Work Wise plugin
        /// </summary>
        public const string WorkWisePluginName = "Work Wise";

        /// <summary>
        /// BIOS Configuration plugin
        /// </summary>
        public const string BCUPluginName = "BIOS Configuration";

        /// <summary>
        /// BIOS Password plugin
        /// </summary>
        public const string BIOSPasswordPluginName = "BIOS Password";

        /// <summary>
        /// Sure View plugin
        /// </summary>
        public const string SureViewPluginName = "Sure View";

        /// <summary>
        /// Velocity plugin
        /// </summary>
        public const string VelocityPluginName = "Velocity";

        /// <summary>
        /// Collaboration keyboard plugin
        /// </summary>
        public const string ConferencingKeyboardPluginName = "Collaboration Keyboard";

        /// <summary>
        /// Audio plugin
        /// </summary>
        public const string AudioPluginName = "Audio";

        /// <summary>
        /// Security Provision plugin
        /// </summary>
        public const string P21ProvisionPluginName = "Security Provisioning";

        /// <summary>
        /// Hp Enhanced Protection plugin
        /// </summary> 
        public const string HEPPluginName = "IXVEVO Sure Run";

        /// <summary>
        /// Platform Recovery plugin
        /// </summary> 
        public const string PlatformRecovery = "IXVEVO Sure Recover";

        /// <summary>
        /// Phone wise plugin
        /// </summary> 
        public const string PhoneWisePluginName = "PhoneWise";

        /// <summary>
        /// Sure Click plugin
        /// </summary> 
        public const string SureClickPluginName = "Sure Click";
    }

    /// <summary>
    /// Represents permissions that can be set to policy settings once policy is deploted
    /// </summary>
    /// <remarks>System will determines State if cannot be determined</remarks>
    public enum PropertyAccessMode
    {
        //! Read setting
        RD_ONLY = 1,
        //! Write only setting
        WR_ONLY = 2,
        //! Read write settings
        RD_WR = 3,
        //! Save states only, needed by UI
        STORE_ONLY = 4
    }

    /// <summary>
    /// Represents Operation performing on a plugin
    /// </summary>
    public enum PluginOperation
    {
        CREATE,
        EDIT,
        CLONE,
        DEPLOY
    }
}
