/*
 * Holds shared SDK constants: progress-bar message counts for saving and deploying policies and
 * hardware inventory, a minimum script execution timeout, the registry key and value names for
 * stored paths, and policy naming pieces. It also has one lookup that maps a policy feature type
 * to the hardware inventory log types tied to it.
 */
namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    using System;
    using System.Collections.Generic;

    public static class MIKSDKGlobals
    {
        /// <summary>
        /// Saving a policy counts as two progress-bar messages; the other three operations count as
        /// one each.
        /// </summary>
        public const int savePolicyMsgCountForProgressBar = 2;
        public const int deployPolicyMsgCountForProgressBar = 1;
        public const int saveHardwareInventoryMsgCountForProgressBar = 1;
        public const int deployHardwareInventoryMsgCountForProgressBar = 1;

        public const int MinimumScriptExecutionTimeout = 600;
        /// <summary>
        /// Unlike the constants around it, this flag can change at runtime and is shared across the
        /// whole process.
        /// </summary>
        public static Boolean IgnoreScriptExecutionTimeoutWarning = false;


        // Path Registry entries
        public const string sPathKey = @"SOFTWARE\IXVEVO\LANRAVAN\Paths";
        /// <summary>
        /// Value names read under sPathKey; the key path has no hive, so whoever reads it picks the
        /// hive.
        /// </summary>
        public const string sTemplatePathValue = "TemplatePath";
        public const string sSharedPathValue = "SharedPath";
        public const string sPluginLogPathValue = "ClientPluginLogPath";
        public const string sHardwareInventoryMOFPathValue = "HardwareInventoryMOFPath";
        public const string sHardwareInventoryInboxPathValue = "HardwareInventoryInboxPath";


        // List of policy nomenculature
        // The prefix is part of the name itself and is not include a prefix to a policy name
        public const string sBaselinePrefixName = "IXVEVO LANRAVAN";
		public const string sIACertificateKey = "IACertificate";
		public const string sIAPolicyVersionKey = "IAPolicyVersion";

		/// <summary>
		/// Builds a new list on each call, so callers may modify it freely. Sure Start and power
		/// management map to two log types each, the other listed features to one each, and any
		/// other feature type to an empty list, never null.
		/// </summary>
		public static List<HardwareInventoryFeatureType> GetHardwareInventoryFeatureType(FeatureType featureType)
        {
            List<HardwareInventoryFeatureType> hardwareInventoryFeatureTypes = new List<HardwareInventoryFeatureType>();
            switch (featureType)
            {
                case FeatureType.SURE_START_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.SURE_START_PLUGIN_LOG);
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.SS_AUDIT_LOG);
                    break;

                case FeatureType.DEVICE_GUARD_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.DEVICE_GUARD_PLUGIN_LOG);
                    break;

                case FeatureType.POWER_MGMT_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.POWER_MGMT_PLUGIN_LOG);
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.IPM_PLUS_LOG);
                    break;

                case FeatureType.CLIENT_SECURITY_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.CLIENT_SECURITY_PLUGIN_LOG);
                    break;

                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.TPM_FIRMWARE_UPDATE_PLUGIN_LOG);
                    break;

                case FeatureType.BCU_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.BCU_PLUGIN_LOG);
                    break;

                case FeatureType.SURE_VIEW_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.SURE_VIEW_PLUGIN_LOG);
                    break;

                case FeatureType.PROGRAMMABLE_KEY_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.PROGRAMMABLE_KEY_PLUGIN_LOG);
                    break;

                case FeatureType.TIME_OF_FLIGHT_POLICY:
                    hardwareInventoryFeatureTypes.Add(HardwareInventoryFeatureType.TIME_OF_FLIGHT_PLUGIN_LOG);
                    break;

                default:
                    break;
            }
            return hardwareInventoryFeatureTypes;
        }
	}
}
