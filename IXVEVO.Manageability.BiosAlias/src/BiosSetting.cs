/*
 * Holds one BIOS setting's description, renders it as an XML fragment, and decides when two
 * settings count as the same. ToString writes the fields every setting shares, then branches on
 * Type to add a class name and the children that apply to that kind. The comparer checks Name
 * first, then scalar fields and list sizes, then Category and SequenceInUI only if its constructor
 * asked for them, and list contents last. Its hash reads only Name, Type and ValueType, which
 * Equals always compares, so settings that compare equal get the same hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVEVO.Manageability.BiosAlias
{
    public class BiosSetting
    {
        /// <summary>
        /// Setters are internal, so only code in this assembly fills these properties; outside
        /// callers can only read them.
        /// </summary>
        public string Name { get; internal set; }
        public AccessEnumeration AccessPermissions { get; internal set; }
        public TypeEnumeration Type { get; internal set; }
        public bool IsVisibleInUI { get; internal set; }
        public string Category { get; internal set; }
        public uint SequenceInUI { get; internal set; }
        public bool RequiresPhysicalPresence { get; internal set; }
        public DatatypeEnumeration ValueType { get; internal set; }
        public uint ExpectedNumberOfValues { get; internal set; }
        public List<string> ListOfEncodings { get; internal set; }
        /// <summary>
        /// Neither ToString nor the comparer reads Prerequisites or Current.
        /// </summary>
        public List<string> Prerequisites { get; internal set; }
        /// <summary>
        /// Max and Min are nullable, so a missing bound is left out of the XML rather than written
        /// as zero.
        /// </summary>
        public uint? Max { get; internal set; }
        public uint? Min { get; internal set; }
        public List<SettingValue> ListOfValues { get; internal set; }
        public string Current { get; internal set; }

        /// <summary>
        /// Builds the fragment line by line with CRLF endings. It begins with an XML comment naming
        /// the setting, so Name appears twice in the output.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("\r\n  <!-- SETTING: {0} -->\r\n", Name));
            sb.Append(string.Format("  <BIOSSetting>\r\n"));
            sb.Append(string.Format("      <Name>{0}</Name>\r\n", Name));
            sb.Append(string.Format("      <Path>{0}</Path>\r\n", Category));
            // Booleans are written as 1 or 0, not as true or false.
            sb.Append(string.Format("      <DisplayInUI>{0}</DisplayInUI>\r\n", this.IsVisibleInUI ? 1 : 0));
            // Only readonly_ gives 1; every other access value gives 0.
            sb.Append(string.Format("      <IsReadOnly>{0}</IsReadOnly>\r\n", AccessPermissions == AccessEnumeration.readonly_ ? 1 : 0 ));
            sb.Append(string.Format("      <RequiresPhysicalPresence>{0}</RequiresPhysicalPresence>\r\n", this.RequiresPhysicalPresence? 1 : 0));
            sb.Append(string.Format("      <Sequence>{0}</Sequence>\r\n", SequenceInUI));

            switch (this.Type)
            {

                case TypeEnumeration.GenericEnumerationType:
                    sb.Append(String.Format("      <Class>HPBIOS_BIOSEnumeration</Class>\r\n"));

                    // A null or empty list leaves out the whole ValueList element instead of
                    // writing Count="0".
                    if (ListOfValues != null && ListOfValues.Count > 0)
                    {
                        sb.Append(string.Format("      <ValueList Count=\"{0}\">\r\n", ListOfValues.Count));
                        foreach (SettingValue link in ListOfValues)
                        {
                            sb.Append(string.Format("        <Value>{0}</Value>\r\n", link.Name));
                        }
                        sb.Append(string.Format("      </ValueList>\r\n"));
                    }

                    break;

                case TypeEnumeration.GenericOrderedListType:
                    sb.Append(String.Format("      <Class>HPBIOS_BIOSOrderedList</Class>\r\n"));
                    // Writes the values in their stored order; for an ordered list that order is
                    // the setting's value.
                    if (ListOfValues != null && ListOfValues.Count > 0)
                    {
                        sb.Append(string.Format("      <ValueList Count=\"{0}\">\r\n", ListOfValues.Count));
                        foreach (SettingValue link in ListOfValues)
                        {
                            sb.Append(string.Format("        <Value>{0}</Value>\r\n", link.Name));
                        }
                        sb.Append(string.Format("      </ValueList>\r\n"));
                    }
                    break;

                case TypeEnumeration.GenericStringType:
                    sb.Append(String.Format("      <Class>HPBIOS_BIOSString</Class>\r\n"));
                    if (Max.HasValue)
                        sb.Append(String.Format("      <Max>{0}</Max>\r\n", Max.Value));
                    if (Min.HasValue)
                        sb.Append(String.Format("      <Min>{0}</Min>\r\n", Min.Value));
                    break;

                case TypeEnumeration.GenericPasswordType:
                    sb.Append(String.Format("      <Class>HPBIOS_BIOSPassword</Class>\r\n"));
                    if (Max.HasValue)
                        sb.Append(String.Format("      <Max>{0}</Max>\r\n", Max.Value));
                    if (Min.HasValue)
                        sb.Append(String.Format("      <Min>{0}</Min>\r\n", Min.Value));
                    // Encodings appear only for passwords. A null or empty list leaves out
                    // SupportedEncodings.
                    if (ListOfEncodings != null && ListOfEncodings.Count > 0)
                    {
                        sb.Append(String.Format("      <SupportedEncodings Count=\"{0}\">\r\n", ListOfEncodings.Count));
                        foreach (string encoding in ListOfEncodings)
                        {
                            sb.Append(String.Format("        <Encoding>{0}</Encoding>\r\n", encoding));
                        }
                        sb.Append(String.Format("      </SupportedEncodings>\r\n"));
                    }
                    break;

                case TypeEnumeration.GenericIntegerType:
                    sb.Append(String.Format("      <Class>HPBIOS_BIOSInteger</Class>\r\n"));
                    if (Max.HasValue)
                        sb.Append(String.Format("      <Max>{0}</Max>\r\n", Max.Value));
                    if (Min.HasValue)
                        sb.Append(String.Format("      <Min>{0}</Min>\r\n", Min.Value));
                    break;

                default:
                    // Any Type outside the five cases above throws, so a new TypeEnumeration
                    // member needs its own case here.
                    throw new Exception(String.Format("Unknown datatype: {0}", ValueType.ToString().ToLower()));
            }

            sb.Append(string.Format("  </BIOSSetting>\r\n"));

            return sb.ToString();
        }
    }

    /// <summary>
    /// Decides equality between settings, for example when they are grouped or compared as sets.
    /// </summary>
    internal class BiosSettingEqualityComper : IEqualityComparer<BiosSetting>
    {
        private bool _compareParent;
        private bool _compareSequence;

        /// <summary>
        /// With both flags left false, settings that differ only in Category or SequenceInUI still
        /// count as equal.
        /// </summary>
        public BiosSettingEqualityComper (bool compareParent = false, bool compareSequence = false)
        {
            _compareParent = compareParent;
            _compareSequence = compareSequence;
        }

        public bool Equals(BiosSetting b1, BiosSetting b2)
        {
            // first priority compare is by name
            if (b1.Name != b2.Name)
                return false;

            // Using ?.Count makes a null list differ from an empty one: null?.Count gives null
            // while an empty list gives 0, and null != 0. This step also ensures that when b1's
            // list is not null, b2's is not null either and has the same length, which the later
            // content checks depend on.
            if ((b1.AccessPermissions != b2.AccessPermissions) || 
                (b1.IsVisibleInUI != b2.IsVisibleInUI) ||
                (b1.Max != b2.Max) || 
                (b1.Min != b2.Min) || 
                (b1.ExpectedNumberOfValues != b2.ExpectedNumberOfValues) || 
                (b1.RequiresPhysicalPresence != b2.RequiresPhysicalPresence) || 
                (b1.Type != b2.Type) || 
                (b1.ValueType != b2.ValueType) || 
                (b1.ListOfEncodings?.Count != b2.ListOfEncodings?.Count) || 
                (b1.ListOfValues?.Count != b2.ListOfValues?.Count))
                return false;

            // user specifically request parent tobe part of comparision
            if ( _compareParent && (b1.Category != b2.Category))
                return false;

            // user specifically request sequence tobe part of comparision
            if ( _compareSequence && (b1.SequenceInUI != b2.SequenceInUI))
                return false;

            // If b1's list is null, the count check above has already required b2's to be null
            // too, so there is nothing left to compare.
            if (b1.ListOfValues != null)
            {
                // original from WMI not order by value's name; an ordered list's order is its value
                if (b1.Type == TypeEnumeration.GenericOrderedListType
                    ? !b1.ListOfValues.SequenceEqual(b2.ListOfValues)
                    : !b1.ListOfValues.OrderBy(v => v).SequenceEqual(b2.ListOfValues.OrderBy(v => v)))
                    return false;
            }

            // Encodings are compared without regard to order. For example, {A,B} and {B,A} are
            // equal.
            if (b1.ListOfEncodings != null)
            {
                // original from WMI not order by encoding's name
                if (!b1.ListOfEncodings.OrderBy(e => e).SequenceEqual(b2.ListOfEncodings.OrderBy(e => e)))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Mixes only Name, Type and ValueType, which Equals always compares, so the hash never
        /// disagrees with Equals, whatever the constructor flags are.
        /// </summary>
        public int GetHashCode(BiosSetting bx)
        {
            // Starts from the FNV offset basis. Each step multiplies by the FNV prime and then
            // XORs in one field's hash. A null setting returns just the basis.
            var hash = unchecked((int)2166136261);

            if (bx != null)
            {
                hash = (hash * 16777619) ^ bx.Name.GetHashCode();
                hash = (hash * 16777619) ^ bx.Type.GetHashCode();
                hash = (hash * 16777619) ^ bx.ValueType.GetHashCode();
            }

            return hash;
        }
    }
}
