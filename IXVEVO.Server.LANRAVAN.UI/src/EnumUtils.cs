/*
 * Maps enum members to and from the text shown in the UI, which is a member's DescriptionAttribute
 * text when it has one and otherwise its name. GetEnumValue reverses GetDescriptionString by
 * passing every name of the type through it.
 */
using System;
using System.ComponentModel;

namespace IXVEVO.Server.LANRAVAN.UI
{
    /// <summary>
    /// This class converts enum values in UI appropriate for the user to understand.
    /// </summary>
    public class EnumUtils
    {
        /// <summary>
        /// Following method gives enum description.
        /// </summary>
        /// <param name="value">enum object</param>
        /// <returns>returns enum description</returns>
        public static string GetDescriptionString(Enum value)
        {
            // Looks up the field named by ToString, so the value must be a single defined member;
            // a combined flag value or an undefined number has no such field.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// Gets Enum value by description string. 
        /// </summary>
        /// <param name="value">description string</param>
        /// <param name="enumType">enum type</param>       
        /// <returns>returns enum object</returns>
        public static Object GetEnumValue(String value, Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            foreach (string name in names)
            {
                // The comparison is exact and case-sensitive, and the first declared match wins,
                // so a member without a description is found by its own name.
                if (GetDescriptionString((Enum)Enum.Parse(enumType, name)).Equals(value))
                {
                    return Enum.Parse(enumType, name);
                }
            }

            throw new ArgumentException("The string is not a description or value of the specified enum.");
        }
    }
}
