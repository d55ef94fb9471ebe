/*
 * Builds the credential names offered for remote-access logon and works out which ones can still
 * be picked once one is chosen. Both lists are rebuilt from scratch on every query, so the
 * inherited IntelAuthenticateEnabled flag is read at that moment. When the flag is set, Intel
 * Bluetooth, Intel Fingerprint and Intel PIN replace plain Bluetooth and PIN, and the primary list
 * also gains Intel Face. GetDisabledCredentials filters the primary list through
 * validateEntryToAdd, which drops the chosen entry and its Intel or plain counterpart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// provides basic feature of credential page visiblity with minor modification
    /// </summary>
    public class VPNCredeVisibility : CredentialVisibility
    {
        /// <summary>
        /// Fills the inherited auxiliary list in the same order as the primary list, but without
        /// Intel Face, so the two lists are identical when Intel Authenticate is off.
        /// </summary>
        public override void InitializeLogonCredentials()
        {
            winLoginPolicyAuxiliaryCredentialsList = new List<string>();
            winLoginPolicyAuxiliaryCredentialsList.Add("Password");
            winLoginPolicyAuxiliaryCredentialsList.Add("Fingerprint");
            winLoginPolicyAuxiliaryCredentialsList.Add("Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Contactless Card");
            winLoginPolicyAuxiliaryCredentialsList.Add("Proximity Card");
            if (IntelAuthenticateEnabled)
            {
                winLoginPolicyAuxiliaryCredentialsList.Add("Intel Bluetooth");
                winLoginPolicyAuxiliaryCredentialsList.Add("Intel Fingerprint");
                winLoginPolicyAuxiliaryCredentialsList.Add("Intel PIN");
            }
            else
            {
                winLoginPolicyAuxiliaryCredentialsList.Add("Bluetooth");
                winLoginPolicyAuxiliaryCredentialsList.Add("PIN");
            }
        }

        /// <summary>
        /// The Intel branch adds Intel Face, which only this list carries.
        /// </summary>
        public void InitializePrimaryCredentials()
        {
            winLoginPolicyPrimaryCredentialsList = new List<string>();
            winLoginPolicyPrimaryCredentialsList.Add("Password");
            winLoginPolicyPrimaryCredentialsList.Add("Fingerprint");
            winLoginPolicyPrimaryCredentialsList.Add("Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Virtual Smart Card");
            winLoginPolicyPrimaryCredentialsList.Add("Contactless Card");
            winLoginPolicyPrimaryCredentialsList.Add("Proximity Card");
            if (IntelAuthenticateEnabled)
            {
                winLoginPolicyPrimaryCredentialsList.Add("Intel Bluetooth");
                winLoginPolicyPrimaryCredentialsList.Add("Intel Fingerprint");
                winLoginPolicyPrimaryCredentialsList.Add("Intel PIN");
                winLoginPolicyPrimaryCredentialsList.Add("Intel Face");
            }
            else
            {
                winLoginPolicyPrimaryCredentialsList.Add("Bluetooth");
                winLoginPolicyPrimaryCredentialsList.Add("PIN");
            }
        }

        /// <summary>
        /// Returns the primary entries still selectable after the first entry of
        /// selectedCredntialLst. That list must hold at least one item, or indexing it throws
        /// ArgumentOutOfRangeException. Example with Intel Authenticate on and ["Fingerprint"]
        /// selected: of the ten primary entries, "Fingerprint" and "Intel Fingerprint" are
        /// rejected, which leaves eight.
        /// </summary>
        public override void GetDisabledCredentials(List<String> selectedCredntialLst, out List<string> newlyAddedCreds)
        {
            InitializeLogonCredentials();
            InitializePrimaryCredentials();
            newlyAddedCreds = new List<string>();

            List<string> availableListClone = new List<string>();

            // Only the first selection is compared pairwise; later selections matter only to the
            // fingerprint check below.
            string alreadySelected = selectedCredntialLst[0];
            //calculate already selected and corresponding entries to disable
            foreach (string listEntity in winLoginPolicyPrimaryCredentialsList)
            {
                // validateEntryToAdd treats its two arguments symmetrically, so passing the
                // candidate first gives the same answer.
                if (validateEntryToAdd(listEntity, alreadySelected))
                {
                    availableListClone.Add(listEntity);
                }
            }

            #region  special handling
            // Looks at every selected entry, not just the first. For example, selecting
            // ["Password","Fingerprint"] still removes "Intel Fingerprint", even though the
            // pairwise check above only compared against "Password".
            if (IntelAuthenticateEnabled)
            {
                if (selectedCredntialLst.Contains("Fingerprint") && availableListClone.Contains("Intel Fingerprint"))
                {
                    availableListClone.Remove("Intel Fingerprint");
                }
                else if (selectedCredntialLst.Contains("Intel Fingerprint") && availableListClone.Contains("Fingerprint"))
                {
                    availableListClone.Remove("Fingerprint");
                }
            }
            #endregion

            // Replaces the empty list created at the start, so callers always receive a non-null
            // list.
            newlyAddedCreds = availableListClone;
        }
        /// <summary>
        /// Rebuilds both lists for the current Intel Authenticate setting, then returns the
        /// primary entries that do not appear in the auxiliary list.
        /// </summary>
        public override void GetRemovedCredentials(string selectedCredntial, out List<string> newlyAddedCreds)
        {
            InitializeLogonCredentials();
            InitializePrimaryCredentials();
            newlyAddedCreds = new List<string>();
            List<string> availableListClone = new List<string>();


            foreach (string listEntity in winLoginPolicyPrimaryCredentialsList)
            {
                if (!winLoginPolicyAuxiliaryCredentialsList.Contains(listEntity))
                {
                    newlyAddedCreds.Add(listEntity);
                }
            }
        }
        /// <summary>
        /// Returns false when newEntry equals alreadySelectedEntry or is its Intel or plain
        /// counterpart for fingerprint or Bluetooth. Every other pair is allowed, including "PIN"
        /// with "Intel PIN". Comparisons are ordinal and case-sensitive, and alreadySelectedEntry
        /// must not be null because Equals is called on it at the end.
        /// </summary>
        public override bool validateEntryToAdd(string alreadySelectedEntry, string newEntry)
        {
            //place special login
            if (alreadySelectedEntry == "Fingerprint")
            {
                if (newEntry.Equals("Intel Fingerprint"))
                {
                    return false;
                }
            }
            else if (alreadySelectedEntry == "Intel Fingerprint")
            {
                if (newEntry.Equals("Fingerprint"))
                {
                    return false;
                }
            }

            if (alreadySelectedEntry == "Bluetooth")
            {
                if (newEntry.Equals("Intel Bluetooth"))
                {
                    return false;
                }
            }
            else if (alreadySelectedEntry == "Intel Bluetooth")
            {
                if (newEntry.Equals("Bluetooth"))
                {
                    return false;
                }
            }



            if (alreadySelectedEntry.Equals(newEntry))
            {
                return false;
            }
            else return true;
        }
    }
}
