/*
 * A page with a single checkbox that switches the DAM feature on or off and reports each change to
 * its parent. The parent subscribes through the explicit KeyValueChanged event, which is stored in
 * notifyParent. Every check or uncheck relabels the box and sends the "DAMEnable" key with the
 * box's current state.
 */
using System.Windows;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public partial class DAMPage2 : UserControl, IPluginDictionaryChangeNotifier
    {
        #region VARIABLES/PROEPRTIES
        private NotifyHandler notifyParent;
        event NotifyHandler IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            add { this.notifyParent += value; }
            remove { this.notifyParent -= value; }
        }
        #region Custom Properties
        public bool DAMEnabled
        {
            // IsChecked.Value throws InvalidOperationException if the box is in the indeterminate
            // state. Setting a new value raises Checked or Unchecked, which notifies the parent.
            get { return enableDAMCB.IsChecked.Value; }
            set { enableDAMCB.IsChecked = value; }
        }

        public bool DAMCheckboxVisible
        {
            set { enableDAMCB.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion
        #endregion
        #region CONSTRUCTORS
        public DAMPage2()
        {
            InitializeComponent();
        }
        #endregion
        
        private void enableDAMCB_Checked(object sender, RoutedEventArgs e)
        {
            // The label changes before the parent is called. With no subscriber, notifyParent is
            // null, and the resulting exception is swallowed by the catch.
            try
            {
                enableDAMCB.Content = "Enabled";
                notifyParent("DAMEnable", this.DAMEnabled);
            }
            catch { }
        }

        private void enableDAMCB_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                enableDAMCB.Content = "Disabled";
                notifyParent("DAMEnable", this.DAMEnabled);
            }
            catch { }
        }
    }

    
}
