/*
 * Builds the policy wizard UI for a feature type. Each case picks a plugin assembly file name and
 * a full type name, then the code loads that assembly from the application base directory and
 * calls a matching constructor through reflection. One feature type is built directly without
 * reflection, and unmatched types give null. The constructor parameter types and argument values
 * are set together in each case, so GetConstructor finds the same overload that Invoke then calls.
 * Load and construction failures are logged and turned into null, while the manifest check throws
 * to the caller.
 */
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.BiosPasswordPlugin;
using System;
using System.Reflection;
using System.IO;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.PluginFactory
{

    public class PluginUIFactory
    {
        /// <summary>
        /// The path is joined by plain string concatenation with no separator added, the same way
        /// the plugin assembly paths are built below.
        /// </summary>
        public static string HEPManifestPath = AppDomain.CurrentDomain.BaseDirectory + "HEPManifest.xml";
        
        /// <summary>
        /// The caller gets null for an unlisted feature type, for any failure inside the reflection
        /// block, or when the created object does not implement IPolicyWizardUI. The only exception
        /// that reaches the caller is the missing-manifest case.
        /// </summary>
        public static IPolicyWizardUI CreatePluginUI2(FeatureType featureType, LANRAVANCore lanravanCore, bool isEditPolicy)
        {
            LogService.GetInstance().Info($"{MethodInfo.GetCurrentMethod().Name}:FeatureType = {featureType} Edit Policy = {isEditPolicy}");

            var dllName = "";
            var className = "";
            // These defaults select a parameterless constructor called with no arguments. A case
            // needing constructor arguments must set both arrays, with matching length and order.
            Type[] paramTypes = Type.EmptyTypes;
            object[] arguments = new object[] { };
            switch (featureType)
            {
                case FeatureType.BCU_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.BCU.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.BCU.BIOSConfigurationUI";
                    break;
                case FeatureType.CLIENT_SECURITY_POLICY:
                    dllName = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.dll";
                    className = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.ClientSecurityUI3";
                    arguments = new object[] { lanravanCore };
                    // GetConstructor matches on these declared parameter types, so the constructor
                    // must take exactly one LANRAVANCore parameter.
                    paramTypes = new Type[] { typeof(LANRAVANCore) };

                    //Throw if Sure Run is missing manifest file and user is trying to edit the policy.
                    if (isEditPolicy && !File.Exists(HEPManifestPath))
                    {
                        // The throw is outside the try block below, so it propagates to the caller
                        // instead of becoming null. The check runs only when editing, and before
                        // any assembly is loaded.
                        throw new Exception("Unable to initialze plugin. HP Sure Run Missing Manifest File.");
                    }
                    break;
                case FeatureType.SURE_VIEW_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.SureView.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.SureView.SureView2";
                    break;
                case FeatureType.SURE_CLICK_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.SureClick.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.SureClick.SureClick";
                    break;
                case FeatureType.VELOCITY_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.Velocity.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.Velocity.VelocityUI2";
                    break;
                case FeatureType.SURE_START_POLICY:
                    dllName = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.SureStart.dll";
                    className = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.SureStart.SureStartUI3";
                    break;
                case FeatureType.TPM_FIRMWARE_UPDATE_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.TPMFirmwareUpgrade.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.TPMFirmwareUpgrade.TPMUI2";
                    break;
                case FeatureType.DEVICE_GUARD_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.DeviceGuard.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.DeviceGuard.DeviceGuard2";
                    break;

                case FeatureType.CONFERENCING_KEYBOARD_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.ConferencingKeyboard.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.ConferencingKeyboard.ConferencingKeyboard";
                    break;

                case FeatureType.BIOS_PASSWORD_POLICY:
                    // Returned directly, skipping the assembly log line and reflection;
                    // isEditPolicy is passed to this constructor, unlike the reflected plugins.
                    return new BiosPasswordPluginUIClass(lanravanCore, isEditPolicy);

                case FeatureType.POWER_MGMT_POLICY:
                    dllName = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.PowerManagement.dll";
                    className = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.PowerManagement.PowerManagementUI2";
                    break;

                case FeatureType.AUDIO_POLICY:
                    dllName = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio.dll";
                    className = "IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio.AudioUI2";
                    break;

                case FeatureType.HPIA:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.HPIA.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.HPIA.HPImageAssistant";
                    break;
                case FeatureType.SureShield:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.SureShield.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.SureShield.SureShieldUI";
                    break;
                case FeatureType.PROGRAMMABLE_KEY_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.ProgrammableKey.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.ProgrammableKey.ProgrammableKey";
                    break;
                case FeatureType.TIME_OF_FLIGHT_POLICY:
                    dllName = "HP.Server.LANRAVAN.UIWizardTemplate.TimeOfFlight.dll";
                    className = "HP.Server.LANRAVAN.UIWizardTemplate.TimeOfFlight.TimeOfFlight";
                    break;
                default:
                    // Unlisted feature types return before the assembly log line, so they leave
                    // only the first log entry.
                    return null;
            }

            object obj = null;

            LogService.GetInstance().Info($"{MethodInfo.GetCurrentMethod().Name}: Assembly Name = {dllName} Type Name = {className}");

            try
            {
                // LoadFile needs an absolute path, built here from the base directory. A missing
                // or unloadable file throws and ends in the catch.
                var classAssembly = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + dllName);
                // GetType returns null for an unknown type name. GetConstructor also returns null
                // when no overload matches, so either case surfaces as a NullReferenceException in
                // the catch.
                var classType = classAssembly.GetType(className);

                //search for constructor.
                var ci = classType.GetConstructor(paramTypes);

                // An exception thrown inside the plugin constructor arrives wrapped in
                // TargetInvocationException, so the logged message is the wrapper's.
                obj = ci.Invoke(arguments);
            }
            catch (Exception ex)
            {
                // Only the feature type is logged at info level; the exception text goes to the
                // error log separately.
                LogService.GetInstance().Info($"FeatureType = {featureType.ToString()} Exception encountered.");

                if (obj == null)
                {
                    LogService.GetInstance().Error(ex.Message);
                }
                return null;
            }
            // The as cast yields null rather than throwing when the created type does not
            // implement IPolicyWizardUI.
            return obj as IPolicyWizardUI;
        }
    }
}
