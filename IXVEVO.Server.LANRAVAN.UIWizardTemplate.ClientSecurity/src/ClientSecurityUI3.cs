/*
 * Builds the Client Security policy editor as a tabbed wizard. A navigation tree groups nine
 * pages, three of them under Authentication, and a private information manager holds the Client
 * Security and Removable Media dictionaries, seeded from static defaults. The DAM page's switch
 * goes straight into the Client Security dictionary, while the Intel Authenticate switch is kept
 * in a field and becomes a policy string only when the dictionary is filled from the UI.
 * Navigation hooks keep the two Windows policy pages in step and check Sure Recover custom
 * locations, and a pre-save check asks the user to confirm when no provisioning certificate was
 * submitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.SDKCore;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public partial class ClientSecurityUI3 : TabbedPluginUIBase2, ITabPageNavigationNotifier, ISummaryViewEditHandler
    {
        /// <summary>
        /// These titles are used both as navigation node titles and as the return values of
        /// GetTabPageTitleFromSettingID, so a summary-view edit opens the matching tab only while
        /// the two stay identical.
        /// </summary>
        private const string HardwareTitle = "Hardware";
        private const string RemovableMediaTitle = "Removable Media";
        private const string DAMTitle = "Device Access Manager";
        private const string IATitle = "Intel Authenticate";

        /// <summary>
        /// Each page is created once, when the object is built, and the same instances are placed
        /// in the navigation tree and read by the validation hooks below.
        /// </summary>
        private readonly WindowsLogonPage2 wlPage = new WindowsLogonPage2();
        private readonly WindowsSessionPage2 wsPage = new WindowsSessionPage2();
        private readonly IAPage2 iaPage = new IAPage2();
        private readonly HardwarePage2 hardwarePage = new HardwarePage2();
        private readonly RemovableMediaPage2 removableMediaPage = new RemovableMediaPage2();
        private readonly DAMPage2 damPage = new DAMPage2();
        private readonly SecurityProvisioningPage2 spPage = new SecurityProvisioningPage2();
        private readonly SureRecoverPage2 recoveryPage = new SureRecoverPage2();
        private readonly SureRunPage2 hepPage = new SureRunPage2();

        /// <summary>Set by the Intel Authenticate page; when set, the IA policy is built on saving.</summary>
        private bool intelAuthenticateEnabled;

        /// <summary>The keys the hardware page and the DAM page read, off by default.</summary>
        private static readonly Dictionary<string, object> clientSecurityDefaults = new Dictionary<string, object>
        {
            { "BiometricAccessAdmin", "0" }, { "BiometricAccessUser", "0" },
            { "BluetoothAccessAdmin", "0" }, { "BluetoothAccessUser", "0" },
            { "ImagingDevicesAccessAdmin", "0" }, { "ImagingDevicesAccessUser", "0" },
            { "NetworkAccessAdmin", "0" }, { "NetworkAccessUser", "0" },
            { "PortsAccessAdmin", "0" }, { "PortsAccessUser", "0" },
            { "DAMEnable", false }
        };

        /// <summary>The keys the removable media page reads: full access, no just-in-time duration.</summary>
        private static readonly Dictionary<string, object> removableMediaDefaults = new Dictionary<string, object>
        {
            { "RemovableStorageAccessAdmin", "0" }, { "RemovableStorageAccessUser", "0" },
            { "CdDvdAccessAdmin", "0" }, { "CdDvdAccessUser", "0" },
            { "RemovableStorageJitaDurationAdmin", "0" }, { "RemovableStorageJitaDurationUser", "0" },
            { "CdDvdJitaDurationAdmin", "0" }, { "CdDvdJitaDurationUser", "0" }
        };

        /// <summary>
        /// Called by PluginUIFactory with the console's connection, which the Intel Authenticate
        /// page's certificate and the IA policy version go through.
        /// </summary>
        public ClientSecurityUI3(LANRAVANCore lanravanCore)
        {
            // Init must run before RetrieveIACertificate, which goes through the connection it
            // sets up; the page learns only whether the lookup returned SUCCESS.
            IntelAuthenticateHelper.Init(lanravanCore);
            iaPage.IntelAuthenticateCertificateSaved = IntelAuthenticateHelper.RetrieveIACertificate() == LANRAVANResult.SUCCESS;

            // The tree has seven top-level nodes. Authentication carries no page of its own and
            // parents the three policy pages, so its PostValidate case does nothing.
            navController = new NavigationController2();
            NavigationNode2 authentication = Node(null, "Authentication", null);
            authentication.Children = new List<NavigationNode2>
            {
                Node(authentication, "Windows Logon Policy", wlPage),
                Node(authentication, "Windows Session Policy", wsPage),
                Node(authentication, IATitle, iaPage)
            };
            navController.Nodes.Add(authentication);
            navController.Nodes.Add(Node(null, HardwareTitle, hardwarePage));
            navController.Nodes.Add(Node(null, RemovableMediaTitle, removableMediaPage));
            navController.Nodes.Add(Node(null, DAMTitle, damPage));
            navController.Nodes.Add(Node(null, "Security Provisioning", spPage));
            navController.Nodes.Add(Node(null, "IXVEVO Sure Recover", recoveryPage));
            navController.Nodes.Add(Node(null, "IXVEVO Sure Run", hepPage));

            ((IPluginDictionaryChangeNotifier)iaPage).KeyValueChanged += PageKeyValueChanged;
            ((IPluginDictionaryChangeNotifier)damPage).KeyValueChanged += PageKeyValueChanged;

            // The manager must exist before PopulateUIFromPluginDictionary runs, because that
            // override reads the pluginInfoManager field. The change handler is attached
            // afterwards, so the initial fill raises nothing.
            pluginInfoManager = new ClientSecurityInformationManager();
            PopulateUIFromPluginDictionary(pluginInfoManager);
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;
        }

        /// <summary>
        /// Every node gets the same plugin icon; top-level nodes pass a null parent.
        /// </summary>
        private static NavigationNode2 Node(NavigationNode2 parent, string title, System.Windows.Controls.UserControl page)
        {
            return new NavigationNode2 { Parent = parent, Title = title, Icon = Resources.ClientSecurity_Icon, PageControl = page };
        }

        /// <summary>The Intel Authenticate page reports "IA", the DAM page "DAMEnable".</summary>
        private void PageKeyValueChanged(string key, object value)
        {
            // An "IA" value turns the flag on only when it is a boxed true. A false, a null or a
            // value of another type such as the string "true" all leave it off.
            if (key == "IA")
                intelAuthenticateEnabled = value as bool? == true;
            else
                pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY][key] = value;
        }

        /// <summary>
        /// Reads the settings back into the two pages that the base class does not fill.
        /// </summary>
        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            base.PopulateUIFromPluginDictionary(pluginInformationManager);
            Dictionary<string, object> dictionary = pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY];
            // Convert.ToBoolean accepts the default false as well as a stored "True" or "False"
            // string.
            damPage.DAMEnabled = Convert.ToBoolean(dictionary["DAMEnable"]);
            // The IA page counts as enabled whenever the key is present, whatever the stored
            // policy string holds.
            iaPage.IntelAuthenticateEnabled = dictionary.ContainsKey("IA");
        }

        /// <summary>
        /// After the pages, the Intel Authenticate policy is built from the dictionary's credential
        /// lists (a new policy version each time), or dropped when the page is off.
        /// </summary>
        protected override void PopulatePluginDictionaryFromUI()
        {
            // Base runs first so that the pages have already written their credential keys, which
            // GetIAPolicyString reads from the same dictionary.
            base.PopulatePluginDictionaryFromUI();
            Dictionary<string, object> dictionary = pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY];
            if (intelAuthenticateEnabled)
                dictionary["IA"] = IntelAuthenticate.GetIAPolicyString(dictionary);
            else
                dictionary.Remove("IA");
        }

        public override System.Drawing.Image PluginImage
        {
            get { return Resources.ClientSecurity_Icon; }
        }

        public override string PluginTitle
        {
            get { return Resources.ClientSecurity_Title; }
        }

        /// <summary>
        /// Summary data comes from PluginDataManager, not from the pluginInfoManager field that the
        /// pages edit.
        /// </summary>
        public override Dictionary<string, object> SummaryDataDictionary
        {
            get { return PluginDataManager[FeatureType.CLIENT_SECURITY_POLICY]; }
        }

        public override int Width
        {
            get { return 730; }
        }

        public override int Height
        {
            get { return 430; }
        }

        public override bool BiosPasswordRequired
        {
            get { return false; }
        }

        public override DictionaryCompareHandler DictionaryComparer
        {
            get { return TestCSDictForEquality; }
        }

        /// <summary>
        /// The order of tests matters. "DAMEnable" is also a clientSecurityDefaults key, so it must
        /// be caught before the Hardware fallback. For example, "PortsAccessUser" returns Hardware,
        /// "CdDvdAccessAdmin" returns Removable Media, and any key in neither table returns
        /// Authentication.
        /// </summary>
        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingID)
        {
            if (removableMediaDefaults.ContainsKey(settingID))
                return RemovableMediaTitle;
            if (settingID == "DAMEnable")
                return DAMTitle;
            if (settingID == "IA")
                return IATitle;
            return clientSecurityDefaults.ContainsKey(settingID) ? HardwareTitle : "Authentication";
        }

        /// <summary>The Client Security and Removable Media dictionaries, each a copy completed from its defaults.</summary>
        private class ClientSecurityInformationManager : IPluginInformationManager
        {
            /// <summary>
            /// Only the two features listed here are supported. Any other FeatureType makes the
            /// indexer and GetDictionary return null.
            /// </summary>
            private readonly Dictionary<FeatureType, Dictionary<string, object>> defaults = new Dictionary<FeatureType, Dictionary<string, object>>
            {
                { FeatureType.CLIENT_SECURITY_POLICY, clientSecurityDefaults },
                { FeatureType.RemovableMedia, removableMediaDefaults }
            };

            private readonly Dictionary<FeatureType, Dictionary<string, object>> dictionaries = new Dictionary<FeatureType, Dictionary<string, object>>();

            public event DictionaryChangedHndler FeatureDictionaryChanged;

            public ClientSecurityInformationManager()
            {
                // Each stored dictionary starts as a new dictionary copied from its defaults, so
                // edits made through the indexer leave the static tables unchanged.
                foreach (KeyValuePair<FeatureType, Dictionary<string, object>> pair in defaults)
                    dictionaries[pair.Key] = new Dictionary<string, object>(pair.Value);
            }

            /// <summary>
            /// Returns the live stored dictionary. Writes through it, as PageKeyValueChanged makes,
            /// change the state directly and raise no FeatureDictionaryChanged event.
            /// </summary>
            public Dictionary<string, object> this[FeatureType featureType]
            {
                get { return GetDictionary(featureType); }
            }

            public List<FeatureType> SupportedFeatureList
            {
                get { return defaults.Keys.ToList(); }
            }

            public bool Unmanage { get; set; }

            /// <summary>
            /// The incoming dictionary is copied before it is stored, so later changes by the
            /// caller do not reach it. Listeners receive the stored copy.
            /// </summary>
            public void SetDictionary(Dictionary<string, object> dictionary, FeatureType featureType)
            {
                dictionaries[featureType] = new Dictionary<string, object>(dictionary);
                FeatureDictionaryChanged?.Invoke(featureType, dictionaries[featureType]);
            }

            public Dictionary<string, object> GetDictionary(FeatureType featureType)
            {
                Dictionary<string, object> dictionary;
                dictionaries.TryGetValue(featureType, out dictionary);
                return dictionary;
            }

            /// <summary>
            /// Returns the same static instance the constructor copied from, not a fresh copy.
            /// </summary>
            public Dictionary<string, object> GetDefaultDictionary(FeatureType featureType)
            {
                Dictionary<string, object> dictionary;
                defaults.TryGetValue(featureType, out dictionary);
                return dictionary;
            }
        }

        bool ITabPageNavigationNotifier.PostValidate(string tabPageName, out string message)
        {
            message = string.Empty;
            switch (tabPageName)
            {
                case "Authentication":
                    break;
                case "Windows Logon Policy":
                    // A checked box makes the session page reuse the logon page's policy object.
                    // The logon page's credentials are cleared in either case once the user leaves
                    // the tab.
                    if (wlPage.SessionPolicychk.IsChecked == true)
                    {
                        wsPage.WinLogonPolicy = wlPage.WinLogonPolicy;
                        wsPage.UseLogonPolicy = true;
                    }
                    else
                    {
                        wsPage.UseLogonPolicy = false;
                    }
                    wlPage.ClearCredentials();
                    break;
                case "Windows Session Policy":
                    // The session page's CopySettings box is mirrored back onto the logon page's
                    // checkbox, so the two tabs always show the same choice when the user leaves
                    // this tab.
                    if (wsPage.CopySettings.IsChecked == true)
                    {
                        wlPage.SessionPolicychk.IsChecked = true;
                        wsPage.UseLogonPolicy = true;
                    }
                    else
                    {
                        wlPage.SessionPolicychk.IsChecked = false;
                        wsPage.UseLogonPolicy = false;
                    }
                    wsPage.ClearCredentials();
                    break;
                case "IXVEVO Sure Recover":
                    // Validation is skipped only when the box is explicitly unchecked. A null,
                    // indeterminate state still goes through the checks below.
                    if (recoveryPage.plateformRecCB.IsChecked == false)
                    {
                        return true;
                    }
                    // When both locations are custom, one combined message names both invalid
                    // locations. Otherwise the message names the single invalid one. If both are
                    // valid, control falls through to the per-location blocks, which also check
                    // the verification keys.
                    if (recoveryPage.RecoveryImageURLOption == PRRecoveryImageLocation.CUSTOM && recoveryPage.AgentRecoveryImageURLOption == PRRecoveryEnvironmentLocation.CUSTOM)
                    {
                        if (!recoveryPage.IsCustomRevoveryImageLocationValid && !recoveryPage.IsCustomAgentRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_1, Resources.PlatformImage, Resources.Recovery_Agent_Label);
                            return false;
                        }

                        if (!recoveryPage.IsCustomRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_2, Resources.PlatformImage);
                            return false;
                        }

                        if (!recoveryPage.IsCustomAgentRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_2, Resources.Recovery_Agent_Label);
                            return false;
                        }

                    }

                    // A custom image location also needs its verification key; the first failing
                    // check sets the message and returns false.
                    if (recoveryPage.RecoveryImageURLOption == PRRecoveryImageLocation.CUSTOM)
                    {

                        if (!recoveryPage.IsCustomRevoveryImageLocationValid)
                        {
                            message = string.Format(Resources.PR_Validation_Error_2, Resources.PlatformImage);
                            return false;
                        }

                        if (!recoveryPage.IsCustomRecoveryVerificationKey)
                        {
                            message = string.Format(Resources.HPSureRecovery_Cert_Error, Resources.PlatformRecovery_Label9);
                            return false;
                        }
                    }

                    if (recoveryPage.AgentRecoveryImageURLOption == PRRecoveryEnvironmentLocation.CUSTOM)
                    {
                        if (!recoveryPage.IsCustomAgentRevoveryImageLocationValid)
                        {
                            message = "Please provide valid details for " + Resources.Recovery_Agent_Label;
                            return false;
                        }
                        if (!recoveryPage.IsCustomAgentRecoveryVerificationKey)
                        {
                            message = string.Format(Resources.HPSureRecovery_Cert_Error, Resources.Rec_Agent_Verification_Key_Label);
                            return false;
                        }
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        bool ITabPageNavigationNotifier.PreSavePolicyCheck(out string message)
        {
            StringBuilder builder = new StringBuilder();
            bool proceed = true;

            // Without a submitted certificate the user is asked Yes/No. Only Yes lets the save
            // proceed.
            if (!spPage.IsCertificateSubmitted)
            {
                string text = Resources.SecurityProvisioning_Error1 + "\n" +
                    Resources.SecurityProvisioning_Error2 + "\n" +
                    Resources.SecurityProvisioning_Error3;
                DialogResult result = System.Windows.Forms.MessageBox.Show(text, PluginTitle, MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                    proceed = true;
                else
                {
                    proceed = false;
                }
            }
            // A de-provision command turns off Sure Run and sets Sure Recover to "Disable",
            // whatever the user answered above.
            if (P21Commands.DE_PROVISION == spPage.P21CommandType)
            {
                hepPage.EnableHEP = false;
                recoveryPage.PlatformRecoveryVal = "Disable";
            }
            message = builder.ToString();
            return proceed;
        }

        /// <summary>
        /// Equal counts, plus a matching value in dict2 for every key of dict1, mean both
        /// dictionaries have the same keys. Values are compared with Equals, so false matches
        /// false, but the string "0" does not match the integer 0.
        /// </summary>
        private static bool TestCSDictForEquality(Dictionary<string, object> dict1, Dictionary<string, object> dict2)
        {
            if (dict1.Count != dict2.Count)
            {
                return false;
            }
            else
            {
                foreach (KeyValuePair<string, object> pair in dict1)
                {
                    dynamic dict2Value;
                    dict2.TryGetValue(pair.Key, out dict2Value);
                    // A key that is missing from dict2, or whose value there is null, makes the
                    // dictionaries unequal, even when dict1 also holds null for that key.
                    if (dict2Value == null ||
                        !dict2Value.Equals(pair.Value))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
