/*
 * Turns client security policy properties into configuration item settings, each with an equality
 * compliance rule. The constructor registers three instrumented classes that share one repository
 * namespace. It then maps each property name to its class and to the CIM type used when writing
 * it. InitializeCISettingsDictionary walks the incoming properties, drops ignored or unmapped
 * names, and builds discovery and remediation scripts from SIAM XML GET, PUT and exec calls. In
 * unmanaged mode the scripts only echo values, and the PUTs are gathered per class for one
 * combined XML. The IA property is first compiled and signed by GenerateIAProperties, which needs
 * the m_MIKSCCM connection passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;

using IXVEVO.Server.LANRAVAN.Common;
using System.Management;

namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
{
    /// <summary>
    /// Plugin for the CLIENT_SECURITY_POLICY feature; only the parameterized constructor fills the
    /// mapper and type dictionaries that InitializeCISettingsDictionary reads.
    /// </summary>
    class ClientSecurityPlugin : LANRAVANPlugin
    {

        /// <summary>
        /// Default Constructor, to initialize provider info
        /// </summary>
        public ClientSecurityPlugin()
        {
            // Only the provider table is filled here; the property mapper and type dictionaries
            // are not created by this constructor.
            FillProviderInfo();
        }

        /// <summary>
        /// Constructor for Client Security Plugin.. Fill the Property Provider mapper dictionary
        /// </summary>
        /// <param name="lanravanSCCM"></param>
        /// <param name="sBaselineName"></param>
        public ClientSecurityPlugin(MIKSCCM lanravanSCCM, string sBaselineName = "") : base(lanravanSCCM, sBaselineName)
        {
            // featureType must be set before SetPluginName, which receives it to build the plugin
            // name.
            featureType = FeatureType.CLIENT_SECURITY_POLICY;

            // An empty sBaselineName is passed through unchanged.
            SetPluginName(featureType, sBaselineName);

            sPluginDescription = "LANRAVAN Client Security Policy";
            sProgressMessageSubString = "Client Security Policy";
            // Template names are built from the base plugin type's namespace, so the embedded .ps1
            // resources must sit under that namespace's Scripts.Templates folder.
            sTemplateResourceNameDiscoveryScript = string.Format("{0}.Scripts.Templates.ClientSecurity-Discovery.ps1", typeof(LANRAVANPlugin).Namespace);
            sTemplateResourceNameRemediationScript = string.Format("{0}.Scripts.Templates.ClientSecurity-Remediation.ps1", typeof(LANRAVANPlugin).Namespace);

            // Intialize Provider Info 
            // Create a list of Provider Info and supported properties along with the MOF file in a dictionary
            FillProviderInfo();

            // Intialize Property Provider Mapper Info 
            // Create a dictionary for property provider mapping
            propertyProviderMapperDictionary = new Dictionary<string, ProviderInfo>();
            // Runs after FillProviderInfo so it can reuse the ProviderInfo objects already
            // registered instead of creating new ones.
            FillPropertyProviderMapperDictionary();

            propertyTypeMapperDictionary = new Dictionary<string, string>();
            // These types tell CreateSiamPutXml how to encode each value; names missing from this
            // map get the fallback types chosen in InitializeCISettingsDictionary.
            FillPropertyTypeMapperDictionary();

            // Records FeatureType in the add-on store list with the value 1.
            addOnPluginPropertiesStoreList.Add("FeatureType", 1);
        }

        /// <summary>
        /// CM_AuthenticationPolicies stores client security policies
        /// CM_IntelAuthenticatePolicies stores the base64 data for Intel Authenticate.
        /// CM_policies stores all Logon and Runtime Gestures list
        /// All providers are stored in the same repository namespace.
        /// </summary>
        public override void FillProviderInfo()
        {
            // Dictionary.Add throws on a key that already exists, and the catch below then logs it
            // and stops, so later entries are skipped while earlier ones stay.
            try
            {
                // Each entry uses the same namespace and the "exec" setting, so the three classes
                // differ only by class name.
                providerInfoDictionary.Add("CM_AuthenticationPolicies", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "CM_AuthenticationPolicies", "exec"));
                providerInfoDictionary.Add("CM_Policies", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "CM_Policies", "exec"));
                providerInfoDictionary.Add("CM_IntelAuthenticatePolicies", new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "CM_IntelAuthenticatePolicies", "exec"));
            } //try-catch
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so construction goes on;
                // FillPropertyProviderMapperDictionary then adds any class that is still missing.
                log.Error("Exception occurred", ex);
            }
        }


        /// <summary>
        /// Fill the attribute name to InstrumentedClass mapper.
        /// This dictionary is created to know which attribute belongs to which InstrumentedClass
        /// Whenever a cutom property is being added to a baseline, this dictionary is used to identify
        /// the instrumented class for the property
        /// </summary>
        private void FillPropertyProviderMapperDictionary()
        {
            // Each TryGetValue block reuses the registered ProviderInfo, or creates and registers
            // it when FillProviderInfo did not add it, so every mapped property points to an
            // object also held in providerInfoDictionary.
            ProviderInfo providerInfoClientSecurity;
            if (!providerInfoDictionary.TryGetValue("CM_AuthenticationPolicies", out providerInfoClientSecurity))
            {
                providerInfoClientSecurity = new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "CM_AuthenticationPolicies", "exec");
                providerInfoDictionary.Add("CM_AuthenticationPolicies", providerInfoClientSecurity);
            }
            // FeatureType and Unmanage are mapped like real settings so they pass the mapper check
            // in InitializeCISettingsDictionary; there they are only echoed by the script.
            propertyProviderMapperDictionary.Add("FeatureType", providerInfoClientSecurity);
            propertyProviderMapperDictionary.Add("Unmanage", providerInfoClientSecurity);

            propertyProviderMapperDictionary.Add("UseLogonPolicy", providerInfoClientSecurity);
            propertyProviderMapperDictionary.Add("UseLogonPolicyInVPN", providerInfoClientSecurity);
            propertyProviderMapperDictionary.Add("ForceFingerPrintEnrolled", providerInfoClientSecurity);

            propertyProviderMapperDictionary.Add("LogonPolicyAdmin", providerInfoClientSecurity);
            propertyProviderMapperDictionary.Add("LogonPolicyUser", providerInfoClientSecurity);

            propertyProviderMapperDictionary.Add("RuntimePolicyAdmin", providerInfoClientSecurity);
            propertyProviderMapperDictionary.Add("RuntimePolicyUser", providerInfoClientSecurity);

            propertyProviderMapperDictionary.Add("VPNPolicyAdmin", providerInfoClientSecurity);
            propertyProviderMapperDictionary.Add("VPNPolicyUser", providerInfoClientSecurity);

            ProviderInfo providerInfoGestures;
            if (!providerInfoDictionary.TryGetValue("CM_Policies", out providerInfoGestures))
            {
                providerInfoGestures = new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "CM_Policies", "exec");
                providerInfoDictionary.Add("CM_Policies", providerInfoGestures);
            }
            // Gesture and authenticator settings all go to CM_Policies, and each has a CIM type
            // entry in FillPropertyTypeMapperDictionary.
            propertyProviderMapperDictionary.Add("MFAWindowsLogonEnabled", providerInfoGestures);
            propertyProviderMapperDictionary.Add("MFAOneStepLogonEnabled", providerInfoGestures);
            propertyProviderMapperDictionary.Add("MFAPreBootLogonEnabled", providerInfoGestures);
            propertyProviderMapperDictionary.Add("PasswordManagerDisabled", providerInfoGestures);
            propertyProviderMapperDictionary.Add("SpareKeyEnabled", providerInfoGestures);
            propertyProviderMapperDictionary.Add("FingerprintsMinFingers", providerInfoGestures);
            propertyProviderMapperDictionary.Add("FingerprintsMaxFingers", providerInfoGestures);
            propertyProviderMapperDictionary.Add("FingerprintsFalseAcceptRate", providerInfoGestures);
            propertyProviderMapperDictionary.Add("SmartcardLockUponRemoval", providerInfoGestures);
            propertyProviderMapperDictionary.Add("PinMinLength", providerInfoGestures);
            propertyProviderMapperDictionary.Add("PinMaxLength", providerInfoGestures);

            ProviderInfo providerInfoIAPolicy;
            if (!providerInfoDictionary.TryGetValue("CM_IntelAuthenticatePolicies", out providerInfoIAPolicy))
            {
                providerInfoIAPolicy = new ProviderInfo("root\\IXVEVO\\InstrumentedServices\\v1", "CM_IntelAuthenticatePolicies", "exec");
                providerInfoDictionary.Add("CM_IntelAuthenticatePolicies", providerInfoIAPolicy);
            }
            // Only "IA" is mapped to CM_IntelAuthenticatePolicies; IAPK, IATP and IA_RAW are never
            // taken from the input and are produced from the signed IA data instead.
            propertyProviderMapperDictionary.Add("IA", providerInfoIAPolicy); 
        }

        /// <summary>
        /// Map of property names to their corresponding types.
        /// This dictionary is used when PUT'ing properties into CIMOM, so that 
        /// the proper input type can be used. 
        /// </summary>
        private void FillPropertyTypeMapperDictionary()
        {
            // Policy lists are written as UInt64 arrays, so their values must convert to that
            // array type when the PUT XML is built.
            propertyTypeMapperDictionary.Add("LogonPolicyAdmin", "UInt64[]");
            propertyTypeMapperDictionary.Add("LogonPolicyUser", "UInt64[]");

            propertyTypeMapperDictionary.Add("RuntimePolicyAdmin", "UInt64[]");
            propertyTypeMapperDictionary.Add("RuntimePolicyUser", "UInt64[]");

            propertyTypeMapperDictionary.Add("VPNPolicyAdmin", "UInt64[]");
            propertyTypeMapperDictionary.Add("VPNPolicyUser", "UInt64[]");

            propertyTypeMapperDictionary.Add("MFAWindowsLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("MFAOneStepLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("MFAPreBootLogonEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("PasswordManagerDisabled", "Boolean");
            propertyTypeMapperDictionary.Add("SpareKeyEnabled", "Boolean");
            propertyTypeMapperDictionary.Add("FingerprintsMinFingers", "UInt32");
            propertyTypeMapperDictionary.Add("FingerprintsMaxFingers", "UInt32");
            propertyTypeMapperDictionary.Add("FingerprintsFalseAcceptRate", "UInt32");
            propertyTypeMapperDictionary.Add("SmartcardLockUponRemoval", "Boolean");
            propertyTypeMapperDictionary.Add("PinMinLength", "UInt32");
            propertyTypeMapperDictionary.Add("PinMaxLength", "UInt32");

            // The three IA entries are all strings because the signed policy and public key are
            // base64 text and the thumbprint is the certificate's thumbprint string; IA_RAW has no
            // entry and falls back to "String".
            propertyTypeMapperDictionary.Add("IA", "String");
            propertyTypeMapperDictionary.Add("IAPK", "String");
            propertyTypeMapperDictionary.Add("IATP", "String");
        }

        /// <summary>
        /// Generate CI Settings and CI Rules for the client security properties.
        /// 
        /// Every property is sent to CIMOM via the proper SIAM-XML that uses the
        /// instrumented class mapped to the property.
        /// 
        /// FeatureType, UseLogonPolicy, UseLogonPolicyInVPN, VPNPolicyAdmin, VPNPolicyUser,
        /// ForceFingerPrintEnrolled and Unmanage are only written out by the script.
        /// 
        /// </summary>
        /// <param name="pluginPropertiesDictionary"></param>
        /// <returns></returns>
        public override IXVEVO.Server.LANRAVAN.Common.ReturnType InitializeCISettingsDictionary(Dictionary<string, object> pluginPropertiesDictionary, string policyGUID = "", string policyVersion = "")
        {
            // The generator is created lazily on the first call and kept for later calls; any
            // positive return from InitializeCISettingsDictionary's setup step counts as failure.
            if (psGenerator == null)
            {
                psGenerator = new PSGenerator(this);
                int iRetVal = psGenerator.InitializePSGenerator();
                if (iRetVal > 0)
                {
                    log.Error("Unable to Initialize PS Generator");
                    return ReturnType.FAILURE;
                }
            }

            // Adding FeatureType happens before the foreach, because changing the dictionary while
            // it is being enumerated would throw.
            if (pluginPropertiesDictionary.ContainsKey("FeatureType") == false)
            {
                pluginPropertiesDictionary.Add("FeatureType", LANRAVANPlugin.GetPluginName(featureType));
            } //if-else-if

            // The mode chooses which exec call each remediation XML carries and whether PUTs are
            // collected for the combined unmanage XML.
            var unmanageMode = IsPluginUnmanaged(pluginPropertiesDictionary);
            string unmanageModeProperty = null;

            if (unmanageMode == true)
            {
                unmanageModeProperty = "@exit-managed-mode";
            }
            else
            {
                unmanageModeProperty = "@enter-managed-mode";
            }

            // Keyed by instrumented class name, this holds one XML per class; in unmanaged mode
            // every PUT for that class is appended to it and handed to GenerateCompleteXMLString
            // after the loop.
            Dictionary<string, LANRAVANSiamXml> providerGroupXML = new Dictionary<string, LANRAVANSiamXml>();

            // Go through each property & build a CI for them.
            foreach (KeyValuePair<string, Object> prop in pluginPropertiesDictionary)    //for-loop
            {
                string propertyName = prop.Key;
                // dynamic lets one variable hold bools, integers, arrays or XML text; calls that
                // take a string, such as GenerateIAProperties, are bound at run time and need a
                // string value then.
                dynamic value = prop.Value;

                // Ignored names are skipped before the mapper check, so they get no setting even
                // when they are mapped.
                if (pluginPropertiesIgnoreList.ContainsKey(propertyName))
                {
                    continue;
                }

                ProviderInfo providerInfo;
                if (propertyProviderMapperDictionary.TryGetValue(propertyName, out providerInfo))
                {
                    if (!providerGroupXML.ContainsKey(providerInfo.sProviderClassName))
                    {
                        providerGroupXML.Add(providerInfo.sProviderClassName, new LANRAVANSiamXml());
                    }

                } //if-else-if
                else
                {
                    // Names without a provider mapping, such as an input IAPK or IATP, are dropped
                    // silently rather than failing the call.
                    continue;
                }

                //Create a GET Call for the property
                LANRAVANSiamXml getXMLPerProperty;
                // The lookup always succeeds because the entry was added just above;
                // getXMLPerProperty is the shared per-class XML, not a new one.
                providerGroupXML.TryGetValue(providerInfo.sProviderClassName, out getXMLPerProperty);


                LANRAVANSiamXml execXML = new LANRAVANSiamXml();

                // Each property gets its own exec XML that starts with the mode's method name; a
                // @put parameter is attached later only in managed mode.
                execXML.CreateSiamExecXml(unmanageModeProperty);

                // Create a SIAM XML for GET calls for respective properties
                LANRAVANSiamXml getXMLPerSetting = new LANRAVANSiamXml();
                getXMLPerSetting.CreateSiamGetXml(propertyName);

                
                // The GET XML for this one property is what the generated discovery script uses to
                // read the current value.
                string xmlDiscoveryPerSetting = FormatXMLString(getXMLPerSetting.GetXMLString());

                string scriptDataDiscovery = "";
                string scriptDataRemediation = "";
                string scriptSuccessRemediationData = "";

                // FeatureType and Unmanage properties are just  displayed in the script.. These properties are handled separately
                if (propertyName.Equals("FeatureType") == true ||
                    propertyName.Equals("UseLogonPolicy") == true ||
                    propertyName.Equals("UseLogonPolicyInVPN") == true ||
                    propertyName.Equals("VPNPolicyAdmin") == true ||
                    propertyName.Equals("VPNPolicyUser") == true ||
                    propertyName.Equals("ForceFingerPrintEnrolled") == true ||
                    propertyName.Equals("Unmanage") == true)
                {
                    // Display-only properties get a discovery script that prints the value and a
                    // remediation that always exits with 0, so no PUT is built for them in either
                    // mode.
                    scriptDataDiscovery = String.Format("Write-Host \"{0}\"", value);
                    scriptSuccessRemediationData = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Format output remediation data for hybrid agents.
                } //if-else-if
                else
                {
                    if (propertyName.Equals("IA") == true)
                    {
                        // do Field Validation. Skip when storeXML
                        if (m_MIKSCCM == null)
                        {
                            // Signing needs the connection to retrieve the certificate, so a
                            // plugin built without m_MIKSCCM fails the whole call on an IA
                            // property.
                            return ReturnType.FAILURE;
                        }

                        IAData iaData = new IAData();

                        // A failed compile, certificate lookup or signing is logged inside
                        // GenerateIAProperties and makes this call return FAILURE.
                        bool bRetVal = GenerateIAProperties(value, ref iaData);

                        if (bRetVal == false)
                        {
                            return ReturnType.FAILURE;
                        }

                        LANRAVANSiamXml putXML = new LANRAVANSiamXml();

                        // Now create the properties that hold the IA Signed Data.
                        foreach (string propName in new string[] { "IA", "IAPK", "IATP", "IA_RAW" })
                        {
                            string dataType;
                            if (propertyTypeMapperDictionary.TryGetValue(propName, out dataType) == false)
                            {
                                dataType = "String";
                            }

                            string valueToStore = null;

                            if (propName.Equals("IA") == true)
                            {
                                valueToStore = iaData.iaBlob;    
                            } //if-else-if
                            else if (propName.Equals("IAPK") == true)
                            {
                                valueToStore = iaData.iaPublicKey;
                            } //if-else-if
                            else if (propName.Equals("IATP") == true)
                            {
                                valueToStore = iaData.iaThumbPrint;
                            } //if-else-if
                            else if (propName.Equals("IA_RAW") == true)
                            {
                                // Wrapping in CDATA keeps the policy XML's markup from being
                                // parsed as part of the SIAM XML; this assumes the policy text
                                // contains no "]]>".
                                valueToStore = string.Format("<![CDATA[{0}]]>", iaData.iaRawPolicyXML);
                            } //if-else-if
                            else
                            {
                                continue;
                            }
                            putXML.CreateSiamPutXml(propName, valueToStore, dataType);

                            // Generate Unmanage Properties also for the IA
                            if (unmanageMode == true)
                            {
                                // In unmanaged mode the same PUTs are also appended to the
                                // per-class XML so they appear in the combined unmanage XML.
                                getXMLPerProperty.CreateSiamPutXml(propName, valueToStore, dataType);
                            } //if-else-if
                        } //foreach-loop

                        if (unmanageMode == true)
                        {
                            // In unmanaged mode value is still the input policy XML, so discovery
                            // prints that text and the compliance rule compares against it.
                            scriptDataDiscovery = String.Format("Write-Host \"{0}\"", value);
                            scriptSuccessRemediationData = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Format output remediation data for hybrid agents.
                        } //if-else-if
                        else
                        {
                            // The PUTs for all four IA fields travel as one @put parameter of a
                            // single exec call.
                            execXML.CreateSiamExecXmlMethodParameter("@put", FormatXMLString(putXML.GetXMLString()));                            

                            scriptDataRemediation = FormatXMLString(execXML.GetXMLString());

                            // The signed base64 blob is the value expected on the client
                            value = iaData.iaBlob;                           
                        } //if-else-if
                    } //if-else-if
                    else
                    {
                        string dataType;

                        if (propertyTypeMapperDictionary.TryGetValue(propertyName, out dataType) == false)
                        {
                            // This fallback only applies to names mapped to a provider but absent
                            // from the type map; each non-display name mapped in this class has a
                            // type entry.
                            dataType = "UInt32";
                        }

                        LANRAVANSiamXml putXML = new LANRAVANSiamXml();
                        putXML.CreateSiamPutXml(propertyName, value, dataType);

                        // Generate Unmanage Properties also for the property
                        if (unmanageMode == true)
                        {
                            getXMLPerProperty.CreateSiamPutXml(propertyName, value, dataType);
                        } //if-else-if

                        if (unmanageMode == true)
                        {
                            scriptDataDiscovery = String.Format("Write-Host \"{0}\"", value);
                            scriptSuccessRemediationData = "Write-Output \"0\"\r\n[System.Environment]::Exit(0)"; // Format output remediation data for hybrid agents.
                        } //if-else-if
                        else
                        {
                            // Managed mode sends the PUT as the @put parameter of the
                            // @enter-managed-mode exec call, and the formatted exec XML becomes
                            // the remediation payload.
                            execXML.CreateSiamExecXmlMethodParameter("@put", FormatXMLString(putXML.GetXMLString()));

                            scriptDataRemediation = FormatXMLString(execXML.GetXMLString());
                        } //if-else-if
                    } //if-else

                    // In managed mode the generator builds both scripts from the per-property GET
                    // XML, the remediation XML and the expected value, replacing the empty
                    // placeholders.
                    if (unmanageMode == false)
                    {
                        scriptDataDiscovery = psGenerator.GeneratePSDiscoveryContent(featureType, sPluginName, providerInfo, propertyName, value, xmlDiscoveryPerSetting);

                        scriptSuccessRemediationData = psGenerator.GeneratePSRemediationContent(featureType, sPluginName, providerInfo, xmlDiscoveryPerSetting, scriptDataRemediation, propertyName, value);
                    } //if-else
                } //if-else

                // Check if CI Settings/CI Logic can be generated for this property 
                if (scriptDataDiscovery == "" || scriptSuccessRemediationData == "")
                {
                    return ReturnType.FAILURE;
                } //if-else-if

                // Discovery output is treated as a string, so the equality rule below compares the
                // script's output with the value as text.
                ScriptCISetting scriptCISetting = new ScriptCISetting(propertyName,                             
                                                            CISettingType.SCRIPT,
                                                            DataType.String,
                                                            scriptDataDiscovery,
                                                            scriptSuccessRemediationData
                                                            );

                // For IA in managed mode the rule uses the signed blob assigned above; for every
                // other property it uses the input value.
                CIComplianceRule rule = new CIComplianceRule(propertyName,
                                                       ExpressionOperator.IsEquals,
                                                       value);

                CIProperty<ScriptCISetting> ciProperty = new CIProperty<ScriptCISetting>(scriptCISetting, rule);

                // Now we add the property to the CI setting.
                ciPropertiesDictionary.Add(propertyName, ciProperty);
            } //for-loop

            // Only after all properties are processed are the per-class PUT groups merged and the
            // unmanage properties added, so every group is complete at that point.
            if (unmanageMode == true)
            {
                GenerateCompleteXMLString(providerGroupXML);              

                AddUnmanageProperties(pluginPropertiesDictionary, this);
            } //if

            return ReturnType.SUCCESS;
        }

        /// <summary>
        /// This function generates the signed Intel Authenticate policy data
        /// </summary>
        /// <param name="intelPolicyXML"></param>
        /// <param name="iaData"></param>
        /// <returns></returns>
        public bool GenerateIAProperties(string intelPolicyXML, ref IAData iaData)
        {
            try
            {
                MfaPolicyCompilerLib.MfaPolicyCompiler mfaPolicyCompiler = new MfaPolicyCompilerLib.MfaPolicyCompiler();
                // The policy XML is compiled into a binary policy, which is what gets signed, not
                // the XML text.
                byte[] output = mfaPolicyCompiler.CompileXmlPolicy(intelPolicyXML);

                // Retrieve Intel Auth Certificate from SCCM Server
                LANRAVANSiteControlFile siteFile = new LANRAVANSiteControlFile(m_MIKSCCM);
                byte[] targaryenCert;
                // The PFX bytes are read from the site control file under the "IACertificate"
                // name; if the array is missing or unusable, the certificate constructor below
                // throws and the catch returns false.
                siteFile.RetrievePfxCertificateFromSCCM("IACertificate", out targaryenCert);

                // The certificate is loaded from PFX bytes so that it carries the private key the
                // signer needs.
                System.Security.Cryptography.X509Certificates.X509Certificate2 targaryenPrivateKey = new System.Security.Cryptography.X509Certificates.X509Certificate2(targaryenCert);

                MfaPolicySignerLib.IPolicySigner signer = new MfaPolicySignerLib.PolicySignerApi();
                byte[] signedPolicy = signer.SignPolicy(output, targaryenPrivateKey);
                // The signed binary is base64-encoded so it can be stored as a string property.
                string policyBlob = Convert.ToBase64String(signedPolicy);

                byte[] publicCert = signer.GetPublicKeyFromCertificate(targaryenPrivateKey);
                string publicKey = Convert.ToBase64String(publicCert);
                // The thumbprint is read from the same certificate used to sign, so IATP always
                // matches the key in IAPK.
                string publicKeyThumb = targaryenPrivateKey.Thumbprint;

                // iaData is written only after every step has succeeded, so on failure the
                // caller's IAData keeps its previous values.
                iaData.iaBlob = policyBlob;
                iaData.iaPublicKey = publicKey;
                iaData.iaThumbPrint = publicKeyThumb;
                iaData.iaRawPolicyXML = intelPolicyXML;
                return true;
            }//try
            catch (System.Exception ex)
            {
                // Any exception from compiling, retrieving, loading or signing ends here and
                // becomes a false return, which the caller turns into FAILURE.
                log.Error("Exception occurred while generating the IA signed data from Intel's Policy XML", ex);
                return false;
            }//catch
        }
    } //class ClientSecurityPlugin
} //namespace IXVEVO.Server.LANRAVAN.SDK.Plugins
