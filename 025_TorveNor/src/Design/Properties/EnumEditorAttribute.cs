/*
 * Builds a drop-down or other string-choice editor for an enum-typed member. GetValues lists the
 * enum's public static fields as display strings: each field's Description when it has one,
 * otherwise its name. It skips fields marked [Browsable(false)] and, optionally, names listed by a
 * property of the edited object. Convert maps a chosen string back to the enum value and an enum
 * value to its display string. TypeOverride reports string, so the editor works on strings. When
 * IsNullable is set, both paths unwrap Nullable<T> first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    public class EnumEditorAttribute : SelectStringEditorAttribute
    {

        /// <summary>
        /// Exclusions are matched on field names, not descriptions, so hiding a described field
        /// still needs its code name. Only the first BrowsableAttribute and DescriptionAttribute on
        /// a field are read. The result follows the order GetFields returns.
        /// </summary>
        private static string[] GetNames(Type enumType, string[] excludeFields = null)
        {
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            if (excludeFields != null)
                fields = fields.Where(n => !excludeFields.Contains(n.Name)).ToArray();
            List<String> names = new List<String>();
            for (int x = 0; x < fields.Length; x++)
            {
                
                object[] attribs = fields[x].GetCustomAttributes(typeof(BrowsableAttribute), false);
                if ((attribs != null) && (attribs.Length > 0) && (((BrowsableAttribute)attribs[0]).Browsable == false))
                    continue;
                attribs = fields[x].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if ((attribs != null) && (attribs.Length > 0))
                    names.Add(((DescriptionAttribute)attribs[0]).Description);
                else
                    names.Add(fields[x].Name);
            }
            return names.ToArray();
        }
        /// <summary>
        /// Name of an instance non-public property on the edited object whose string[] value lists
        /// enum field names to hide; null or empty turns exclusion off.
        /// </summary>
        protected string excludeByProperty = null;

        /// <summary>
        /// The base gets an empty choice list because the real choices are computed per member in
        /// GetValues.
        /// </summary>
        public EnumEditorAttribute()
            : base(new string[0], SelectStringEditorType.DropdownList, false)
        {
        }

        public EnumEditorAttribute(SelectStringEditorType editorType, bool labelAtTop = true)
            : base(new string[0], editorType, labelAtTop)
        {
        }

        public EnumEditorAttribute(SelectStringEditorType editorType, string excludeByProperty, bool labelAtTop = true)
            : base(new string[0], editorType, labelAtTop)
        {
            this.excludeByProperty = excludeByProperty;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = base.GetEditorData(target, member);
            // Sets IgnoreNulls on the dictionary the base builds, replacing any value the base
            // stored under that key.
            data["IgnoreNulls"] = true;
            return data;
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            var valstype = member.MemberType;
            if (IsNullable)
            {
                valstype = Nullable.GetUnderlyingType(valstype);
            }

            // No choices are offered for a non-enum member type. This includes IsNullable set on a
            // non-nullable type, where GetUnderlyingType returns null.
            if (valstype == null || !valstype.IsEnum)
                return new string[0];

            if (!String.IsNullOrEmpty(excludeByProperty))
            {
                // The lookup finds only instance non-public properties, so a public property of
                // that name is ignored and every field is listed.
                var exprop = target.GetType().GetProperty(excludeByProperty, BindingFlags.Instance | BindingFlags.NonPublic);
                var exval = exprop?.GetValue(target);
                if (exval != null && exval.GetType().IsAssignableFrom(typeof(string[])))
                    return GetNames(valstype, exval as string[]);
            }

            return GetNames(valstype);
        }

        public override Type TypeOverride
        {
            get { return typeof(string); }
        }

        public bool IsNullable { get; set; }

        /// <summary>
        /// Each field's descriptions are compared before its name, and the first matching field in
        /// GetFields order wins. Both comparisons are case-sensitive. Example: for Red marked
        /// [Description("Bright red")], both "Bright red" and "Red" return Red, while "red" falls
        /// through to base.Convert.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (IsNullable)
            {
                var ut = Nullable.GetUnderlyingType(targetType);
                if (ut != null)
                    targetType = ut;
            }

            if (targetType.IsEnum && value != null && value is string)
            {
                FieldInfo[] fields = targetType.GetFields(BindingFlags.Public | BindingFlags.Static);
                string actualVal = (string)value;
                for (int x = 0; x < fields.Length; x++)
                {
                    object[] attribs = fields[x].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if ((attribs != null) && (attribs.Length > 0))
                    {
                        foreach (DescriptionAttribute descElement in attribs)
                        {
                            if (String.Compare(descElement.Description, actualVal, StringComparison.InvariantCulture) == 0)
                                return fields[x].GetValue(null);
                        }
                    }
                    if (fields[x].Name == actualVal)
                        return fields[x].GetValue(null);
                }
            }
            else if (targetType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                // A value that matches no defined field, such as a combination of flags, yields
                // null here and falls through to base.Convert.
                string st = GetEnumDescription((Enum)value);
                if (!String.IsNullOrEmpty(st))
                    return st;
            }
            return base.Convert(targetType, value);
        }

        /// <summary>
        /// Returns the Description of the first public static field whose boxed value equals the
        /// given value, or that field's name if it has no Description; null when no field matches.
        /// </summary>
        internal static string GetEnumDescription(Enum value)
        {
            FieldInfo[] fields = value.GetType().GetFields(BindingFlags.Static | BindingFlags.Public);

            for (int x = 0; x < fields.Length; x++)
            {
                if (object.Equals(fields[x].GetValue(null), value))
                {
                    object[] attribs = fields[x].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if ((attribs != null) && (attribs.Length > 0))
                        return ((DescriptionAttribute)attribs[0]).Description;
                    else
                        return fields[x].Name;
                }
            }
            return null;
        }

    }

}
