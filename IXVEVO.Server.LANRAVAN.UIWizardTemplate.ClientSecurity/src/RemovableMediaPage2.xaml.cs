/*
 * Binds four JITAValue2 controls, one for each of storage and CD/DVD for administrators and
 * standard users, to eight settings under the RemovableMedia entry of the plugin information
 * manager. The private properties forward each control's JitaAccess and JitaDuration, so the load
 * and save code can use setting names. PopulateUIFromPluginDictionary parses stored text into the
 * controls, and PopulatePluginDictionaryFromUI writes the controls back as text under the same
 * eight keys, so saving and then loading restores the same values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using IXVEVO.Server.LANRAVAN.UI.Templates.Interfaces;
using IXVEVO.Server.LANRAVAN.SDKCore;
using System.Windows.Markup;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public partial class RemovableMediaPage2 : UserControl, ITabbedPluginPage
    {
        public RemovableMediaPage2()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Each property forwards straight to one control and nothing is cached on the page, so a
        /// read always returns the control's current state.
        /// </summary>
        private WPFUserControls.JITAccess RemovableStorageAccessAdmin
        {
            get { return jitaValueRemstorageAdmin.JitaAccess; }
            set { jitaValueRemstorageAdmin.JitaAccess = value; }
        }

        private WPFUserControls.JITAccess RemovableStorageAccessUser
        {
            get { return jitaValueRemstorageUser.JitaAccess; }
            set { jitaValueRemstorageUser.JitaAccess = value; }
        }

        private WPFUserControls.JITAccess CdDvdAccessAdmin
        {
            get { return jitaValueCdromAdmin.JitaAccess; }
            set { jitaValueCdromAdmin.JitaAccess = value; }
        }

        private WPFUserControls.JITAccess CdDvdAccessUser
        {
            get { return jitaValueCdromUser.JitaAccess; }
            set { jitaValueCdromUser.JitaAccess = value; }
        }

        /// <summary>
        /// Duration counterparts of the access properties, passed to and from the control's
        /// JitaDuration unchanged, with no range check on this page.
        /// </summary>
        private int RemovableStorageJitaDurationAdmin
        {
            get { return jitaValueRemstorageAdmin.JitaDuration; }
            set { jitaValueRemstorageAdmin.JitaDuration = value; }
        }

        private int RemovableStorageJitaDurationUser
        {
            get { return jitaValueRemstorageUser.JitaDuration; }
            set { jitaValueRemstorageUser.JitaDuration = value; }
        }

        private int CdDvdJitaDurationAdmin
        {
            get { return jitaValueCdromAdmin.JitaDuration; }
            set { jitaValueCdromAdmin.JitaDuration = value; }
        }

        private int CdDvdJitaDurationUser
        {
            get { return jitaValueCdromUser.JitaDuration; }
            set { jitaValueCdromUser.JitaDuration = value; }
        }
        #endregion Properties

        #region ITabbedPluginPage Members

        /// <summary>
        /// All eight keys must be present and hold integer text. A missing key throws
        /// KeyNotFoundException and non-numeric text throws FormatException, which stops the load
        /// partway with the earlier controls already set.
        /// </summary>
        void ITabbedPluginPage.PopulateUIFromPluginDictionary(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, dynamic> dictionaryMobileSecurityPage2 = pluginInfoManager[FeatureType.RemovableMedia];

            // The int-to-enum cast is unchecked, so a stored number with no matching JITAccess
            // member still reaches the control unchanged; "1" becomes whichever member has value
            // 1.
            RemovableStorageAccessAdmin = (WPFUserControls.JITAccess)Int32.Parse(dictionaryMobileSecurityPage2["RemovableStorageAccessAdmin"]);
            RemovableStorageAccessUser = (WPFUserControls.JITAccess)Int32.Parse(dictionaryMobileSecurityPage2["RemovableStorageAccessUser"]);
            CdDvdAccessAdmin = (WPFUserControls.JITAccess)Int32.Parse(dictionaryMobileSecurityPage2["CdDvdAccessAdmin"]);
            CdDvdAccessUser = (WPFUserControls.JITAccess)Int32.Parse(dictionaryMobileSecurityPage2["CdDvdAccessUser"]);
            RemovableStorageJitaDurationAdmin = Int32.Parse(dictionaryMobileSecurityPage2["RemovableStorageJitaDurationAdmin"]);
            RemovableStorageJitaDurationUser = Int32.Parse(dictionaryMobileSecurityPage2["RemovableStorageJitaDurationUser"]);
            CdDvdJitaDurationAdmin = Int32.Parse(dictionaryMobileSecurityPage2["CdDvdJitaDurationAdmin"]);
            CdDvdJitaDurationUser = Int32.Parse(dictionaryMobileSecurityPage2["CdDvdJitaDurationUser"]);
        }

        void ITabbedPluginPage.PopulatePluginDictionaryFromUI(IPluginInformationManager pluginInfoManager)
        {
            Dictionary<string, object> dictionaryMobileSecurityPage2 = pluginInfoManager[FeatureType.RemovableMedia];

            // Access values are stored as the enum's underlying number in text, for example a
            // member with value 2 becomes "2", which is the form the loader parses back.
            dictionaryMobileSecurityPage2["RemovableStorageAccessAdmin"] = ((int)RemovableStorageAccessAdmin).ToString();
            dictionaryMobileSecurityPage2["RemovableStorageAccessUser"] = ((int)RemovableStorageAccessUser).ToString();
            dictionaryMobileSecurityPage2["CdDvdAccessAdmin"] = ((int)CdDvdAccessAdmin).ToString();
            dictionaryMobileSecurityPage2["CdDvdAccessUser"] = ((int)CdDvdAccessUser).ToString();
            // Durations are written as plain integer text, so 30 becomes "30". Keys not written
            // here stay as they already are in the dictionary.
            dictionaryMobileSecurityPage2["RemovableStorageJitaDurationAdmin"] = RemovableStorageJitaDurationAdmin.ToString();
            dictionaryMobileSecurityPage2["RemovableStorageJitaDurationUser"] = RemovableStorageJitaDurationUser.ToString();
            dictionaryMobileSecurityPage2["CdDvdJitaDurationAdmin"] = CdDvdJitaDurationAdmin.ToString();
            dictionaryMobileSecurityPage2["CdDvdJitaDurationUser"] = CdDvdJitaDurationUser.ToString();
        }
        #endregion ITabbedPluginPage Members


    }
}
