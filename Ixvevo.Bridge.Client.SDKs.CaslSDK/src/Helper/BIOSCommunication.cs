using System;
using Ixvevo.Bridge.Client.SDKs.WMISDK;
using Newtonsoft.Json.Linq;

namespace Ixvevo.Bridge.Client.SDKs.CaslSDK.Helper
{
    #region Enums
    enum Command
    {
        Read = 0x1,
        Write = 0x2,
        /// <summary>
        /// This value sits beside the read and write codes but is not a simple operation number
        /// like them.
        /// </summary>
        UsbTypeC = 0x02000B
    }

    /// <summary>
    /// Values are byte counts, passed as the input or output size of a firmware call.
    /// </summary>
    enum InputOutputDataBytes
    {
        Bytes0 = 0x0,
        Bytes1 = 0x1,
        Bytes4 = 0x4,
        Bytes6 = 0x6,
        Bytes8 = 0x8,
        Bytes128 = 0x80
    }

    enum CommandTypes

    {
        UsbTypeCConfig = 0x00,
        BatteryInfo = 0x07,
        SingleScanCode = 0x09,
        LastHotKey = 0x0A,
        /// <summary>
        /// BiosFeatures and FeatureSupport share 0x0D, so converting 0x0D back to a name is
        /// ambiguous.
        /// </summary>
        BiosFeatures = 0x0D,
        DiagsWarranty = 0x10,
        PowerControlPeakShift = 0x36,
        PowerControlIntelligentChargeScheduler = 0x58,
        PowerControlIntelligentHibernateTimes = 0x5B,
        PowerControlBatterySwitchThreshold = 0x38,
        PowerControlBatteryChargeInfo = 0x4B,
        SmartAdapterStatus = 0x0F,
        BatteryChargeControl = 0x1F,
        BatteryChargeControlOverride = 0x2B,
        PrivacyPanelState = 0x3E,
        DeviceMode = 0x5A,
        FeatureSupport = 0x0D
    }

    /// <summary>
    /// Numbered indexes chosen by the caller; they must match what the consuming code expects.
    /// </summary>
    enum SmbiosIndex
    {
        Manufacturer = 4, ModelName = 5
    }

    /// <summary>
    /// The privacy panel's state byte (NONE when a write changes only the visibility) and adjustment byte.
    /// </summary>
    public enum PRIVACY_PANEL
    {
        PRIVACY_PANEL_NONE = 0x00,
        PRIVACY_PANEL_DECREASE = 0x01,
        PRIVACY_PANEL_INCREASE = 0x02,
        PRIVACY_PANEL_RESERVED_1 = 0xF8,
        PRIVACY_PANEL_RESERVED_2 = 0xF9,
        PRIVACY_PANEL_NOT_SUPPORTED = 0xFA,
        PRIVACY_PANEL_FSV_DISABLED = 0xFB,
        PRIVACY_PANEL_FSV_ENABLED = 0xFC,
        PRIVACY_PANEL_MAX = 0xFD,
        PRIVACY_PANEL_ON = 0xFE,
        PRIVACY_PANEL_OFF = 0xFF
    }

    public enum InitializationType
    {
        NotInitialized = 0,
        TwoDigitsYear = 1,
        FourDigitsYear = 2,
    }

    public enum ChargeTestStates : byte
    {
        InitialState = 0,
        ChargingState = 1,
        DischargingState = 2,
        ParkingState = 3,
    }

    /// <summary>
    /// Stored as a byte; NotPresent uses 0xFF to sit outside the ordinary control values 0 to 4.
    /// </summary>
    public enum ChargeControl : byte
    {
        Normal = 0,
        ForcedCharge = 1,
        ForcedDischarge = 2,
        TrickleCharge = 3,
        IdleState = 4,
        NotPresent = 0xFF,
    }

    /// <summary>
    /// Failed is negative so it cannot be confused with either support answer.
    /// </summary>
    public enum ChargeControlSupport
    {
        NotSupported = 0,
        Supported = 1,
        Failed = -1
    }

    #endregion

    #region Structs
    public struct HPBatteryVariables
    {
        #region Publics
        public UInt32 BatteryIndex;
        public UInt16 WarrantyLength;
        public UInt16 CalibrationType;
        public UInt32 SystemBatterySupport;
        public UInt16 BatteryCount;
        public ChargeControlSupport ChargeControlSupported;
        public bool ACPowerOn;
        public bool ChargeTempOk;
        public bool ChargeTest;
        public UInt16 ChargeCapacity;
        public bool TempAlarm;
        public bool DeepDischarge;
        public bool FullCharge;
        public bool FullChargeStatus;
        public bool ACAdapterOK;
        public bool BatteryCharge;
        public UInt16 DesignCycleCount;
        public bool LowVoltageDisable;
        public string AdaptiveBatteryOptimizer;
        public bool Batt_LTemp;
        public Int32 NonHPBatteryDetection;
        public Int32 RecalledBatteryDetection;
        public Int32 BatteryHealthManagerSetting;
        public Int32 BatteryCareFunctionSetting;
        #endregion
    }

    public struct HPBatteryResults
    {
        #region Publics
        public UInt32 deviceInstance;
        public UInt32 uiOverallTestResult;
        public UInt32 uiLogicTestResult;
        public UInt32 uiChargeTestResult;
        #endregion
    }

    public struct HPBatteryProperties
    {
        #region Publics
        public UInt16 DesignCapacity;
        public UInt16 FullChargeCapacity;
        public UInt16 RemainingCapacity;
        public UInt16 MaxError;
        public UInt16 CycleCount;
        public UInt16 Temperature;
        public UInt16 Voltage;
        public UInt16 Current;
        public UInt16 DesignVoltage;
        public UInt16 StatusWord;
        public UInt16 CellVoltage1;
        public UInt16 CellVoltage2;
        public UInt16 CellVoltage3;
        public UInt16 CellVoltage4;
        public string Manufacturer;
        public string SerialNumber;
        public string CTLabel;
        #endregion
    }

    public struct BatteryData
    {
        #region Publics
        public bool Present;
        public UInt16 WarrantyLength;
        public UInt16 CalibrationType;
        public bool ChargeTempOk;
        public bool ChargeTest;
        public UInt16 ChargeCapacity;
        public bool TempAlarm;
        public bool DeepDischarge;
        public bool FullCharge;
        public bool FullChargeStatus;
        public bool BatteryCharge;
        public UInt16 DesignCycleCount;
        public bool LowVoltageDisable;
        public string Manufacturer;
        public string SerialNumber;
        public string CTLabel;
        public UInt16 RemainingCapacity;
        public UInt32 TestResult;
        #endregion
    }

    /// <summary>
    /// Values are implicit after each explicit one: DYNAPACK through SAMSUNG are 2 to 5, 6 is
    /// unused, and PANASONIC_SANYO through SUNWODA are 8 to 12, leaving MAX at 13. Inserting a
    /// member shifts everything after it.
    /// </summary>
    public enum PACK_SUPPLIER
    {
        PACK_SUPPLIER_SIMPLO = 1,
        PACK_SUPPLIER_DYNAPACK,
        PACK_SUPPLIER_STL,
        PACK_SUPPLIER_LGC,
        PACK_SUPPLIER_SAMSUNG,
        PACK_SUPPLIER_CELXPERT = 7,
        PACK_SUPPLIER_PANASONIC_SANYO,
        PACK_SUPPLIER_SONY,
        PACK_SUPPLIER_COSMX,
        PACK_SUPPLIER_ATL,
        PACK_SUPPLIER_SUNWODA,
        PACK_SUPPLIER_MAX
    };
    #endregion
}
