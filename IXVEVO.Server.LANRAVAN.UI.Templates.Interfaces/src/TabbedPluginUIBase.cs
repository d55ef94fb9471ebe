using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Windows.Forms.Integration;

using IXVEVO.Server.LANRAVAN.Logger;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.UI.Helper;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    /// <summary>
    /// This class maintains a list of UI pages that represents a single plugin.
    /// It also populates the UI elements with values from the plugin information manager
    /// and populates the plugin information manager with the values represented in the UI.
    /// It also maintains an image that represents the UI.
    /// </summary>
    public abstract class TabbedPluginUIBase : IPluginWizardUI
    {
        /// <summary>
        /// The list of pages represented as controls
        /// </summary>
        protected List<Control> pageControls = new List<Control>();

        /// <summary>
        /// The plugin information manager associated with this UI.
        /// </summary>
        protected IPluginInformationManager pluginInfoManager;

        /// <summary>
        /// The dictionary containing the summary data
        /// </summary>
        protected Dictionary<string, string> summaryGroups = new Dictionary<string, string>();

        /// <summary>
        /// Image representing the UI
        /// </summary>
        public abstract System.Drawing.Image PluginImage { get; }
        /// <summary>
        /// Title of the UI
        /// </summary>
        public abstract string PluginTitle { get; }

        /// <summary>
        /// Dictionary containing the summary data
        /// </summary>
        public abstract Dictionary<string, object> SummaryDataDictionary { get; }

        /// <summary>
        /// The width of this plugin UI
        /// </summary>
        public abstract int Width { get; }

        /// <summary>
        /// The height of this plugin UI
        /// </summary>
        public abstract int Height { get; }

        /// <summary>
        /// Value specifying if a BIOS password is required
        /// </summary>
        public abstract bool BiosPasswordRequired { get; }

        /// <summary>
        /// Define the navigation controller to be implemented by sub classes
        /// </summary>
        protected NavigationController navController = null;

        /// <summary>
        /// Subclasses raise the event through this delegate and must check it for null, since there
        /// may be no subscribers.
        /// </summary>
        protected NavigationTreeChangedHandler notifyNavigationTreeChanged;

        public event NavigationTreeChangedHandler NavigationTreeChanged
        {
            // Handlers are combined directly into the backing delegate, so subclasses see every
            // subscriber.
            add { notifyNavigationTreeChanged += value; }
            remove { notifyNavigationTreeChanged -= value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TabbedPluginUIBase()
        {
        }

        public int PagesCount
        {
            get { return pageControls.Count; }
        }

        /// <summary>
        /// Get the IPluginInformationManager for this policy
        /// </summary>
        public virtual IPluginInformationManager PluginDataManager
        {
            get
            {
                // Reading this property first copies the current page values into the manager.
                // Callers therefore always get the latest UI state, at the cost of a full pass
                // over the pages on every read.
                PopulatePluginDictionaryFromUI();
                return pluginInfoManager;
            }
        }

        /// <summary>
        /// Value specifying if unmanage option is enabled
        /// </summary>
        public bool Unmanage
        {
            // This throws if called before PopulateUIFromPluginDictionary has set the manager.
            get { return pluginInfoManager.Unmanage; }
            set { pluginInfoManager.Unmanage = value; }
        }

        public virtual List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            // Returns null unless a subclass overrides it, so callers must handle a null result.
            get { return null; }

        }
        public virtual Dictionary<string, string> SummaryGroups
        {
            // This returns the live dictionary, not a copy, so changes made by callers are visible
            // here.
            get { return summaryGroups; }

        }

        public virtual PluginStartupPageInfo StartPageInfo
        {
            // Null means the plugin supplies no startup page.
            get { return null; }
        }

        /// <summary>
        /// Navigation controller
        /// </summary>
        public NavigationController NavigationController
        {
            get
            {
                return navController;
            }
            set
            {
                navController = value;
            }
        }

        /// <summary>
        /// Get a TabPage at the specified index
        /// </summary>
        /// <param name="index">The index of the TabPage</param>
        /// <returns>The TabPage object</returns>
        public Control GetTabPageControl(int index)
        {
            // The index must be between 0 and PagesCount minus 1, otherwise List indexing throws.
            return pageControls[index];
        }

        /// <summary>
        /// This method populates the plugin information manager
        /// with the values specified in the UI.
        /// </summary>
        protected virtual void PopulatePluginDictionaryFromUI()
        {
            // The first page that throws stops the loop. Pages after it are not copied, and the
            // failure is logged and rethrown, so callers never receive a partly updated manager.
            try
            {
                //for each of the page, get the ITabbedPluginPage
                // from either the ElementHost hosting the user control ot the 
                // user control itself. Then move the data to plugin
                // dictionary.
                foreach (Control control in this.pageControls)
                {
                    ITabbedPluginPage userControl;

                    // WPF pages are hosted in an ElementHost, so the page interface sits on the
                    // hosted child rather than on the host control.
                    if (control is ElementHost)
                    {
                        userControl = ((ElementHost)control).Child as ITabbedPluginPage;
                    }
                    else
                    {
                        userControl = control as ITabbedPluginPage;
                    }
                    // Controls that do not implement ITabbedPluginPage are skipped without notice.
                    if (userControl != null)
                        userControl.PopulatePluginDictionaryFromUI(this.pluginInfoManager);
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(
                    String.Format("Failed to load {0} policy data from UI.", this.PluginTitle),
                    ex);
                throw;
            }
        }

        /// <summary>
        /// This method populates the plugin UI properties with the 
        /// values from the plugin information manager property dictionary. 
        /// </summary>
        /// <param name="pluginInformationManager">Plugin information manager object</param>
        protected virtual void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // The manager must be assigned before the loops below, because both loops and every
            // page read it through the field. Later calls such as FeatureDictionaryChanged reuse
            // this stored instance.
            this.pluginInfoManager = pluginInformationManager;

            foreach (FeatureType featureType in this.pluginInfoManager.SupportedFeatureList)
            {
                Dictionary<string, object> defaultDictionary
                    = this.pluginInfoManager.GetDefaultDictionary(featureType);
                Dictionary<string, object> dictionary
                    = this.pluginInfoManager.GetDictionary(featureType);

                // Validation runs before any page reads the store. Pages can then rely on every
                // default key being present.
                bool isValid = PluginHelper.ValidateDictionaryData(defaultDictionary, dictionary);

                if (!isValid)
                {
                    LogService.GetInstance().Error(
                        String.Format(
                        "LANRAVAN SDK {0} plugin properties dictionary validation failed due to missing key-value pair.",
                        this.PluginTitle));
                    // Missing keys are filled from the feature's defaults and the failure is only
                    // logged, so loading continues. This step sits outside the try block, so an
                    // exception here is not caught by the handler below.
                    PluginHelper.updateDictionaryData(defaultDictionary, dictionary);
                }
            }
            
            //for each of the page, get the ITabbedPluginPage
            // from either the ElementHost hosting the user control ot the 
            // user control itself. Then move the data from plugin
            // dictionary to UI.
            try
            {
                // As when saving, one failing page aborts loading for all later pages. The error
                // is logged rather than rethrown.
                foreach (Control control in this.pageControls)
                {
                    ITabbedPluginPage userControl;

                    if (control is ElementHost)
                    {
                        userControl = ((ElementHost)control).Child as ITabbedPluginPage;
                    }
                    else
                    {
                        userControl = control as ITabbedPluginPage;
                    }
                    if (userControl != null)
                        userControl.PopulateUIFromPluginDictionary(this.pluginInfoManager);
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(
                    String.Format("Failed to load {0} policy data from dictionary.",
                        this.PluginTitle), ex);
            }
        }

        public virtual DictionaryCompareHandler DictionaryComparer
        {
            // Null means no custom comparison is supplied.
            get { return null; }
        }

        public string BaselineBiosPassword
        {
            set
            {
                FeatureType ft = default(FeatureType);


                try
                {
                    // Only the first supported feature receives the password. If the list is empty
                    // or null the indexer or the call throws, and the setter silently does
                    // nothing.
                    ft = SupportedFeatureList[0];
                }
                catch
                {
                    return;
                }

                // A default feature type is treated as "no feature", so nothing is written.
                // Otherwise the first entry in the feature's dictionary would be overwritten.
                if (ft == default(FeatureType)) return;

                Dictionary<string, object> featureDictionary = this.pluginInfoManager[ft];

                // The value is stored under the fixed key "withPassword". Any existing value is
                // replaced, and an empty string is stored as given.
                featureDictionary["withPassword"] = value;
            }
        }

        public List<FeatureType> SupportedFeatureList 
        {
            // This requires the manager to be set. BaselineBiosPassword relies on this property,
            // and its catch also absorbs the null failure.
            get { return pluginInfoManager.SupportedFeatureList; }
        }

        #region Virtual methods
        /// <summary>
        /// This method is invoked to handle feature dictionary changes
        /// </summary>
        /// <param name="featureType">FeatureType of the dictionary changed</param>
        /// <param name="featureDictionary">The feature dictionary for the corrsponding</param>
        protected virtual void FeatureDictionaryChanged(FeatureType featureType, 
            Dictionary<string, object> featureDictionary)
        {
            // Any change to a single feature reloads every page from the whole store, not only the
            // pages bound to that feature.
            PopulateUIFromPluginDictionary(this.pluginInfoManager);
        }
        #endregion

        #region IPluginWizardUI Members

       

        public virtual List<System.Windows.Controls.Control> TabPages
        {
            // Null unless overridden. The pages this base manages are held in pageControls
            // instead.
            get { return null; }
        }

        #endregion
    }
}
