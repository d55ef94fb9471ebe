/*
 * The base of the version-2 plug-in wizards (AudioUI2, WorkWiseUI2, ClientSecurityUI3), written
 * from TabbedPluginUIBase: the pages are the WPF page controls of the navigation tree, and the
 * wizard is an IPolicyWizardUI. It moves values between the pages and the plug-in information
 * manager and keeps the plug-in's title and image.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using IXVEVO.Server.LANRAVAN.Logger;
using WPFUserControls;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    public abstract class TabbedPluginUIBase2 : IPolicyWizardUI, IBiosPasswordRequired, IManageablePolicy
    {
        /// <summary>
        /// The plugin information manager associated with this UI.
        /// </summary>
        protected IPluginInformationManager pluginInfoManager;

        /// <summary>
        /// The wizard's steps; each node's PageControl is one page.
        /// </summary>
        protected NavigationController2 navController = null;

        protected NavigationTreeChangedHandler notifyNavigationTreeChanged;

        public event NavigationTreeChangedHandler NavigationTreeChanged
        {
            add { notifyNavigationTreeChanged += value; }
            remove { notifyNavigationTreeChanged -= value; }
        }

        public abstract System.Drawing.Image PluginImage { get; }

        public abstract string PluginTitle { get; }

        public abstract Dictionary<string, object> SummaryDataDictionary { get; }

        public abstract int Width { get; }

        public abstract int Height { get; }

        public abstract bool BiosPasswordRequired { get; }

        public string Title
        {
            get { return PluginTitle; }
        }

        /// <summary>
        /// PluginImage as a WPF image, or null when the plug-in has none.
        /// </summary>
        public ImageSource HeaderImage
        {
            get
            {
                if (PluginImage == null)
                    return null;
                MemoryStream stream = new MemoryStream();
                PluginImage.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }

        /// <summary>
        /// Reading this property first copies the current page values into the manager.
        /// </summary>
        public virtual IPluginInformationManager PluginDataManager
        {
            get
            {
                PopulatePluginDictionaryFromUI();
                return pluginInfoManager;
            }
        }

        public bool Unmanage
        {
            get { return pluginInfoManager.Unmanage; }
            set { pluginInfoManager.Unmanage = value; }
        }

        public virtual List<PluginSummaryData> SummaryPageData
        {
            get { return null; }
        }

        public virtual PluginStartupPageInfo2 StartPageInfo
        {
            get { return null; }
        }

        public NavigationController2 NavigationController
        {
            get { return navController; }
            set { navController = value; }
        }

        public virtual DictionaryCompareHandler DictionaryComparer
        {
            get { return null; }
        }

        public List<FeatureType> SupportedFeatureList
        {
            get { return pluginInfoManager.SupportedFeatureList; }
        }

        /// <summary>
        /// Stored under "withPassword" in the first supported feature's dictionary.
        /// </summary>
        public string BaselineBiosPassword
        {
            set
            {
                FeatureType ft = default(FeatureType);
                try
                {
                    ft = SupportedFeatureList[0];
                }
                catch
                {
                    return;
                }
                if (ft == default(FeatureType)) return;

                Dictionary<string, object> featureDictionary = this.pluginInfoManager[ft];
                featureDictionary["withPassword"] = value;
            }
        }

        /// <summary>
        /// Copies each page's values into the plugin information manager.
        /// </summary>
        protected virtual void PopulatePluginDictionaryFromUI()
        {
            try
            {
                foreach (UserControl control in navController.PageControls)
                {
                    ITabbedPluginPage page = control as ITabbedPluginPage;
                    if (page != null)
                        page.PopulatePluginDictionaryFromUI(this.pluginInfoManager);
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(
                    String.Format("Failed to load {0} policy data from UI.", this.PluginTitle), ex);
                throw;
            }
        }

        /// <summary>
        /// Completes each feature's dictionary from its defaults, then fills the pages from it.
        /// </summary>
        protected virtual void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            this.pluginInfoManager = pluginInformationManager;

            foreach (FeatureType featureType in this.pluginInfoManager.SupportedFeatureList)
            {
                Dictionary<string, object> defaultDictionary = this.pluginInfoManager.GetDefaultDictionary(featureType);
                Dictionary<string, object> dictionary = this.pluginInfoManager.GetDictionary(featureType);

                if (!PluginHelper.ValidateDictionaryData(defaultDictionary, dictionary))
                {
                    LogService.GetInstance().Error(String.Format(
                        "LANRAVAN SDK {0} plugin properties dictionary validation failed due to missing key-value pair.",
                        this.PluginTitle));
                    PluginHelper.updateDictionaryData(defaultDictionary, dictionary);
                }
            }

            try
            {
                foreach (UserControl control in navController.PageControls)
                {
                    ITabbedPluginPage page = control as ITabbedPluginPage;
                    if (page != null)
                        page.PopulateUIFromPluginDictionary(this.pluginInfoManager);
                }
            }
            catch (Exception ex)
            {
                LogService.GetInstance().Error(
                    String.Format("Failed to load {0} policy data from dictionary.", this.PluginTitle), ex);
            }
        }

        /// <summary>
        /// Handles the manager's FeatureDictionaryChanged: the pages are filled again.
        /// </summary>
        protected virtual void FeatureDictionaryChanged(FeatureType featureType, Dictionary<string, object> featureDictionary)
        {
            PopulateUIFromPluginDictionary(this.pluginInfoManager);
        }
    }
}
