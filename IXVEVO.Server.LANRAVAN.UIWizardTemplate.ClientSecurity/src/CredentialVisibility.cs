/*
 * Which credentials a credential page offers: the primary and auxiliary lists, built for the current
 * Intel Authenticate setting, and what a choice removes from them. Each page's kind of policy
 * (VPNCredeVisibility for remote-access logon) fills them in.
 */
using System.Collections.Generic;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    public abstract class CredentialVisibility
    {
        protected List<string> winLoginPolicyPrimaryCredentialsList = new List<string>();

        protected List<string> winLoginPolicyAuxiliaryCredentialsList = new List<string>();

        public bool IntelAuthenticateEnabled { get; set; }

        public abstract void InitializeLogonCredentials();

        public abstract void GetDisabledCredentials(List<string> selectedCredntialLst, out List<string> newlyAddedCreds);

        public abstract void GetRemovedCredentials(string selectedCredntial, out List<string> newlyAddedCreds);

        public abstract bool validateEntryToAdd(string alreadySelectedEntry, string newEntry);
    }
}
