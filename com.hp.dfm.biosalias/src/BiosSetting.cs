/*
 * Holds the description of one BIOS setting and renders it as an XML fragment for a BIOSSetting
 * element. Properties have internal setters, so only code inside this assembly fills them in,
 * while other callers can only read them. ToString writes the common elements first. It then
 * branches on Type to pick the Class element and the type-specific children: a value list for
 * enumerations and ordered lists, Max and Min bounds for strings, passwords and integers, and
 * supported encodings for passwords.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace com.hp.dfm.biosalias
{
    public class BiosSetting
    {
        public string Name { get; internal set; }
        public AccessEnumeration AccessPermissions { get; internal set; }
        public TypeEnumeration Type { get; internal set; }
        public bool IsVisibleInUI { get; internal set; }
        public string Category { get; internal set; }
        public uint SequenceInUI { get; internal set; }
        public bool RequiresPhysicalPresence { get; internal set; }
        public DatatypeEnumeration ValueType { get; internal set; }
        public uint ExpectedNumberOfValues { get; internal set; }

        /// <summary>
        /// Read by ToString only for password settings, where each entry becomes an Encoding
        /// element.
        /// </summary>
        public List<string> ListOfEncodings { get; internal set; }
        public List<string> Prerequisites { get; internal set; }
        /// <summary>
        /// Nullable so that an absent bound can be told apart from zero; a null Max or Min leaves
        /// its element out of the output entirely.
        /// </summary>
        public uint? Max { get; internal set; }
        public uint? Min { get; internal set; }

        /// <summary>
        /// Entries are written by their Name, in list order, for enumeration and ordered-list
        /// settings.
        /// </summary>
        public List<SettingValue> ListOfValues { get; internal set; }

        public string Current { get; internal set; }


        /// <summary>
        /// CA1065 flags exceptions thrown from ToString; it is suppressed here because the default
        /// branch below throws.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1065", Justification = "The default case should not be executed", Scope = "Just for this method")]
        public override string ToString()
        {
            var builder = new StringBuilder();

            // Each line ends with CRLF and is indented with spaces, so the result is a ready-made
            // block that can be joined with other settings' output; the leading blank line and XML
            // comment separate consecutive settings.
            builder.Append(string.Format("\r\n  <!-- SETTING: {0} -->\r\n", Name));
            builder.Append(string.Format("  <BIOSSetting>\r\n", new object[] { }));
            builder.Append(string.Format("      <Name>{0}</Name>\r\n", Name));
            // Category is emitted under the Path element.
            builder.Append(string.Format("      <Path>{0}</Path>\r\n", Category));
            builder.Append(string.Format("      <DisplayInUI>{0}</DisplayInUI>\r\n", (IsVisibleInUI ? 1 : 0)));             // Note: Changed True and false to 0 or 1 respectively
            // Only AccessEnumeration.readonly_ maps to 1; every other access value writes 0.
            builder.Append(string.Format("      <IsReadOnly>{0}</IsReadOnly>\r\n", (AccessPermissions == AccessEnumeration.readonly_ ? 1 : 0)));  // Note: Changed True and false to 0 or 1 respectively
            builder.Append(string.Format("      <RequiresPhysicalPresence>{0}</RequiresPhysicalPresence>\r\n", (RequiresPhysicalPresence ? 1 : 0)));  // Note: Changed True and false to 0 or 1 respectively
            builder.Append(string.Format("      <Sequence>{0}</Sequence>\r\n", SequenceInUI));

            // Type alone decides the Class element and which optional children follow.
            switch (Type)
            {
                #region enums

                case TypeEnumeration.GenericEnumerationType:
                    {
                        builder.Append("      <Class>HPBIOS_BIOSEnumeration</Class>\r\n");

                        // A null or empty list writes no ValueList at all rather than an empty
                        // one; with three values the output is a ValueList with Count="3" and
                        // three Value lines.
                        if (ListOfValues != null && ListOfValues.Count > 0)
                        {
                            builder.Append(string.Format("      <ValueList Count=\"{0}\">\r\n", ListOfValues.Count));
                            foreach (SettingValue pair in ListOfValues)
                            {
                                builder.Append(string.Format("        <Value>{0}</Value>\r\n", pair.Name));
                            }
                            builder.Append(string.Format("      </ValueList>\r\n", new object[] { }));
                        }

                        break;
                    }

                #endregion

                #region orders

                case TypeEnumeration.GenericOrderedListType:
                    {
                        // Same layout as the enumeration branch, and the order of ListOfValues is
                        // kept in the output.
                        builder.Append("      <Class>HPBIOS_BIOSOrderedList</Class>\r\n");

                        if (ListOfValues != null && ListOfValues.Count > 0)
                        {
                            builder.Append(string.Format("      <ValueList Count=\"{0}\">\r\n", ListOfValues.Count));
                            foreach (SettingValue pair in ListOfValues)
                            {
                                builder.Append(string.Format("        <Value>{0}</Value>\r\n", pair.Name));
                            }
                            builder.Append(string.Format("      </ValueList>\r\n", new object[] { }));
                        }

                        break;
                    }

                #endregion

                #region strings

                case TypeEnumeration.GenericStringType:
                    {
                        builder.Append("      <Class>HPBIOS_BIOSString</Class>\r\n");

                        // With Max set to 32 and Min unset, only <Max>32</Max> is written.
                        if (Max.HasValue)
                            builder.Append(string.Format("      <Max>{0}</Max>\r\n", Max.Value));

                        if (Min.HasValue)
                            builder.Append(string.Format("      <Min>{0}</Min>\r\n", Min.Value));

                        break;
                    }

                #endregion

                #region passwords

                case TypeEnumeration.GenericPasswordType:
                    {
                        builder.Append("      <Class>HPBIOS_BIOSPassword</Class>\r\n");

                        if (Max.HasValue)
                            builder.Append(string.Format("      <Max>{0}</Max>\r\n", Max.Value));

                        if (Min.HasValue)
                            builder.Append(string.Format("      <Min>{0}</Min>\r\n", Min.Value));

                        // Encodings follow the bounds and use the same Count-attribute pattern as
                        // value lists; they are left out when the list is null or empty.
                        if (ListOfEncodings != null && ListOfEncodings.Count > 0)
                        {
                            builder.Append(string.Format("      <SupportedEncodings Count=\"{0}\">\r\n", ListOfEncodings.Count));
                            foreach (string val in ListOfEncodings)
                            {
                                builder.Append(string.Format("        <Encoding>{0}</Encoding>\r\n", val));
                            }
                            builder.Append(string.Format("      </SupportedEncodings>\r\n", new object[] { }));
                        }
                        break;
                    }

                #endregion

                #region ints

                case TypeEnumeration.GenericIntegerType:
                    {
                        builder.Append("      <Class>HPBIOS_BIOSInteger</Class>\r\n");

                        if (Max.HasValue)
                            builder.Append(string.Format("      <Max>{0}</Max>\r\n", Max.Value));

                        if (Min.HasValue)
                            builder.Append(string.Format("      <Min>{0}</Min>\r\n", Min.Value));
                        break;
                    }

                #endregion

                // Any Type outside the five handled cases aborts serialization with an exception,
                // so no partial fragment is returned.
                default:
                    {
                        throw new Exception(string.Format("Unknown datatype: {0}", ValueType.ToString().ToLower()));
                    }
            }

            // Closes the element opened at the top; every branch that does not throw reaches this
            // line.
            builder.Append("  </BIOSSetting>\r\n");

            return builder.ToString();
        }
    }
}
