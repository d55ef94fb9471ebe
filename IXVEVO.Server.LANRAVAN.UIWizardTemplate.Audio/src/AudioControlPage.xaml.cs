/*
 * Supplies the checkbox page that AudioUI2 reads and writes through the text property
 * RestoreHPAudioDefault, which maps "Enabled"/"Disabled" to the checked state. The Checked and
 * Unchecked handlers, wired in the XAML, relabel the box to match its state.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.Audio
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AudioControlPage.xaml
    /// </summary>
    public partial class AudioControlPage : UserControl
    {

        #region Private Fields

        private const string enabledStr = "Enabled";
        private const string disabledStr = "Disabled";

        #endregion Private Fields

        #region Public Constructors

        public AudioControlPage()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Private Methods
        /// <summary>
        /// Reading IsChecked.Value expects true or false; the XAML does not make the box
        /// three-state, so it never becomes null through clicking.
        /// </summary>
        private string getCB(CheckBox cb)
        {
            if (cb.IsChecked.Value)
                return enabledStr;
            return disabledStr;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive: only "Enabled" checks the box, while
        /// "enabled" or "True" unchecks it.
        /// </summary>
        private void setCB(CheckBox cb, string str)
        {
            if (str.Equals(enabledStr))
                 cb.IsChecked = true;
            else
                cb.IsChecked = false;
        }
        #endregion Private Methods

        #region Public Properties

        public string RestoreHPAudioDefault
        {
            get
            {
                return getCB(restoreAudioCB);
            }
            set
            {
                setCB(restoreAudioCB, value);
            }
        }

        #endregion Public Properties

        #region Private EventHandlers

        /// <summary>
        /// Also fires when setCB sets IsChecked to true, so programmatic changes relabel too. The
        /// box shows the resource text chkBox_Disabled until its state first changes.
        /// </summary>
        private void restoreAudioCB_Checked(object sender, RoutedEventArgs e)
        {
            restoreAudioCB.Content = enabledStr;
        }

        private void restoreAudioCB_Unchecked(object sender, RoutedEventArgs e)
        {
            restoreAudioCB.Content = disabledStr;
        }
        #endregion Private EventHandlers

        private void AudioPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
