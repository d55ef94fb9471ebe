/*
 * Shows one wizard page of on/off switches for six workplace features in four groups, and converts
 * between the page's item collection and a dictionary of "ENABLED"/"DISABLED" strings. The
 * constructor builds the page, a default dictionary and a starting dictionary with the same eleven
 * keys, then hands both to a CommonInformationManager under FeatureType.WORK_WISE_POLICY.
 * PopulateUIFromPluginDictionary reads a manager's dictionary, fills in missing keys from the
 * defaults and rebuilds the page items. PopulatePluginDictionaryFromUI writes item and group
 * states back. SummaryPageData turns the current items into "On"/"Off" rows, and every member
 * finds the page as PageControls[0] of the single navigation node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.SDK;
using IXVEVO.Server.LANRAVAN.UI;
using WPFUserControls;
using IXVEVO.Server.LANRAVAN.Logger;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.WorkWise
{
    public class WorkWiseUI2 : TabbedPluginUIBase2, ISummaryViewEditHandler
    {
        /// <summary>
        /// Starting items for the page; the constructor binds this same collection to the page, and
        /// PopulateUIFromPluginDictionary binds it again before it tries to build a replacement.
        /// </summary>
        private ObservableCollection<PropertyItemsWorkWise> workwiseCollection = new ObservableCollection<PropertyItemsWorkWise>();

        /// <summary>
        /// Values are dynamic, so the comparisons with "ENABLED" below need no cast; a value that
        /// is not a string never equals "ENABLED" and reads as off.
        /// </summary>
        private Dictionary<string, dynamic> pluginDictionary = new Dictionary<string, dynamic> ();
        /// <summary>
        /// Reference set of keys and values, used by the manager and to add any key that a loaded
        /// dictionary lacks.
        /// </summary>
        private Dictionary<string, object> pluginDefaultDictionary = new Dictionary<string, object>();

        private WorkWiseUserControl2 wwUserControl = new WorkWiseUserControl2();
        /// <summary>
        /// Key under which the manager keeps this plugin's dictionary; the populate methods use
        /// FeatureType.WORK_WISE_POLICY directly, which is the same value.
        /// </summary>
        private FeatureType featureType = FeatureType.WORK_WISE_POLICY;

        public WorkWiseUI2()
        {
            InitializeWorkWiseCollection();

            // One flag sets both the page's AllEnabled and the "AllFeatures" entry, so the two
            // start out matching.
            var allenabled = true;
            navController = new NavigationController2();
            var workWiseNode = new NavigationNode2
            {
                Title = "IXVEVO WorkWise",
                Icon = UIWizardTemplate.WorkWise.Properties.Resources.icon_300p,
                Parent = null,
                Children = null,
                PageControl = new WorkWiseUserControl2
                {
                    AllEnabled = allenabled,
                    WorkWiseApplications = workwiseCollection,
                    EnableWorkWiseItem = true
                }
            };
            // This is the only node, so the page control is always at PageControls[0], which every
            // other member here relies on.
            navController.Nodes.Add(workWiseNode);

            InitializeDefaultDictionary();

            // "AllFeatures" is added here and not by InitialisePluginDictionary, so the working
            // dictionary has the same eleven keys as the defaults.
            string allEnabledStr = allenabled ? "ENABLED" : "DISABLED";
            pluginDictionary.Add("AllFeatures", allEnabledStr);
            InitialisePluginDictionary();
            pluginInfoManager = new CommonInformationManager(featureType, pluginDefaultDictionary);
            // The defaults are passed when the manager is created, then the working dictionary is
            // stored under the feature type.
            pluginInfoManager.SetDictionary(pluginDictionary, featureType);
            // The handler is attached after SetDictionary, so any change event raised by that call
            // is not received here.
            pluginInfoManager.FeatureDictionaryChanged += new DictionaryChangedHndler(FeatureDictionaryChanged);
        }


        /// <summary>
        /// Adds one item per feature key, all switched on. The four group keys (Security,
        /// Performance, Print, WellBeing) have no item of their own; they are carried in each
        /// item's header flag.
        /// </summary>
        public void InitializeWorkWiseCollection()
        {
            workwiseCollection.Add(new PropertyItemsWorkWise("LockUnlock", UIWizardTemplate.WorkWise.Properties.Resources.LOCKUNLOCKPC, UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, true, true));
            workwiseCollection.Add(new PropertyItemsWorkWise("Tampering", UIWizardTemplate.WorkWise.Properties.Resources.TAMPERDETECTION, UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, true, true));
            workwiseCollection.Add(new PropertyItemsWorkWise("DashboardDetails", UIWizardTemplate.WorkWise.Properties.Resources.DASHBOARDDETAILS, UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, true, true));
            workwiseCollection.Add(new PropertyItemsWorkWise("TempPC", UIWizardTemplate.WorkWise.Properties.Resources.HOTPC, UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, true, true));
            workwiseCollection.Add(new PropertyItemsWorkWise("AddPrinter", UIWizardTemplate.WorkWise.Properties.Resources.PRINTERDRIVER, UIWizardTemplate.WorkWise.Properties.Resources.PRINTER, true, true));
            workwiseCollection.Add(new PropertyItemsWorkWise("FocusMode", UIWizardTemplate.WorkWise.Properties.Resources.FOCUSMODE, UIWizardTemplate.WorkWise.Properties.Resources.WELLBEING, true, true));
        }



        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so this method must run only
        /// once per instance.
        /// </summary>
        public void InitializeDefaultDictionary()
        {
            pluginDefaultDictionary.Add("AllFeatures", "ENABLED");
            pluginDefaultDictionary.Add("Security", "ENABLED");
            pluginDefaultDictionary.Add("LockUnlock", "ENABLED");
            pluginDefaultDictionary.Add("Tampering", "ENABLED");
            pluginDefaultDictionary.Add("Performance", "ENABLED");
            pluginDefaultDictionary.Add("DashboardDetails", "ENABLED");
            pluginDefaultDictionary.Add("TempPC", "ENABLED");
            pluginDefaultDictionary.Add("Print", "ENABLED");
            pluginDefaultDictionary.Add("AddPrinter", "ENABLED");
            pluginDefaultDictionary.Add("WellBeing", "ENABLED");
            pluginDefaultDictionary.Add("FocusMode", "ENABLED");
        }

        /// <summary>
        /// Uses the same keys as the defaults except "AllFeatures", which the constructor adds
        /// first; a second call would throw on duplicate keys.
        /// </summary>
        private void InitialisePluginDictionary()
        {
            pluginDictionary.Add("Security", "ENABLED");
            pluginDictionary.Add("LockUnlock", "ENABLED");
            pluginDictionary.Add("Tampering", "ENABLED");
            pluginDictionary.Add("Performance", "ENABLED");
            pluginDictionary.Add("DashboardDetails", "ENABLED");
            pluginDictionary.Add("TempPC", "ENABLED");
            pluginDictionary.Add("Print", "ENABLED");
            pluginDictionary.Add("AddPrinter", "ENABLED");
            pluginDictionary.Add("WellBeing", "ENABLED");
            pluginDictionary.Add("FocusMode", "ENABLED");
        }

        protected override void PopulatePluginDictionaryFromUI()
        {
            try
            {
                // Writes go into the dictionary returned by the manager for this feature type, so
                // the manager sees the page state.
                pluginDictionary = pluginInfoManager[FeatureType.WORK_WISE_POLICY];

                // A local with the same name hides the field; the control used is the one held by
                // the navigation node.
                WorkWiseUserControl2 wwUserControl = navController.PageControls[0] as WorkWiseUserControl2;

                ObservableCollection<PropertyItemsWorkWise> collection = wwUserControl.WorkWiseApplications;

                foreach (PropertyItemsWorkWise item in collection)
                {                    
                    string enabled = item.Enabled ? "ENABLED" : "DISABLED";
                    // The item's TagValue is the dictionary key, so "LockUnlock" gets its own
                    // item's Enabled state.
                    pluginDictionary[item.TagValue] = enabled;


                    // Every item in a group writes that group's key, so the last item of the group
                    // decides. For example, Tampering follows LockUnlock and overwrites
                    // "Security". Only a Category that exactly matches one of these literals
                    // updates a group key.
                    switch (item.Category)
                    {
                        case "Security":
                            pluginDictionary["Security"] = item.HeaderEnabled ? "ENABLED" : "DISABLED";
                            break;

                        case "Performance":
                            pluginDictionary["Performance"] = item.HeaderEnabled ? "ENABLED" : "DISABLED";
                            break;

                        // The category text "Printer" maps to the key "Print", and "Well Being"
                        // maps to "WellBeing".
                        case "Printer":
                            pluginDictionary["Print"] = item.HeaderEnabled ? "ENABLED" : "DISABLED";
                            break;

                        case "Well Being":
                            pluginDictionary["WellBeing"] = item.HeaderEnabled ? "ENABLED" : "DISABLED";
                            break;
                    }


                }

                string allenabled = wwUserControl.AllEnabled ? "ENABLED" : "DISABLED";
                // Written after the loop, so the page's overall switch always sets "AllFeatures"
                // on a normal run.
                pluginDictionary["AllFeatures"] = allenabled;
            }
            catch
            {
            }


        }
        protected override void PopulateUIFromPluginDictionary(IPluginInformationManager pluginInformationManager)
        {
            // Reads from the manager that is passed in, not from the field, and replaces the
            // working dictionary with that result.
            pluginDictionary = pluginInformationManager[FeatureType.WORK_WISE_POLICY];
            WorkWiseUserControl2 wwUserControl = navController.PageControls[0] as WorkWiseUserControl2;

            var tempColl = new ObservableCollection<PropertyItemsWorkWise>();
            // Resets the page to its starting items and all-on state first, so a failure in the
            // try block below leaves the page in this state.
            wwUserControl.AllEnabled = true;
            wwUserControl.WorkWiseApplications = workwiseCollection;
            wwUserControl.EnableWorkWiseItem = true;

            // The defaults are the reference: a key that appears there but is missing from the
            // loaded dictionary makes validation fail.
            if (!PluginHelper.ValidateDictionaryData(pluginDefaultDictionary, pluginDictionary))
            {
                LogService.GetInstance().Error($"LANRAVAN SDK Velocity plugin properties dictionary validation failed due to missing key-value pair.");
                // Update the dictionary to add the missing sebtting with default value
                PluginHelper.updateDictionaryData(pluginDefaultDictionary, pluginDictionary);
            }
            try
            {
                // Comparisons are exact and case-sensitive, so "enabled" or any other text reads
                // as off. A value that is not a string makes the cast throw, and the catch below
                // logs the failure.
                var allenabled = ((string)pluginDictionary["AllFeatures"] == "ENABLED");
                wwUserControl.AllEnabled = allenabled;
                // Group flags are read before the loop because each feature item needs its group's
                // state as its header value.
                var SecFeature = ((string)pluginDictionary["Security"] == "ENABLED");
                var PerfFeature = ((string)pluginDictionary["Performance"] == "ENABLED");
                var PrintFeature = ((string)pluginDictionary["Print"] == "ENABLED");
                var WellFeature = ((string)pluginDictionary["WellBeing"] == "ENABLED");

                // Items are added in the order the dictionary enumerates, not in a fixed list
                // order. Keys with no case here, such as the group keys and "AllFeatures", add no
                // item.
                foreach (var item in pluginDictionary)
                {
                    switch (item.Key)
                    {
                        case "LockUnlock":
                            {
                                // For example, "LockUnlock"="ENABLED" with "Security"="DISABLED"
                                // gives an item that is switched on under a header that is
                                // switched off.
                                bool enabled = (item.Value == "ENABLED");
                                tempColl.Add(new PropertyItemsWorkWise("LockUnlock", UIWizardTemplate.WorkWise.Properties.Resources.LOCKUNLOCKPC, UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, enabled, SecFeature));
                            }
                            break;

                        case "Tampering":
                            {
                                bool enabled = (item.Value == "ENABLED");
                                tempColl.Add(new PropertyItemsWorkWise("Tampering", UIWizardTemplate.WorkWise.Properties.Resources.TAMPERDETECTION, UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, enabled, SecFeature));
                            }
                            break;

                        case "DashboardDetails":
                            {
                                bool enabled = (item.Value == "ENABLED");
                                tempColl.Add(new PropertyItemsWorkWise("DashboardDetails", UIWizardTemplate.WorkWise.Properties.Resources.DASHBOARDDETAILS, UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, enabled, PerfFeature));
                            }
                           
                            break;

                       

                        case "TempPC":
                            {
                                bool enabled = (item.Value == "ENABLED");
                                tempColl.Add(new PropertyItemsWorkWise("TempPC", UIWizardTemplate.WorkWise.Properties.Resources.HOTPC, UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, enabled, PerfFeature));
                            }
                            break;

                        

                        case "AddPrinter":
                            {
                                bool enabled = (item.Value == "ENABLED");
                                tempColl.Add(new PropertyItemsWorkWise("AddPrinter", UIWizardTemplate.WorkWise.Properties.Resources.PRINTERDRIVER, UIWizardTemplate.WorkWise.Properties.Resources.PRINTER, enabled, PrintFeature));
                            }
                            break;

                        

                           

                        case "FocusMode":
                            {
                                bool enabled = (item.Value == "ENABLED");
                                tempColl.Add(new PropertyItemsWorkWise("FocusMode", UIWizardTemplate.WorkWise.Properties.Resources.FOCUSMODE, UIWizardTemplate.WorkWise.Properties.Resources.WELLBEING, enabled, WellFeature));

                            }
                            break;
                    }
                }
                // The new collection replaces the page's items only after every key has been read
                // without error.
                wwUserControl.WorkWiseApplications = tempColl;

            }
            catch
            {
                // When this runs, the page keeps the starting items set above, and AllEnabled may
                // already hold the loaded value.
                LogService.GetInstance().Error($"Failed to fetch the LANRAVAN SDK WorkWise plugin properties dictionary data.");
            }

        }


        #region ISummaryViewEditHandler
          
        public override bool BiosPasswordRequired
        {
            // This plugin never requires a BIOS password.
            get { return false; }
        }

        /// <summary>
        /// Fixed size of the plugin view; it pairs with the Width value of 730.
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
                return UIWizardTemplate.WorkWise.Properties.Resources.icon_300p;
            }
        }

        /// <summary>
        /// Builds rows from the current page items on every read, so it shows the latest switch
        /// states.
        /// </summary>
        public override List<WPFUserControls.PluginSummaryData> SummaryPageData
        {
            get
            {
                WorkWiseUserControl2 wwUserControl = navController.PageControls[0] as WorkWiseUserControl2;
                List<PluginSummaryData> plugList = new List<PluginSummaryData>();

                ObservableCollection<PropertyItemsWorkWise> collection = wwUserControl.WorkWiseApplications;

                foreach (PropertyItemsWorkWise item in collection)
                {
                    // Matches on the item's display Name, not on TagValue. An item whose Name
                    // matches none of these literals adds no row, and rows follow the collection's
                    // order.
                    switch (item.Name)
                    {
                        case "Proximity Lock/Unlock":
                            // SettingID values are fixed per setting and are not consecutive; the
                            // value shows "On" or "Off" from the item's Enabled flag.
                            plugList.Add(new PluginSummaryData { SettingID = "1", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.PROXIMITYLOCKUNLOCK, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "Lock/Unlock PC":
                            plugList.Add(new PluginSummaryData { SettingID = "2", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.LOCKUNLOCKPC, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "Tamper Detection":
                            plugList.Add(new PluginSummaryData { SettingID = "3", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.TAMPERDETECTION, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "PC Recovery":
                            plugList.Add(new PluginSummaryData { SettingID = "4", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.SECURITY, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.PCRECOVERY, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "Dashboard Details":
                            plugList.Add(new PluginSummaryData { SettingID = "5", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.DASHBOARDDETAILS, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "HOT PC Detection and Remediation":
                            plugList.Add(new PluginSummaryData { SettingID = "7", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.HOTPC, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "PC Optimization and Recommendation":
                            plugList.Add(new PluginSummaryData { SettingID = "8", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.PERFORMANCE, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.PCOPTIMIZATION, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "Printer Driver Installation":
                            plugList.Add(new PluginSummaryData { SettingID = "11", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.PRINTER, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.PRINTERDRIVER, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                        case "Focus Mode":
                            plugList.Add(new PluginSummaryData { SettingID = "17", SettingGroupName = UIWizardTemplate.WorkWise.Properties.Resources.WELLBEING, SettingName = UIWizardTemplate.WorkWise.Properties.Resources.FOCUSMODE, SettingValue = (item.Enabled ? "On" : "Off") });
                            break;

                    }            
                }

                return plugList;
            }
        }


        public override string PluginTitle
        {
            get
            {
                return "IXVEVO WorkWise";
            }
        }


        /// <summary>
        /// Always throws, so callers must use SummaryPageData to get summary content.
        /// </summary>
        public override Dictionary<string, object> SummaryDataDictionary
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override int Width
        {
            get
            {
                return 730;
            }
        }

        #endregion


        /// <summary>
        /// The argument is not used: every setting ID maps to the plugin title, because this plugin
        /// has a single page.
        /// </summary>
        public string GetTabPageTitleFromSettingID(string settingID)
        {
            return "IXVEVO WorkWise";


        }

    }
}
