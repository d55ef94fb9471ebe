/*
 * Builds PowerShell discovery and remediation scripts by loading a template and filling its
 * numbered placeholders with string.Format. Templates come either from embedded resources, named
 * by the LANRAVANPlugin or by the caller, or from the recipe plugin's script files on disk. Each
 * generator sanitizes the configuration item name, derives a client log folder expression from the
 * registry-configured path, and builds an argument array. That array is the fixed context values,
 * then any caller values, then optional plugin-specific extras. InitializePSGenerator must run
 * before any generator, or each returns null. Any exception during generation is logged and turned
 * into a null result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.IO;
using Microsoft.Win32;

using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.SDKCore
{
    /// <summary>
    /// Each instance serves one plugin kind, set by its constructor. The embedded-template
    /// generators need the LANRAVANPlugin, and the recipe generators need the RecipePlugin.
    /// </summary>
    public class PSGenerator
    {

        /// <summary>
        /// Static, so every constructor call reassigns it from LogService.GetInstance() and all
        /// instances share it.
        /// </summary>
        private static ILogger log;
        /// <summary>
        /// Set only by the LANRAVANPlugin constructor; the embedded-template generators return null
        /// while it is null.
        /// </summary>
        private LANRAVANPlugin m_LANRAVANPlugin;
        /// <summary>
        /// Set only by the RecipePlugin constructor; GenerateRecipeScriptContent returns null while
        /// it is null.
        /// </summary>
        private IXVEVO.Server.LANRAVAN.SDK.Plugins.RecipePlugin m_RecipePlugin;
        /// <summary>
        /// Holds PowerShell expression text, not a resolved path, so it is pasted into the script
        /// and evaluated on the client. GetClientLogFolder treats any value containing "$Env:" as
        /// such an expression and any other value as a literal folder.
        /// </summary>
        private string m_sPluginLogFolder = "$Env:ProgramData + '\\IXVEVO\\IXVEVO LANRAVAN\\Logs'";
        /// <summary>
        /// Starts false in both constructors and only InitializePSGenerator sets it true, so every
        /// generator fails with "Instance is not initialized" until that call has run.
        /// </summary>
        private bool bIsInstanceInitialized = false;

        /// <summary>
        /// An instance built this way can use the embedded-template generators. The recipe
        /// generators return null for it because m_RecipePlugin stays null.
        /// </summary>
        public PSGenerator(LANRAVANPlugin lanravanPlugin)
        {
            // Replaces the shared static logger, so constructing any instance resets it for all
            // instances.
            log = LogService.GetInstance();
            //set the values 
            m_LANRAVANPlugin = lanravanPlugin;
            bIsInstanceInitialized = false;
        }

        /// <summary>
        /// An instance built this way can only use GenerateDiscoveryScriptContent and
        /// GenerateRemediationScriptContent. The embedded-template generators log "Policy
        /// undefined" and return null because m_LANRAVANPlugin stays null.
        /// </summary>
        public PSGenerator(IXVEVO.Server.LANRAVAN.SDK.Plugins.RecipePlugin recipePlugin)
        {
            log = LogService.GetInstance();
            m_RecipePlugin = recipePlugin;
            bIsInstanceInitialized = false;
        }

        #region Public methods

        /// <summary>
        /// Reads the client log folder from HKLM SOFTWARE\IXVEVO\LANRAVAN\Paths, value
        /// ClientPluginLogPath, and marks the instance ready. It always returns 0, whether or not
        /// the registry value exists.
        /// </summary>
        public int InitializePSGenerator()
        {
            log.Info("Initializing the PSGenerator Object");

            // get Log folder from registry
            string logFolderRegistry = IXVEVO.Server.LANRAVAN.Common.WinRegistry.Read(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\IXVEVO\\LANRAVAN\\Paths", "ClientPluginLogPath");


            // Without the registry value the default $Env:ProgramData expression stays in place. A
            // value that was found replaces it whole, including an empty string.
            if (logFolderRegistry != null)
            {
                m_sPluginLogFolder = logFolderRegistry;
            }

            log.Info($"Plugin Log Folder = {m_sPluginLogFolder}");

            // Set only after the log folder is settled, so generators never see a half-configured
            // instance.
            bIsInstanceInitialized = true;

            // The return value carries no status; a missing registry entry also yields 0.
            return 0;
        }


        /// <summary>
        /// Fills the LANRAVANPlugin's embedded discovery template with four values. {0} is the log
        /// folder expression and {1} is the item name with single quotes doubled. {2} is the
        /// payload escaped for a double-quoted PowerShell string, or empty when isManaged is false,
        /// and {3} is "1" or "0" from isManaged. The result is null if the instance is not
        /// initialized, the template is missing, or formatting throws.
        /// </summary>
        public string GeneratePSDiscoveryContent(FeatureType featureType, string configurationItemName, string payload, bool isManaged)

        {
            log.Info("Creating the Discovery PowerShell Script for feature \"" + featureType.ToString() + "\" & application name \"" + configurationItemName + "\"");

            // Checks both the initialization flag and m_LANRAVANPlugin, so an instance built for a
            // RecipePlugin returns null here.
            if (!VerifyInitialization())
            {
                return null;
            }

            // Get template resource name from the LANRAVANPlugin which is we are loading
            string templateResourceName = m_LANRAVANPlugin.sTemplateResourceNameDiscoveryScript;

            string psGenerateDiscoveryContent = null;

            try
            {
                // Get the stream data of Discovery script from LANRAVAN SDKCore.dll
                var scriptContent = Resource.GetEmbeddedResourceStreamData(templateResourceName);

                // A missing resource is logged and returns null before any formatting is
                // attempted.
                if (scriptContent == null)
                {
                    log.Error("Unable to retrieve embedded resource discovery script \"" + templateResourceName + "\"");
                    return null;
                }
                // The sanitized name is used from here on for both the folder and {1}, so "App:1"
                // becomes "App-1" in both.
                configurationItemName = ConfirmToFolderNameConventions(configurationItemName);
                var logFolder = GetClientLogFolder(configurationItemName);

                // Single quotes are doubled because the template embeds the name in a
                // single-quoted PowerShell string, so O'Neil becomes O''Neil. The payload is
                // escaped with backticks for double-quoted strings instead. The template must
                // double any literal braces as {{ }}, or string.Format throws and null is
                // returned.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    configurationItemName.Replace("'", "''"),
                    isManaged ? EscapeQuotes(payload) : "",
                    isManaged ? "1" : "0"
                };

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateDiscoveryContent = string.Format(scriptContent, lanravanDiscoveryContextData);

            }
            catch (Exception e)
            {
                // Only the message is logged, and psGenerateDiscoveryContent is still null, so the
                // caller gets null.
                log.Error("Error while generating discovery script \"" + e.Message + "\"");
            }
            // Null on any failure inside the try block, otherwise the completed script text.
            return psGenerateDiscoveryContent;
        }

        // remediation content generator method
        public string GeneratePSRemediationContent(FeatureType featureType, string configurationItemName, string payload, bool isManaged)

        {
            // Same four placeholders as GeneratePSDiscoveryContent, but fed from the
            // LANRAVANPlugin's remediation template.
            log.Info($"Creating the Remediation PowerShell Script for feature \"{featureType.ToString()}\" & application name \"{configurationItemName}\"");

            if (!VerifyInitialization())
            {
                return null;
            }

            // Get the remediation template resource name from the LANRAVAN plugin
            string remediationTemplateResourceName = m_LANRAVANPlugin.sTemplateResourceNameRemediationScript;

            string psGenerateRemediationContent = null;
            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = GetResourceData(remediationTemplateResourceName);
                // Unlike the discovery variant, an empty template also returns null here.
                // GetResourceData has already logged the missing case, but the empty case is not
                // logged.
                if (string.IsNullOrEmpty(scriptContent))
                {
                    return null;
                }
                configurationItemName = ConfirmToFolderNameConventions(configurationItemName);
                var logFolder = GetClientLogFolder(configurationItemName);
                // Same values in the same order as the discovery array, so a remediation template
                // must use {0} to {3} with the same meanings.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    configurationItemName.Replace("'", "''"),
                    isManaged ? EscapeQuotes(payload) : "",
                    isManaged ? "1" : "0"
                };

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);

            }
            catch (Exception e)
            {
                // The caller gets null because psGenerateRemediationContent is still null.
                log.Error("Error while generating remediation script \"" + e.Message + "\"");
            }
            return psGenerateRemediationContent;
        }

        /// <summary>
        /// Only strings are escaped, so an int 5 passes through and string.Format renders it as
        /// "5". A null input returns null, which string.Format renders as empty. Because the
        /// parameter is dynamic, callers get a dynamic result and cast it back to object when
        /// building argument arrays.
        /// </summary>
        public static dynamic EscapeQuotes(dynamic obj)
        {
            if (obj != null)
            {
                Type type = obj.GetType();
                // For a string the runtime type name is "String", so this case-insensitive
                // comparison matches it; every other type falls through unchanged.
                if (type.Name.Equals("string", StringComparison.OrdinalIgnoreCase))
                {
                    obj = EscapeDoubleQuotedText((string)obj);
                }
            }
            return obj;
        }

        /// <summary>
        /// Prefixes each special character with the PowerShell escape backtick, so a"b$c becomes
        /// a`"b`$c, and the text cannot end a double-quoted string or start variable expansion. The
        /// caller must not pass null, because value.Length would throw.
        /// </summary>
        private static string EscapeDoubleQuotedText(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                // The backtick itself is escaped first in the sense that it is doubled, and the
                // curly quote characters are included because PowerShell treats them as double
                // quotes too.
                if (c == '`' || c == '"' || c == '$' || c == '\u201C' || c == '\u201D' || c == '\u201E')
                {
                    sb.Append('`');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Despite the parameter name, it receives an embedded resource name, as
        /// GeneratePSRemediationContent passes one.
        /// </summary>
        private string GetResourceData(string configurationItemName)
        {
            // Get the stream data of Discovery script from LANRAVAN SDKCore.dll
            string scriptContent = Resource.GetEmbeddedResourceStreamData(configurationItemName);

            // The log text says discovery for every caller, including the remediation generator.
            if (scriptContent == null)
            {
                log.Error("Unable to retrieve embedded resource discovery script \"" + configurationItemName + "\"");
                return null;
            }
            return scriptContent;
        }

        // The recipe's own script templates (the package's discovery and remediation files) are filled as the
        // embedded ones are: {0} log folder, {1} configuration item name, {2} provider namespace, {3} provider
        // class, {4} provider method, then the values below in their order.
        public string GenerateDiscoveryScriptContent(string sXMLPayload, string sPropertyName, object sPropertyValue)
        {
            // With the context array first, the discovery file sees {5} as the property name, {6}
            // as the escaped property value and {7} as the XML payload.
            return GenerateRecipeScriptContent(m_RecipePlugin.DiscoveryScriptPath, sPropertyName, (object)EscapeQuotes(sPropertyValue), sXMLPayload);
        }

        public string GenerateRemediationScriptContent(string sXMLDiscoveryPayload, string sXMLRemediationPayload, string sPropertyName, object sPropertyValue)
        {
            // The remediation file sees {5} as the discovery payload, {6} as the remediation
            // payload, {7} as the property name and {8} as the escaped property value.
            return GenerateRecipeScriptContent(m_RecipePlugin.RemediationScriptPath, sXMLDiscoveryPayload, sXMLRemediationPayload, sPropertyName, (object)EscapeQuotes(sPropertyValue));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads the template from sScriptPath on disk on every call and formats it with the five
        /// context values followed by recipeData. A missing file, a missing provider key or a bad
        /// placeholder throws inside the try block and yields null.
        /// </summary>
        private string GenerateRecipeScriptContent(string sScriptPath, params object[] recipeData)
        {
            // Checks m_RecipePlugin instead of m_LANRAVANPlugin, so only the RecipePlugin
            // constructor makes this path usable.
            if (!bIsInstanceInitialized || m_RecipePlugin == null)
            {
                log.Error("Instance is not initialized");
                return null;
            }
            try
            {
                // The recipe supplies its own item name, sanitized the same way as in the embedded
                // generators.
                string sConfigurationItemName = ConfirmToFolderNameConventions(m_RecipePlugin.GetConfigurationItemName());
                // All three keys ProviderNamespace, ProviderClassName and ProviderMethodName must
                // be present, since the indexer throws KeyNotFoundException otherwise.
                Dictionary<string, string> providerInfo = m_RecipePlugin.ProviderInfo;
                object[] recipeContextData = new object[]
                {
                    GetClientLogFolder(sConfigurationItemName),
                    sConfigurationItemName,
                    providerInfo["ProviderNamespace"],
                    providerInfo["ProviderClassName"],
                    providerInfo["ProviderMethodName"]
                };
                // Concat keeps the order, so recipeData[0] becomes {5}. A template that uses an
                // index past the combined length makes string.Format throw.
                return string.Format(File.ReadAllText(sScriptPath), recipeContextData.Concat(recipeData).ToArray());
            }
            catch (Exception ex)
            {
                // Returns null directly, matching the embedded generators' null-on-failure
                // contract.
                log.Error("Error while generating recipe script \"" + ex.Message + "\"");
                return null;
            }
        }

        /// <summary>
        /// Shared by the two newer embedded generators; the legacy methods repeat the same two
        /// checks inline.
        /// </summary>
        private bool VerifyInitialization()
        {
            //Verify Instance has been Initialized.
            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return false;
            }

            //Verify Policy is valid
            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return false;
            }

            return true;
        }
        #endregion

        #region Legacy Methods
        /// <summary>
        /// Fills the LANRAVANPlugin's discovery template with seven fixed values. These are {0} log
        /// folder, {1} quote-doubled name, {2} provider namespace, {3} provider class, {4} property
        /// name, {5} escaped property value and {6} XML payload. pluginSpecificData follows from
        /// {7}, so two extras land at {7} and {8}.
        /// </summary>
        public string GeneratePSDiscoveryContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, object sPropertyValue, string sXMLPayload, params string[] pluginSpecificData)
        {
            log.Info(String.Format("Creating the Discovery PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            //Verify Instance has been Initialized.
            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            // Get template resource name
            String strTemplateResourceName = null;

            // Verify Policy is valid
            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }
            // Read only after the null check above, since dereferencing a null plugin would throw
            // outside the try block.
            strTemplateResourceName = m_LANRAVANPlugin.sTemplateResourceNameDiscoveryScript;

            string psGenerateDiscoveryContent = null;

            try
            {
                // Get the stream data of Discovery script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(strTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource discovery script \"{0}\"", strTemplateResourceName));
                    return null;
                }
                // The name is sanitized before the log folder is built, so the folder segment
                // never contains the characters the regex replaces.
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // A null providerInfo throws here, inside the try block, and the method returns
                // null.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue),
                    sXMLPayload
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                // An explicit null instead of an empty params array throws on .Length, which the
                // catch turns into a null result.
                if (pluginSpecificData.Length > 0)
                {
                    // Array.Resize copies the seven fixed values into a longer array, so the loop
                    // below only fills the new tail slots.
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateDiscoveryContent = string.Format(scriptContent, lanravanDiscoveryContextData);

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without a generator-specific prefix.
                log.Error(ex.Message);
                return null;
            }
            return psGenerateDiscoveryContent;
        }

        /// <summary>
        /// Same as the legacy discovery generator, but the caller names the embedded template, and
        /// there is no payload. The property value is passed without EscapeQuotes, so the template
        /// must handle quoting itself. Plugin data starts at {6}. m_LANRAVANPlugin must still be
        /// non-null even though its template name is not used.
        /// </summary>
        public string GeneratePSDiscoveryContentSansPayload(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, object sPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {
            log.Info(String.Format("Creating the Discovery PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            //Verify Instance has been Initialized.
            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            //Verify Policy is valid
            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }


            string psGenerateDiscoveryContent = null;
            try
            {
                // Get the stream data of Discovery script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource discovery script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // Six fixed values, {0} to {5}, with the raw property value at {5}.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    sPropertyName,
                    sPropertyValue
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateDiscoveryContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return null;
            }

            return psGenerateDiscoveryContent;
        }

        /// <summary>
        /// Remediation with nine fixed values: {0} folder, {1} name, {2} namespace, {3} class, {4}
        /// method, {5} discovery payload, {6} remediation payload, {7} property name and {8}
        /// escaped value. The plugin extras follow, and the BEAM payload is always last. With two
        /// extras they sit at {9} and {10} and the BEAM payload at {11}; with none it is {9}.
        /// </summary>
        public string GenerateBEAMPSRemediationContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sXMLDiscoveryPayload, string sXMLRemediationPayload, string sXMLRemediationBEAMPayload, string sPropertyName, object sPropertyValue, params string[] pluginSpecificData)
        {
            log.Info(String.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            //Verify Instance has been Initialized.
            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            // Get remediation template resource name
            String strTemplateResourceName = null;

            // Verify Policy is valid
            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }
            strTemplateResourceName = m_LANRAVANPlugin.sTemplateResourceNameRemediationScript;

            string psGenerateRemediationContent = null;
            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(strTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource remediation script \"{0}\"", strTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // The provider method name is included here, unlike in the discovery generators,
                // so remediation templates have one more fixed slot.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sXMLDiscoveryPayload,
                    sXMLRemediationPayload,
                    sPropertyName,
                    EscapeQuotes(sPropertyValue)
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                //Finally add the ssm payload
                Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + 1);
                // The BEAM payload's index moves with the number of plugin extras, so the template
                // must match the exact extras count the caller passes.
                lanravanDiscoveryContextData[lanravanDiscoveryContextData.Length - 1] = sXMLRemediationBEAMPayload;


                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }
            return psGenerateRemediationContent;
        }

        /// <summary>
        /// Same nine fixed values as the BEAM variant. The property value at {8} is not passed
        /// through EscapeQuotes, and the plugin extras start at {9} with no trailing BEAM payload.
        /// </summary>
        public string GeneratePSRemediationContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sXMLDiscoveryPayload, string sXMLRemediationPayload, string sPropertyName, object sPropertyValue, params string[] pluginSpecificData)
        {
            log.Info(String.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            // Get remediation template resource name
            String strTemplateResourceName = null;

            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }

            strTemplateResourceName = m_LANRAVANPlugin.sTemplateResourceNameRemediationScript;

            string psGenerateRemediationContent = null;
            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(strTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource remediation script \"{0}\"", strTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // A plain string value here reaches the script unescaped, so any quoting must come
                // from the caller or the template.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sXMLDiscoveryPayload,
                    sXMLRemediationPayload,
                    sPropertyName,
                    sPropertyValue
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }
            return psGenerateRemediationContent;
        }

        /// <summary>
        /// Uses a caller-named template with nine fixed values. They are {0} to {4} as the other
        /// remediation generators, then {5} property name, {6} raw property value, {7} discovery
        /// property name and {8} discovery property value. Plugin extras start at {9}.
        /// </summary>
        public string GeneratePSRemediationContentSansPayload(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, object sPropertyValue, string sDiscoveryPropertyName, string sDiscoveryPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {
            log.Info(String.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }



            string psGenerateRemediationContent = null;
            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // None of the property values are escaped here, including the discovery pair.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sPropertyName,
                    sPropertyValue,
                    sDiscoveryPropertyName,
                    sDiscoveryPropertyValue
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }
            return psGenerateRemediationContent;
        }

        /// <summary>
        /// Uses a caller-named template with seven fixed values, {0} to {4} plus {5} property name
        /// and {6} raw property value. Plugin extras start at {7}.
        /// </summary>
        public string GeneratePSRemediationContentOnlyPut(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, object sPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {

            log.Info(String.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }

            string psGenerateRemediationContent = null;
            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // The value goes in unescaped, exactly as the caller passed it.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sPropertyName,
                    sPropertyValue
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }
            return psGenerateRemediationContent;
        }

        /// <summary>
        /// Expects sPropertyValue to be a List&lt;string&gt; of paths and turns it into three
        /// script blocks. They are {6} variable assignments with log lines, {7} Base64 encodings of
        /// each path and {8} one put_value XML element per path. Plugin extras start at {9}.
        /// </summary>
        public string GeneratePSRemediationContentForFilesList(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, string sPropertyName, object sPropertyValue, string sTemplateResourceName, params string[] pluginSpecificData)
        {

            log.Info(String.Format("Creating the Remediation PowerShell Script for feature \"{0}\" & application name \"{1}\"", featureType.ToString(), sConfigurationItemName));

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }

            string psGenerateRemediationContent = null;

            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(sTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource remediation script \"{0}\"", sTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // A non-null value of any other type throws InvalidCastException here, which the
                // catch turns into null.
                List<string> filesInputList = (List<string>)sPropertyValue;
                // A null or empty list skips the template entirely and returns a fixed script that
                // writes 0 and exits with code 0.
                if (filesInputList == null) return "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                if (filesInputList.Count == 0)
                {
                    return "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                }
                StringBuilder strBuilder = new StringBuilder();
                StringBuilder strBuilderencoded = new StringBuilder();
                StringBuilder strBuilderForPayload = new StringBuilder();

                int count = 1;
                // $logFile is not defined here, so the template must set it before the {6} block
                // runs.
                strBuilder.Append("echo \" ====================== Paths list ====================== \" | Out-File $logFile -Append");
                strBuilder.AppendLine();
                // The encoded and payload blocks each start with a carriage return, while the
                // assignment block starts with the header line.
                strBuilderencoded.Append("\r");
                strBuilderForPayload.Append("\r");
                foreach (string filePathstr in filesInputList)
                {
                    string filePath = filePathstr;
                    // Removes only one trailing backslash, so C:\A\ becomes C:\A, while C:\A\\
                    // becomes C:\A\. A null list element throws here, and the catch turns it into
                    // null.
                    if (filePath.EndsWith("\\", StringComparison.Ordinal))
                    {
                        filePath = filePath.Remove(filePath.Length - 1);
                    }
                    // Paths are numbered from 1, so for [C:\A, D:\B] this emits $filePath1 =
                    // "C:\A" and $filePath2 = "D:\B". Each path is backtick-escaped for the
                    // double-quoted string.
                    strBuilder.Append(String.Format("$filePath{0} = \"{1}\"", count, EscapeDoubleQuotedText(filePath)));
                    strBuilder.AppendLine();
                    strBuilder.Append(String.Format("echo \"Path = $filePath{0}\" | Out-File $logFile -Append", count, filePath));
                    // The client converts each path to UTF-16LE bytes and then Base64, so the path
                    // reaches the payload without characters that could break the XML.
                    strBuilderencoded.Append(String.Format("$encodedPath{0} = [Convert]::ToBase64String([Text.Encoding]::Unicode.GetBytes($filePath{0}))", count));
                    // References the $encodedPathN variable, which the client expands inside its
                    // script. The property name is inserted as given into the single-quoted name
                    // attribute.
                    strBuilderForPayload.Append(String.Format("<si:put_value name='{1}' interpretAs='string'>$encodedPath{0}</si:put_value>", count, sPropertyName));

                    strBuilder.Append("\r\n");
                    strBuilderencoded.Append("\r\n");
                    strBuilderForPayload.Append("\r\n");
                    count++;
                }

                // The raw list is not passed; only the three generated blocks reach the template,
                // at {6}, {7} and {8}.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    providerInfo.sProviderMethodName,
                    sPropertyName,
                    strBuilder.ToString(),
                    strBuilderencoded.ToString(),
                    strBuilderForPayload.ToString()
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }
            return psGenerateRemediationContent;
        }

        /// <summary>
        /// Uses a caller-named template with seven fixed values: {0} folder, {1} name, {2}
        /// namespace, {3} class, {4} property value, {5} schedule time and {6} schedule days. No
        /// provider method name is included, and plugin extras start at {7}. The values are
        /// formatted with their default ToString, without escaping.
        /// </summary>
        public string GenerateScheduleImageDownloadRemediationContent(FeatureType featureType, string sConfigurationItemName, ProviderInfo providerInfo, object sPropertyValue, object scheduleTime, object scheduleDays, string sTemplateResourceNameRemediationScript, params string[] pluginSpecificData)
        {

            log.Info($"Creating the Remediation PowerShell Script for feature \"{featureType.ToString()}\" & application name \"{sConfigurationItemName}\"");

            if (!bIsInstanceInitialized)
            {
                log.Error("Instance is not initialized");
                return null;
            }

            // Get remediation template resource name
            String strTemplateResourceName = null;

            // Verify Policy is valid
            if (m_LANRAVANPlugin == null)
            {
                log.Error(@"Policy undefined in LANRAVAN SDK");
                return null;
            }
            // The template name comes from the parameter, not from the plugin, though the plugin
            // must still be non-null.
            strTemplateResourceName = sTemplateResourceNameRemediationScript;

            string psGenerateRemediationContent = null;
            try
            {
                // Get the stream data of Remediation script from LANRAVAN SDKCore.dll
                string scriptContent = Resource.GetEmbeddedResourceStreamData(strTemplateResourceName);

                if (scriptContent == null)
                {
                    log.Error(String.Format("Unable to retrieve embedded resource remediation script \"{0}\"", strTemplateResourceName));
                    return null;
                }
                sConfigurationItemName = ConfirmToFolderNameConventions(sConfigurationItemName);
                var logFolder = GetClientLogFolder(sConfigurationItemName);
                // The schedule objects are formatted with their default ToString, so the caller
                // controls their text form.
                var lanravanDiscoveryContextData = new object[]
                {
                    logFolder,
                    sConfigurationItemName.Replace("'", "''"),
                    providerInfo.sProviderNamespace,
                    providerInfo.sProviderClassName,
                    sPropertyValue,
                    scheduleTime,
                    scheduleDays
                };

                // Add the Plugin specific entries
                int nRemainingArgsInitialIndex = lanravanDiscoveryContextData.Length;
                if (pluginSpecificData.Length > 0)
                {
                    Array.Resize(ref lanravanDiscoveryContextData, lanravanDiscoveryContextData.Length + pluginSpecificData.Length);
                    for (int ctr = 0; ctr < pluginSpecificData.Length; ctr++)
                    {
                        lanravanDiscoveryContextData[nRemainingArgsInitialIndex + ctr] = pluginSpecificData[ctr];
                    }
                }

                // Create the complete Powershell DiscoveryScript with filling details.
                psGenerateRemediationContent = string.Format(scriptContent, lanravanDiscoveryContextData);
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(ex.Message);
                return null;
            }
            return psGenerateRemediationContent;
        }
        #endregion
        /// <summary>
        /// Replaces each of \ | * / : ? " &lt; &gt; with a dash, so A/B:C becomes A-B-C.
        /// Apostrophes are kept, which is why callers still double them for PowerShell. A null
        /// input throws from Regex.Replace.
        /// </summary>
        private string ConfirmToFolderNameConventions(string sLogFolder)
        {
            // Inside a character class the pipes are literal, so they add the pipe character to
            // the set rather than acting as alternation.
            return Regex.Replace(sLogFolder, "[\\\\|*|/|:|?|\"|<|>|||]", "-");
        }

        /// <summary>
        /// Returns PowerShell expression text for the item's log folder. This is an expression when
        /// the configured folder uses $Env:, and a single-quoted literal otherwise.
        /// </summary>
        private string GetClientLogFolder(string sConfigurationItemName)
        {
            string location;

            // The default and any registry value containing "$Env:" are treated as expressions
            // that must stay outside quotes so PowerShell evaluates them.
            if (m_sPluginLogFolder.Contains("$Env:"))
            {
                // Appends a quoted segment with PowerShell string concatenation. The default
                // folder plus item App gives $Env:ProgramData + '\IXVEVO\IXVEVO LANRAVAN\Logs' +
                // '\App'.
                location = m_sPluginLogFolder + " + '\\" + sConfigurationItemName.Replace("'", "''") + "'";
            }
            else
            {
                // A literal folder such as C:\Logs with item O'Neil gives 'C:\Logs\O''Neil'. Only
                // the item name's quotes are doubled, not the configured folder's.
                location = "'" + m_sPluginLogFolder + "\\" + sConfigurationItemName.Replace("'", "''") + "'";
            }

            return location;
        }
    }
}
