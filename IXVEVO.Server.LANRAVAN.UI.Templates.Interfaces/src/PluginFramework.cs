/*
 * The types the plug-in wizards and the console share: the pages' interfaces, the delegates, the
 * navigation tree (one node a page) and the start-page information.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    /// <summary>Raised by a page when one of its values changes: the key and the new value.</summary>
    public delegate void NotifyHandler(string key, object value);

    /// <summary>Raised by an information manager when a feature's dictionary is replaced.</summary>
    public delegate void DictionaryChangedHndler(FeatureType featureType, Dictionary<string, object> featureDictionary);

    /// <summary>True when the two dictionaries hold the same policy.</summary>
    public delegate bool DictionaryCompareHandler(Dictionary<string, object> dict1, Dictionary<string, object> dict2);

    /// <summary>Raised when a policy changes the shape of its navigation tree.</summary>
    public delegate void NavigationTreeChangedHandler();

    /// <summary>A page that reads and writes its values in the plug-in's dictionaries.</summary>
    public interface ITabbedPluginPage
    {
        void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager);

        void PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager);
    }

    /// <summary>A page that reports its changes to the plug-in instead.</summary>
    public interface IPluginDictionaryChangeNotifier
    {
        event NotifyHandler KeyValueChanged;
    }

    /// <summary>Asked by the wizard when leaving a page and before the policy is saved.</summary>
    public interface ITabPageNavigationNotifier
    {
        bool PostValidate(string tabPageName, out string message);

        bool PreSavePolicyCheck(out string message);
    }

    /// <summary>Maps a summary row back to the page it came from.</summary>
    public interface ISummaryViewEditHandler
    {
        string GetTabPageTitleFromSettingID(string settingID);
    }

    /// <summary>The property dictionaries of a plug-in's features, with their defaults.</summary>
    public interface IPluginInformationManager
    {
        Dictionary<string, object> this[FeatureType featureType] { get; }

        List<FeatureType> SupportedFeatureList { get; }

        bool Unmanage { get; set; }

        event DictionaryChangedHndler FeatureDictionaryChanged;

        void SetDictionary(Dictionary<string, object> dictionary, FeatureType featureType);

        Dictionary<string, object> GetDictionary(FeatureType featureType);

        Dictionary<string, object> GetDefaultDictionary(FeatureType featureType);
    }

    /// <summary>
    /// The information manager of a one-feature plug-in. SetDictionary stores a copy, so the
    /// dictionary handed in (often the plug-in's defaults) is not changed by the pages.
    /// </summary>
    public class CommonInformationManager : IPluginInformationManager
    {
        private readonly FeatureType featureType;
        private readonly Dictionary<string, object> defaultDictionary;
        private Dictionary<string, object> dictionary;

        public event DictionaryChangedHndler FeatureDictionaryChanged;

        public CommonInformationManager(FeatureType featureType, Dictionary<string, object> defaultDictionary)
        {
            this.featureType = featureType;
            this.defaultDictionary = defaultDictionary;
            this.dictionary = new Dictionary<string, object>(defaultDictionary);
        }

        public Dictionary<string, object> this[FeatureType featureType]
        {
            get { return GetDictionary(featureType); }
        }

        public List<FeatureType> SupportedFeatureList
        {
            get { return new List<FeatureType> { featureType }; }
        }

        public bool Unmanage { get; set; }

        public void SetDictionary(Dictionary<string, object> dictionary, FeatureType featureType)
        {
            this.dictionary = new Dictionary<string, object>(dictionary);
            FeatureDictionaryChanged?.Invoke(featureType, this.dictionary);
        }

        public Dictionary<string, object> GetDictionary(FeatureType featureType)
        {
            return featureType == this.featureType ? dictionary : null;
        }

        public Dictionary<string, object> GetDefaultDictionary(FeatureType featureType)
        {
            return featureType == this.featureType ? defaultDictionary : null;
        }
    }

    /// <summary>One step of a wizard: its title, icon, page and sub-steps.</summary>
    public class NavigationNode2
    {
        public NavigationNode2 Parent { get; set; }

        public List<NavigationNode2> Children { get; set; }

        public string Title { get; set; }

        public System.Drawing.Image Icon { get; set; }

        public UserControl PageControl { get; set; }
    }

    /// <summary>The steps of a wizard; PageControls lists their pages in step order.</summary>
    public class NavigationController2
    {
        public List<NavigationNode2> Nodes { get; } = new List<NavigationNode2>();

        public List<UserControl> PageControls
        {
            get { return Nodes.SelectMany(Pages).ToList(); }
        }

        private static IEnumerable<UserControl> Pages(NavigationNode2 node)
        {
            IEnumerable<UserControl> own = node.PageControl != null ? new[] { node.PageControl } : Enumerable.Empty<UserControl>();
            return node.Children == null ? own : own.Concat(node.Children.SelectMany(Pages));
        }
    }

    /// <summary>The page a wizard opens on, where it is not the first step.</summary>
    public class PluginStartupPageInfo2
    {
    }
}
