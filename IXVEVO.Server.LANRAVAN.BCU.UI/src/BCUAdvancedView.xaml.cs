/*
 * Code-behind for a settings editor control. It takes a shared collection of BcuSetting items,
 * shows a copy of it in the lvSettings list, and keeps that list's default collection view
 * filtered, grouped and sorted as the user toggles views, types a search term or ticks checkboxes.
 * Selection changes flow from the checkbox handlers into each item's first SettingDefinition. From
 * there they go into cascade updates on other settings, a recount of selected rows and, while the
 * "show selected only" box is ticked, a re-filter. Value editors (text, password, combo box,
 * checkbox, ordered-list and Wi-Fi popups) write back into the same shared items, and a change to
 * "Cover Removal Sensor" can show or hide two dependent settings and rebuild the list.
 * Initialization waits for the Loaded event, and most handlers log and swallow their own
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using com.hp.dfm.biosalias;
using SettingDefinition = com.hp.dfm.biosalias.AliasSetting.SettingDefinition;
using IXVEVO.Server.LANRAVAN.BCU.UI.Entities;
using IXVEVO.Server.LANRAVAN.BCU.UI.ViewModel;
using IXVEVO.Server.LANRAVAN.Logger;
using WPFUserControls;
using System.Windows.Controls.Primitives;


namespace IXVEVO.Server.LANRAVAN.BCU.UI
{
    public partial class BCUAdvancedView : UserControl
    {
        /// <summary>
        /// Header of the column last used for sorting; it and the arrow adorner below stay null
        /// until the first header click and are replaced together in gvchSettingName_Click.
        /// </summary>
        GridViewColumnHeader _listViewSortCol = null;
        SortAdorner _listViewSortAdorner = null;
        /// <summary>
        /// Read once per instance from the constructing thread's culture, e.g. "en-US". The
        /// constructor derives _currentLanguage from it, and FilterSearchText uses that as the key
        /// into Labels and Descriptions.
        /// </summary>
        string _currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
        // cut the culture group (for example en-US becomes en)
        string _currentLanguage = System.String.Empty;
        /// <summary>
        /// The caller's collection, kept by reference. Selection, visibility and value changes made
        /// here land on the same BcuSetting objects the caller holds. Cascades, counting guards and
        /// ValidateSettings work from it rather than from the list's view.
        /// </summary>
        CollectionOf<BcuSetting> _aliasSettings;
        /// <summary>
        /// The setting whose popup button was last clicked. OnPopupOrderedListUpdated writes the
        /// popup's result into it, so it must be set before the popup opens.
        /// </summary>
        BcuSetting _tempAliasSetting;
        ILogger _logger;

        /// <summary>
        /// Getter/Setter for ExpandSurePlatFormGroup.
        /// </summary>
        public bool ExpandSurePlatFormGroup { get; set; }

        #region constructor

        /// <summary>
        /// Only stores the collection and works out the language; the list itself is filled later
        /// in Initialize, once Loaded fires.
        /// </summary>
        public BCUAdvancedView(CollectionOf<BcuSetting> bcuSettings)
        {
            try
            {
                _aliasSettings = bcuSettings;
                // cut the culture group (for example en-US becomes en)
                int separatorIndex = _currentCulture.IndexOf('-');
                // Example: "en-US" has its dash at index 2, giving "en"; "fr" has no dash (IndexOf
                // returns -1) and is used whole. The > 0 test also keeps the whole name when a
                // dash is the first character.
                _currentLanguage = separatorIndex > 0 ? _currentCulture.Substring(0, separatorIndex) : _currentCulture;
                _logger = LogService.GetInstance();

                InitializeComponent();

                // The list is bound in Initialize, run from Loaded, because the ScrollViewer,
                // group expanders and other template parts only exist once the control is in a
                // live visual tree.
                Loaded += BCUAdvancedView_Loaded;
            }
            catch (Exception ex)
            {
                // A failure here is logged and swallowed, so the caller still receives an
                // instance.
                _logger.Error("Exception caught in constructor.", ex);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Method for validating settings based on the regular expression / display mask.
        /// Return true if all settings validate else return false.
        /// If there is no defined display mask, settings are considered valid.
        /// </summary>
        /// <returns>true if all settings validate else returns false.</returns>
        public bool ValidateSettings()
        {
            // The validator receives the whole shared collection, not the filtered list view.
            return SettingsValidator.ValidateSettings(_aliasSettings);
        }

        #endregion

        #region ui events

        private void BCUAdvancedView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised again whenever the control is re-attached to a visual tree;
            // each time, the view is reset to the category layout and rebuilt from _aliasSettings.
            Initialize();
        }

        private void txtSearchTerm_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // While a search term is present the "selected only" checkbox is disabled, and
                // that checkbox's Checked handler disables the search box in turn. Each mode
                // installs its own single Filter on the view, so the two cannot be active
                // together.
                if (!string.IsNullOrEmpty(txtSearchTerm.Text))
                    chkShowSelectedSettingsOnly.IsEnabled = false;
                else
                    chkShowSelectedSettingsOnly.IsEnabled = true;

                // Refresh re-runs whatever Filter is installed. With the "selected only" box
                // unchecked that is FilterSearchText, which reads txtSearchTerm.Text on every
                // call.
                CollectionViewSource.GetDefaultView(lvSettings.ItemsSource).Refresh();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while performing filter based search.", ex);
            }
        }

        /// <summary>
        /// The two toggle buttons act as one radio pair: checking either clears the other, and
        /// unchecking either re-checks the other, so one stays checked. Setting IsChecked to the
        /// value it already has raises no event, which keeps the handlers from looping.
        /// </summary>
        private void tbCategoryView_Checked(object sender, RoutedEventArgs e)
        {
            // Clearing the flag means regrouping will not force the SurePlatform expander open;
            // RefreshUI is the only code that sets it to true.
            ExpandSurePlatFormGroup = false;
            // Adds Category grouping and InCategoryOrdering sorting to the current default view.
            CreateGroup();
            tbListView.IsChecked = false;
        }

        private void tbCategoryView_UnChecked(object sender, RoutedEventArgs e)
        {
            tbListView.IsChecked = true;
        }

        private void tbListView_Checked(object sender, RoutedEventArgs e)
        {
            ExpandSurePlatFormGroup = false;
            // RemoveGroup drops both the grouping and every sort description, including one set by
            // a column header click.
            RemoveGroup();
            tbCategoryView.IsChecked = false;
        }

        private void tbListView_UnChecked(object sender, RoutedEventArgs e)
        {
            tbCategoryView.IsChecked = true;
        }

        private void chkShowSelectedSettingsOnly_Checked(object sender, RoutedEventArgs e)
        {
            // Selected-only mode replaces the search filter with FilterShowSelected, which ignores
            // the search text, so the search box is disabled while the mode is on.
            txtSearchTerm.IsEnabled = false;
            AssignFilterForShowOnlySelectedSettings();
        }

        private void chkShowSelectedSettingsOnly_Unchecked(object sender, RoutedEventArgs e)
        {
            txtSearchTerm.IsEnabled = true;
            // Reinstalls FilterSearchText, bringing back every visible row that matches the search
            // box.
            AssignFilterForSearchText();
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // ItemsSource is the full ObservableCollection copy, not the filtered view, so
                // every row is selected, including rows hidden by SettingVisible or by the current
                // filter.
                foreach (AliasSetting aliasSetting in lvSettings.ItemsSource)
                {
                    aliasSetting.Settings[0].IsSelected = true;
                }

                // The counter only counts visible selected rows, so selecting hidden rows does not
                // raise it.
                UpdateCountOfSelectedSettings();

                // Assigning the Filter makes the view re-evaluate every row, so the new selection
                // shows at once; this is only needed in selected-only mode.
                if(chkShowSelectedSettingsOnly.IsChecked == true)
                    AssignFilterForShowOnlySelectedSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while selecting all settings.", ex);
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Walks the full collection in the same way as chkSelectAll_Checked, clearing the
                // first SettingDefinition's IsSelected on every row.
                foreach (AliasSetting aliasSetting in lvSettings.ItemsSource)
                {
                    aliasSetting.Settings[0].IsSelected = false;
                }

                UpdateCountOfSelectedSettings();

                if (chkShowSelectedSettingsOnly.IsChecked == true) 
                    AssignFilterForShowOnlySelectedSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while unselecting all settings.", ex);
            }
        }

        /// <summary>
        /// The header checkbox of a category group carries the category name in its Tag. Every row
        /// whose Category matches that name, ignoring case, gets its first SettingDefinition
        /// selected.
        /// </summary>
        private void chkSelectAllSettingsUnderCategory_Checked(object sender, RoutedEventArgs e)
        {
            string setting = string.Empty;
            try
            {
                if (sender is CheckBox obj)
                {
                    setting = obj.Tag as string;

                    foreach (AliasSetting aliasSetting in lvSettings.ItemsSource)
                    {
                        // Example: Tag "Security" matches rows whose Category is "SECURITY" or
                        // "security", since both sides are upper-cased before comparing. A null
                        // Tag or Category makes ToUpper throw, which the catch logs.
                        if(aliasSetting.Category.ToUpper().Equals(setting.ToUpper()))
                            aliasSetting.Settings[0].IsSelected = true;
                    }

                    UpdateCountOfSelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while selecting all settings under category <" + setting + ">", ex);
            }
        }

        /// <summary>
        /// Mirror of the Checked handler: it clears the selection on every row in the tagged
        /// category and recounts.
        /// </summary>
        private void chkSelectAllSettingsUnderCategory_Unchecked(object sender, RoutedEventArgs e)
        {
            string setting = string.Empty;
            try
            {
                if (sender is CheckBox obj)
                {
                    setting = obj.Tag as string;

                    foreach (AliasSetting aliasSetting in lvSettings.ItemsSource)
                    {
                        if (aliasSetting.Category.ToUpper().Equals(setting.ToUpper()))
                            aliasSetting.Settings[0].IsSelected = false;
                    }

                    UpdateCountOfSelectedSettings();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while unselecting all settings under category <" + setting + ">", ex);
            }
        }

        /// <summary>
        /// Runs when a row's own checkbox is ticked. The row's first SettingDefinition is the
        /// source, and every setting named in its cascade list is forced to selected as well, so
        /// ticking one setting also ticks the settings it cascades to.
        /// </summary>
        private void chkSelectSetting_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                var settingDefinition = ((sender as CheckBox).DataContext as BcuSetting).Settings[0];
                var cascadelist = CascadeHelper.GetCascadeSettingList(settingDefinition);

                if (cascadelist.Count > 0)
                {
                    // Targets are matched by exact Name against the whole shared collection, so
                    // hidden settings are selected as well.
                    foreach (BcuSetting bcuSetting in _aliasSettings)
                    {
                        if (cascadelist.Contains(bcuSetting.Name))
                        {
                            // Enforce the cascade setting to be "IsSelected"
                            bcuSetting.Settings[0].IsSelected = true;
                        }
                    }
                }

                // Ticking "Cover Removal Sensor" (matched ignoring case) can reveal its two
                // dependent settings; the handling reads this definition's new IsSelected and
                // SelectedValue.
                if (string.Equals(settingDefinition.Name, "Cover Removal Sensor", StringComparison.OrdinalIgnoreCase ))
                {
                    // Additional custom handling
                    SurePlatform_CustomHandling(settingDefinition);
                }

                // The recount comes after the cascades, so the number includes the settings they
                // selected.
                UpdateCountOfSelectedSettings();

                if (chkShowSelectedSettingsOnly.IsChecked == true)
                    AssignFilterForShowOnlySelectedSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while selecting a specific setting.", ex);
            }
        }

        /// <summary>
        /// Unticking clears the selection on the same cascade targets, so they are not left
        /// selected without the setting that pulled them in.
        /// </summary>
        private void chkSelectSetting_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                var settingDefinition = ((sender as CheckBox).DataContext as BcuSetting).Settings[0];
                var cascadelist = CascadeHelper.GetCascadeSettingList(settingDefinition);

                // No Count check is needed here: with an empty cascade list the loop matches
                // nothing.
                foreach (BcuSetting bcuSetting in _aliasSettings)
                {
                    if (cascadelist.Contains(bcuSetting.Name))
                    {
                        // Enforce the cascade setting to be "IsNotSelected"
                        bcuSetting.Settings[0].IsSelected = false;
                    }
                }

                // Unticking goes through the same handling; because IsSelected is now false,
                // SurePlatform_CustomHandling hides and deselects the dependent settings.
                if (string.Equals(settingDefinition.Name, "Cover Removal Sensor", StringComparison.OrdinalIgnoreCase ))
                {
                    // Additional custom handling
                    SurePlatform_CustomHandling(settingDefinition);
                }

                UpdateCountOfSelectedSettings();

                if (chkShowSelectedSettingsOnly.IsChecked == true)
                    AssignFilterForShowOnlySelectedSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while unselecting a specific setting.", ex);
            }
        }

        /// <summary>
        /// Column headers carry the bound property name in their Tag. Clicking the same header
        /// again flips ascending to descending and back; clicking another header starts at
        /// ascending.
        /// </summary>
        private void gvchSettingName_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var curHeader = sender as GridViewColumnHeader;
                string sortBy = curHeader.Tag.ToString();

                // The old arrow is removed and all sort descriptions are cleared before the new
                // one is added, so one header sort applies at a time. On the very first click
                // nothing has been stored yet, so nothing is cleared.
                if (_listViewSortCol != null)
                {
                    AdornerLayer.GetAdornerLayer(_listViewSortCol).Remove(_listViewSortAdorner);
                    lvSettings.Items.SortDescriptions.Clear();
                }

                ListSortDirection newDir = ListSortDirection.Ascending;
                // Example: the first click on a header gives Ascending. A second click on it sees
                // Direction == Ascending and gives Descending, and a third sees Descending and
                // returns to Ascending.
                if (_listViewSortCol == curHeader && _listViewSortAdorner.Direction == newDir)
                    newDir = ListSortDirection.Descending;

                _listViewSortCol = curHeader;
                _listViewSortAdorner = new SortAdorner(_listViewSortCol, newDir);
                AdornerLayer.GetAdornerLayer(_listViewSortCol).Add(_listViewSortAdorner);
                // SortDescriptions on Items apply to the same default view that the grouping and
                // filter code use.
                lvSettings.Items.SortDescriptions.Add(new SortDescription(sortBy, newDir));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while sorting the settings in ascending/descending order.", ex);
            }
        }

        private void btnOrderedListValueTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked button's DataContext is the row's setting; storing it lets
                // OnPopupOrderedListUpdated know which setting to update when the popup reports
                // back.
                _tempAliasSetting = (sender as Button)?.DataContext as BcuSetting;

                PopupOrderedList popupOrderedListDialog; 
                
                // Settings whose Template equals the priority template, ignoring case, get the
                // Wi-Fi priority popup, which also receives the whole collection. Everything else,
                // including a null Template, gets PopupBootOrder.
                if (_tempAliasSetting?.Template != null && _tempAliasSetting.Template.Equals(PrebootWifiProfileViewModel.AliasDisplayPriorityTemplate, StringComparison.OrdinalIgnoreCase))
                {
                    // The initial order comes from CreateOrderedList: the saved CSV value if there
                    // is one, otherwise the declared order of the values.
                    popupOrderedListDialog = new PopupPrebootWifiPriorityList(CreateOrderedList(_tempAliasSetting), _aliasSettings);
                }
                else
                {
                    popupOrderedListDialog = new PopupBootOrder(CreateOrderedList(_tempAliasSetting));
                }

                // The handler must be attached before ShowDialog, which blocks until the popup
                // closes; any OrderedListUpdated raised while it is open writes into
                // _tempAliasSetting.
                popupOrderedListDialog.OrderedListUpdated += OnPopupOrderedListUpdated;
                popupOrderedListDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while popping the modal dialog for selecting ordered list setting.", ex);
            }
        }

        private void btnPrebootWifiProfileValueTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _tempAliasSetting = (sender as Button)?.DataContext as BcuSetting;

                // The popup receives the row's setting directly; no result callback is attached
                // here.
                PopupWifiProfile popupPrebootWifiProfile = new PopupWifiProfile(_tempAliasSetting);

                popupPrebootWifiProfile.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while popping the modal dialog for selecting the Preboot Wi-Fi Profile text.", ex);
            }
        }

        private void btnPrebootWifiProfileValueClearTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _tempAliasSetting = (sender as Button)?.DataContext as BcuSetting;
                // Clearing is delegated to a PrebootWifiProfileViewModel built on the row's
                // setting; no dialog is shown.
                PrebootWifiProfileViewModel prebootWifiProfileViewModel = new PrebootWifiProfileViewModel(_tempAliasSetting);

                //Clear the contents
                prebootWifiProfileViewModel.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while popping the modal dialog for clearing the Preboot Wi-Fi Profile.", ex);
            }
        }

        /// <summary>
        /// Called by the ordered-list popup with the user's final order, which is stored as a
        /// comma-plus-space CSV: ["A", "B", "C"] becomes "A, B, C". An empty list makes the join
        /// throw; the catch logs it and the value stays unchanged.
        /// </summary>
        private void OnPopupOrderedListUpdated(List<string> orderedList)
        {
            try
            {
                _tempAliasSetting.Settings[0].SelectedValue = CreateCsvOrderedList(orderedList);
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for OrderedListUpdated event.", ex);
            }
        }

        /// <summary>
        /// PreviewTextInput fires before the typed characters are inserted, so the check uses the
        /// current text with the new input appended at the end. It only recolours the box and never
        /// blocks the input.
        /// </summary>
        private void txtBoxDataTemplate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (sender is TextBox obj)
                {
                    ValidateUserTextInput(obj, obj.Text + e.Text);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewTextInput event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// On leaving the box, the real current text is checked, which replaces any colour set from
        /// the appended text.
        /// </summary>
        private void txtBoxDataTemplate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox obj)
                {
                    ValidateUserTextInput(obj, obj.Text);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for LostFocus event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// Backspace and Delete raise no TextInput event, so deletions are re-checked on key-up,
        /// when Text already reflects them.
        /// </summary>
        private void txtBoxDataTemplate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (sender is TextBox obj)
                {
                    if (e.Key == Key.Back || e.Key == Key.Delete)
                    {
                        ValidateUserTextInput(obj, obj.Text);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewKeyUp event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// Text edits in a value box push cascade updates to other settings. The rules are read
        /// from Values[0] of the row's first SettingDefinition.
        /// </summary>
        private void txtBoxDataTemplate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!(sender is TextBox txtBox))
                {
                    return;
                }
                // The DataContext must be a setting with at least one definition and one value;
                // otherwise the resulting exception is logged by the catch.
                SettingValue selValue = (txtBox.DataContext as AliasSetting).Settings[0].Values[0];

                if (selValue == null)
                {
                    return;
                }

                if (selValue.Cascade == null)
                {
                    return;
                }

                // Each tuple is (target setting name, value name, pattern). A null pattern assigns
                // the named value; otherwise the pattern is applied to the box's current text and
                // the result is assigned. This runs on every text change, so the targets follow
                // the text as it is typed.
                foreach (Tuple<string, string, string> tie in selValue.Cascade)
                {
                    var settingName = tie.Item1;
                    var valueName = tie.Item2;
                    var regex = tie.Item3;

                    if (regex == null)
                    {
                        CascadeByValue(settingName, valueName);
                    }
                    else
                    {
                        CascadeByExtraction(settingName, txtBox.Text, regex);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for TextChanged event on txtBoxDataTemplate.", ex);
            }
        }

        /// <summary>
        /// Uses the same colouring scheme as the text box handlers, but reads Password because
        /// PasswordBox has no Text.
        /// </summary>
        private void passwordValueTemplate_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (sender is PasswordBox obj)
                {
                    ValidateUserPasswordInput(obj, obj.Password + e.Text);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewTextInput event on passwordValueTemplate.", ex);
            }
        }

        private void passwordValueTemplate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is PasswordBox obj)
                {
                    // PasswordBox.Password is not a dependency property and cannot be data-bound,
                    // so it is copied into SelectedValue by hand when focus leaves; until then,
                    // edits are not stored.
                    ValidateUserPasswordInput(obj, obj.Password);
                    (obj.DataContext as AliasSetting).Settings[0].SelectedValue = obj.Password;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for LostFocus event on passwordValueTemplate.", ex);
            }
        }

        private void passwordValueTemplate_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (sender is PasswordBox obj)
                {
                    if (e.Key == Key.Back || e.Key == Key.Delete)
                    {
                        ValidateUserPasswordInput(obj, obj.Password);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for PreviewKeyUp event on passwordValueTemplate.", ex);
            }
        }

        /// <summary>
        /// Combo boxes list SettingValue items. The rules of the newly selected value are applied
        /// to other settings, and regex-based rules extract their value from the selected item's
        /// Label.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!(sender is ComboBox comboBox))
                {
                    return;
                }

                SettingValue selValue = comboBox.SelectedItem as SettingValue;
                // Here the DataContext is the SettingDefinition itself, not the BcuSetting row.
                var settingDefinition = comboBox.DataContext;

                // Specialized handling for Cover Removal Sensor
                if ((settingDefinition is SettingDefinition) && 
                    string.Equals(((SettingDefinition)settingDefinition).Name, "Cover Removal Sensor", StringComparison.OrdinalIgnoreCase ))
                {
                    // Additional custom handling
                    SurePlatform_CustomHandling((SettingDefinition) settingDefinition);
                }

                // The Cover Removal Sensor handling above runs even when the selection is cleared;
                // cascading needs a selected value that has rules.
                if (selValue == null)
                {
                    return;
                }

                if (selValue.Cascade == null)
                {
                    return;
                }

                foreach (Tuple<string, string, string> tie in selValue.Cascade)
                {
                    var settingName = tie.Item1;        // name of the settingName whose value is to be changed
                    var valueName = tie.Item2;          // name of the valueName that the setting's value should be set to
                    var regex = tie.Item3;              // if not null, the valueName is assumed to be the full name of the setting, from which the valueName should be extracted; null if the valueName does not need to be extracted from the name of another setting

                    // if no RegEX is specified, we know that we can look up the valueName's SettingValue and assign it to the target setting's selected value
                    if (regex == null)
                    {
                        CascadeByValue(settingName, valueName);
                    }

                    // if a RegEX is specified, we need to use it to extract the value to be assigned to the targeted setting's value (from the Label property since it is known to have the full name)
                    else
                    {
                        CascadeByExtraction(settingName, selValue.Label, regex);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for SelectionChanged event on ComboBox.", ex);
            }
        }

        #endregion

        #region ui methods

        /// <summary>
        /// Keeps the two dependent settings in step with "Cover Removal Sensor". They are shown
        /// when it is selected with any value other than "Disable", and hidden and deselected
        /// otherwise, including when it is unselected. SelectedValue is compared through ToString,
        /// so it must not be null.
        /// </summary>
        private void SurePlatform_CustomHandling(SettingDefinition changedItem)
        {
            // Example: selected with "Disable" takes the else branch and hides both; unselected
            // with any value also hides them.
            if (changedItem.IsSelected && changedItem.SelectedValue.ToString() != "Disable") //Sensor
            {
                // Only do a full UI reset, if the setting is different.
                if (EnableDisableSurePlatformSettings(true))
                    RefreshUI();
            }
            else
            {
                // Only do a full UI reset, if the setting is different.
                if (EnableDisableSurePlatformSettings(false))
                    RefreshUI();
            }
        }

        /// <summary>
        /// Rebuilds the list after the dependent settings change visibility. A new
        /// ObservableCollection gets a new default view, so filters, grouping and the selected-only
        /// filter are applied again, and the scroll position is carried over from the old view.
        /// </summary>
        private void RefreshUI()
        {
            // Makes Expander_Loaded open the SurePlatform group when the regrouped expanders load.
            ExpandSurePlatFormGroup = true;

            // Save State
            ScrollViewer scrollViewer = FindScrollViewer(lvSettings);
            // If no ScrollViewer is found, the offset defaults to 0 and the restore below does
            // nothing.
            double verticalOffset = scrollViewer?.VerticalOffset ?? 0;
    
            // Full UI Refresh.
            lvSettings.DataContext = _aliasSettings;
            // Replacing the source also drops any column header sort, since that sort lived on the
            // old view.
            lvSettings.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<BcuSetting>(_aliasSettings);
            
            // A view has one Filter, so the second assignment replaces the first; FilterSearchText
            // repeats the visibility check, so hidden rows stay out.
            AssignFilterForShowOnlyVisibleSettings();
            AssignFilterForSearchText();
            // Grouping is rebuilt only in category mode; in list mode the new view stays flat.
            if (tbListView.IsChecked == false)
                CreateGroup();

            // Restore State
            scrollViewer?.ScrollToVerticalOffset(verticalOffset);
            
            // Selected-only mode replaces the search filter last, matching what the checkbox
            // handlers install.
            if (chkShowSelectedSettingsOnly.IsChecked == true)
            {
                AssignFilterForShowOnlySelectedSettings();
            }
            UpdateCountOfSelectedSettings();
        }

        /// <summary>
        /// Locates the current ScrollViewer in the VisualTree corresponding to the specified control.
        /// </summary>
        /// <param name="d"> PArent control container whose visual subtree is to be searched.</param>
        /// <returns>  the instance of the scrollviewer residing in the visual tree</returns>
        private ScrollViewer FindScrollViewer(DependencyObject d)
        {
            // Depth-first search: returns the node itself if it is a ScrollViewer, otherwise the
            // first one found among its descendants in child order, or null.
            if (d is ScrollViewer scrollViewer)
                return scrollViewer;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                ScrollViewer sv = FindScrollViewer(VisualTreeHelper.GetChild(d, i));
                if (sv != null)
                    return sv;
            }

            return null;
        }

        /// <summary>
        /// Shows (true) or hides (false) the settings named "_PowerOffUpOnCoverRemoval" and
        /// "_ClearTPMOnBootAfterCoverRemoval". It returns true only if either one's SettingVisible
        /// actually changed, so callers rebuild the list only when needed.
        /// </summary>
        private bool EnableDisableSurePlatformSettings(bool visible)
        {
            // Additional custom handling
            bool isChanged = false;
            // Names are compared exactly and case-sensitively; a missing setting is skipped
            // without error.
            var powerOff = _aliasSettings.Where(a => a.Name == "_PowerOffUpOnCoverRemoval").FirstOrDefault();
            var clearTPM = _aliasSettings.Where(a => a.Name == "_ClearTPMOnBootAfterCoverRemoval").FirstOrDefault();

            if (!visible)
            {
                // Hiding also deselects, so a hidden setting does not stay selected.
                if (powerOff != null)
                {
                    powerOff.Settings[0].IsSelected = false;
                }

                if (clearTPM != null)
                {
                    clearTPM.Settings[0].IsSelected = false;
                }
            }

            if (powerOff != null)
            {
                if (powerOff.SettingVisible != visible)
                {
                    isChanged = true;
                    powerOff.SettingVisible = visible;
                }
            }

            if (clearTPM != null)
            {
                if (clearTPM.SettingVisible != visible)
                {
                    isChanged = true;
                    clearTPM.SettingVisible = visible;
                }
            }

            // Example: with both settings visible, a call with false deselects and hides them and
            // returns true. A second call with false finds no visibility to change and returns
            // false, though it still clears IsSelected.
            return isChanged;
        }

        private void CascadeImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the cascade icon opens a modal table of the row's first
                // SettingDefinition, titled with the label CascadeHelper returns for the setting's
                // name.
                var cascadeTableViewer = new CascadeTableViewer();
                var aliasSetting = ((Image)sender).DataContext as AliasSetting;

                cascadeTableViewer.CascadeSetting = aliasSetting.Settings[0]; // Primary setting used
                cascadeTableViewer.Title = "Cascade information for \"" + CascadeHelper.GetSettingLabelString(aliasSetting.Name) + "\"";

                cascadeTableViewer.ShowDialog();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for MouseDown event on CascadeImage.", ex);
            }
        }

        private void Initialize()
        {
            try
            {
                // The toggles are set before binding, and CreateGroup is called explicitly after
                // the new source is bound, since only then does the view to group exist.
                tbCategoryView.IsChecked = true;
                tbListView.IsChecked = false;

                // The preboot priority default is filled in before the list is bound, so the first
                // display already shows it.
                SetDefaultPrebootPrioritySettings();
                lvSettings.DataContext = _aliasSettings;
                // The list shows a new ObservableCollection that holds the same BcuSetting
                // objects, so per-item edits are shared with _aliasSettings while the two
                // collections stay separate.
                lvSettings.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<BcuSetting>(_aliasSettings);
                AssignFilterForShowOnlyVisibleSettings();
                // The second filter assignment replaces the first; both exclude rows whose
                // SettingVisible is false.
                AssignFilterForSearchText();
                CreateGroup();

                UpdateCountOfSelectedSettings();

                _logger.Info("Initialization of BIOS Configuration plugin completed...");
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught during initialization of BIOS Configuration plugin.", ex);
            }
        }

        private void UpdateCountOfSelectedSettings()
        {
            // Shows the count in parentheses, e.g. "(3)".
            txtBlkNumberOfSelectedSettings.Text = "(" + CountNumberOfSelectedSettings().ToString() + ")";
        }

        private void SetDefaultPrebootPrioritySettings()
        {
            // When "_PrebootWifiAutoConnPriority" has an empty SelectedValue, its default becomes
            // every value name in declared order as CSV, e.g. values A, B, C give "A, B, C". A
            // non-empty value is left as it is.
            var prebootPriorityAlias = _aliasSettings.FirstOrDefault(a => a.Name == "_PrebootWifiAutoConnPriority");

            if (prebootPriorityAlias?.Settings[0] != null && string.IsNullOrEmpty(prebootPriorityAlias.Settings[0].SelectedValue.ToString()))
            {
                var settings = prebootPriorityAlias.Settings[0].Values.Select(value => value.Name).ToList();

                prebootPriorityAlias.Settings[0].SelectedValue = CreateCsvOrderedList(settings);
            }
        }

        private void Expander_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(e.Source is Expander obj))
            {
                return;
            }
            // Expanders in the group template carry their group key in Tag. The one tagged
            // "SurePlatform" (ignoring case) opens automatically only after RefreshUI has set the
            // flag; other expanders keep their template default.
            if (string.Equals(obj.Tag.ToString(), "SurePlatform", StringComparison.OrdinalIgnoreCase) && ExpandSurePlatFormGroup == true)
                obj.IsExpanded = true;
        } 

        private void CreateGroup()
        {
            try
            {
                // Groups rows by Category and orders them within each group by InCategoryOrdering.
                // Group descriptions are cleared first, so repeated calls give a single grouping
                // level.
                var view = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                view.GroupDescriptions.Clear();
                var groupDescription = new PropertyGroupDescription("Category");
                view.GroupDescriptions.Add(groupDescription);
                view.SortDescriptions.Add(new SortDescription("InCategoryOrdering", ListSortDirection.Ascending));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while creating group.", ex);
            }
        }

        private void RemoveGroup()
        {
            try
            {
                // Returns the view to an ungrouped, unsorted list.
                var view = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                view.GroupDescriptions.Clear();
                view.SortDescriptions.Clear();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while removing group.", ex);
            }
        }

        #endregion


        #region Sorting/Filtering Utility Methods

        private void SortSettingsAlphabeticallyAscending()
        {
            try
            {
                // Replaces any sort with ascending SettingName.
                var view = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription("SettingName", ListSortDirection.Ascending));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while sorting settings in alphabetical ascending order of Setting Name.", ex);
            }
        }

        private void SortSettingsAlphabeticallyDescending()
        {
            try
            {
                // Replaces any sort with descending SettingName.
                var view = (CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource);
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription("SettingName", ListSortDirection.Descending));
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while sorting settings in alphabetical descending order of Setting Name.", ex);
            }
        }

        /// <summary>
        /// Makes FilterShowSelected the view's only filter. Assigning Filter makes the view
        /// re-evaluate every row immediately, which is how selection changes show up in this mode.
        /// </summary>
        private void AssignFilterForShowOnlySelectedSettings()
        {
            try
            {
                ((CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource)).Filter = FilterShowSelected;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while assigning filter for showing only selected settings.", ex);
            }
        }

        /// <summary>
        /// Installs a visibility-only filter, with no search or selection test.
        /// </summary>
        private void AssignFilterForShowOnlyVisibleSettings()
        {
            try
            {
                ((CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource)).Filter = FilterShowVisible;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while assigning filter for showing only selected settings.", ex);
            }
        }

        /// <summary>
        /// Keeps a row only if SettingVisible is true and, while the selected-only box is checked,
        /// its first SettingDefinition is selected; the search text is not consulted. If a row
        /// cannot be read, the error is logged and the row is shown.
        /// </summary>
        private bool FilterShowSelected(object item)
        {
            bool IsFiltered = true;

            try
            {
                // This is the filter for including only the visible items.
                IsFiltered = (item as BcuSetting).SettingVisible;
                if (IsFiltered == false)
                    return IsFiltered;

                if (chkShowSelectedSettingsOnly.IsChecked == true)
                    IsFiltered = (item as AliasSetting).Settings[0].IsSelected;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while filtering only selected settings.", ex);
            }

            return IsFiltered;
        }

        /// <summary>
        /// Keeps rows whose SettingVisible is true; a row that cannot be read is logged and shown.
        /// </summary>
        private bool FilterShowVisible(object item)
        {
            bool IsFiltered = true;

            try
            {
                IsFiltered = (item as BcuSetting).SettingVisible;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while filtering only visible settings.", ex);
            }

            return IsFiltered;
        }


        private void AssignFilterForSearchText()
        {
            try
            {
                ((CollectionView)CollectionViewSource.GetDefaultView(lvSettings.ItemsSource)).Filter = FilterSearchText;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while assigning filter for showing settings containing search text.", ex);
            }
        }

        /// <summary>
        /// Keeps visible rows and, when a search term is typed, only those whose label or
        /// description contains it, ignoring case. Text in the current language is used when both
        /// its label and description exist, otherwise English; rows with neither pair stay shown.
        /// </summary>
        private bool FilterSearchText(object item)
        {
            bool IsFiltered = true;

            try
            {
                // This is the filter for including only the visible items.
                IsFiltered = (item as BcuSetting).SettingVisible;
                if (IsFiltered == false)
                    return IsFiltered;

                if (!string.IsNullOrEmpty(txtSearchTerm.Text))
                {
                    var settingDefinition = item as BcuSetting;

                    // Example: with culture "de-DE" the key is "de". A row with a German label and
                    // description is searched in German, and a row with only English entries falls
                    // back to "en". Both dictionaries must hold the key, or the branch is skipped.
                    if ((settingDefinition != null) && settingDefinition.Labels.ContainsKey(_currentLanguage) && settingDefinition.Descriptions.ContainsKey(_currentLanguage))
                    {
                        IsFiltered = (settingDefinition.Labels[_currentLanguage].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0) ||
                                     (settingDefinition.Descriptions[_currentLanguage].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                    else if ((settingDefinition != null) && settingDefinition.Labels.ContainsKey("en") && settingDefinition.Descriptions.ContainsKey("en"))
                    {
                        IsFiltered = (settingDefinition.Labels["en"].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0) ||
                                     (settingDefinition.Descriptions["en"].IndexOf(txtSearchTerm.Text, StringComparison.OrdinalIgnoreCase) >= 0);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while filtering settings containing search text.", ex);
            }

            return IsFiltered;
        }

        /// <summary>
        /// Counts rows in the list's source copy that are visible and selected, whether or not the
        /// search filter currently shows them. Returns 0 if _aliasSettings is null or if the walk
        /// fails.
        /// </summary>
        private int CountNumberOfSelectedSettings()
        {
            int count = 0;
            try
            {
                if (_aliasSettings != null)
                {
                    foreach (BcuSetting aliasSetting in lvSettings.ItemsSource)
                    {
                        // Count only visible selected items
                        if ((aliasSetting.SettingVisible) && (aliasSetting.Settings[0].IsSelected == true))
                            count++;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while counting number of selected settings.", ex);
            }

            return count;
        }

        #endregion

        #region utilities

        /// <summary>
        /// Method that creates an ordered list of items based on the selected value of setting in order as displayed in orderedList popup.
        /// This method is used in the following scenario only:-
        ///   a) when displaying the contents of the popup, if the Csv of preferred order of selection as well as the Settings[0].Values property are both available, then the Csv is used to establish the order in which the items should be displayed; however, if the Csv is not provided and the Settings[0].Values is available, then the displayed order will be used;
        /// </summary>
        /// <param name="aliasSetting">The alias setting from which the list of selected items is to be picked up.</param>
        /// <returns></returns>
        private List<string> CreateOrderedList(BcuSetting aliasSetting)
        {
            // Returns null when the setting has neither a CSV value nor any values, and the popup
            // then receives that null.
            List<string> orderedList = null;

            try
            {
                // A saved CSV wins, so the popup opens in the order the user last stored. Example:
                // " B, A ,C" becomes ["B", "A", "C"] after trimming, and empty entries from ",,"
                // are dropped.
                if (!string.IsNullOrWhiteSpace(aliasSetting.Settings[0].SelectedValue.ToString()))
                {
                    orderedList = aliasSetting.Settings[0].SelectedValue.ToString().Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                }
                else if (aliasSetting.Settings[0].Values != null && aliasSetting.Settings[0].Values.Count > 0)
                {
                    orderedList = aliasSetting.Settings[0].Values.Select(s => s.Name).ToList();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while creating ordered items list", ex);
            }

            return orderedList;
        }

        /// <summary>
        /// Creates a comma-separated value list out of the list of ordered items
        /// </summary>
        /// <param name="items">list of items that should be converted into Csv</param>
        /// <returns></returns>
        private string CreateCsvOrderedList(List<string> items)
        {
            // Joins with ", " and adds no trailing separator, e.g. ["A"] gives "A". Aggregate
            // without a seed throws on an empty list, so callers must pass at least one item.
            return items.Aggregate((current, next) => current + ", " + next);
        }

        /// <summary>
        /// Event for changing the background color of the textBox for valid (matches regEx) and invalid value.
        /// </summary>
        /// <param name="textBox">current selected textbox</param>
        /// <param name="text">textbox.text</param>
        private void ValidateUserTextInput(TextBox textBox, string text)
        {
            try
            {
                // The TextBox's Tag holds the pattern, and only the background changes: white when
                // empty, light green on a match, light salmon otherwise. IsMatch finds a match
                // anywhere unless the pattern is anchored, e.g. "\d+" accepts "ab1". A null Tag or
                // invalid pattern throws and is logged, leaving the colour as it was.
                Regex regEx = new Regex(textBox.Tag.ToString());

                if (string.IsNullOrEmpty(text))
                {
                    textBox.Background = System.Windows.Media.Brushes.White;
                }
                else if (regEx.IsMatch(text))
                {
                    textBox.Background = System.Windows.Media.Brushes.LightGreen;
                }
                else if (!regEx.IsMatch(text))
                {
                    textBox.Background = System.Windows.Media.Brushes.LightSalmon;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while validating user input with regular expressions.", ex);
            }
        }

        /// <summary>
        /// Event for changing the background color of the textBox for valid (matches regEx) and invalid value.
        /// </summary>
        /// <param name="passwordBox">current selected passwordBox</param>
        /// <param name="text">passwordBox.text</param>
        private void ValidateUserPasswordInput(PasswordBox passwordBox, string text)
        {
            try
            {
                // Same rules as ValidateUserTextInput, with the pattern taken from the
                // PasswordBox's Tag.
                Regex regEx = new Regex(passwordBox.Tag.ToString());

                if (string.IsNullOrEmpty(text))
                {
                    passwordBox.Background = System.Windows.Media.Brushes.White;
                }
                else if (regEx.IsMatch(text))
                {
                    passwordBox.Background = System.Windows.Media.Brushes.LightGreen;
                }
                else if (!regEx.IsMatch(text))
                {
                    passwordBox.Background = System.Windows.Media.Brushes.LightSalmon;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while validating user input password with regular expressions.", ex);
            }
        }

        /// <summary>
        /// Method that performs cascade by values
        /// </summary>
        /// <param name="settingName">name of the alias whose value have to be changed as per tuple</param>
        /// <param name="valueName">name of the value that the setting's value should be set to.</param>
        private void CascadeByValue(string settingName, string valueName)
        {
            try
            {
                // Only the first setting with exactly this name is changed, and no match leaves
                // everything unchanged. The stored value is the label string CascadeHelper finds
                // for valueName in that setting's first definition.
                foreach (BcuSetting bcuSetting in _aliasSettings)
                {
                    if (bcuSetting.Name == settingName)
                    {
                        bcuSetting.Settings[0].SelectedValue = CascadeHelper.GetValueLabelString(bcuSetting.Settings[0], valueName);

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while doing cascade by value.", ex);
            }
        }

        /// <summary>
        /// Method that performs cascade by extraction
        /// </summary>
        /// <param name="settingName">name of the alias whose value have to be changed as per tuple</param>
        /// <param name="regEx">if not null, the valueName is assumed to be the full name of the setting, from which the valueName should be extracted; null if the valueName does not need to be extracted from the name of another setting</param>
        private void CascadeByExtraction(string settingName, string completeValue, string regEx)
        {
            try
            {
                // Same lookup as CascadeByValue, but the stored value is what CascadeHelper
                // computes by applying regEx to completeValue, the source box's text or the
                // selected value's label.
                foreach (BcuSetting bcuSetting in _aliasSettings)
                {
                    if (bcuSetting.Name == settingName)
                    {
                        bcuSetting.Settings[0].SelectedValue = CascadeHelper.ComputeValueFromRegex(completeValue, regEx);

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught while doing cascade by extraction.", ex);
            }
        }

        /// <summary>
        /// Helper function that extracts a SettingValue from a SettingDefinition with the matching SelectedValue
        /// </summary>
        /// <param name="settingDefinition"></param>
        /// <returns>
        /// SettingValue: the SettingValue that matches the SelectedValue.
        /// </returns>
        private SettingValue GetSelectedValue(SettingDefinition settingDefinition)
        {
            // Returns the first SettingValue whose Values list contains the definition's
            // SelectedValue. A SelectedValue that is not a string becomes null in the comparison
            // below.
            foreach (SettingValue settingValue in settingDefinition.Values)
            {
                foreach (string value in settingValue.Values)
                {
                    // == on strings compares content, ordinally and case-sensitively.
                    if (value == settingDefinition.SelectedValue as string)
                    {
                        return settingValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Event for checkbox.
        /// </summary>
        /// <param name="sender">the checkbox that was clicked</param>
        /// <param name="e">not used</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is CheckBox checkBox))
                    return;

                // Click is raised by user interaction, not when IsChecked changes through binding.
                // The matching SettingValue is found from the definition's current SelectedValue,
                // and its rules are applied as in ComboBox_SelectionChanged.
                var bcuSetting = (checkBox.DataContext as BcuSetting);

                SettingValue selValue = GetSelectedValue(bcuSetting.Settings[0]);

                // No matching value, or a value without rules, means there is nothing to cascade.
                if (selValue == null)
                {
                    return;
                }

                if (selValue.Cascade == null)
                {
                    return;
                }

                foreach (Tuple<string, string, string> tie in selValue.Cascade)
                {
                    var settingName = tie.Item1;        // name of the settingName whose value is to be changed
                    var valueName = tie.Item2;          // name of the valueName that the setting's value should be set to
                    var regex = tie.Item3;              // if not null, the valueName is assumed to be the full name of the setting, from which the valueName should be extracted; null if the valueName does not need to be extracted from the name of another setting

                    // if no RegEX is specified, we know that we can look up the valueName's SettingValue and assign it to the target setting's selected value
                    if (regex == null)
                    {
                        CascadeByValue(settingName, valueName);
                    }

                    // if a RegEX is specified, we need to use it to extract the value to be assigned to the targeted setting's value (from the Label property since it is known to have the full name)
                    else
                    {
                        CascadeByExtraction(settingName, selValue.Label, regex);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception caught in event handler for SelectionChanged event on ComboBox.", ex);
            }
        }

        #endregion
    }
}
