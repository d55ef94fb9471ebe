using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using IXVEVO.Server.LANRAVAN.SDK;
using WPFUserControls;

namespace IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces
{
    /// <summary>
    /// Each UI plugin needs to implement this interface
    /// This interface defines the operation to be supported by the UI plugin
    /// </summary>
    public interface IPolicyWizardUI
    {
        /// <summary>
        /// Raised when the policy changes the shape of its navigation tree.
        /// </summary>
        event NavigationTreeChangedHandler NavigationTreeChanged;

        /// <summary>
        /// This property returns the title of this UI plugin
        /// </summary>
        string Title { get; }

        /// <summary>
        /// This property returns the image to be displayed on the dialog screen
        /// </summary>
        ImageSource HeaderImage { get; }

        /// <summary>
        /// This may be null when the policy has no startup page.
        /// </summary>
        PluginStartupPageInfo2 StartPageInfo { get; }

        /// <summary>
        /// This property returns a IPluginInformationManager
        /// </summary>
        IPluginInformationManager PluginDataManager { get; }

        /// <summary>
        /// This property returns a List of PluginSummaryData for the given policy
        /// </summary>
        List<PluginSummaryData> SummaryPageData { get; }

        /// <summary>
        /// Navigation controller detailing step and sub step flow for the policy.
        /// </summary>
        NavigationController2 NavigationController { set; get; }

        /// <summary>
        /// A null value means no comparison is provided for the policy.
        /// </summary>
        DictionaryCompareHandler DictionaryComparer { get; }

        /// <summary>
        /// The order of this list matters: some implementations treat the first entry as the
        /// primary feature.
        /// </summary>
        List<FeatureType> SupportedFeatureList { get; }
    }
}
