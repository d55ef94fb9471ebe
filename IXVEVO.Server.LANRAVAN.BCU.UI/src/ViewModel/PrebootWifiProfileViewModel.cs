// The preboot Wi-Fi settings of BCUAdvancedView: the template that marks the auto-connection priority alias, and the
// profile value that the view's Clear button empties.
using IXVEVO.Server.LANRAVAN.BCU.UI.Entities;

namespace IXVEVO.Server.LANRAVAN.BCU.UI.ViewModel
{
    public class PrebootWifiProfileViewModel
    {
        /// <summary>The alias template of the preboot Wi-Fi auto-connection priority (an ordered list of profiles).</summary>
        public const string AliasDisplayPriorityTemplate = "Preboot Wi-Fi Auto-Connection Priority";

        private readonly BcuSetting _bcuSetting;

        public PrebootWifiProfileViewModel(BcuSetting bcuSetting)
        {
            _bcuSetting = bcuSetting;
        }

        /// <summary>Empties the profile, so no preboot Wi-Fi profile is written.</summary>
        public void Clear()
        {
            _bcuSetting.Settings[0].SelectedValue = string.Empty;
        }
    }
}
