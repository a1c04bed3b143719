/*
 * Lets an enum-typed property be edited as a check list of strings. The editor data lists the
 * enum's public fields, leaving out those marked Browsable(false). Each is shown by its
 * Description text or else its name, and the list is optionally sorted. Convert maps in both
 * directions: a collection of enum values becomes a string array of the same display texts, and a
 * string array becomes a typed enum array by matching field names or descriptions. TypeOverride
 * reports string as the type the editor works with.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace TorveNor.Design.Properties.Attributes
{
	public class EnumListAttribute : PropertyEditorDataProviderAttribute
    {
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "CheckListEditor";

        private bool sort = true;
        /// <summary>
        /// When null, GetEditorData returns an empty list and ConvertToStringArray uses each item's
        /// own type, skipping items that aren't enums.
        /// </summary>
        private Type enumType = null;

        public EnumListAttribute()
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {

        }

        public EnumListAttribute(Type enumType)
            : this()
        {
            this.enumType = enumType;
            sort = true;
        }

        public EnumListAttribute(Type enumType, bool sort)
            : this()
        {
            this.enumType = enumType;
            this.sort = sort;
        }

        public bool Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
            }
        }

        public override System.Type TypeOverride
        {
            get
            {
                return typeof(string);
            }
        }

        /// <summary>
        /// string[] is also an ICollection, so a string array aimed at a string target takes the
        /// first branch and is returned unchanged. Any other combination passes the value through
        /// as is.
        /// </summary>
        public override object Convert(System.Type targetType, object value)
        {
            if (targetType == typeof(string) && value != null && value is ICollection)
            {
                return ConvertToStringArray(value);
            }
            if (targetType != null && targetType.IsArray && targetType.GetElementType().IsEnum && value != null && value is string[])
                return ConvertToEnumArray(targetType, value);
            else
                return value;
        }

        private object ConvertToStringArray(object value)
        {
            if (value is string[])
                return (string[])value;

            List<string> ret = new List<string>();

            ICollection valueCollection = (ICollection)value;

            foreach (object valueItem in valueCollection)
            {
                if (valueItem == null || (enumType == null && !valueItem.GetType().IsEnum))
                    continue;

                Type actualEnumType = (enumType == null ? valueItem.GetType() : enumType);
                // Looks up the field named by the value's text. A flags combination such as "A,
                // B", or an undefined number, names no field and is dropped.
                FieldInfo fieldInfo = actualEnumType.GetField(valueItem.ToString(), BindingFlags.Static | BindingFlags.Public);

                if (fieldInfo == null)
                {
                    continue;
                }

                // Only the first Description attribute is used.
                object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                    ret.Add(((DescriptionAttribute)attributes[0]).Description);
                else
                    ret.Add(valueItem.ToString());
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Builds an array of the target's element type, resolving each string to the field with
        /// that name or Description.
        /// </summary>
        private static object ConvertToEnumArray(Type targetType, object value)
        {
            Type enumType = targetType.GetElementType();

            Array valueArray = Array.CreateInstance(enumType, ((string[])value).Length);


            FieldInfo[] fields = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
            for (int i = 0; i < valueArray.Length; i++)
            {
                string stringValue = ((string[])value)[i];
                FieldInfo selectedInfo = null;

                foreach (FieldInfo info in fields)
                {
                    if (info.Name == stringValue)
                    {
                        selectedInfo = info;
                        break;
                    }

                    // A description match does not end the outer scan, so a later field whose name
                    // or description matches replaces it; a name match ends the scan at once.
                    object[] attributes = info.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                    {
                        foreach (DescriptionAttribute attr in attributes)
                        {
                            if (string.Compare(attr.Description, stringValue, StringComparison.InvariantCulture) == 0)
                            {
                                selectedInfo = info;
                                break;
                            }
                        }
                    }
                }

                // A string matching no field stops the whole conversion with an exception naming
                // the value and the enum type.
                if (selectedInfo != null)
                    valueArray.SetValue(selectedInfo.GetValue(null), i);
                else
                    throw new Exception(string.Format("value '{0}' does not belong to enum type '{1}'", stringValue, enumType));
            }
            return valueArray;
        }

        /// <summary>
        /// The editor gets the possible values under the key "values"; target and member are not
        /// used.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["values"] = this.BuildEditorData();
            return data;
        }

        private string[] BuildEditorData()
        {

            if (enumType != null && enumType.IsEnum)
            {
                FieldInfo[] fields = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
                List<string> ret = new List<string>();
                for (int i = 0; i < fields.Length; i++)
                {
                    object[] attributes = fields[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                    // A field marked Browsable(false) is left out of the list.
                    if (attributes != null && attributes.Length > 0 && !((BrowsableAttribute)attributes[0]).Browsable)
                        continue;


                    attributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                        ret.Add(((DescriptionAttribute)attributes[0]).Description);
                    else
                        ret.Add(fields[i].Name);
                }
                // Sorting uses the display texts, so the order can differ from declaration order.
                if (sort)
                    ret.Sort();
                return ret.ToArray();
            }
            else
                return new string[0];
        }
	}
}
