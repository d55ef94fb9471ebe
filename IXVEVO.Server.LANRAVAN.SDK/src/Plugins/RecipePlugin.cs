/*
 * Turns a set of named plugin property values into script-based configuration item settings. Each
 * setting pairs a generated discovery script with a remediation script and an equality compliance
 * rule. A caller sets the recipe type and configuration item name, then calls
 * InitializeCISettingsDictionary. That method checks that both script paths exist, lazily builds a
 * PSGenerator bound to this instance, and fills the settings dictionary read back through
 * GetCIPluginDictionary. Property values travel as get and put XML documents normalised by
 * FormatXMLString, and the put documents are also gathered per provider class into formatted
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Xml;
using System.Text;

using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;

using IXVEVO.Server.LANRAVAN.Common;
using IXVEVO.Server.LANRAVAN.Logger;


namespace IXVEVO.Server.LANRAVAN.SDK.Plugins {
    public class RecipePlugin {
        /// <summary>
        /// Static, so one logger is shared by every instance; each constructor call reassigns it
        /// from LogService.GetInstance().
        /// </summary>
        protected static ILogger log;
        private string m_sPluginLogFolder  = "$Env:ProgramData + '\\IXVEVO\\IXVEVO LANRAVAN\\Logs'";

        public string BaselineName;
        public string RecipeName;
        public string RecipeID;
        public string Description;
        public string MessageSubstring;
        public string DiscoveryScriptPath;
        public string RemediationScriptPath;
        public string PasswordAttribute;
        public Dictionary<string, string> ProviderInfo;
        public Dictionary<string, object> RecipeProperties;

        private string configurationItemName;
        private string recipeType;

        /// <summary>
        /// Captured once at construction, so every timestamp-based configuration item name built by
        /// one instance uses the same moment.
        /// </summary>
        private DateTime sCurrentDateTime;

        private MIKSCCM m_MIKSCCM;
        private string sDiscoveryScriptContent;
        private string sRemediationScriptContent;

        /// <summary>
        /// Keyed by property name and filled by InitializeCISettingsDictionary;
        /// GetCIPluginDictionary returns this same object by reference.
        /// </summary>
        private Dictionary<string, object> ciSettingsDictionary;
        /// <summary>
        /// Names of properties that never become settings; only the keys are checked, and the int
        /// values are not read.
        /// </summary>
        public Dictionary<string, int> pluginPropertiesIgnoreList;
        /// <summary>
        /// Names of properties that PackagePluginProperties removes; the full constructor registers
        /// RecipeType here.
        /// </summary>
        public Dictionary<string, int> addOnPluginPropertiesStoreList;

        private PSGenerator psGenerator;
        /// <summary>
        /// Maps a provider class name to the indented put XML built for it by
        /// GenerateCompleteXMLString.
        /// </summary>
        private Dictionary<string, string> providerCompleteXMLStringDictionary;

        /// <summary>
        /// The password keys go on the ignore list, so the password is used to build put XML but
        /// never becomes a setting of its own.
        /// </summary>
        public RecipePlugin() {
            log = LogService.GetInstance();
            sCurrentDateTime = DateTime.Now;

            ciSettingsDictionary = new Dictionary<string, object>();

            sDiscoveryScriptContent = null;
            sRemediationScriptContent = null;

            PasswordAttribute = "withPassword";

            providerCompleteXMLStringDictionary = new Dictionary<string, string>();

            addOnPluginPropertiesStoreList = new Dictionary<string, int>();

            pluginPropertiesIgnoreList = new Dictionary<string, int>();
            pluginPropertiesIgnoreList.Add("withPassword", 1);
            pluginPropertiesIgnoreList.Add("withPasswordPlainText", 1);
        }
        /// <summary>
        /// Chains to the default constructor first, so the dictionaries exist before RecipeType is
        /// registered below.
        /// </summary>
        public RecipePlugin(MIKSCCM lanravanSCCM, string ConfigurationBaselineName, string recipeName, string DiscoveryScriptPath, string RemediationScriptPath, Dictionary<string, string> ProviderInfo, Dictionary<string, object> pluginPropertiesDictionarys ) : this() {
            m_MIKSCCM = lanravanSCCM;
            this.BaselineName = ConfigurationBaselineName;

            this.RecipeName = recipeName;
            this.DiscoveryScriptPath = DiscoveryScriptPath;
            this.RemediationScriptPath = RemediationScriptPath;
            this.ProviderInfo = ProviderInfo;
            this.RecipeProperties = pluginPropertiesDictionarys;

            addOnPluginPropertiesStoreList.Add("RecipeType", 1);
        }
        /// <summary>
        /// Keys are copied into a list first because removing entries while enumerating the
        /// dictionary's Keys would throw. With removeNonPluginProperties false, nothing is changed;
        /// the result is SUCCESS in both cases.
        /// </summary>
        public ReturnType PackagePluginProperties(Dictionary<string, object> pluginPropertiesDictionary, bool removeNonPluginProperties = true) {
            foreach (string pluginPropertyName in new List<string>(pluginPropertiesDictionary.Keys)) {
                if (addOnPluginPropertiesStoreList.ContainsKey(pluginPropertyName)) {
                    if (removeNonPluginProperties) {
                        pluginPropertiesDictionary.Remove(pluginPropertyName);
                    }
                }
            }

            return ReturnType.SUCCESS;
        }
        /// <summary>
        /// Both files must exist; a null or missing path makes File.Exists return false and so
        /// gives FAILURE.
        /// </summary>
        private ReturnType ValidateScriptPath(string discoveryScriptPath, string remediationScriptPath) {
            if( File.Exists(discoveryScriptPath) && File.Exists(remediationScriptPath) ) {
                return ReturnType.SUCCESS;
            }
            return ReturnType.FAILURE;
        }

        /// <summary>
        /// For example, "X" becomes "RECIPE-X"; until this is called, GetRecipeType returns null.
        /// </summary>
        public void SetRecipeType(string recipeName) {
            recipeType = "RECIPE-" + recipeName;
        }
        public string GetRecipeType() {
            return recipeType;
        }

        /// <summary>
        /// With only a recipe name the result is recipe-timestamp, with only a baseline name it is
        /// baseline-timestamp, and with both it is baseline-recipe. With both empty the first
        /// branch runs, so the name starts with a bare hyphen. A null argument throws
        /// NullReferenceException on Equals.
        /// </summary>
        public void SetConfigurationItemName(string baselineName="", string recipeName="") { 
            if( baselineName.Equals("") ) {
                // The "o" format gives a time part such as 13:05:09.1234567, which the next line
                // turns into 13.05.09.1234567.
                string sCurrentDateTimeISO8601DateTimeFormat = sCurrentDateTime.ToString("o");
                // CI Names cannot contain a :
                sCurrentDateTimeISO8601DateTimeFormat = sCurrentDateTimeISO8601DateTimeFormat.Replace(":", ".");   
                configurationItemName = recipeName + "-" + sCurrentDateTimeISO8601DateTimeFormat;
            } else if( recipeName.Equals("") ) {
                string sCurrentDateTimeISO8601DateTimeFormat = sCurrentDateTime.ToString("o");
                // CI Names cannot contain a :
                sCurrentDateTimeISO8601DateTimeFormat = sCurrentDateTimeISO8601DateTimeFormat.Replace(":", ".");
                this.configurationItemName = baselineName + "-" + sCurrentDateTimeISO8601DateTimeFormat;
            } else {
                this.configurationItemName = baselineName + "-" + recipeName;
            }
        }
        public string GetConfigurationItemName() {
            return this.configurationItemName;
        }

        /// <summary>
        /// Null or empty content is ignored, keeping the earlier value, which starts as null.
        /// </summary>
        public void SetDiscoveryContent(string discoveryContent) {
            if (!string.IsNullOrEmpty(discoveryContent)) {
                sDiscoveryScriptContent = discoveryContent;
            }
        }
        public string GetDiscoveryContent() {
            return sDiscoveryScriptContent;
        }

        /// <summary>
        /// Follows the same rule as SetDiscoveryContent: null or empty input leaves the previous
        /// content in place.
        /// </summary>
        public void SetRemediationScriptContent(string remediationContent) {
            if (!string.IsNullOrEmpty(remediationContent)) {
                sRemediationScriptContent = remediationContent;
            }
        }
        public string GetRemediationScriptContent() {
            return sRemediationScriptContent;
        }

        public Dictionary<string, object> GetCIPluginDictionary() {
            return this.ciSettingsDictionary;
        }

        /// <summary>
        /// Returns FAILURE before touching any settings if a script path is missing, the generator
        /// fails to start, or the password key is absent. Calling it twice with the same property
        /// names throws ArgumentException from Dictionary.Add.
        /// </summary>
        public ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "") {
            ReturnType returnValue = this.ValidateScriptPath(DiscoveryScriptPath, RemediationScriptPath);
            if (returnValue == ReturnType.FAILURE) {
                return returnValue;
            }

            // Built once per instance and reused on later calls; any positive init result counts
            // as failure.
            if (psGenerator == null) {
                psGenerator = new PSGenerator(this);
                int psGeneratorInitReturnValue = psGenerator.InitializePSGenerator();
                if (psGeneratorInitReturnValue > 0 ) {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // This mutates the caller's dictionary, and the added value is null if SetRecipeType
            // was never called.
            if (!pluginPropertiesDictionary.ContainsKey("RecipeType")) {
                pluginPropertiesDictionary.Add("RecipeType", this.recipeType);
            }

            string biosPassword = "";
            if (pluginPropertiesDictionary.ContainsKey(this.PasswordAttribute)) {
                // The cast requires the password value to be a string at run time, otherwise it
                // throws InvalidCastException.
                biosPassword = (string)pluginPropertiesDictionary[this.PasswordAttribute];
            } else {
                log.Error("BIOS Password missing from plugin dictionary");
                return ReturnType.FAILURE;
            }

            // 'key' in 'siamProviderInfo' refers to Provider Name
            Dictionary<string, LANRAVANSiamXml> providerXMLObjectDictionary = new Dictionary<string, LANRAVANSiamXml>();


            /********************************** BEGIN: Create CI TLV Objects ***********************************/
            foreach (KeyValuePair<string, object> pluginPropertiesDictionaryEntry in pluginPropertiesDictionary) {
                string originalPropertyName = pluginPropertiesDictionaryEntry.Key;
                // The dynamic conversion needs every value to be a string at run time; any other
                // type throws RuntimeBinderException.
                string propertyValue = (dynamic)pluginPropertiesDictionaryEntry.Value;
                if ( !pluginPropertiesIgnoreList.ContainsKey(originalPropertyName) )
                {
                    // A null ProviderInfo fails the whole call as soon as a non-ignored property
                    // is reached.
                    if (this.ProviderInfo == null) {
                        log.Error("Unable to retrieve the provider information");
                        return ReturnType.FAILURE;
                    }

                    // Registers one LANRAVANSiamXml per distinct ProviderClassName value. The loop
                    // stops at that key, so later properties reuse the existing object.
                    foreach (KeyValuePair<string, String> providerInfoEntry in this.ProviderInfo) {
                        if (providerInfoEntry.Key.Equals("ProviderClassName")) {
                            if (providerXMLObjectDictionary.ContainsKey(providerInfoEntry.Value)) {
                                break;
                            }
                            providerXMLObjectDictionary.Add(providerInfoEntry.Value, new LANRAVANSiamXml()); 
                            break;
                        }
                    }

                    LANRAVANSiamXml providerXmlObjectToBuild;
                    // The indexer throws KeyNotFoundException when ProviderInfo lacks
                    // ProviderClassName, so that key is a precondition.
                    providerXMLObjectDictionary.TryGetValue(this.ProviderInfo["ProviderClassName"], out providerXmlObjectToBuild);

                    /******************** BEGIN: DISCOVERY SCRIPT CONTENT GENERATION *******************/
                    LANRAVANSiamXml intermediateSiamXmlObject = new LANRAVANSiamXml();
                    // The get XML names only the property; it drives discovery and is also passed
                    // to the remediation generator.
                    intermediateSiamXmlObject.CreateSiamGetXml(originalPropertyName);
                    string siamXmlForDiscoveryScript = this.FormatXMLString(intermediateSiamXmlObject.GetXMLString());

                    string discoveryScriptContent;
                    // RecipeType needs no provider query: discovery just prints the value, which
                    // then matches its own compliance rule.
                    if( originalPropertyName.Equals("RecipeType") ) {
                        discoveryScriptContent = string.Format("Write-Host \"{0}\"", (object)propertyValue);
                    } else {
                        discoveryScriptContent = psGenerator.GenerateDiscoveryScriptContent(siamXmlForDiscoveryScript, originalPropertyName, propertyValue);
                    }
                    /******************** End: DISCOVERY SCRIPT CONTENT GENERATION *******************/

                    /******************** BEGIN: REMEDIATION SCRIPT CONTENT GENERATION *******************/
                    string remediationScriptContent;
                    if (originalPropertyName.Equals("RecipeType")) {
                        // For RecipeType, remediation only prints 0 and exits with code 0.
                        remediationScriptContent = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)";
                    } else {
                        LANRAVANSiamXml intermediateSiamXmlObjectWithPassword = new LANRAVANSiamXml();
                        // Two put documents are built: one just for this property's remediation
                        // script, and the provider's shared object, which collects every property
                        // for GenerateCompleteXMLString.
                        intermediateSiamXmlObjectWithPassword.CreateSiamPutXmlWithPassword(originalPropertyName, (object)propertyValue, biosPassword);
                        providerXmlObjectToBuild.CreateSiamPutXmlWithPassword(originalPropertyName, (object)propertyValue, biosPassword);
                        string siamXMLWithPasswordForRemediationScript = this.FormatXMLString(intermediateSiamXmlObjectWithPassword.GetXMLString());

                        remediationScriptContent = psGenerator.GenerateRemediationScriptContent(siamXmlForDiscoveryScript, siamXMLWithPasswordForRemediationScript, originalPropertyName, propertyValue);
                    }
                    // A null script aborts with FAILURE, but settings already added for earlier
                    // properties stay in the dictionary.
                    if( discoveryScriptContent == null || remediationScriptContent == null) {
                        return ReturnType.FAILURE;
                    }
                    /******************** END: REMEDIATION SCRIPT CONTENTS GENERATION *******************/

                    ScriptCISetting ciSetting = new ScriptCISetting(originalPropertyName, CISettingType.SCRIPT, Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType.String, discoveryScriptContent, remediationScriptContent);
                    // The setting is compliant when the discovered value equals propertyValue.
                    CIComplianceRule ciPropertyCompliancyObject = new CIComplianceRule(originalPropertyName, ExpressionOperator.IsEquals, propertyValue);
                    CIProperty<ScriptCISetting> settingObject = new CIProperty<ScriptCISetting>(ciSetting, ciPropertyCompliancyObject);
                    ciSettingsDictionary.Add(originalPropertyName, settingObject);
                    /***************** End: Create CI Instance **********/
                }
            }

            // Runs only after every property has been added to its provider's put document.
            this.GenerateCompleteXMLString(providerXMLObjectDictionary);

            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Adds one formatted string per provider. A provider name that is already present throws
        /// ArgumentException, so a second call with the same providers fails.
        /// </summary>
        public void GenerateCompleteXMLString(Dictionary<string, LANRAVANSiamXml> providerXMLObjectDictionary) {
            if (providerCompleteXMLStringDictionary == null) {
                providerCompleteXMLStringDictionary = new Dictionary<string, string>();
            }
            foreach (KeyValuePair<string, LANRAVANSiamXml> entry in providerXMLObjectDictionary) {
                string providerName = entry.Key;
                dynamic providerXMLObj = entry.Value;
                string EnhancedXMLString = this.FormatXMLString(providerXMLObj.GetXMLString());
                providerCompleteXMLStringDictionary.Add(providerName, EnhancedXMLString);
            }
        }

        /// <summary>
        /// Parses the XML, writes it indented as UTF-16 into memory, reads the text back, and turns
        /// every double quote, including attribute quotes, into a single quote. Any exception, such
        /// as malformed XML, returns the input unchanged with its double quotes kept.
        /// </summary>
        public string FormatXMLString(string xmlString) {
            MemoryStream ms = new MemoryStream();
            XmlTextWriter tx = new XmlTextWriter(ms, Encoding.Unicode);
            XmlDocument doc = new XmlDocument();
            try {
                doc.LoadXml(xmlString);
                tx.Formatting = Formatting.Indented;
                doc.WriteContentTo(tx);
                tx.Flush();
                ms.Flush();
                // Without rewinding, the reader would start at the end of the stream and return an
                // empty string.
                ms.Position = 0;
                return new StreamReader(ms).ReadToEnd().Replace("\"", "\'");
            } catch( Exception) {
                return xmlString;
            }
        }
    }
}
