/*
 * Presents a single wizard page for the audio-defaults lock and moves its value between a checkbox
 * and the feature's settings dictionary. The constructor builds one navigation node around an
 * AudioControlPage. It then seeds the shared information manager with the default value, fills the
 * page from it, and only after that subscribes to the manager's change event.
 * PopulateUIFromPluginDictionary turns the stored "True"/"False" string into the page's
 * "Enabled"/"Disabled" text, and PopulatePluginDictionaryFromUI does the reverse. Both summary
 * properties call PopulatePluginDictionaryFromUI first, so they report what the checkbox shows at
 * the moment they are read.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio
{
    using IXVEVO.Server.LANRAVAN.Logger;
    using IXVEVO.Server.LANRAVAN.SDKCore;
    using IXVEVO.Server.LANRAVAN.UI;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Controls;
    using UI.Templates.Interfaces;
    using WPFUserControls;

    public class AudioUI2 : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        #region Private Fields

        /// <summary>
        /// Display texts exchanged with the checkbox page. They differ from the "True"/"False"
        /// strings stored in the dictionary, and they must match the same constants in
        /// AudioControlPage for the Equals checks below to succeed.
        /// </summary>
        private const string enabledStr = "Enabled";
        private const string disabledStr = "Disabled";

        private Dictionary<string, object> pluginDictionary = new Dictionary<string, object>();
        /// <summary>
        /// Defaults, and also the set of keys the stored dictionary is validated against: a single
        /// key holding "False", the lock off.
        /// </summary>
        private Dictionary<string, object> pluginDefaultDictionary = new Dictionary<string, object>()
        {
            {HPAudioKey.RestoreHPAudioDefault, RestoreHPDefaults.Disabled}
        };

        AudioControlPage audioCtrl = new AudioControlPage();

        #endregion Private Fields

        #region Public Constructors

        public AudioUI2()
        {
            // Configure the LANRAVAN navigation nodes
            // Note that LANRAVAN can display all configuration items with single navigation node. For better organization, we are building basic navigation node controller structure for Audio plugin.
            navController = new NavigationController2();
            // The node gets its own AudioControlPage instance, and all later code reaches the page
            // through navController.PageControls[0].
            NavigationNode2 audioNode = new NavigationNode2
            {
                Parent = null,
                Children = null,
                Title = IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio.Properties.Resources.HPAudio_Title,
                Icon = IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio.Properties.Resources.Audio_Icon,
                // If required, assign Audio page controls to additional navigation node.
                // In current release, IXVEVO Audio plugin has only single navigation page.
                PageControl = new AudioControlPage()
            };
            navController.Nodes.Add(audioNode);
            // Configure with default setting.
            pluginInfoManager = new CommonInformationManager(FeatureType.AUDIO_POLICY, new Dictionary<string, object>());
            // Loads the defaults before the first population so that
            // PopulateUIFromPluginDictionary has the lock key to read.
            pluginInfoManager.SetDictionary(pluginDefaultDictionary, FeatureType.AUDIO_POLICY);
            // Initialize the UI with the contents of pluginInfoManager.
            PopulateUIFromPluginDictionary(pluginInfoManager);

            // Attach the dictionary changed function  
            pluginInfoManager.FeatureDictionaryChanged += FeatureDictionaryChanged;
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Adds the key with an empty-string value and reports whether it was new. Dictionary.Add
        /// throws ArgumentException on a duplicate key, and ArgumentNullException (a subclass) on a
        /// null key; either becomes false and leaves any existing value untouched.
        /// </summary>
        private bool AddKeyToDict(Dictionary<string, object> dict, string key)
        {
            try
            {
                dict.Add(key, "");
                return true; // indicate it is successful in adding the key
            }
            catch (ArgumentException)
            {
                return false; // indicate it is unsuccessful
            }
        }

        #endregion Private Methods

        #region Protected Methods

        protected override void PopulatePluginDictionaryFromUI()
        {
            // Any exception, for example when the page control is not an AudioControlPage, is
            // swallowed and leaves the dictionary as it was.
            try
            {
                AudioControlPage _audioCtrl = navController.PageControls[0] as AudioControlPage;

                // Maps page text back to the stored form: "Enabled" becomes "True", and any other
                // text becomes "False".
                if (_audioCtrl.RestoreHPAudioDefault.Equals(enabledStr))
                    pluginDictionary[HPAudioKey.RestoreHPAudioDefault] = RestoreHPDefaults.Enabled;
                else
                    pluginDictionary[HPAudioKey.RestoreHPAudioDefault] = RestoreHPDefaults.Disabled;
            }
            catch { }
        }

        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // Later writes by PopulatePluginDictionaryFromUI go to whatever dictionary object this
            // indexer returned.
            pluginDictionary = pluginInformationManager[FeatureType.AUDIO_POLICY];
            AudioControlPage _audioCtrl = navController.PageControls[0] as AudioControlPage;

            // When the stored dictionary lacks a default key, the failure is logged and both
            // dictionaries are passed to PluginHelper.updateDictionaryData before the value is
            // read.
            if (!PluginHelper.ValidateDictionaryData(pluginDefaultDictionary, pluginDictionary))
            {
                LogService.GetInstance().Error(string.Format("LANRAVAN SDK Audio plugin properties dictionary validation failed due to missing key-value pair."));
                PluginHelper.updateDictionaryData(pluginDefaultDictionary, pluginDictionary);
            }
            // A missing key or a null value throws inside this block; the error is logged and the
            // checkbox keeps its previous state.
            try
            {
                // The cast to dynamic makes Equals dispatch on the stored value's runtime type. A
                // string "True" matches and checks the box, while anything else, even a bool true
                // (true.Equals("True") is false), shows Disabled.
                if (((dynamic)pluginDictionary[HPAudioKey.RestoreHPAudioDefault]).Equals(RestoreHPDefaults.Enabled))
                {
                    _audioCtrl.RestoreHPAudioDefault = enabledStr;
                }
                else
                {
                    _audioCtrl.RestoreHPAudioDefault = disabledStr;
                }
            }
            catch
            {
                LogService.GetInstance().Error(string.Format("Failed to fetch the LANRAVAN SDK Audio plugin properties dictionary data."));
            }
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Every setting ID maps to the same tab because the plugin has one page. The explicit
        /// interface implementation below returns the same title.
        /// </summary>
        public string GetTabPageTitleFromSettingID(string settingID)
        {
            return NodeName.HPAudio;
        }

        string ISummaryViewEditHandler.GetTabPageTitleFromSettingID(string settingID)
        {
            return NodeName.HPAudio;
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// This plugin never asks for the BIOS password.
        /// </summary>
        public override bool BiosPasswordRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Fixed page height; Width below is likewise constant.
        /// </summary>
        public override int Height
        {
            get
            {
                return 430;
            }
        }

        public override System.Drawing.Image PluginImage
        {
            get
            {
                return IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio.Properties.Resources.Audio_Icon;
            }
        }

        // Configure plugin title for LANRAVAN user
        public override string PluginTitle
        {
            get
            {
                return IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio.Properties.Resources.HPAudio_Title;
            }
        }

        public override List<PluginSummaryData> SummaryPageData
        {
            get
            {
                // Syncs the dictionary from the page first, so stored state matches what the
                // summary shows.
                PopulatePluginDictionaryFromUI();
                AudioControlPage _audioCtrl = navController.PageControls[0] as AudioControlPage;

                var returnValue = new List<PluginSummaryData>
                {
                    new PluginSummaryData()
                    {
                        SettingID = HPAudioKey.RestoreHPAudioDefault,
                        SettingGroupName = NodeName.HPAudio,
                        SettingName = "Lock IXVEVO Audio defaults",
                        SettingValue = _audioCtrl.RestoreHPAudioDefault
                    }
                };
                return returnValue;
            }
        }

        public override int Width
        {
            get
            {
                return 730;
            }
        }

        public override System.Collections.Generic.Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                PopulatePluginDictionaryFromUI();
                Dictionary<string, object> returnValue = new Dictionary<string, object>();
                // Reads the value back through pluginInfoManager, keyed by the display label
                // rather than the setting ID; with the lock on, the value is "True".
                returnValue.Add("Lock IXVEVO Audio defaults", pluginInfoManager[FeatureType.AUDIO_POLICY][HPAudioKey.RestoreHPAudioDefault]);
                return returnValue;
            }
        }

        #endregion Properties

        #region Private Classes

        /// <summary>
        /// Stored values are bool.ToString() results, "True" and "False", kept as strings so they
        /// compare by text.
        /// </summary>
        private static class RestoreHPDefaults
        {
            public static string Enabled = true.ToString();
            public static string Disabled = false.ToString();
        }

        #endregion Private Classes

        #region Private Classes

        /// <summary>
        /// The lock state is stored under this key, which also serves as the summary setting ID.
        /// </summary>
        private static class HPAudioKey
        {
            public const string RestoreHPAudioDefault = "AudioControlPanelStatus";
        }

        /// <summary>
        /// Used both as the summary group name and as the tab title returned for every setting ID.
        /// </summary>
        private static class NodeName
        {
            public const string HPAudio = "IXVEVO Audio";
        }

        #endregion Private Classes
    }
}
