/*
 * Decides whether two BiosSetting objects describe the same setting, for use by hashed collections
 * and LINQ operations that accept an IEqualityComparer. Equals checks scalar fields and list
 * counts first, then optionally Category and SequenceInUI, and compares list contents last.
 * GetHashCode draws only on fields that Equals requires to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.hp.dfm.biosalias
{
    /// <summary>
    /// Class for comparing two BiosSettings
    /// </summary>
    class BiosSettingEqualityComper : IEqualityComparer<BiosSetting>
    {
        /// <summary>
        /// Both flags are fixed at construction; with the defaults, two settings that differ only
        /// in Category or SequenceInUI compare equal.
        /// </summary>
        private bool _compareParent;
        private bool _compareSequence;

        public BiosSettingEqualityComper(bool compareParent = false, bool compareSequence = false)
        {
            this._compareParent = compareParent;
            this._compareSequence = compareSequence;
        }

        public bool Equals(BiosSetting b1, BiosSetting b2)
        {
            //check for Name existence
            if (b1.Name != b2.Name)
                return false;

            //check for performance critical elements

            if (b1.AccessPermissions != b2.AccessPermissions)
                return false;
            if (b1.IsVisibleInUI != b2.IsVisibleInUI)
                return false;
            if (b1.Max    != b2.Max)
                return false;
            if (b1.Min != b2.Min)
                return false;
            if (b1.ExpectedNumberOfValues != b2.ExpectedNumberOfValues)
                return false;
            if (b1.RequiresPhysicalPresence != b2.RequiresPhysicalPresence)
                return false;
            if (b1.Type != b2.Type)
                return false;
            if (b1.ValueType != b2.ValueType)
                return false;
            // The null-conditional makes a null list differ from an empty one, because a null list
            // yields a null Count and an empty list yields 0. Passing this check also means that
            // b2's list is non-null whenever b1's is, which the content checks below rely on.
            if (b1.ListOfEncodings?.Count != b2.ListOfEncodings?.Count)
                return false;
            if (b1.ListOfValues?.Count != b2.ListOfValues?.Count)
                return false;

            //just for parent Check
            if (this._compareParent)
            {
                if (b1.Category != b2.Category)
                    return false;
            }

            //just for sequence Check
            if (this._compareSequence)
            {
                if (b1.SequenceInUI != b2.SequenceInUI)
                    return false;
            }

            //check sorted lists; an ordered list's order is its value
            if (b1.ListOfValues != null)
            {
                // Lists that are not ordered are sorted before comparison, so values [A, B] and
                // [B, A] match for an enumeration but not for an ordered list.
                if (b1.Type == TypeEnumeration.GenericOrderedListType
                    ? !b1.ListOfValues.SequenceEqual(b2.ListOfValues)
                    : !b1.ListOfValues.OrderBy(v => v).SequenceEqual(b2.ListOfValues.OrderBy(v => v)))
                    return false;
            }
            //check sorted list
            if (b1.ListOfEncodings != null)
            {
                if (!b1.ListOfEncodings.OrderBy(e => e).SequenceEqual(b2.ListOfEncodings.OrderBy(e => e)))
                    return false;
            }

            return true;
        }

        public int GetHashCode(BiosSetting bx)
        {
            // The seed constant exceeds int.MaxValue, so it needs unchecked to be cast to int.
            int hCode = unchecked((int)0x811c9dc5);
            if (bx != null)
            {
                // Each step multiplies by a fixed constant and xors in one field's hash. Name,
                // Type and ValueType must all be equal for Equals to succeed, so settings that
                // compare equal always get the same hash.
                hCode = hCode * 0x01000193 ^ bx.Name.GetHashCode();
                hCode = hCode * 0x01000193 ^ bx.Type.GetHashCode();
                hCode = hCode * 0x01000193 ^ bx.ValueType.GetHashCode(); ;
            }
            return hCode;
        }
    }
}
