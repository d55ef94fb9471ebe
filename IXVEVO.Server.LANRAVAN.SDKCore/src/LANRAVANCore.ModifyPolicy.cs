/*
 * Adds, removes and changes configuration items and their settings inside configuration baselines.
 * Removal builds an item reference, drops it from the baseline's required items and saves the
 * baseline through a DCM store connection. Recipe changes first build a plugin from the recipe
 * details, then find the baseline item whose name matches that plugin and pass both to MIKCI. The
 * ModifyPolicy overloads hand off to ModifyPolicyInternalCall, and every method except removal
 * logs any exception and returns FAILED_TO_MODIFY_POLICY instead of throwing.
 */
namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    using Logger;
    using System;
    using System.Collections.Generic;
    using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
    using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
    using Microsoft.ConfigurationManagement.ManagementProvider;

    public partial class LANRAVANCore
    {
        /// <summary>
        /// The reference passed to Remove is built only from the item's authoring scope id and
        /// logical name, plus fixed numeric arguments.
        /// </summary>
        public LANRAVANResult RemoveConfigurationItem(BaselineConfigurationItem configurationBaseline, ConfigurationItemInfo configurationItem)
        {
            /// Removes the configuration item from the baseline.

            /// Configuration baseline to be fetched from FetchConfigurationBaseline.
            /// Configuration Item to be removed from the configuration baseline. Fetch the configuration Item from the configurationBaseline based on name matching.

            //Get DCM connection for created connection manager
            IDcmStoreConnection connectionDCM = new ConsoleDcmConnection(this.lanravanSCCM.GetConnectionObject(), (IResultObject)null);
            /// Remove the configuration item from configuration baselines.
            ConfigurationItemReference itemReference= new ConfigurationItemReference(configurationItem.configurationItem.AuthoringScopeId, configurationItem.configurationItem.LogicalName, 0, (ConfigurationItemType)5);

            // The removal only changes the in-memory baseline object.
            configurationBaseline.RequiredItems.Remove(itemReference);
            // Storing the edited baseline is what persists the removal, so it must come after
            // Remove.
            connectionDCM.StoreNewItem(configurationBaseline);

            // SUCCESS is returned whenever no exception occurs; with no try/catch here, exceptions
            // reach the caller.
            return LANRAVANResult.SUCCESS;
        }

        public LANRAVANResult ModifyRecipePolicy(BaselineConfigurationItem configurationBaseline, string recipeName, string discoveryScriptPath, string remediationScriptPath,
            Dictionary<string, string> providerDetails, Dictionary<string, object> recipeProperties)
        {
            try
            {
                // The plugin's sPluginName becomes the key for finding the configuration item
                // below.
                LANRAVANPlugin recipeCIPlugin = GetRecipeCIPlugin(configurationBaseline, recipeName, discoveryScriptPath, remediationScriptPath, providerDetails, recipeProperties);
                // A null plugin skips the lookup; otherwise Find returns the first item whose name
                // equals the plugin name, or null.
                ConfigurationItemInfo configurationItemInfo = recipeCIPlugin == null ? null : GetAllConfigurationItemsFromBaseline(configurationBaseline)
                    .configurationItemInfoList.Find(item => item.configurationItemName == recipeCIPlugin.sPluginName);
                // Both a missing plugin and an unmatched name end here with the same failure code.
                if (configurationItemInfo == null)
                {
                    return LANRAVANResult.FAILED_TO_MODIFY_POLICY;
                }
                // The result of MIKCI's ModifyPolicy is returned unchanged.
                return new MIKCI(lanravanSCCM).ModifyPolicy(configurationBaseline, configurationItemInfo, recipeProperties, recipeCIPlugin);
            }
            catch (Exception ex)
            {
                // Any exception, including one from building the plugin, is logged and turned into
                // the failure code.
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_MODIFY_POLICY;
            }
        }

        /// <summary>
        /// Takes an already fetched baseline object.
        /// </summary>
        public LANRAVANResult ModifyPolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline, Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return ModifyPolicyInternalCall(featureType, configurationBaseline, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_MODIFY_POLICY;
            }
        }

        /// <summary>
        /// Takes baseline properties instead of a baseline object, with the same logging and
        /// failure code as the other overload.
        /// </summary>
        public LANRAVANResult ModifyPolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties, Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return ModifyPolicyInternalCall(featureType, configurationBaselineProperties, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_MODIFY_POLICY;
            }
        }
    }
}
