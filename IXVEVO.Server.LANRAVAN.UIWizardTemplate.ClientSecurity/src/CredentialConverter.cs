/*
 * Translates between credential pairs and their numeric policy form, where each credential is one
 * bit value and a pair is stored as the sum of its two values. It also renders lists of pairs as
 * text. Encoding always looks names up in the Intel-enabled table, which holds every entry of the
 * other table plus three Intel values, while decoding picks the table from the caller's flag.
 * Lists are written as comma-separated numbers and read back by splitting on commas and spaces.
 * Each List overload and its ObservableCollection overload repeat the same steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity.Properties;
using System.Collections.ObjectModel;

namespace IXVEVO.Server.LANRAVAN.UIWizardTemplate.ClientSecurity
{
    static class CredentialConverter
    {
        /// <summary>
        /// Every key is a distinct single bit, which is what lets a sum of two keys be split back
        /// into its parts. Decoding uses this table only when the caller passes isIntelAuthEnabled
        /// as true.
        /// </summary>
        private static Dictionary<uint, string> factorPairListIAEnabled = new Dictionary<uint, string>()
        {
            { 0x01, "Password" },
            { 0x02, "Fingerprint" },
            { 0x04, "Smart Card" },
            { 0x08, "Spare Key" },
            { 0x20, "Contactless Card" },
            { 0x80, "PIN" },
            { 0x100, "Proximity Card" },
            { 0x200, "Bluetooth" },
            { 0x800, "RSA SecureID" },
            { 0x1000, "Virtual Smart Card" },
            { 0x2000, "Intel PIN" },
            { 0x4000, "Intel Bluetooth" },
            { 0x8000, "Intel Fingerprint" },
        };

        /// <summary>
        /// Same keys and names as the table above without the three Intel entries, so a number
        /// carrying an Intel bit decodes differently with this table.
        /// </summary>
        private static Dictionary<uint, string> factorPairListIADisabled = new Dictionary<uint, string>()
        {
            { 0x01, "Password" },
            { 0x02, "Fingerprint" },
            { 0x04, "Smart Card" },
            { 0x08, "Spare Key" },
            { 0x20, "Contactless Card" },
            { 0x80, "PIN" },
            { 0x100, "Proximity Card" },
            { 0x200, "Bluetooth" },
            { 0x800, "RSA SecureID" },
            { 0x1000, "Virtual Smart Card" }
        };
        //Convert a list of pairs to a string
        public static string ConvertCredentialListToString(List<CredentialTuple> authPairs)
        {
            // A pair whose names are both missing from the table encodes as 0 and is skipped.
            // Example: Password with Fingerprint is 0x01 + 0x02 = 3, and PIN alone is 0x80 = 128,
            // which gives "3,128" once the trailing comma is trimmed. An empty list gives "".
            string result = "";
            foreach (CredentialTuple pair in authPairs)
            {
                uint policyNum = ConvertCredentialPairToInt(pair, factorPairListIAEnabled);
                if (policyNum != 0)
                    result += policyNum.ToString() + ",";
            }
            result = result.Trim(new char[] { ',' });
            return result;
        }


        /// <summary>
        /// Same steps as the List overload, for a bound collection.
        /// </summary>
        public static string ConvertCredentialListToString(ObservableCollection<CredentialTuple> authPairs)
        {
            string result = "";
            foreach (CredentialTuple pair in authPairs)
            {
                uint policyNum = ConvertCredentialPairToInt(pair, factorPairListIAEnabled);
                if (policyNum != 0)
                    result += policyNum.ToString() + ",";
            }
            result = result.Trim(new char[] { ',' });
            return result;
        }
        //Convert a string representation of credential list to a list of CredentialTuple pairs
        public static ObservableCollection<CredentialTuple> ConvertStringToCredentialList2(string credString, bool isIntelAuthEnabled)
        {
            // uint.Parse throws FormatException or OverflowException on a bad token, so one bad
            // entry aborts the whole list. An empty or blank string gives an empty collection.
            var result = new ObservableCollection<CredentialTuple>();

            // Splitting on spaces as well as commas accepts "3, 128" as well as the "3,128" the
            // encoder writes.
            var idList = credString.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<uint, string> factorPairList = isIntelAuthEnabled ? factorPairListIAEnabled : factorPairListIADisabled;
            foreach (var id in idList)
            {
                uint pol = uint.Parse(id);
                CredentialTuple credTuple = ConvertIntToCredentialTuple(pol, factorPairList);
                result.Add(credTuple);
            }

            return result;
        }



        //Convert a string representation of credential list to a list of CredentialTuple pairs
        public static List<CredentialTuple> ConvertStringToCredentialList(string credString, bool isIntelAuthEnabled)
        {
            // Same steps as ConvertStringToCredentialList2, returning a List instead.
            var result = new List<CredentialTuple>();

            var idList = credString.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<uint, string> factorPairList = isIntelAuthEnabled ? factorPairListIAEnabled : factorPairListIADisabled;
            foreach (var id in idList)
            {
                uint pol = uint.Parse(id);
                CredentialTuple credTuple = ConvertIntToCredentialTuple(pol, factorPairList);
                result.Add(credTuple);
            }

            return result;
        }

        //Convert CredentialTuple to integer representation
        public static uint ConvertCredentialPairToInt(CredentialTuple pair, Dictionary<uint, string> factorPairList)
        {
            //Find the Primary mode policy value
            uint prim = 0;
            // Scans the whole table. Names are unique, so at most one key matches, and a name
            // absent from the table, such as "No credential at all", leaves the value at 0.
            foreach (var myPair in factorPairList)
            {
                if (myPair.Value == pair.Primary)
                {
                    prim = myPair.Key;
                }
            }

            //Find the Secondary mode policy value
            uint sec = 0;
            foreach (var myPair in factorPairList)
            {
                if (myPair.Value == pair.Secondary)
                {
                    sec = myPair.Key;
                }
            }

            // Adding works like a bitwise OR because distinct names have distinct single-bit keys.
            // The sum does not record which credential was primary, so decoding returns the
            // higher-valued one as Primary.
            return prim + sec;
        }

        //Convert integer representation of a policy to a string representation
        public static CredentialTuple ConvertIntToCredentialTuple(uint policyNum, Dictionary<uint, string> factorPairList)
        {
            // A value that is itself a key decodes as a single credential with no secondary.
            if (factorPairList.ContainsKey(policyNum))
            {
                return new CredentialTuple() { Primary = factorPairList[policyNum], Secondary = "No credential at all" };
            }

            
            uint secondaryVal = 0;
            string primString = "No credential at all";
            string secString = "No credential at all";
            string tertString = "No credential at all";
            
            
            try
            {
                // Takes the largest key strictly below policyNum as Primary and treats the
                // remainder as the Secondary key. Example: 129 is not a key, and the first smaller
                // key going down is 0x80, so Primary is "PIN" and the remainder 1 gives
                // "Password". For 0 no key is smaller, so every field stays "No credential at
                // all".
                foreach (KeyValuePair<uint, string> entry in factorPairList.OrderByDescending(x=>x.Key) )
                {
                    if (policyNum > entry.Key)
                    {
                        primString = entry.Value;
                        secondaryVal = policyNum - entry.Key;
                        break;
                    }
                }

                // A remainder that is not a single key, as when three bits were set, leaves
                // Secondary at "No credential at all".
                if (factorPairList.ContainsKey(secondaryVal))
                {
                    secString = factorPairList[secondaryVal];
                }
            }
            catch
            { 
            
            }
            // Tertiary always comes back as "No credential at all".
            return new CredentialTuple() { Primary = primString, Secondary = secString, Tertiary = tertString };
        }

        /// <summary>
        /// Joins each pair's ToString text, putting the resource string Resources.or, padded with
        /// spaces, between items. A single pair gives just its own text, and an empty list gives
        /// "".
        /// </summary>
        public static string ConvertCredentialListToPropertyString(List<CredentialTuple> authPairs)
        {
            if (authPairs.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            sb.Append(authPairs[0].ToString());
            if (authPairs.Count > 1)
            {
                for (int i = 1; i < authPairs.Count; i++)
                {
                    sb.Append(" " + Resources.@or + " ");
                    sb.Append(authPairs[i].ToString());
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// Same steps as the List overload, for a bound collection.
        /// </summary>
        public static string ConvertCredentialListToPropertyString(ObservableCollection<CredentialTuple> authPairs)
        {
            if (authPairs.Count == 0)
                return "";
            StringBuilder sb = new StringBuilder();
            sb.Append(authPairs[0].ToString());
            if (authPairs.Count > 1)
            {
                for (int i = 1; i < authPairs.Count; i++)
                {
                    sb.Append(" " + Resources.@or + " ");
                    sb.Append(authPairs[i].ToString());
                }
            }
            return sb.ToString();
        }
        
        
    }
}
