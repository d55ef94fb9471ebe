/*
 * Builds the IA policy XML from three lists of credential tuples, one for each action: logon,
 * session and VPN. Each call first rebuilds four static lookup tables. They map UI factor name to
 * definition name, action name to its dotted identifier, definition name to declaration name, and
 * definition name to an IAFactorDefinition with its parameters. It then writes, through
 * IAPolicyXML, a specification holding action and factor definitions, then factor declarations,
 * then one policy instance per action whose factor sets come from the tuples, and returns the XML
 * text. The dictionary overload only gathers three credential strings and a PIN length before
 * calling the list overload.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Definition names written into the policy for each factor. The UIFactorName values map to
    /// these through uiFactorMapping, and these names key both factorNameDefinitionMapping and
    /// factorDefinitionAndDeclarationMapping.
    /// </summary>
    class FactorDefinitionName
    {
        public static string Password = "DP_Password";
        public static string FingerPrint = "DP_Fingerprint";
        public static string SmartCard = "DP_SmartCard";
        public static string SpareKey = "DP_SpareKey";
        public static string ContactlessCard = "DP_ContactlessCard";
        public static string PIN = "DP_PIN";
        public static string ProximityCard = "DP_ProximityCard";
        public static string Bluetooth = "DP_Bluetooth";
        public static string VirtualSmartCard = "DP_VirtualCard";
        public static string RSASecureID = "DP_RSA";

        /// <summary>
        /// These four are the factors that InitializeIAFactorDeclarationAndDefinition gives
        /// non-default settings: hardened or secure types, parameter lists, or a false continuous
        /// flag.
        /// </summary>
        public static string IAPin = "PtdFactor";
        public static string IABluetooth = "SecureBT";
        public static string IAFingerPrint = "SecureFP";
        public static string IAFaceID = "Face";
    }

    /// <summary>
    /// Declaration names that factor sets refer to. Every entry equals its FactorDefinitionName
    /// counterpart except IAPin, so the lookup in factorDefinitionAndDeclarationMapping renames
    /// only that one factor.
    /// </summary>
    class FactorDeclarationName
    {
        public static string Password = "DP_Password";
        public static string FingerPrint = "DP_Fingerprint";
        public static string SmartCard = "DP_SmartCard";
        public static string SpareKey = "DP_SpareKey";
        public static string ContactlessCard = "DP_ContactlessCard";
        public static string PIN = "DP_PIN";
        public static string ProximityCard = "DP_ProximityCard";
        public static string Bluetooth = "DP_Bluetooth";
        public static string VirtualSmartCard = "DP_VirtualCard";
        public static string RSASecureID = "DP_RSA";

        /// <summary>
        /// With this suffix, the PIN declaration gets a name distinct from its definition name
        /// "PtdFactor", and the declaration records that it refers to "PtdFactor".
        /// </summary>
        public static string IAPin = "PtdFactor_Decl";
        public static string IABluetooth = "SecureBT";
        public static string IAFingerPrint = "SecureFP";
        public static string IAFaceID = "Face";
    }

    /// <summary>
    /// Keys of actionDefinitionMapping. GetIAPolicyString compares each key against these to choose
    /// which credential list fills that action's policy instance.
    /// </summary>
    class ActionDefinitionName
    {
        public static string LogonPolicy = "OSLogin";
        public static string SessionPolicy = "SessLogin";
        public static string VpnPolicy = "Unattended_VPNLogin";
    }

    /// <summary>
    /// One factor definition as written to the XML. The ui setting and factor type are emitted
    /// through ToString, so the enum member names become the text. iaParameterDefinitions stays
    /// null for factors without parameters.
    /// </summary>
    class IAFactorDefinition
    {
        public string name;
        public IAUISettingType ui;
        public Boolean isContinuous;
        public Boolean isHardened;
        public IAFactorSecurityType factorType;

        public Dictionary<string, IAParameterDefinition> iaParameterDefinitions;
    
        public IAFactorDefinition(string name, IAUISettingType ui, bool isContinuous, bool isHardened, IAFactorSecurityType factorType, Dictionary<string, IAParameterDefinition> iaParameterDefinitions = null)
        {
            this.name = name;
            this.ui = ui;
            this.isContinuous = isContinuous;
            this.isHardened = isHardened;
            this.factorType = factorType;
            this.iaParameterDefinitions = iaParameterDefinitions;
        }
    }

    /// <summary>
    /// One tunable parameter of a factor definition. Default, min and max are kept as strings and
    /// passed unchanged to CreateParameterDefinition, so numeric and text parameters share one
    /// shape.
    /// </summary>
    class IAParameterDefinition
    {
        public string name;
        public Boolean isEnrollment;
        public IAParameterType type;
        public string defaultValue;
        public string min;
        public string max;

        public IAParameterDefinition(string name, bool isEnrollment, IAParameterType type, string defaultValue, string min, string max)
        {
            this.name = name;
            this.isEnrollment = isEnrollment;
            this.type = type;
            this.defaultValue = defaultValue;
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>
    /// Holds no instance state. The four lookup tables below are static fields replaced on every
    /// call of the four-argument GetIAPolicyString, and the rest of that call reads them.
    /// </summary>
    static class IntelAuthenticate
    {
        /// <summary>
        /// UI factor name to definition name, with NoCredential mapping to an empty string. A
        /// chosen tuple slot whose UI name is missing here makes the policy builder skip the whole
        /// tuple.
        /// </summary>
        private static Dictionary<string, string> uiFactorMapping;
        /// <summary>
        /// Action name to the identifier passed to CreateActionDefinition and later to
        /// CreatePolicyInstance.
        /// </summary>
        private static Dictionary<string, string> actionDefinitionMapping;
        private static Dictionary<string, string> factorDefinitionAndDeclarationMapping;
        /// <summary>
        /// Definition name to its settings. It is built from uiFactorMapping's values, so it holds
        /// one entry per non-empty value there, 13 in all.
        /// </summary>
        private static Dictionary<string, IAFactorDefinition> factorNameDefinitionMapping;

        /// <summary>
        /// Creates fresh dictionaries on each call, so repeated calls never meet Dictionary.Add's
        /// duplicate-key exception. It must run before InitializeIAFactorDeclarationAndDefinition,
        /// which enumerates uiFactorMapping.
        /// </summary>
        private static void InitializeIAData()
        {
            uiFactorMapping = new Dictionary<string, string>();
            uiFactorMapping.Add(UIFactorName.Password, FactorDefinitionName.Password);
            uiFactorMapping.Add(UIFactorName.FingerPrint, FactorDefinitionName.FingerPrint);
            uiFactorMapping.Add(UIFactorName.SmartCard, FactorDefinitionName.SmartCard);
            uiFactorMapping.Add(UIFactorName.SpareKey, FactorDefinitionName.SpareKey);
            uiFactorMapping.Add(UIFactorName.ContactlessCard, FactorDefinitionName.ContactlessCard);
            uiFactorMapping.Add(UIFactorName.PIN, FactorDefinitionName.PIN);
            uiFactorMapping.Add(UIFactorName.ProximityCard, FactorDefinitionName.ProximityCard);
            uiFactorMapping.Add(UIFactorName.Bluetooth, FactorDefinitionName.Bluetooth);
            uiFactorMapping.Add(UIFactorName.VirtualSmartCard, FactorDefinitionName.VirtualSmartCard);

            uiFactorMapping.Add(UIFactorName.IAFingerPrint, FactorDefinitionName.IAFingerPrint);
            uiFactorMapping.Add(UIFactorName.IABluetooth, FactorDefinitionName.IABluetooth);
            uiFactorMapping.Add(UIFactorName.IAPin, FactorDefinitionName.IAPin);
            uiFactorMapping.Add(UIFactorName.IAFaceID, FactorDefinitionName.IAFaceID);
            // Its empty value is skipped when definitions are built. The selection checks in
            // GetIAPolicyString keep it from ever reaching a factor instance.
            uiFactorMapping.Add(UIFactorName.NoCredential, "");

            actionDefinitionMapping = new Dictionary<string, string>();
            actionDefinitionMapping.Add(ActionDefinitionName.LogonPolicy, "2.57.1.37.58.67.99");
            actionDefinitionMapping.Add(ActionDefinitionName.SessionPolicy, "2.57.1.37.56.65.88");
            actionDefinitionMapping.Add(ActionDefinitionName.VpnPolicy, "2.57.1.37.54.63.77");

            // Only the IAPin entry changes the name; every other entry maps a name to itself. The
            // table drives both the declaration section and the renaming of factors inside factor
            // sets.
            factorDefinitionAndDeclarationMapping = new Dictionary<string, string>();
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.Password, FactorDeclarationName.Password);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.FingerPrint, FactorDeclarationName.FingerPrint);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.SmartCard, FactorDeclarationName.SmartCard);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.SpareKey, FactorDeclarationName.SpareKey);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.ContactlessCard, FactorDeclarationName.ContactlessCard);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.PIN, FactorDeclarationName.PIN);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.ProximityCard, FactorDeclarationName.ProximityCard);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.Bluetooth, FactorDeclarationName.Bluetooth);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.VirtualSmartCard, FactorDeclarationName.VirtualSmartCard);

            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.IAFingerPrint, FactorDeclarationName.IAFingerPrint);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.IABluetooth, FactorDeclarationName.IABluetooth);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.IAPin, FactorDeclarationName.IAPin);
            factorDefinitionAndDeclarationMapping.Add(FactorDefinitionName.IAFaceID, FactorDeclarationName.IAFaceID);
        }

        /// <summary>
        /// Walks every value of uiFactorMapping and attaches settings. The default is ui Yes,
        /// continuous, not hardened and OPEN, used by the plain factors and by the final else.
        /// Dictionary.Add would throw on a repeated definition name, which the distinct values of
        /// uiFactorMapping avoid.
        /// </summary>
        private static void InitializeIAFactorDeclarationAndDefinition()
        {
            factorNameDefinitionMapping = new Dictionary<string, IAFactorDefinition>();
            foreach (KeyValuePair<String, String> factorNameDefinitionPair in uiFactorMapping)
            {
                string factorDefinitionName = factorNameDefinitionPair.Value;

                // The plain factors from here through VirtualSmartCard all get the same default
                // settings; only the IA branches further down differ.
                if (factorDefinitionName.Equals(FactorDefinitionName.Password))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.FingerPrint))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.SmartCard))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.SpareKey))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.ContactlessCard))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.PIN))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.ProximityCard))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.Bluetooth))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition); ;
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.VirtualSmartCard))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.RSASecureID))
                {
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.IAFingerPrint))
                {
                    // This fingerprint factor is both continuous and hardened and uses the
                    // INTERNAL type, with no parameters.
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, true, IAFactorSecurityType.INTERNAL);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.IAPin))
                {
                    // Each parameter is keyed by its own name. The defaults here, such as
                    // pinMinUnique 3 and pinCacheTimeout 0, match the values written again as
                    // parameter instances in the declaration section.
                    Dictionary<string, IAParameterDefinition> iaParameterDefinitions = new Dictionary<string, IAParameterDefinition>();
                    // pinMinLength defaults to 5 within 4 to 10. The declared instance instead
                    // takes minAllowedPinLength, which this code does not check against that
                    // range.
                    iaParameterDefinitions.Add("pinMinLength", new IAParameterDefinition("pinMinLength", true, IAParameterType.NUMERIC, "5", "4", "10"));
                    iaParameterDefinitions.Add("pinMinUnique", new IAParameterDefinition("pinMinUnique", true, IAParameterType.NUMERIC, "3", "1", "10"));
                    iaParameterDefinitions.Add("pinCacheTimeout", new IAParameterDefinition("pinCacheTimeout", true, IAParameterType.NUMERIC, "0", "0", "35791394"));
                    // A text parameter whose min and max are both "32", and its default string has
                    // 32 characters.
                    iaParameterDefinitions.Add("appletId", new IAParameterDefinition("appletId", true, IAParameterType.TEXT, "6b68cce256ec4b18984ed8d39b78758f", "32", "32"));
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, true, IAFactorSecurityType.SECURE, iaParameterDefinitions);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.IABluetooth))
                {
                    // The Bluetooth factor gets eight parameters, all marked as enrollment ones,
                    // and the seven numeric ones range from 0 to 100. Unlike the PIN factor's
                    // parameters, none of these get instances in the declaration section.
                    Dictionary<string, IAParameterDefinition> iaParameterDefinitions = new Dictionary<string, IAParameterDefinition>();
                    iaParameterDefinitions.Add("EnrollmentValidity", new IAParameterDefinition("EnrollmentValidity", true, IAParameterType.NUMERIC, "90", "0", "100"));
                    iaParameterDefinitions.Add("TryCount", new IAParameterDefinition("TryCount", true, IAParameterType.NUMERIC, "3", "0", "100"));
                    iaParameterDefinitions.Add("TryPeriod", new IAParameterDefinition("TryPeriod", true, IAParameterType.NUMERIC, "80", "0", "100"));
                    iaParameterDefinitions.Add("RetryWait", new IAParameterDefinition("RetryWait", true, IAParameterType.NUMERIC, "75", "0", "100"));
                    iaParameterDefinitions.Add("ReEnrollPeriod", new IAParameterDefinition("ReEnrollPeriod", true, IAParameterType.NUMERIC, "50", "0", "100"));
                    iaParameterDefinitions.Add("ValidForPeriod", new IAParameterDefinition("ValidForPeriod", true, IAParameterType.NUMERIC, "50", "0", "100"));
                    iaParameterDefinitions.Add("ReEnrollCount", new IAParameterDefinition("ReEnrollCount", true, IAParameterType.NUMERIC, "1", "0", "100"));
                    iaParameterDefinitions.Add("AppletId", new IAParameterDefinition("AppletId", true, IAParameterType.TEXT, "12C8B88B83464B07B4556D601E0E040B", "32", "32"));
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, true, IAFactorSecurityType.SECURE, iaParameterDefinitions);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else if (factorDefinitionName.Equals(FactorDefinitionName.IAFaceID))
                {
                    // The face factor is the only one built with continuous false. It stays OPEN
                    // and not hardened.
                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, false, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
                else
                {
                    // The empty value from NoCredential gets no definition. Any other unrecognised
                    // name would get the default settings.
                    if (factorDefinitionName.Equals("")) { continue; }

                    IAFactorDefinition factorDefinition = new IAFactorDefinition(factorDefinitionName, IAUISettingType.Yes, true, false, IAFactorSecurityType.OPEN);
                    factorNameDefinitionMapping.Add(factorDefinitionName, factorDefinition);
                }
            }

            return;
        }

        /// <summary>
        /// The IA policy for a Client Security dictionary: its administrators' logon, session (runtime)
        /// and VPN credential lists, stored as numbers ("3,128"), and its minimum PIN length (the PIN
        /// factor's default 5 when it has none).
        /// </summary>
        public static string GetIAPolicyString(Dictionary<string, object> clientSecurityDictionary)
        {
            // A missing PinMinLength falls back to 5. Convert.ToInt32 accepts a boxed number or a
            // numeric string, and a present null value becomes 0.
            object minPinLength;
            return GetIAPolicyString(Credentials(clientSecurityDictionary, "LogonPolicyAdmin"),
                                     Credentials(clientSecurityDictionary, "RuntimePolicyAdmin"),
                                     Credentials(clientSecurityDictionary, "VPNPolicyAdmin"),
                                     Convert.ToInt32(clientSecurityDictionary.TryGetValue("PinMinLength", out minPinLength) ? minPinLength : 5));
        }

        /// <summary>
        /// Reads one credential string from the dictionary, using an empty string when the key is
        /// absent, and hands it to CredentialConverter with the flag set to true.
        /// </summary>
        private static List<CredentialTuple> Credentials(Dictionary<string, object> dictionary, string key)
        {
            object value;
            return CredentialConverter.ConvertStringToCredentialList(dictionary.TryGetValue(key, out value) ? value.ToString() : "", true);
        }

        /// <summary>
        /// Builds the document in a fixed order: definitions (actions, then factors with their
        /// parameters), then declarations, then policy instances. Each XML helper takes its parent
        /// element, so a parent must exist before its children. Tuples are written in list order,
        /// one factor set for each usable tuple.
        /// </summary>
        public static string GetIAPolicyString(List<CredentialTuple> logonPolicyFactors
                                        , List<CredentialTuple> sessionPolicyFactors
                                        , List<CredentialTuple> vpnPolicyFactors
                                        , int minAllowedPinLength)
        {
            // Both tables must be rebuilt, in this order, before any XML is written, because the
            // second initializer reads uiFactorMapping.
            InitializeIAData();

            InitializeIAFactorDeclarationAndDefinition();

            List<CredentialTuple> factors;
            IAPolicyXML iaPolicyXML = new IAPolicyXML();
            iaPolicyXML.CreateXmlDocument();
            string version;
            // The version is read before UpdateIAPolicyVersion is called, and that read value is
            // the one placed in the policy specification.
            IntelAuthenticateHelper.RetrieveNextIAPolicyVersion(out version);
            IntelAuthenticateHelper.UpdateIAPolicyVersion();

            XmlElement policySpecification = iaPolicyXML.CreatePolicySpecification("00000000-0000-0000-0000-000000000000", version, "123", "1", "1");
            XmlElement definitions = iaPolicyXML.CreateDefinitions(policySpecification);
            XmlElement actionDefinitions = iaPolicyXML.CreateActionDefinitions(definitions);

            // Writes one action definition per actionDefinitionMapping entry, pairing the action
            // name with its identifier.
            foreach (KeyValuePair<String, String> factorPair in actionDefinitionMapping)
            {
                iaPolicyXML.CreateActionDefinition(actionDefinitions, factorPair.Key, factorPair.Value);
            }

            // Factor definitions are written for every entry of factorNameDefinitionMapping,
            // including factors that no credential tuple uses.
            XmlElement factorDefinitions = iaPolicyXML.CreateFactorDefinitions(definitions);

            foreach (KeyValuePair<String, IAFactorDefinition> factorPair in factorNameDefinitionMapping)
            {
                String factorDefinitionName = factorPair.Key;
                IAFactorDefinition factorDefinition = factorPair.Value;
                IAUISettingType ui = factorDefinition.ui;
                Boolean isContinuous = factorDefinition.isContinuous;
                Boolean isHardened = factorDefinition.isHardened;
                IAFactorSecurityType factorType = factorDefinition.factorType;
                Dictionary<string, IAParameterDefinition> iaParameterDefinitions = factorDefinition.iaParameterDefinitions;
                XmlElement factorDefinitionIA = iaPolicyXML.CreateFactorDefinition(factorDefinitions, factorDefinitionName ,ui.ToString() ,isContinuous ,isHardened, factorType.ToString());
                // A ParameterDefinitions element is created for every factor, so a factor with
                // null iaParameterDefinitions gets an empty one.
                XmlElement parameterDefinitionsElement = iaPolicyXML.CreateParameterDefinitions(factorDefinitionIA);

                if (iaParameterDefinitions != null)
                {
                    foreach (KeyValuePair<string, IAParameterDefinition> iaParameterDefinitionPair in iaParameterDefinitions)
                    {
                        IAParameterDefinition iaParameterDefinition = iaParameterDefinitionPair.Value;
                        String name = iaParameterDefinition.name;
                        Boolean isEnrollment = iaParameterDefinition.isEnrollment;
                        IAParameterType type = iaParameterDefinition.type;
                        string defaultValue = iaParameterDefinition.defaultValue;
                        string min = iaParameterDefinition.min;
                        string max = iaParameterDefinition.max;
                        iaPolicyXML.CreateParameterDefinition(parameterDefinitionsElement, name, isEnrollment, type.ToString(), defaultValue, min, max);
                    }
                }
            }
            XmlElement declarations = iaPolicyXML.CreateDeclarations(policySpecification);
            XmlElement factorDeclarations = iaPolicyXML.CreateFactorDeclarations(declarations);
            // Writes one declaration per entry in factorDefinitionAndDeclarationMapping, 13 in
            // all, each naming itself and the definition it refers to; for example
            // "PtdFactor_Decl" refers to "PtdFactor".
            foreach (KeyValuePair<string, string> factorDeclarationPair in factorDefinitionAndDeclarationMapping)
            {
                String factorDefinitionName = factorDeclarationPair.Key;
                String factorDeclarationName = factorDeclarationPair.Value;
                XmlElement factorDeclaration = iaPolicyXML.CreateFactorDeclaration(factorDeclarations, factorDeclarationName, factorDefinitionName);

                // Only the PIN declaration gets parameter instances. Its minimum length comes from
                // the argument, so 6 writes "6", while the other three repeat the definition
                // defaults.
                if (factorDefinitionName.Equals(FactorDefinitionName.IAPin))
                {
                    XmlElement parameterInstancesElement = iaPolicyXML.CreateParameterInstances(factorDeclaration);
                    iaPolicyXML.CreateParameterInstance(parameterInstancesElement, "pinMinLength", minAllowedPinLength.ToString());
                    iaPolicyXML.CreateParameterInstance(parameterInstancesElement, "pinMinUnique", "3");
                    iaPolicyXML.CreateParameterInstance(parameterInstancesElement, "pinCacheTimeout", "0");
                    iaPolicyXML.CreateParameterInstance(parameterInstancesElement, "appletId", "6b68cce256ec4b18984ed8d39b78758f");
                }
                else
                {
                    // Other declarations still get a ParameterInstances element, left empty.
                    XmlElement parameterInstancesElement = iaPolicyXML.CreateParameterInstances(factorDeclaration);
                }
            }

            XmlElement policyInstances = iaPolicyXML.CreatePolicyInstances(declarations);
            foreach(KeyValuePair<string, string> actionDefinitionPair in actionDefinitionMapping)
            {
                // Keys other than the three action names are skipped.
                if (actionDefinitionPair.Key.Equals(ActionDefinitionName.LogonPolicy))
                {
                    factors = logonPolicyFactors;
                }
                else if (actionDefinitionPair.Key.Equals(ActionDefinitionName.SessionPolicy))
                {
                    factors = sessionPolicyFactors;
                }
                else if (actionDefinitionPair.Key.Equals(ActionDefinitionName.VpnPolicy))
                {
                    factors = vpnPolicyFactors;
                }
                else
                {
                    continue;
                }
                // Despite the name, this holds the identifier of whichever action is being
                // written.
                string logonPolicyType = actionDefinitionPair.Value;
                XmlElement policyInstance = iaPolicyXML.CreatePolicyInstance(policyInstances, logonPolicyType);
                XmlElement factorSets = iaPolicyXML.CreateFactorSets(policyInstance);
                // A tuple slot counts as chosen unless it equals UIFactorName.NoCredential.
                foreach (CredentialTuple credentialTuple in factors)
                {
                    Boolean isPrimarySelected = false;
                    Boolean isSecondarySelected = false;
                    Boolean isTertiarySelected = false;

                    if (credentialTuple.Primary.Equals(UIFactorName.NoCredential))
                    {
                        isPrimarySelected = false;
                    }
                    else
                    {
                        isPrimarySelected = true;
                    }

                    if (credentialTuple.Secondary.Equals(UIFactorName.NoCredential))
                    {
                        isSecondarySelected = false;
                    }
                    else
                    {
                        isSecondarySelected = true;
                    }

                    if (credentialTuple.Tertiary.Equals(UIFactorName.NoCredential))
                    {
                        isTertiarySelected = false;
                    }
                    else
                    {
                        isTertiarySelected = true;
                    }

                    // Primary plus at least one other chosen slot gives a factor set with several
                    // instances. Every other case falls through to a single-factor set.
                    if (isPrimarySelected && (isSecondarySelected || isTertiarySelected))
                    {
                        string primaryOrFingerPrint;
                        string secondaryOrFingerPrint;
                        string tertiaryOrFingerPrint = "";
                        
                        // Each chosen slot is mapped from UI name to definition name, then to
                        // declaration name when one exists, so UIFactorName.IAPin becomes
                        // "PtdFactor" and then "PtdFactor_Decl". An unknown UI name abandons the
                        // whole tuple. Despite their names, these variables hold the declaration
                        // name of any factor.
                        if (!uiFactorMapping.TryGetValue(credentialTuple.Primary, out primaryOrFingerPrint)) { continue; }
                        string tempFactorDeclarationName;
                        if (factorDefinitionAndDeclarationMapping.TryGetValue(primaryOrFingerPrint, out tempFactorDeclarationName)) { primaryOrFingerPrint = tempFactorDeclarationName; }

                        // The second instance is the Secondary factor when chosen, otherwise the
                        // Tertiary one. With Secondary empty and Tertiary chosen, Tertiary fills
                        // this slot and no third instance follows.
                        if (!uiFactorMapping.TryGetValue(isSecondarySelected ? credentialTuple.Secondary : credentialTuple.Tertiary, out secondaryOrFingerPrint)) { continue; }
                        if (factorDefinitionAndDeclarationMapping.TryGetValue(secondaryOrFingerPrint, out tempFactorDeclarationName)) { secondaryOrFingerPrint = tempFactorDeclarationName; }

                        if (isTertiarySelected && isSecondarySelected)
                        {
                            if (!uiFactorMapping.TryGetValue(credentialTuple.Tertiary, out tertiaryOrFingerPrint)) { continue; }
                            if (factorDefinitionAndDeclarationMapping.TryGetValue(tertiaryOrFingerPrint, out tempFactorDeclarationName)) { tertiaryOrFingerPrint = tempFactorDeclarationName; }
                        }

                        XmlElement andFactorDeclaration = iaPolicyXML.CreateFactorSet(factorSets);

                        XmlElement factorInstances =
                            iaPolicyXML.CreateFactorInstances(andFactorDeclaration);
                        XmlElement factorInstance1 =
                            iaPolicyXML.CreateFactorInstance(factorInstances, primaryOrFingerPrint, true, null);
                        XmlElement factorInstance2 =
                            iaPolicyXML.CreateFactorInstance(factorInstances, secondaryOrFingerPrint, true, null);
                        // tertiaryOrFingerPrint stays empty when Tertiary already filled the
                        // second slot, which keeps it from being written twice. For example,
                        // Password, NoCredential, PIN gives two instances, "DP_Password" then
                        // "DP_PIN".
                        if (isTertiarySelected && !tertiaryOrFingerPrint.Equals(""))
                        {
                            XmlElement factorInstance3 = iaPolicyXML.CreateFactorInstance(factorInstances, tertiaryOrFingerPrint, true, null);
                        }
                        
                        // Every factor set, in both branches, is closed with the same
                        // CreateContinuous call using false, 0, 0.
                        iaPolicyXML.CreateContinuous(andFactorDeclaration, false, 0, 0);
                    }
                    else
                    {
                        // Only the first chosen slot is used here. With Primary empty and both
                        // Secondary and Tertiary chosen, only Secondary is written, and a tuple
                        // with no chosen slot writes nothing.
                        string orFactorDeclaration;
                        string factorSelected;                        
                        if (isPrimarySelected)
                        {
                            factorSelected = credentialTuple.Primary;
                        }
                        else if (isSecondarySelected)
                        {
                            factorSelected = credentialTuple.Secondary;
                        }
                        else if (isTertiarySelected)
                        {
                            factorSelected = credentialTuple.Tertiary;
                        }
                        else
                        {
                            continue;
                        }

                        // Same lookup chain as the multi-factor case; an unknown UI name skips the
                        // tuple.
                        if (!uiFactorMapping.TryGetValue(factorSelected, out orFactorDeclaration)) { continue; }

                        string tempFactorDeclarationName;
                        if (factorDefinitionAndDeclarationMapping.TryGetValue(orFactorDeclaration, out tempFactorDeclarationName)) { orFactorDeclaration = tempFactorDeclarationName; }
                        
                        // This overload of CreateFactorSet takes the single factor's declaration
                        // name directly, with a null parameter dictionary.
                        XmlElement andFactorSetDeclaration = iaPolicyXML.CreateFactorSet(factorSets, orFactorDeclaration, true, (Dictionary<string, string>)null);
                        
                        iaPolicyXML.CreateContinuous(andFactorSetDeclaration, false, 0, 0);
                    }
                 }
            }

            // Returns the serialized text of the document built up in iaPolicyXML.
            return iaPolicyXML.GetXMLString();
        }
        
    }
}
