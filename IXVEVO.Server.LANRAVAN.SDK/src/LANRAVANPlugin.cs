/*
 * Serves as the abstract base for feature plugins, which turn a user-supplied property dictionary
 * into configuration item settings, script compliance rules and indented rule XML. Static tables
 * map FeatureType values to display names and back, and GetPluginName, GetPolicyName or
 * GetPluginType build them on first use. Each instance holds working caches.
 * ciPropertiesDictionary is filled by the subclass's InitializeCISettingsDictionary,
 * AddDataToCIPropertiesDictionary or AddUnmanageProperties, and GenerateCompleteXMLString fills
 * providerCompleteXMLStringDictionary through FormatXMLString. Unmanage handling is delegated to
 * LANRAVANPluginUnmanage, which either contributes extra CI properties to this plugin or strips
 * its keys from the input. SetPluginName builds names from sCurrentDateTime, which is captured
 * once in the constructor.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.AdminConsole;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using MOF = Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
using DataType = Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions.DataType;
using Microsoft.ConfigurationManagement.ManagementProvider;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.Common;
using System.Linq;
using System.Xml.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Reflection;
using Microsoft.CSharp;
using IXVEVO.Server.LANRAVAN.SDK.Plugins;

namespace IXVEVO.Server.LANRAVAN.SDK 
{
    /// <summary>
    /// Subclasses must implement InitializeCISettingsDictionary and FillProviderInfo; everything
    /// else here is shared helper logic that they may override where it is virtual.
    /// </summary>
    public abstract class LANRAVANPlugin
    {
        /// <summary>
        /// Static, so one logger is shared by every plugin instance, and each constructor call
        /// reassigns it from LogService.GetInstance().
        /// </summary>
        protected static ILogger log = null;
        public FeatureType featureType;

        /// <summary>
        /// single source of truth for all the feature names. All other feature names derive off this list.
        /// </summary>
        public static Dictionary<FeatureType, string> featureTypeNameDictionary = null;
        /// <summary>
        /// Reverse of featureTypeNameDictionary, built by its own initializer with the same pairs;
        /// a name added to one initializer and not the other makes GetPluginName and GetPluginType
        /// disagree.
        /// </summary>
        public static Dictionary<string, FeatureType> featureNameTypeDictionary = null;

        /// <summary>
        /// Fixed at construction, so repeated SetPluginName calls on one instance produce the same
        /// timestamp suffix.
        /// </summary>
        public DateTime sCurrentDateTime;
        public string sTemplateResourceNameDiscoveryScript;
        public string sTemplateResourceNameRemediationScript;
        public string sBaselineName;
        public string sPluginPrefixName;
        public string sPluginName;
        public string sPluginDescription;
        public string sProgressMessageSubString;
        public string sPasswordAttributeName;
        public PSGenerator psGenerator = null;
        public MIKSCCM m_MIKSCCM = null;
        /// <summary>
        /// this cache has the { "propertyName"->"providerCIName"} map.
        /// </summary>
        public Dictionary<string, ProviderInfo> propertyProviderMapperDictionary = null;
        /// <summary>
        /// this cache has the { "propertyName"->"propertyType"} map.
        /// </summary>
        public Dictionary<string, string> propertyTypeMapperDictionary = null;

        /// <summary>
        /// Providers maintain a record of the provider-specific information that they help
        /// create/import. There are two forms in which the provider info is collected, and determined by
        /// type of package producer (forced ones and addon ones). For the forced ones, there is a list where 
        /// the package producer collects the prviders one by one in the form {"provderCIName"->providerInfo}.
        /// For addon, the list is flat, so the providers collect their info in all.
        /// </summary>
        protected Dictionary<string, ProviderInfo> providerInfoDictionary = null;
        /// <summary>
        /// The PackageCompileEngine later uses this cache to compile out all the configuration item sXmlWrappers
        /// into the ci_rule.xml. {"ciName" -> "compiledXMLString"}. Each provider compiles it's own rules XML in manageable
        /// chunk size and stores all of it in this dictionary for units call to GetProviderInfo in PackageProducers.
        /// </summary>
        public Dictionary<string, string> providerCompleteXMLStringDictionary = null;
        /// <summary>
        /// Keyed by CI name; entries are added with Add, so a second entry under the same CI name
        /// throws ArgumentException.
        /// </summary>
        public Dictionary<string, object> ciPropertiesDictionary;
        /// <summary>
        /// Only key presence matters; the int values are markers and the constructor seeds the two
        /// password-related keys.
        /// </summary>
        public Dictionary<string, int> pluginPropertiesIgnoreList;
        //the save to Packageproducer, or publish to environment, methods iterate through this and add all the add-on provider properties to their respective list.
        public Dictionary<string, int> addOnPluginPropertiesStoreList;
        public string sDiscoveryXMLTemplate;
        public string sRemediationXMLTemplate;

        /// <summary>
        /// propertyProviderMapperDictionary and propertyTypeMapperDictionary are left null here;
        /// GetProviderSpecificProperties treats a null mapper as "pass every property through".
        /// </summary>
        public LANRAVANPlugin()
        {
            log = LogService.GetInstance();
            sCurrentDateTime = DateTime.Now;
            this.ciPropertiesDictionary = new Dictionary<string, Object>();
            pluginPropertiesIgnoreList = new Dictionary<string, int>();
            pluginPropertiesIgnoreList.Add("withPassword", 1);
            pluginPropertiesIgnoreList.Add("withPasswordPlainText", 1);
            addOnPluginPropertiesStoreList = new Dictionary<string, int>();
            providerInfoDictionary = new Dictionary<string, ProviderInfo>();
            providerCompleteXMLStringDictionary = new Dictionary<string, string>();
        }

        /// <summary>
        /// Chains to the default constructor first, so all caches exist before the SCCM handle and
        /// baseline name are stored.
        /// </summary>
        public LANRAVANPlugin(MIKSCCM lanravanSCCM, String sBaselineName) :this()
        {
            this.m_MIKSCCM = lanravanSCCM;
            this.sBaselineName = sBaselineName;
        }

        /// <summary>
        /// Used to retrieve plugin specific information from the plugin that has been
        /// provided by the user. Populates the ciPropertiesDictionary with all the information
        /// that a Provider might need to generate a CI setting.
        /// </summary>
        public abstract ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID="", string policyVersion="");
        public abstract void FillProviderInfo();

        //Does the dictionary initialization logic. Should be called once, and all callers 
        //after the first should use the initialized data structures to find the right mappings.
        private static void InitializeFeatureTypeNameDictionary()
        {
            // A fresh dictionary is created on each call, so re-running the initializer replaces
            // the table rather than hitting duplicate-key exceptions from Add.
            featureTypeNameDictionary = new Dictionary<FeatureType, string>();
            featureTypeNameDictionary.Add(FeatureType.SURE_START_POLICY, "Sure Start");
            featureTypeNameDictionary.Add(FeatureType.DEVICE_GUARD_POLICY, "Device Guard");
            featureTypeNameDictionary.Add(FeatureType.POWER_MGMT_POLICY, "Power Management");
            featureTypeNameDictionary.Add(FeatureType.CLIENT_SECURITY_POLICY, "Client Security");
            featureTypeNameDictionary.Add(FeatureType.DEVICE_ACCESS_MANAGER_POLICY, "Device Access Manager");
            featureTypeNameDictionary.Add(FeatureType.TPM_FIRMWARE_UPDATE_POLICY, "Trusted Platform Module");
            featureTypeNameDictionary.Add(FeatureType.WORK_WISE_POLICY, "Work Wise");
            featureTypeNameDictionary.Add(FeatureType.BCU_POLICY, "BIOS Configuration");
            featureTypeNameDictionary.Add(FeatureType.BIOS_PASSWORD_POLICY, "BIOS Password");
            featureTypeNameDictionary.Add(FeatureType.SURE_VIEW_POLICY, "Sure View");
            featureTypeNameDictionary.Add(FeatureType.VELOCITY_POLICY, "Velocity");
            featureTypeNameDictionary.Add(FeatureType.CONFERENCING_KEYBOARD_POLICY, "Collaboration Keyboard");
            featureTypeNameDictionary.Add(FeatureType.AUDIO_POLICY, "Audio");
            featureTypeNameDictionary.Add(FeatureType.P21_PROVISION_POLICY, "Security Provisioning");
            featureTypeNameDictionary.Add(FeatureType.HEP_POLICY, "IXVEVO Sure Run");
            featureTypeNameDictionary.Add(FeatureType.PLATFORM_RECOVERY_POLICY, "IXVEVO Sure Recover");
            featureTypeNameDictionary.Add(FeatureType.PHONE_WISE_POLICY, "PhoneWise");
            featureTypeNameDictionary.Add(FeatureType.SURE_CLICK_POLICY, "Sure Click");
        }

        private static void InitializeFeatureNameTypeDictionary()
        {
            featureNameTypeDictionary = new Dictionary<string, FeatureType>();
            featureNameTypeDictionary.Add("Sure Start", FeatureType.SURE_START_POLICY);
            featureNameTypeDictionary.Add("Device Guard", FeatureType.DEVICE_GUARD_POLICY);
            featureNameTypeDictionary.Add("Power Management", FeatureType.POWER_MGMT_POLICY);
            featureNameTypeDictionary.Add("Client Security", FeatureType.CLIENT_SECURITY_POLICY);
            featureNameTypeDictionary.Add("Device Access Manager", FeatureType.DEVICE_ACCESS_MANAGER_POLICY);
            featureNameTypeDictionary.Add("Trusted Platform Module", FeatureType.TPM_FIRMWARE_UPDATE_POLICY);
            featureNameTypeDictionary.Add("Work Wise", FeatureType.WORK_WISE_POLICY);
            featureNameTypeDictionary.Add("BIOS Configuration", FeatureType.BCU_POLICY);
            featureNameTypeDictionary.Add("BIOS Password", FeatureType.BIOS_PASSWORD_POLICY);
            featureNameTypeDictionary.Add("Sure View", FeatureType.SURE_VIEW_POLICY);
            featureNameTypeDictionary.Add("Velocity", FeatureType.VELOCITY_POLICY);
            featureNameTypeDictionary.Add("Collaboration Keyboard", FeatureType.CONFERENCING_KEYBOARD_POLICY);
            featureNameTypeDictionary.Add("Audio", FeatureType.AUDIO_POLICY);
            featureNameTypeDictionary.Add("Security Provisioning", FeatureType.P21_PROVISION_POLICY);
            featureNameTypeDictionary.Add("IXVEVO Sure Run", FeatureType.HEP_POLICY);
            featureNameTypeDictionary.Add("IXVEVO Sure Recover", FeatureType.PLATFORM_RECOVERY_POLICY);
            featureNameTypeDictionary.Add("PhoneWise", FeatureType.PHONE_WISE_POLICY);
            featureNameTypeDictionary.Add("Sure Click", FeatureType.SURE_CLICK_POLICY);
        }

        /// <summary>
        /// Returns an empty string, not null, for a FeatureType missing from the table.
        /// </summary>
        public static string GetPluginName(FeatureType featureType)
        {
            if (featureTypeNameDictionary == null)
            {
                InitializeFeatureTypeNameDictionary();
            }
            string retString = null;
            if (!featureTypeNameDictionary.TryGetValue(featureType, out retString))
            {
                return "";
            }
            return retString;
        }

        /// <summary>
        /// The sBaselineName parameter shadows the field of the same name and the field is not
        /// updated; a null baseline throws at Equals. With baseline "Fleet" and SURE_START_POLICY
        /// the name is "Fleet - Sure Start"; with an empty baseline it becomes "Sure Start-" plus
        /// the round-trip timestamp.
        /// </summary>
        public void SetPluginName(FeatureType featureType, string sBaselineName)
        {
            string  sPluginTypeName = LANRAVANPlugin.GetPolicyName(featureType, sBaselineName);
            if (sBaselineName.Equals(""))
            {
                //Assumption: Since the user does not want to create a Baseline, in all probability he does not want to 
                //create the parent folder for the plugins.
                string sCurrentDate = sCurrentDateTime.ToString("o");
                // The "o" format puts colons in the time part, and each one is swapped for a
                // period in the name.
                sCurrentDate = sCurrentDate.Replace(':', '.');
                sPluginName = sPluginTypeName + "-" + sCurrentDate;
            }
            else
            {
                sPluginName = sPluginTypeName;
                // Only the baseline branch logs the resulting name.
                log.Info(string.Format("Configuration Item Name = {0}", sPluginName), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Lookup uses the default case-sensitive string comparer, so "sure start" is not found and
        /// yields INVALID_POLICY.
        /// </summary>
        public static FeatureType GetPluginType(string featureTypeString)
        {
            if (featureNameTypeDictionary == null)
            {
                InitializeFeatureNameTypeDictionary();
            }
            FeatureType retType;
            if (!featureNameTypeDictionary.TryGetValue(featureTypeString, out retType))
            {
                retType = FeatureType.INVALID_POLICY;
            }
            return retType;
        }

        /// <summary>
        /// Example: DEVICE_GUARD_POLICY with baseline "Lab" gives "Lab - Device Guard", and with ""
        /// gives "Device Guard". An unknown type returns "" before the baseline is examined, so a
        /// null baseline only throws for known types.
        /// </summary>
        public static string GetPolicyName(FeatureType featureType, string baselineName)
        {
            if (featureTypeNameDictionary == null)
            {
                InitializeFeatureTypeNameDictionary();
            }

            string featureNameString;
            if (!featureTypeNameDictionary.TryGetValue(featureType, out featureNameString))
            {
                return "";
            }
            if (baselineName.Equals(""))
            {
                return featureNameString;
            }
            return baselineName + " - " + featureNameString;
        }

        /// <summary>
        /// Returns the live instance dictionary, not a copy, so changes a caller makes are seen by
        /// this plugin.
        /// </summary>
        public virtual Dictionary<string, ProviderInfo> GetProviderInfo()
        {
            return this.providerInfoDictionary;
        }

        /// <summary>
        /// Each entry becomes a script setting plus an equality rule against propertyValue, stored
        /// under the CI name. On the first entry lacking discovery or remediation content it
        /// returns FAILURE_DEFAULT, and entries already added stay in ciPropertiesDictionary.
        /// </summary>
        public ReturnType AddDataToCIPropertiesDictionary(Dictionary<string, PluginComplianceData> pluginComplianceDictionary)
        {
            foreach (KeyValuePair<string, PluginComplianceData> ciDataPair in pluginComplianceDictionary)
            {
                string sCIName = ciDataPair.Key;
                PluginComplianceData pluginComplianceData = ciDataPair.Value;
                if (pluginComplianceData.discoveryContent == null || pluginComplianceData.remediationContent == null)
                {
                    return ReturnType.FAILURE_DEFAULT;
                }

                // The setting is typed as a string result, so the compliance rule compares the
                // script output with propertyValue as a string.
                ScriptCISetting bcuCiSetting = new ScriptCISetting(sCIName, CISettingType.SCRIPT, DataType.String, pluginComplianceData.discoveryContent, pluginComplianceData.remediationContent);

                CIComplianceRule complianceRule = new CIComplianceRule(sCIName, ExpressionOperator.IsEquals, pluginComplianceData.propertyValue);
                CIProperty<ScriptCISetting> cp = new CIProperty<ScriptCISetting>(bcuCiSetting, complianceRule);
                ciPropertiesDictionary.Add(sCIName, cp);
            }
            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// Does nothing unless the input has an "Unmanage" key. Only that one entry is handed to
        /// LANRAVANPluginUnmanage, along with the plugin passed in, and the resulting CI properties
        /// are merged here with Add, so a CI name already present throws.
        /// </summary>
        public virtual void AddUnmanageProperties(Dictionary<string, object> pluginPropertiesDictionary, LANRAVANPlugin lanravanPlugin)
        {
            Dictionary<string, Object> unmanagePropertiesDictionary = new Dictionary<string, object>();
            if (pluginPropertiesDictionary.ContainsKey("Unmanage"))
            {
                unmanagePropertiesDictionary.Add("Unmanage", pluginPropertiesDictionary["Unmanage"]);
            }
            else
            {
                return;
            }

            // Uses featureType and sPluginName, so SetPluginName and featureType should be set
            // before this runs.
            LANRAVANPluginUnmanage lanravanPluginUnmanage = new LANRAVANPluginUnmanage(this.m_MIKSCCM, featureType, sPluginName);
            lanravanPluginUnmanage.InitializeCISettingsDictionary(unmanagePropertiesDictionary, lanravanPlugin);

            foreach (KeyValuePair<string, Object> pair in lanravanPluginUnmanage.ciPropertiesDictionary)
            {
                this.ciPropertiesDictionary.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The dictionary is passed by ref to a local parameter. Removals made on it reach the
        /// caller's dictionary, but if the callee replaced the reference, the new one would stay
        /// inside this method.
        /// </summary>
        public void RemoveUnmanageProperties(Dictionary<string, object> pluginPropertiesDictionary)
        {
            LANRAVANPluginUnmanage lanravanPluginUnmanage = new LANRAVANPluginUnmanage(this.m_MIKSCCM, featureType, sPluginName);
            lanravanPluginUnmanage.RemoveUnmanagePropertiesInPluginDictionary(ref pluginPropertiesDictionary);
        }

        /// <summary>
        /// Returns true only when the "Unmanage" value, either a plain string or a BCUData's
        /// propertyValue, is exactly "True" (case-sensitive). The type is matched by simple name
        /// through dynamic access, and any other value type counts as managed.
        /// </summary>
        protected bool IsPluginUnmanaged(Dictionary<string, object> pluginPropertiesDictionary)
        {
            if (pluginPropertiesDictionary.ContainsKey("Unmanage"))
            {
                dynamic unmanageObj = pluginPropertiesDictionary["Unmanage"];
                string sUnmanageValue = "False";
                System.Type type = unmanageObj.GetType();
                if (type.Name.Equals("BCUData"))
                {
                    sUnmanageValue = (string)unmanageObj.propertyValue;
                }
                else if (type.Name.Equals("String"))
                {
                    sUnmanageValue = (string)unmanageObj;
                }

                if (sUnmanageValue.Equals("True"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each provider CI name maps to the indented XML produced from its object's GetXMLString.
        /// Because Add is used, calling this twice with the same CI names throws on the second
        /// call.
        /// </summary>
        public virtual void GenerateCompleteXMLString(Dictionary<string, LANRAVANSiamXml> providerXMLObjectDictionary)
        {
            if (this.providerCompleteXMLStringDictionary == null)
            {
                this.providerCompleteXMLStringDictionary = new Dictionary<string, string>();
            }

            foreach (KeyValuePair<string, LANRAVANSiamXml> ciProperty in providerXMLObjectDictionary)
            {
                string sProviderCIName = ciProperty.Key;
                // Held as dynamic, so GetXMLString is bound at run time against the object's
                // actual type.
                dynamic xmlObject = ciProperty.Value;

                string sCompleteXml = FormatXMLString(xmlObject.GetXMLString());
                providerCompleteXMLStringDictionary.Add(sProviderCIName, sCompleteXml);
            }

        }

        /// <summary>
        /// Any non-success result is logged and turned into an empty string, so callers cannot tell
        /// a failed retrieval from an empty password.
        /// </summary>
        protected string RetrieveBiosPassword()
        {
            string biosPassword = "";
            MIKBIOSPassword lanravanBiosPassword = new MIKBIOSPassword(this.m_MIKSCCM);
            LANRAVANResult miRes = lanravanBiosPassword.RetrieveBiosPassword(ref biosPassword);
            if (miRes != LANRAVANResult.SUCCESS)
            {
                log.Info(string.Format("RetrieveBiosPassword retValue = {0}", miRes.ToString()), MethodBase.GetCurrentMethod().Name);
                biosPassword = "";
            }
            return biosPassword;
        }

        /// <summary>
        /// When removeNonPluginProperties is true, keys listed in addOnPluginPropertiesStoreList
        /// are removed in place from the caller's dictionary, and then the unmanage keys are
        /// stripped. It currently always reports SUCCESS.
        /// </summary>
        public virtual ReturnType PackagePluginProperties(Dictionary<string, object> pluginPropertiesDictionary, bool removeNonPluginProperties = true)
        {
            // Keys are copied first because removing from a Dictionary while enumerating its Keys
            // throws InvalidOperationException.
            List<string> keyList = new List<string>(pluginPropertiesDictionary.Keys);
            foreach (string key in keyList)
            {
                if (addOnPluginPropertiesStoreList.ContainsKey(key))
                {
                    if (removeNonPluginProperties)
                    {
                        pluginPropertiesDictionary.Remove(key);
                    }
                }
            }
            RemoveUnmanageProperties(pluginPropertiesDictionary);
            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// With no mapper it returns the caller's own dictionary instance. Otherwise it builds a
        /// new one holding only the properties mapped to a provider with the same class name as
        /// providerInfo. Mapped names absent from the input are skipped.
        /// </summary>
        public Dictionary<string, Object> GetProviderSpecificProperties(ProviderInfo providerInfo, Dictionary<string, object> pluginPropertiesDictionary)
        {
            if (this.propertyProviderMapperDictionary == null)
            {
                return pluginPropertiesDictionary;
            }
            //create a new hashtable that has only the properties(from plugin Dictionary) that the provider has advertised.
            Dictionary<string, Object> retDictionary = new Dictionary<string, Object>();
            foreach (KeyValuePair<string, ProviderInfo> pair in this.propertyProviderMapperDictionary)
            {
                string sPluginPropertyName = pair.Key;
                ProviderInfo providerSupportData = pair.Value;

                // Providers are matched by sProviderClassName alone, so two ProviderInfo objects
                // with the same class name receive the same properties.
                if (providerInfo.sProviderClassName.Equals(providerSupportData.sProviderClassName))
                {
                    if (pluginPropertiesDictionary.ContainsKey(sPluginPropertyName))
                    {
                        Object value;
                        pluginPropertiesDictionary.TryGetValue(sPluginPropertyName, out value);
                        retDictionary.Add(sPluginPropertyName, value);
                    }
                }
            }
            return retDictionary;
        }

        /// <summary>
        /// Re-serialises the XML with indentation and turns every double quote into a single quote,
        /// for example &lt;a b="1"/&gt; becomes &lt;a b='1' /&gt;. If parsing fails, the input is
        /// returned unchanged.
        /// </summary>
        protected string FormatXMLString(string xmlString)
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.Unicode);
            XmlDocument xmlDocument = new XmlDocument();
            // With a null resolver, loading does not fetch external DTDs or entities.
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.LoadXml(xmlString);
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlDocument.WriteContentTo(xmlTextWriter);
                xmlTextWriter.Flush();
                memoryStream.Flush();
                // Rewinding is required; without it ReadToEnd starts at the end of the written
                // data and returns an empty string.
                memoryStream.Position = 0;
                StreamReader sReader = new StreamReader(memoryStream);
                // The replacement also affects double quotes inside text content, not just
                // attribute delimiters.
                return sReader.ReadToEnd().Replace("\"", "'");
            }
            catch (Exception)
            {
                return xmlString;
            }
        }
    }
}
