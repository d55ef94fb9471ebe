/*
 * Handles a create-policy request for one feature type. It reads a baseline name from whichever of
 * three baseline shapes is passed, registers the feature's hardware inventory classes and resolves
 * the plugin for the feature. The plugin fills its configuration item settings from a copy of the
 * received properties, and its name becomes the configuration item that MIKCI.CreatePolicy builds
 * and links to the baseline. Hardware inventory is redeployed only once that link succeeds. Each
 * failing stage returns its own LANRAVANResult, and the first failure ends the call.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        /// <summary>
        /// configurationBaseline is dynamic: its runtime type name decides how the baseline name is
        /// read, and the same object is passed as-is to MIKCI.CreatePolicy and, unless it is a
        /// name (a baseline created here, deployed nowhere yet), to RetriggerHardwareInventoryDeployment.
        /// </summary>
        private LANRAVANResult CreatePolicyInternalCall(FeatureType featureType, dynamic configurationBaseline, Dictionary<string, object> receivedPluginPropertiesDictionary)
        {
            log.Info(string.Format("Processing the create plugin request for feature {0}", featureType.ToString()));

            // Later steps read the dictionary returned by CloneDictionary, never
            // receivedPluginPropertiesDictionary itself.
            Dictionary<string, object> receivedPluginPropertiesDictionaryLocal = IXVEVO.Server.LANRAVAN.Common.Utils.CloneDictionary(receivedPluginPropertiesDictionary);

            // Every path that continues past the type checks below assigns this, because the
            // unmatched case returns early.
            string sConfigurationItemName = "";
            //setting up Configuration Baseline properties
            Type objType = configurationBaseline.GetType();
            log.Info(string.Format("Processing the plugin request for feature {0}", featureType.ToString()));
            //Alert - Dynamic
            if (objType.Name.Equals("String"))
            {
                sConfigurationItemName = configurationBaseline;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline));
            }
            //CM - Dynamic
            else if (objType.Name.Equals("BaselineConfigurationItem"))
            {
                sConfigurationItemName = configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }
            //CM - Static
            else if (objType.Name.Equals("ConfigurationBaselineProperties"))
            {
                sConfigurationItemName = configurationBaseline.Name;
                log.Info(string.Format("Configuration Baseline Name = {0}", configurationBaseline.Name));
            }
            else
            {
                // Matching is on the simple type name only, so any other runtime type ends the
                // call here, before hardware inventory or plugin work starts.
                log.Error("Invalid Configuration Baseline passed as a parameter");
                return LANRAVANResult.INVALID_BASELINE_NAME;
            }

            //Populate HardwareInventory
            List<HardwareInventoryFeatureType> hardwareInventoryFeatureTypeList = MIKSDKGlobals.GetHardwareInventoryFeatureType(featureType);
            // This runs before the plugin is resolved, so the inventory classes already exist when
            // a later check returns a failure code. The true argument is passed for every type in
            // the list.
            foreach (HardwareInventoryFeatureType type in hardwareInventoryFeatureTypeList)
            {
                CreateHardwareInventory(type, true);
            }

            string sConfigurationItemNameTemp = null;
            string sConfigurationItemDescription = null;
            LANRAVANResult resultCode = LANRAVANResult.SUCCESS;

            //instantiate the plugin
            LANRAVANPlugin plugin = LANRAVANPluginFactory.GetPlugin(lanravanSCCM, featureType, sConfigurationItemName);
            // A feature type the factory cannot map, for this baseline name, gives
            // INVALID_FEATURE_TYPE.
            if (plugin == null)
            {
                log.Error(string.Format("Unable to instantiate plugin class for feature type \"{0}\"", featureType.ToString()));
                return LANRAVANResult.INVALID_FEATURE_TYPE;
            }

            //Initialize CISettings
            try
            {
                // Both trailing arguments are empty strings. Only LANRAVANCertificateFetchException is
                // caught here, so any other exception from initialization leaves this method
                // uncaught.
                if (plugin.InitializeCISettingsDictionary(receivedPluginPropertiesDictionaryLocal, "", "") == ReturnType.FAILURE)
                {
                    log.Error("Unable to initialize CISettingsDictionary");
                    return LANRAVANResult.FAILED_TO_CREATE_POLICY;
                }
            }
            catch (LANRAVANCertificateFetchException)
            {
                return LANRAVANResult.FAILED_TO_RETRIEVE_CERTIFICATE;
            }

            sConfigurationItemNameTemp = plugin.sPluginName;
            sConfigurationItemDescription = plugin.sPluginDescription;
            log.Info(string.Format("Configuration Item Name = {0}", sConfigurationItemNameTemp));
            // The name is logged before this check, so a null name appears as empty text in that
            // log entry.
            if (sConfigurationItemNameTemp == null)
            {
                resultCode = LANRAVANResult.INVALID_POLICY_NAME;
                log.Error(string.Format("Error occurred - {0}", resultCode.ToString()));
                return resultCode;
            }
            else
            {
                try
                {
                    //Create MIKCI Object
                    MIKCI mikci = new MIKCI(lanravanSCCM);
                    if (mikci == null)
                    {
                        log.Error("Unable to create MIKCI Object");
                        return LANRAVANResult.FAILED;
                    }

                    //Populate Configuration Items
                    resultCode = mikci.CreatePolicy(configurationBaseline, sConfigurationItemNameTemp, plugin);
                    // A failing code from CreatePolicy is returned unchanged, not mapped to a
                    // different result.
                    if (resultCode != LANRAVANResult.SUCCESS)
                    {
                        log.Error(string.Format("Failed to create the Configuration Item \"{0}\" and link it to Configuration Baseline \"{1}\"", sConfigurationItemNameTemp, sConfigurationItemName));
                        return resultCode;
                    }
                    //call to updated hardware inventory
                    if (!objType.Name.Equals("String"))
                    {
                        RetriggerHardwareInventoryDeployment(configurationBaseline);
                    }
                    log.Info(string.Format("Successfully stored the Configuration Item \"{0}\" and linked it to Configuration Baseline \"{1}\"", sConfigurationItemNameTemp, sConfigurationItemName));
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("Failed to create the Configuration Item \"{0}\" and link it to Configuration Baseline \"{1}\"", sConfigurationItemNameTemp, sConfigurationItemName), ex);
                    return LANRAVANResult.FAILED_TO_CREATE_POLICY;
                }
                return LANRAVANResult.SUCCESS;
            }
        }
    }
}
