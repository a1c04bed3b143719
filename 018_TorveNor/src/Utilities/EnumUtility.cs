/*
 * Moves between enum values and their text by reflection over an enum's public static fields,
 * which are its members. Parsing goes through Enum.Parse or Enum.TryParse first. The name helpers
 * also read BrowsableAttribute to hide members and DescriptionAttribute to show friendlier text,
 * and GetValue falls back to matching that text when parsing fails. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities
{
    /// <summary>
    /// A utility class for enums
    /// </summary>
    public static class EnumUtility
    {
        /// <summary>
        /// Maps a value onto another enum by member name, ignoring case, so a value named Red
        /// becomes the target's Red. A name the target lacks throws ArgumentException, while an
        /// unnamed numeric value arrives as digits and is parsed as a number.
        /// </summary>
        public static T Translate<T>(Enum en)
        {
            return (T)Enum.Parse(typeof(T), en.ToString(),true);
        }

        /// <summary>
        /// Parses an enum value of the type given, falling back to the default value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(string value, T defaultValue)
        {
            // Checked at run time because T carries no enum constraint.
            if (typeof(T).IsEnum == false)
            {
                throw new InvalidOperationException("Type is not a enum");
            }
            object o;
            try
            {
                // A null value throws ArgumentNullException, which derives from ArgumentException,
                // so it also yields the default. Digit strings such as "42" parse even when no
                // member has that value.
                o = Enum.Parse(typeof(T), value, true);
            }
            catch (ArgumentException)
            {
                o = null;
            }

            if (o != null)
                return (T)o;
            return defaultValue;
        }

        /// <summary>
        /// Returns Enum Name or Description if exists
        /// </summary>
        public static string[] GetNames(Type enumType)
        {
            // Names come out in the order GetFields returns the members. A hidden member adds
            // nothing, and a DescriptionAttribute is used even when its text is empty.
            FieldInfo[] fieldInfo = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
            List<string> strings = new List<string>();
            for (int i = 0; i < fieldInfo.Length; i++)
            {
                object[] attributes = fieldInfo[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                if (attributes != null && attributes.Length > 0 &&
                        ((BrowsableAttribute)attributes[0]).Browsable == false)
                {
                    // skip
                }
                else
                {
                    attributes = fieldInfo[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    
                    if (attributes != null && attributes.Length > 0)
                        strings.Add(((DescriptionAttribute)attributes[0]).Description);
                    else
                        strings.Add(fieldInfo[i].Name);
                }
            }
            return strings.ToArray();
        }

        /// <summary>
        /// Retrieves Enum Description from Key
        /// </summary>
        public static string GetName(Type enumType, object value)
        {
            // Matching is on value.ToString(), so an enum value or its exact member name matches,
            // while a plain number such as 1 matches no member and gives null.
            if(value == null) return null;
            if (!enumType.IsEnum)
                throw new InvalidOperationException("Type is not a enum");
                
            string result = null;
            FieldInfo[] fieldInfo = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
            for (int i = 0; i < fieldInfo.Length; i++)
            {
                if (fieldInfo[i].Name != null && fieldInfo[i].Name.Equals(value.ToString()))
                {
                    object[] attributes = fieldInfo[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                    if (attributes != null && attributes.Length > 0 &&
                        ((BrowsableAttribute)attributes[0]).Browsable == false)
                    {
                        // Member names are unique, so skipping a hidden match leaves result null.
                        continue;
                    }
                    result = fieldInfo[i].Name;
                    attributes = fieldInfo[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                    {
                        string description = ((DescriptionAttribute)attributes[0]).Description;
                        // Unlike in GetNames, an empty description falls back to the member name.
                        if (!string.IsNullOrEmpty(description))
                            result = description;
                    }
                    break;
                }
            }
            return result;
        }

        public static TEnum GetValue<TEnum>(string name) where TEnum: struct
        {
            TEnum result = new TEnum();
            // This TryParse is case-sensitive and accepts digit strings. On failure result holds
            // default(TEnum), which is returned if the scan finds nothing.
            if (!Enum.TryParse<TEnum>(name, out result))
            {
                FieldInfo[] fieldInfo = result.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);

                for (int i = 0; i < fieldInfo.Length; i++)
                {
                    var attributes = fieldInfo[i].GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attributes != null && attributes.Length > 0)
                    {
                        foreach (DescriptionAttribute att in attributes)
                        {
                            // A case-insensitive description match ends only the inner loop, so
                            // the scan goes on and a later matching field replaces the result.
                            if(string.Compare(att.Description, name, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                result = (TEnum)fieldInfo[i].GetValue(null);
                                break;
                            }
                        }
                    }
                    if (fieldInfo[i].Name == name)
                    {
                        result = (TEnum)fieldInfo[i].GetValue(null);
                        break;
                    }
                }
            }
            
            return result;
        }
    }
}
