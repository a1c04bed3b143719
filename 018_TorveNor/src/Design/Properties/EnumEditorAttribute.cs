/*
 * Edits enum-typed members as a string selection and converts between enum values and their
 * display strings. GetValues lists an enum's public static fields, skips those marked
 * non-browsable, and shows DescriptionAttribute text in place of the field name where present.
 * TypeOverride reports string as the edited type. Convert maps a chosen string back to an enum
 * value, or an enum value to its display string, using the same description-or-name rule.
 * GetEditorData adds IgnoreNulls on top of the base editor data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.ComponentModel;

namespace TorveNor.Design.Properties
{
    public class EnumEditorAttribute : SelectStringEditorAttribute
    {
        /// <summary>
        /// An empty option list goes to the base because GetValues supplies options per member. The
        /// default constructor uses a drop-down list with labelAtTop false.
        /// </summary>
        public EnumEditorAttribute()
            : base(new string[0], SelectStringEditorType.DropdownList, false)
        {

        }

        public EnumEditorAttribute(SelectStringEditorType editorType, bool labelAtTop = true)
            : base(new string[0], editorType, labelAtTop)
        {
            
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = base.GetEditorData(target, member);
            data["IgnoreNulls"] = true; // ALways ignore nulls for Enums
            return data;
        }
        
        /// <summary>
        /// Reads only public static fields, which for an enum are its members, in the order
        /// reflection returns them. For example, enum { A, [Description("Big")] B,
        /// [Browsable(false)] C } gives A, Big.
        /// </summary>
        private static string[] GetNames(Type enumType)
        {
            FieldInfo[] fieldInfos
                = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);

            List<string> names = new List<string>();

            for (int i = 0; i < fieldInfos.Length; ++i)
            {

                // skip non-browasble
                object[] attributes = (object[])fieldInfos[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                if (attributes != null && attributes.Length > 0 && !((BrowsableAttribute)attributes[0]).Browsable)
                    continue;

                attributes = (object[])fieldInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                    names.Add(((DescriptionAttribute)attributes[0]).Description);
                else
                    names.Add(fieldInfos[i].Name);

            }

            return names.ToArray();
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            // MemberType is cast to Type, so any other kind of value there throws
            // InvalidCastException. A null or non-enum type yields no options.
            Type enumType = (Type)member.MemberType;
            if (enumType == null || !enumType.IsEnum)
                return new string[0];
            return GetNames(enumType);
        }

        public override Type TypeOverride
        {
            get
            {
                return typeof(string);
            }
        }

        public override object Convert(Type targetType, object value)
        {
            // For each field, its descriptions are compared case-insensitively first, then its
            // name with an exact, case-sensitive match; the first field matching either way wins.
            // With [Description("Big")] B, both "big" and "B" give B, but "b" gives nothing here.
            if (targetType.IsEnum && value != null && value is string)
            {
                FieldInfo[] fieldInfos
                    = targetType.GetFields(BindingFlags.Public | BindingFlags.Static);
                string val = value as string;
                for (int i = 0; i < fieldInfos.Length; i++)
                {
                    object[] attributes = (object[])fieldInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes != null && attributes.Length > 0){
                        foreach (DescriptionAttribute att in attributes){
                            if (string.Compare(att.Description, val, StringComparison.OrdinalIgnoreCase) == 0) // Support the Description attribute
                            {
                                return fieldInfos[i].GetValue(null);
                            }
                        }
                    }

                    // Do a simple check against the name as well as an unlikely fallback.
                    if (fieldInfos[i].Name == val)
                    {
                        return fieldInfos[i].GetValue(null);
                    }
                }
            } else if (targetType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                // The field whose value equals the given one supplies its first description or its
                // name, the same text GetNames lists for browsable fields. A value matching no
                // field, such as a combination of flags, falls through to the base conversion.
                object val = value;
                FieldInfo[] fieldInfos = val.GetType().GetFields(BindingFlags.Public | BindingFlags.Static);
                for (int i = 0; i < fieldInfos.Length; i++)
                {
                    if (object.Equals(fieldInfos[i].GetValue(null), val))
                    {
                            object[] attributes = (object[])fieldInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                            if (attributes != null && attributes.Length > 0)
                                return ((DescriptionAttribute)attributes[0]).Description;
                            else
                                return fieldInfos[i].Name;
                    }
                }
            }

            // Null values, non-string input for an enum target, unmatched strings and all other
            // type pairs are left to the base class.
            return base.Convert(targetType, value);
        }
    }
}
