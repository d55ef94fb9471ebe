/*
 * Shows WorkWise features grouped by Category and turns checkbox clicks into state. The top
 * checkbox sets AllEnabled, a group header checkbox sets HeaderEnabled on every item of its
 * category, and each feature checkbox only flips its own On/Off label. Property changes reach the
 * host through notifyParent, which the IPluginDictionaryChangeNotifier event shares, as a key plus
 * the new value.
 */
namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
    using IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise.Properties;
    using IXVEVO.Server.LANRAVAN.UI;
    using IXVEVO.Server.LANRAVAN.Logger;
    using IXVEVO.Server.LANRAVAN.Logger.FileWriter;
    using IXVEVO.Server.LANRAVAN.SDK;

    /// <summary>
    /// Interaction logic for WorkWiseUserControl2.xaml
    /// </summary>
    public partial class WorkWiseUserControl2 : UserControl, IPluginDictionaryChangeNotifier
    {

        public WorkWiseUserControl2()
        {
            InitializeComponent();
        }

        #region Public Events
        public event NotifyHandler notifyParent;
        /// <summary>
        /// Subscribing through the interface adds to notifyParent itself, so interface and direct
        /// subscribers share one delegate list and all hear every notification.
        /// </summary>
        event NotifyHandler IPluginDictionaryChangeNotifier.KeyValueChanged
        {
            add
            {
                notifyParent += value;
            }
            remove
            {
                notifyParent -= value;
            }
        }
        #endregion

        #region Dependency properties

        public bool AllEnabled
        {
            get { return (bool)GetValue(AllEnabledProperty); }
            set
            {
                SetValue(AllEnabledProperty, value);
                // The host hears of a change only when code assigns through this setter; a WPF
                // binding, such as the two-way IsChecked binding on enableControls, writes the
                // dependency property directly and skips it.
                notifyParent?.Invoke("AllEnabled", AllEnabled);
            }
        }

        public static readonly DependencyProperty AllEnabledProperty =
        DependencyProperty.Register("AllEnabled", typeof(Boolean), typeof(WorkWiseUserControl2));

        public ObservableCollection<PropertyItemsWorkWise> WorkWiseApplications
        {
            get { return (ObservableCollection<PropertyItemsWorkWise>)GetValue(WorkWiseApplicationsProperty); }
            set
            {
                SetValue(WorkWiseApplicationsProperty, value);
                // The key sent is "WorkWiseApplication", not the property name, and only replacing
                // the whole collection notifies; edits to its items, such as HeaderEnabled below,
                // are not reported here.
                notifyParent?.Invoke("WorkWiseApplication", WorkWiseApplications);
            }
        }
        public static readonly DependencyProperty WorkWiseApplicationsProperty =
        DependencyProperty.Register("WorkWiseApplications", typeof(ObservableCollection<PropertyItemsWorkWise>), typeof(WorkWiseUserControl2));

        /// <summary>
        /// Raises no host notification; it only drives the ListView's IsEnabled, so false greys out
        /// every group and feature at once.
        /// </summary>
        public bool EnableWorkWiseItem
        {
            get { return (bool)GetValue(EnableWorkWiseItemProperty); }
            set
            {
                SetValue(EnableWorkWiseItemProperty, value);
            }
        }
        public static readonly DependencyProperty EnableWorkWiseItemProperty =
        DependencyProperty.Register("EnableWorkWiseItem", typeof(bool), typeof(WorkWiseUserControl2));

        #endregion
        #region UI Event

        private void enableControls_Unchecked(object sender, RoutedEventArgs e)
        {
            enableControls.Content = "Disabled";
        }

        private void enableControls_Checked(object sender, RoutedEventArgs e)
        {
            enableControls.Content = "Enabled";
        }

        private void chkBoxPropertyName_Checked(object sender, RoutedEventArgs e)
        {
            var s = sender as CheckBox;
            s.Content = "On";
        }


        private void chkBoxPropertyName_Unchecked(object sender, RoutedEventArgs e)
        {
            var s = sender as CheckBox;
            s.Content = "Off";
        }

        //Header class Event
        private void chkBoxGroupHeader_CheckedChanged(object sender, RoutedEventArgs e)
        {
            CheckBox s = (CheckBox)sender;
            bool b = s.IsChecked.Value;
            var key = s.Content as string;
            foreach (PropertyItemsWorkWise item in WorkWiseApplications)
            {
                if(item.Category == key)
                {
                    // For example, checking the header of group "Printer" sets HeaderEnabled true
                    // on every item whose Category is "Printer", the value their checkboxes'
                    // IsEnabled is bound to; other categories keep their state.
                    item.HeaderEnabled = b;
                }
            }
        }
        #endregion
    }
}
