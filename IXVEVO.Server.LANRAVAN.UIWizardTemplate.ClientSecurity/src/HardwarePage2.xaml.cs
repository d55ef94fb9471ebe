/*
 * Maps ten on/off hardware-access settings between the ClientSecurity feature dictionary and ten
 * check boxes, one per device class for administrators and one for standard users. The wizard host
 * calls PopulateUIFromPluginDictionary to load stored "1"/"0" strings into the boxes, and
 * PopulatePluginDictionaryFromUI to write the boxes back as "1"/"0", so a saved value reloads
 * unchanged. Each typed property is a thin view over one check box's IsChecked. Each box's
 * Checked/Unchecked handler relabels it "Enabled" or "Disabled" so the caption follows its state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.SDKCore;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Interaction logic for HardwarePage2.xaml
    /// </summary>
    public partial class HardwarePage2 : UserControl, ITabbedPluginPage
    {
        /// <summary>
        /// InitializeComponent builds the XAML tree and assigns the named check-box fields, and
        /// every property below reads those fields, so none may be used before this runs.
        /// </summary>
        public HardwarePage2()
        {
            this.InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// These properties hold no state of their own and read and write their check box directly.
        /// The getter casts the nullable IsChecked to bool, so it relies on the box being true or
        /// false rather than the indeterminate null state. Setting a property raises the box's
        /// Checked or Unchecked event only when the value actually changes, and that event is what
        /// updates the caption.
        /// </summary>
        public bool BiometricAccessAdmin
        {
            get { return (bool)bioDeviceAdminTB.IsChecked; }
            set { bioDeviceAdminTB.IsChecked = value; }
        }

        public bool BiometricAccessUser
        {
            get { return (bool)bioDeviceUserTB.IsChecked; }
            set { bioDeviceUserTB.IsChecked = value; }
        }

        public bool BluetoothAccessAdmin
        {
            get { return (bool)bluetoothAdminTB.IsChecked; }
            set { bluetoothAdminTB.IsChecked = value; }
        }

        public bool BluetoothAccessUser
        {
            get { return (bool)bluetoothUserTB.IsChecked; }
            set { bluetoothUserTB.IsChecked = value; }
        }

        public bool ImagingDevicesAccessAdmin
        {
            get { return (bool)imgDevAdminTB.IsChecked; }
            set { imgDevAdminTB.IsChecked = value; }
        }

        public bool ImagingDevicesAccessUser
        {
            get { return (bool)imgDevUserTB.IsChecked; }
            set { imgDevUserTB.IsChecked = value; }
        }

        public bool NetworkAccessAdmin
        {
            get { return (bool)networkAdpAdminTB.IsChecked; }
            set { networkAdpAdminTB.IsChecked = value; }
        }

        public bool NetworkAccessUser
        {
            get { return (bool)networkAdpUserTB.IsChecked; }
            set { networkAdpUserTB.IsChecked = value; }
        }

        public bool PortsAccessAdmin
        {
            get { return (bool)portAdminTB.IsChecked; }
            set { portAdminTB.IsChecked = value; }
        }

        public bool PortsAccessUser
        {
            get { return (bool)portUserTB.IsChecked; }
            set { portUserTB.IsChecked = value; }
        }

        #endregion


        #region ITabbedPluginPage Members

        /// <summary>
        /// Reads ten fixed keys from the ClientSecurity dictionary. Each key must be present, or
        /// the Dictionary indexer throws KeyNotFoundException and the remaining boxes are left as
        /// they were.
        /// </summary>
        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, object> dictionary = pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY];
            // The dynamic cast defers == to runtime, and with a string value it binds to string
            // equality. Only exactly "1" checks the box, while "0", "true" or an empty string all
            // leave it unchecked. Assigning false to a box that is already unchecked raises no
            // Unchecked event, but its caption is then still the XAML default "Disabled", so the
            // label stays correct.
            if ((dynamic)dictionary["BiometricAccessAdmin"] == "1")
                BiometricAccessAdmin = true;
            else
                BiometricAccessAdmin = false;
            if ((dynamic)dictionary["BiometricAccessUser"] == "1")
                BiometricAccessUser = true;
            else
                BiometricAccessUser = false;
            if ((dynamic)dictionary["BluetoothAccessAdmin"] == "1")
                BluetoothAccessAdmin = true;
            else
                BluetoothAccessAdmin = false;
            if ((dynamic)dictionary["BluetoothAccessUser"] == "1")
                BluetoothAccessUser = true;
            else
                BluetoothAccessUser = false;
            if ((dynamic)dictionary["ImagingDevicesAccessAdmin"] == "1")
                ImagingDevicesAccessAdmin = true;
            else
                ImagingDevicesAccessAdmin = false;
            if ((dynamic)dictionary["ImagingDevicesAccessUser"] == "1")
                ImagingDevicesAccessUser = true;
            else
                ImagingDevicesAccessUser = false;
            if ((dynamic)dictionary["NetworkAccessAdmin"] == "1")
                NetworkAccessAdmin = true;
            else
                NetworkAccessAdmin = false;
            if ((dynamic)dictionary["NetworkAccessUser"] == "1")
                NetworkAccessUser = true;
            else
                NetworkAccessUser = false;
            if ((dynamic)dictionary["PortsAccessAdmin"] == "1")
                PortsAccessAdmin = true;
            else
                PortsAccessAdmin = false;
            if ((dynamic)dictionary["PortsAccessUser"] == "1")
                PortsAccessUser = true;
            else
                PortsAccessUser = false;
        }

        /// <summary>
        /// Writes the same ten keys the loader reads, always as the strings "1" or "0". The indexer
        /// overwrites any earlier value and adds a key that is absent, so a later
        /// PopulateUIFromPluginDictionary call restores exactly these states.
        /// </summary>
        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, object> dictionary = pluginInfoManager[FeatureType.CLIENT_SECURITY_POLICY];
            // Example: a checked administrator biometric box stores "1" here, and on reload the
            // comparison with "1" succeeds, so the box is checked again.
            dictionary["BiometricAccessAdmin"] = BiometricAccessAdmin ? "1" : "0";
            dictionary["BiometricAccessUser"] = BiometricAccessUser ? "1" : "0";
            dictionary["BluetoothAccessAdmin"] = BluetoothAccessAdmin ? "1" : "0";
            dictionary["BluetoothAccessUser"] = BluetoothAccessUser ? "1" : "0";
            dictionary["ImagingDevicesAccessAdmin"] = ImagingDevicesAccessAdmin ? "1" : "0";
            dictionary["ImagingDevicesAccessUser"] = ImagingDevicesAccessUser ? "1" : "0";
            dictionary["NetworkAccessAdmin"] = NetworkAccessAdmin ? "1" : "0";
            dictionary["NetworkAccessUser"] = NetworkAccessUser ? "1" : "0";
            dictionary["PortsAccessAdmin"] = PortsAccessAdmin ? "1" : "0";
            dictionary["PortsAccessUser"] = PortsAccessUser ? "1" : "0";
        }

        #endregion

        /// <summary>
        /// The handler pairs below are wired by the Checked and Unchecked attributes in the XAML.
        /// Each one only swaps its own box's caption and never touches the dictionary, which
        /// changes only when the host calls PopulatePluginDictionaryFromUI.
        /// </summary>
        private void portAdminTB_Checked(object sender, RoutedEventArgs e)
        {
            this.portAdminTB.Content = "Enabled";
        }

        private void portAdminTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.portAdminTB.Content = "Disabled";
        }

        private void portUserTB_Checked(object sender, RoutedEventArgs e)
        {
            this.portUserTB.Content = "Enabled";
        }

        private void portUserTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.portUserTB.Content = "Disabled";
        }

        private void networkAdpAdminTB_Checked(object sender, RoutedEventArgs e)
        {
            this.networkAdpAdminTB.Content = "Enabled";
        }

        private void networkAdpAdminTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.networkAdpAdminTB.Content = "Disabled";
        }

        private void networkAdpUserTB_Checked(object sender, RoutedEventArgs e)
        {
            this.networkAdpUserTB.Content = "Enabled";
        }

        private void networkAdpUserTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.networkAdpUserTB.Content = "Disabled";
        }

        private void imgDevAdminTB_Checked(object sender, RoutedEventArgs e)
        {
            this.imgDevAdminTB.Content = "Enabled";
        }

        private void imgDevAdminTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.imgDevAdminTB.Content = "Disabled";
        }

        private void imgDevUserTB_Checked(object sender, RoutedEventArgs e)
        {
            this.imgDevUserTB.Content = "Enabled";
        }

        private void imgDevUserTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.imgDevUserTB.Content = "Disabled";
        }

        private void bluetoothAdminTB_Checked(object sender, RoutedEventArgs e)
        {
            this.bluetoothAdminTB.Content = "Enabled";
        }

        private void bluetoothAdminTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.bluetoothAdminTB.Content = "Disabled";
        }

        private void bluetoothUserTB_Checked(object sender, RoutedEventArgs e)
        {
            this.bluetoothUserTB.Content = "Enabled";
        }

        private void bluetoothUserTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.bluetoothUserTB.Content = "Disabled";
        }

        private void bioDeviceAdminTB_Checked(object sender, RoutedEventArgs e)
        {
            this.bioDeviceAdminTB.Content = "Enabled";
        }

        private void bioDeviceAdminTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.bioDeviceAdminTB.Content = "Disabled";
        }

        private void bioDeviceUserTB_Checked(object sender, RoutedEventArgs e)
        {
            this.bioDeviceUserTB.Content = "Enabled";
        }

        /// <summary>
        /// The XAML gives each box the caption "Disabled" while it is unchecked, and this handler
        /// restores that text after a box has been checked and then cleared.
        /// </summary>
        private void bioDeviceUserTB_Unchecked(object sender, RoutedEventArgs e)
        {
            this.bioDeviceUserTB.Content = "Disabled";
        }
    }
}
