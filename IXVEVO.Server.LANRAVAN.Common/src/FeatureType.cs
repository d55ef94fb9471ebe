/*
 * The feature (policy) types that every IXVEVO.Server.LANRAVAN.* file names without a using.
 * FeatureType numbers each feature as the report's ReportType does; features that ReportType does
 * not list follow them. INVALID_POLICY is the default value, which callers treat as no feature.
 */
namespace IXVEVO.Server.LANRAVAN
{
    public enum FeatureType
    {
        INVALID_POLICY = 0,
        SURE_START_POLICY = 1,
        DEVICE_GUARD_POLICY = 2,
        POWER_MGMT_POLICY = 3,
        CLIENT_SECURITY_POLICY = 4,
        DEVICE_ACCESS_MANAGER_POLICY = 5,
        TPM_FIRMWARE_UPDATE_POLICY = 6,
        WORK_WISE_POLICY = 7,
        BCU_POLICY = 8,
        BIOS_PASSWORD_POLICY = 9,
        SURE_VIEW_POLICY = 10,
        VELOCITY_POLICY = 11,
        CONFERENCING_KEYBOARD_POLICY = 12,
        AUDIO_POLICY = 13,
        P21_PROVISION_POLICY = 14,
        HEP_POLICY = 15,
        PLATFORM_RECOVERY_POLICY = 16,
        PHONE_WISE_POLICY = 17,
        SURE_CLICK_POLICY = 18,
        HPIA = 19,
        SureShield = 22,
        PROGRAMMABLE_KEY_POLICY,
        TIME_OF_FLIGHT_POLICY,
        RemovableMedia,
        SecurityToolPluginFactory,
        HardDriveUtility
    }

    /// <summary>
    /// The client log classes that a feature's hardware inventory extension collects.
    /// </summary>
    public enum HardwareInventoryFeatureType
    {
        SS_AUDIT_LOG,
        IPM_PLUS_LOG,
        SURE_START_PLUGIN_LOG,
        DEVICE_GUARD_PLUGIN_LOG,
        POWER_MGMT_PLUGIN_LOG,
        CLIENT_SECURITY_PLUGIN_LOG,
        DEVICE_ACCESS_MANAGER_PLUGIN_LOG,
        TPM_FIRMWARE_UPDATE_PLUGIN_LOG,
        WORK_WISE_PLUGIN_LOG,
        BCU_PLUGIN_LOG,
        SURE_VIEW_PLUGIN_LOG,
        PROGRAMMABLE_KEY_PLUGIN_LOG,
        TIME_OF_FLIGHT_PLUGIN_LOG
    }

    /// <summary>
    /// Written as the Flags number of the site's Hardware Inventory Agent client component.
    /// </summary>
    public enum HardwareInventoryStatus
    {
        DISABLE = 0,
        ENABLE = 1
    }

    /// <summary>
    /// Written as the Flags number of the site's Configuration Management Agent client component.
    /// </summary>
    public enum ComplianceSettingStatus
    {
        DISABLE = 0,
        ENABLE = 1
    }

    /// <summary>
    /// Names a configuration baseline by its name and unique ID ("scope/logical"). A struct, so
    /// default(ConfigurationBaselineProperties) gives one to fill in.
    /// </summary>
    public struct ConfigurationBaselineProperties
    {
        public string Name { get; set; }

        public string UniqueID { get; set; }
    }
}
