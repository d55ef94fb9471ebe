/*
 * Decides whether a new credential pair may join an existing policy list and reports the first
 * rule it breaks. The checks run in a fixed order: identical primary and secondary, an equal
 * existing entry, a combination that reuses a credential already allowed alone, then a lone
 * credential already used in a combination. For the last two checks, credentialStrings names the
 * conflicting credentials. Throughout, "No credential at all" in Secondary marks a lone
 * credential.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    static class CredentialValidator
    {
        /// <summary>
        /// Each conflict check replaces credentialStrings, and the two checks fire only for
        /// opposite shapes of input, so at most one fills it. Example: with existing [Password
        /// alone], adding Password with PIN returns PRIMARY_PRESENT_ALONE and ["Password"]. With
        /// existing [Password with PIN], adding PIN alone returns PRIMARY_PRESENT_IN_COMBINATION
        /// and ["Password","PIN"].
        /// </summary>
        public static CredentialValidationResult IsAddAllowed(List<CredentialTuple> credentialList, CredentialTuple input, out List<string> credentialStrings)
        {
            credentialStrings = new List<string>();
            if( !bothUniqueCredential(input))
                return CredentialValidationResult.INVALID;
            if( isDuplicateCombination( credentialList, input))
                return CredentialValidationResult.DUPLICATE;

            bool result = isPrimaryPresentAlone(credentialList, input, ref credentialStrings);
            if (result)
                return CredentialValidationResult.PRIMARY_PRESENT_ALONE;

            result = isSinglePrimaryPresentInCombination(credentialList, input, ref credentialStrings);
            if (result)
                return CredentialValidationResult.PRIMARY_PRESENT_IN_COMBINATION;

            return CredentialValidationResult.SUCCESS;
        }

        /// <summary>
        /// What counts as the same entry is decided by CredentialTuple.Equals.
        /// </summary>
        private static bool isDuplicateCombination(List<CredentialTuple> credentialList, CredentialTuple input)
        {
            foreach (CredentialTuple cred in credentialList)
            {
                if (cred.Equals(input))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Primary must not be null. An input with "No credential at all" on both sides also fails
        /// here and yields INVALID.
        /// </summary>
        private static  bool bothUniqueCredential(CredentialTuple input)
        {
            if (input.Primary.Equals(input.Secondary))
                return false;
            return true;
        }

        /// <summary>
        /// Runs only for combinations and flags each lone existing entry that matches either input
        /// factor. If both factors match, both names are added.
        /// </summary>
        private static bool isPrimaryPresentAlone(List<CredentialTuple> credentialList, CredentialTuple input, ref List<string> credentialStrings)
        {
            credentialStrings = new List<string>();
            bool result = false;
            if (!input.Secondary.Equals("No credential at all"))
            {
                foreach (CredentialTuple cred in credentialList)
                {
                    if (cred.Primary.Equals(input.Primary) && cred.Secondary.Equals("No credential at all"))
                    {
                        result = true;
                        credentialStrings.Add(cred.Primary);
                        
                    }
                }
                foreach (CredentialTuple cred in credentialList)
                {
                    if (cred.Primary.Equals(input.Secondary) && cred.Secondary.Equals("No credential at all"))
                    {
                        result = true;
                        credentialStrings.Add(cred.Primary);
                        
                    }
                }
            }
                
            return result;
        }

        /// <summary>
        /// Runs only for lone input and flags every existing entry that uses that credential on
        /// either side, adding both of that entry's names.
        /// </summary>
        private static bool isSinglePrimaryPresentInCombination(List<CredentialTuple> credentialList, CredentialTuple input, ref List<string> credentialStrings)
        {
            bool result = false;
            credentialStrings = new List<string>();
            if (input.Secondary.Equals("No credential at all"))
            {
                foreach (CredentialTuple cred in credentialList)
                {
                    if (cred.Primary.Equals(input.Primary) || cred.Secondary.Equals(input.Primary))
                    {
                        result = true;
                        credentialStrings.Add(cred.Primary);
                        credentialStrings.Add(cred.Secondary);
                    }
                }
            }

            return result;
        }

       
        

    }
}
