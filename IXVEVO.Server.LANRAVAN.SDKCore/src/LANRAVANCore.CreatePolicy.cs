/*
 * Creates compliance policies. Both CreatePolicy overloads pass their input to
 * CreatePolicyInternalCall and turn any exception into a logged FAILED_TO_CREATE_POLICY result.
 * CreateRecipePolicy builds a recipe plug-in through GetRecipeCIPlugin and creates a configuration
 * item from it. It then adds that item to the baseline's required items and stores the baseline
 * over the SCCM connection held in lanravanSCCM. The caller-info helpers return the calling
 * member, source file and line.
 */
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDK.Plugins;
using System.Management;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security;
using System.Runtime.CompilerServices;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    public partial class LANRAVANCore
    {
        /// <summary>
        /// Takes an existing baseline item, while the overload below takes baseline properties
        /// instead; in both, an exception is logged and returned as FAILED_TO_CREATE_POLICY rather
        /// than thrown.
        /// </summary>
        public LANRAVANResult CreatePolicy(FeatureType featureType, BaselineConfigurationItem configurationBaseline,
            Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaseline, pluginPropertiesDictionary);
            }
            catch(Exception ex)
            {
                log.Error("Exception occurred",ex);
                return LANRAVANResult.FAILED_TO_CREATE_POLICY;
            }
        }


        public LANRAVANResult CreatePolicy(FeatureType featureType, ConfigurationBaselineProperties configurationBaselineProperties,
            Dictionary<string, object> pluginPropertiesDictionary)
        {
            try
            {
                return CreatePolicyInternalCall(featureType, configurationBaselineProperties, pluginPropertiesDictionary);
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred",ex);
                return LANRAVANResult.FAILED_TO_CREATE_POLICY;
            }
        }

        /// <summary>
        /// Returns SUCCESS only once the baseline has been stored; a null plug-in or any exception
        /// along the way returns FAILED_TO_CREATE_POLICY.
        /// </summary>
        public LANRAVANResult CreateRecipePolicy(BaselineConfigurationItem configurationBaseline, string recipeName, string discoveryScriptPath, string remediationScriptPath,
            Dictionary<string, string> providerDetails, Dictionary<string, object> recipeProperties)
        {
            try
            {
                LANRAVANPlugin recipeCIPlugin = GetRecipeCIPlugin(configurationBaseline, recipeName, discoveryScriptPath, remediationScriptPath, providerDetails, recipeProperties);
                // Null means the recipe settings could not be initialized, so the baseline is left
                // unchanged and nothing is created or stored.
                if (recipeCIPlugin == null)
                {
                    return LANRAVANResult.FAILED_TO_CREATE_POLICY;
                }
                ConfigurationItem configurationItem = new MIKCI(lanravanSCCM).CreateConfigurationItem(recipeCIPlugin.sPluginName, recipeCIPlugin);
                // The reference is built from the new item's authoring scope and logical name, and
                // it must be added before the baseline is stored so that the stored baseline
                // requires the item. If storing throws, the configuration item from the step above
                // has already been created.
                configurationBaseline.RequiredItems.Add(new ConfigurationItemReference(configurationItem.AuthoringScopeId, configurationItem.LogicalName, 0, ConfigurationItemType.OperatingSystem));
                new Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement.ConsoleDcmConnection(lanravanSCCM.GetConnectionObject()).StoreNewItem(configurationBaseline);
                return LANRAVANResult.SUCCESS;
            }
            catch (Exception ex)
            {
                log.Error("Exception occurred", ex);
                return LANRAVANResult.FAILED_TO_CREATE_POLICY;
            }
        }

        /// <summary>
        /// RecipePlugin builds the recipe's settings from its scripts; they are handed to MIKCI on a plain plug-in
        /// that carries them under the configuration item's name ("baseline-recipe").
        /// </summary>
        private LANRAVANPlugin GetRecipeCIPlugin(BaselineConfigurationItem configurationBaseline, string recipeName, string discoveryScriptPath, string remediationScriptPath,
            Dictionary<string, string> providerDetails, Dictionary<string, object> recipeProperties)
        {
            RecipePlugin recipePlugin = new RecipePlugin(lanravanSCCM, configurationBaseline.Name, recipeName, discoveryScriptPath, remediationScriptPath, providerDetails, recipeProperties);
            recipePlugin.SetRecipeType(recipeName);
            recipePlugin.SetConfigurationItemName(configurationBaseline.Name, recipeName);
            // Any result other than SUCCESS ends the build with null, which CreateRecipePolicy
            // reports as a failure.
            if (recipePlugin.InitializeCISettingsDictionary(recipeProperties) != ReturnType.SUCCESS)
            {
                log.Error("Unable to initialize CISettingsDictionary");
                return null;
            }
            // Uses the name that was set on the recipe plug-in above, read back through
            // GetConfigurationItemName.
            LANRAVANPlugin recipeCIPlugin = new LANRAVANPluginUnmanage(lanravanSCCM, FeatureType.INVALID_POLICY, recipePlugin.GetConfigurationItemName());
            // Replaces the plug-in's property dictionary with the recipe's initialized settings.
            recipeCIPlugin.ciPropertiesDictionary = recipePlugin.GetCIPluginDictionary();
            return recipeCIPlugin;
        }

        /// <summary>
        /// The caller-info attribute fills the parameter at the call site, so calling
        /// CurrentMethodName() inside CreatePolicy returns "CreatePolicy"; passing an argument
        /// explicitly overrides it.
        /// </summary>
        private static string CurrentMethodName([CallerMemberName] string memberName = "")
        {
            return memberName;
        }

        /// <summary>
        /// Returns the full path of the calling source file in the same way, unless a path is
        /// passed in.
        /// </summary>
        private static string CurrentSourceFile([CallerFilePath] string sourceFilePath = "")
        {
            return sourceFilePath;
        }

        /// <summary>
        /// Returns the calling line number; 0 is returned only when 0 is passed in explicitly.
        /// </summary>
        private static int CurrentSourceLine([CallerLineNumber] int sourceLineNumber = 0)
        {
            return sourceLineNumber;
        }
    }
}
