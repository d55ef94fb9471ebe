/*
 * Defines the contract every report implements: it generates a result, loads, saves and exports
 * itself by file path, and exposes its query, name, update time and validity. It also declares the
 * delegate types for report events, a view interface and the enums that report code shares. Each
 * enum member carries a DescriptionAttribute with human-readable text next to its code name.
 */
using System;

namespace IXVEVO.Server.LANRAVAN.Report
{
    public interface IMIKReport
    {
        /// <summary>
        /// Generate and ResultObject are typed as object, so callers must cast to whatever type the
        /// implementation produces.
        /// </summary>
        object Generate();
        object ResultObject { get;}
        /// <summary>
        /// Load, Save and Export signal their outcome with a bool, so callers should check the
        /// return value.
        /// </summary>
        bool Load(string sFilePath);
        bool Save(string sFilePath);
        bool Export(string sFilePath);
        string QueryString { get; }
        string Name { get; }
        DateTime LastUpdatedTime { get; }
        bool IsValid { get; }
    }

    public delegate void ReportEventHandler(IMIKReport report);

    public delegate void SaveReportEventHandler(string reportName);

    internal delegate void ViewSavedReportsHandler();

    internal interface IReportView
    {
        /// <summary>
        /// The property is setter-only, so a view can be handed a report but offers no way to read
        /// it back.
        /// </summary>
        IMIKReport Report { set; }        
    }

    /// <summary>
    /// Values are explicit and not contiguous, so code must not treat an integer range as the set
    /// of members; NONE and its alias both hold 0.
    /// </summary>
    public enum ReportType
    {
        [System.ComponentModel.Description("Sure Start")]
        SURE_START_POLICY = 1,
        [System.ComponentModel.Description("Device Guard")]
        DEVICE_GUARD_POLICY = 2,
        [System.ComponentModel.Description("Power Management")]
        POWER_MGMT_POLICY = 3,
        [System.ComponentModel.Description("Client Security")]
        CLIENT_SECURITY_POLICY = 4,
        [System.ComponentModel.Description("TPM Firmware Update")]
        TPM_FIRMWARE_UPDATE_POLICY = 6,
        [System.ComponentModel.Description("BIOS Configuration")]
        BCU_POLICY = 8,
        [System.ComponentModel.Description("BIOS Password")]
        BIOS_PASSWORD_POLICY = 9,
        [System.ComponentModel.Description("Sure View")]
        SURE_VIEW_POLICY = 10,
        [System.ComponentModel.Description("Velocity")]
        VELOCITY_POLICY = 11,
        [System.ComponentModel.Description("Collaboration Keyboard")]
        CONFERENCING_KEYBOARD_POLICY = 12,
        [System.ComponentModel.Description("Security Provisioning")]
        P21_PROVISION_POLICY = 14,
        [System.ComponentModel.Description("Sure Run")]
        HEP_POLICY = 15,
        [System.ComponentModel.Description("Sure Recover")]
        PLATFORM_RECOVERY_POLICY = 16,
        [System.ComponentModel.Description("Sure Click")]
        SURE_CLICK_POLICY = 18,
        [System.ComponentModel.Description("Sure Sense")]
        SURE_SENSE_POLICY = 22,
        [System.ComponentModel.Description("None")]
        NONE = 0,
        // The report over no policy (every member, no compliance check): the same value as NONE
        [System.ComponentModel.Description("None")]
        NoPolicyReport = NONE
    }

    public enum HardwareInventoryCondition
    {
        /// <summary>
        /// With no explicit values, members number from 0 in declaration order (Equal 0, NotEqual
        /// 1, Contain 2, NotContain 3), so reordering them changes their values.
        /// </summary>
        [System.ComponentModel.Description("Equal to")]
        Equal,
        [System.ComponentModel.Description("Not Equal to")]
        NotEqual,
        [System.ComponentModel.Description("Contains")]
        Contain,
        [System.ComponentModel.Description("Does not contain")]
        NotContain
    }

    public enum HardwareInventoryPropertyDataType
    {
        String,
        Number,
        DateTime
    }
}
