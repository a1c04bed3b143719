/*
 * Select-string editor for enum-typed properties. GetValues lists the display names of the
 * member's enum: the DescriptionAttribute text if present, otherwise the field name, skipping
 * fields marked Browsable(false). Names can be left out using a string[] read from a non-public
 * property of the edited object. Because TypeOverride is string, values travel as text: Convert
 * maps a chosen display string back to the enum value through GetEnumValue, and maps an enum value
 * to its display text. IsNullable makes both lookups unwrap Nullable<T> first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using TorveNor.Utilities.Data;
using System.Reflection;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Attribute Class that defines the editor for usage in property grid
    /// </summary>    
    public class EnumEditorAttribute : SelectStringEditorAttribute
    {
        /// <summary>
        /// Name of a non-public instance property on the edited object whose string[] value lists
        /// enum field names to hide.
        /// </summary>
        private string excludeByProperty;

        /// <summary>
        /// Exclusions match field names, not descriptions: for an enum A, B, C where B is described
        /// as "Bee", excluding {"B"} yields the texts for A and C only, while excluding {"Bee"}
        /// removes nothing.
        /// </summary>
        public static string[] GetNames(Type enumType, string[] excludeFields = null)
        {
            FieldInfo[] fieldInfos = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);

            if (excludeFields != null)
            {
                fieldInfos = fieldInfos.Where(n => !excludeFields.Contains(n.Name)).ToArray();
            }

            List<string> values = new List<string>();
            string[] ret;
            for (int i = 0; i < fieldInfos.Length; i++)
            {
                // If it specifies not to browse, then it shouldn't show up in the list.
                object[] browsableAttrs = fieldInfos[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                // A field with no BrowsableAttribute is kept; only an explicit Browsable(false)
                // drops it.
                if (browsableAttrs == null || browsableAttrs.Length == 0 || ((BrowsableAttribute)browsableAttrs[0]).Browsable)
                {
                    object[] attributes = fieldInfos[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                        values.Add(((DescriptionAttribute)attributes[0]).Description);
                    else
                        values.Add(fieldInfos[i].Name);
                }
            }

            ret = values.ToArray();

            return ret;
        }
        /// <summary>
        /// The values array starts empty because GetValues computes the list per member at edit
        /// time.
        /// </summary>
        public EnumEditorAttribute() : base(new string[0], SelectStringEditorType.DropdownList, false)
        {
        }
        public EnumEditorAttribute(SelectStringEditorType editorType, bool labelAtTop = true) : base(new string[0], editorType, labelAtTop)
        {
        }

        public EnumEditorAttribute(SelectStringEditorType editorType, string excludeByProperty, bool labelAtTop = true) : base(new string[0], editorType, labelAtTop)
        {
            this.excludeByProperty = excludeByProperty;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> ret = base.GetEditorData(target, member);
            // Adds an IgnoreNulls entry set to true on top of whatever the base editor data holds.
            ret["IgnoreNulls"] = true;
            return ret;
        }

        protected override string[] GetValues(object target, MemberInformation member)
        {
            Type memberType = (Type)member.MemberType;
            if (IsNullable)
            {
                // With IsNullable, int? style types unwrap to their enum; a type that is not
                // Nullable<T> becomes null here and falls into the empty result below.
                memberType = Nullable.GetUnderlyingType(memberType);
            }
            
            if (memberType == null || !memberType.IsEnum)
            {
                return new string[0];
            }
            
            if (!string.IsNullOrEmpty(excludeByProperty))
            {
                // Only non-public instance properties are searched, so a public property of that
                // name is not found; a missing property yields null through ?. and the full list
                // is used.
                object exclusions = target.GetType().GetProperty(excludeByProperty, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(target);

                // Exclusions are used only when the runtime value is a string[]; any other type
                // falls through to the unfiltered list.
                if (exclusions != null && exclusions.GetType().IsAssignableFrom(typeof(string[])))
                {
                    return GetNames(memberType, (exclusions as string[]));
                }
            }
            // With one argument this resolves to the private GetNames(Type) overload, since C#
            // prefers an overload that needs no default value; it applies the same Browsable and
            // Description rules.
            return GetNames(memberType);
        }

        #region TypeConvert PropertyEditorAttribute Stuff
        /// <summary>
        /// Makes the grid handle this member as text; Convert is what turns it back into the enum.
        /// </summary>
        public override Type TypeOverride 
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// Set as a named attribute argument; it must be true for Nullable&lt;T&gt; enum
        /// properties, or GetValues sees a non-enum type and offers nothing.
        /// </summary>
        public bool IsNullable { get; set; }

        public override object Convert(Type targetType, object value)
        {
            if(IsNullable)
            {
                var nnullableType = Nullable.GetUnderlyingType(targetType);

                if(nnullableType != null)
                {
                    targetType = nnullableType;
                }
            }

            if (targetType.IsEnum)
            {
                string enumValue = value as string;
                if (enumValue != null)
                {
                    // A string that matches no field description or name leaves enumObj null and
                    // falls through to the base conversion.
                    object enumObj = GetEnumValue(targetType, enumValue);
                    if (enumObj != null)
                    {
                        return enumObj;
                    }
                }
            }

            //Check if conversion is going from Enum to string
            if (targetType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                // An empty description from DisplayTextUtils also falls through to the base
                // conversion.
                string description = TorveNor.Utilities.Data.DisplayTextUtils.GetTextForEnum((Enum)value);

                if (!string.IsNullOrEmpty(description))
                    return description;
            }
            return base.Convert(targetType, value);
        }

        /// <summary>
        /// Checks each field's descriptions first with a case-sensitive invariant-culture
        /// comparison, then its exact name, and returns the first field that matches. For example,
        /// a field Red described as "Crimson" is returned for both "Crimson" and "Red". Returns
        /// null when nothing matches.
        /// </summary>
        public static object GetEnumValue(Type targetType, string value)
        {
            FieldInfo[] fields = targetType.GetFields(BindingFlags.Static | BindingFlags.Public);
            string valueName = value;
            foreach (FieldInfo field in fields)
            {
                object[] attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    if (attributes.Cast<DescriptionAttribute>().Any((attr) => string.Compare(attr.Description, valueName, StringComparison.InvariantCulture) == 0))
                        return field.GetValue(null);
                }
                if (field.Name == valueName)
                    return field.GetValue(null);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Returns the first description, or the field name, of the field whose value equals the
        /// argument. It returns null when no single field has that value, e.g. a combined flags
        /// value.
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

        /// <summary>
        /// Same filtering as the public GetNames, but with no exclusion list.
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
    }
}
