/*
 * Drives a check-list editor whose items are enum member names or their Description text, and
 * converts values between enum collections and string arrays. BuildEditorData lists the enum's
 * public static fields, skipping non-browsable ones and optionally sorting. Convert turns a
 * collection into display strings when the target is string, and turns a string array back into a
 * typed enum array by matching field name or description, throwing on any string that matches
 * neither.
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
		/// <summary>
		/// Null after the parameterless constructor; then the editor gets an empty list and Convert
		/// falls back to each item's runtime type.
		/// </summary>
		private Type enumType;
		bool sort = true;

		public EnumListAttribute() : base("Silverdark.Editors.CheckListEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "CheckListEditor")
		{
		}

		public EnumListAttribute(Type enumType) : this()
		{
            this.enumType = enumType;
			sort = true;
		}
		public EnumListAttribute(Type enumType, bool sort) : this()
		{
            this.enumType = enumType;
			this.sort = sort;
		}

		public bool Sort
		{
			get{ return sort; }
			set{ sort = value; }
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
			// A string is not an ICollection, so only real collections take this branch; a
			// string[] is assumed to hold display strings already and is returned unchanged.
			if (targetType == typeof(string) && value != null && value is ICollection)
			{
                if (value is string[])
                    return (string[])value;

				List<string> result = new List<string>();

				foreach(object subVal in (ICollection)value)
                {
                    if (subVal == null)
                        continue;

                    // Without enumType, non-enum items are skipped; with it, any item whose text
                    // names a public static field of enumType is accepted, such as the string
                    // "Red".
                    if (enumType == null && !subVal.GetType().IsEnum)
                        continue;

                    // Lookup goes through ToString, so a combined flags value such as "A, B" or an
                    // undefined numeric value names no field and is dropped.
                    FieldInfo fi = (enumType ?? subVal.GetType()).GetField(subVal.ToString(), BindingFlags.Static | BindingFlags.Public);
                    if (fi == null)
                        continue;

                    object[] descriptions = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (descriptions != null && descriptions.Length > 0)
                    {
                        result.Add(((DescriptionAttribute)descriptions[0]).Description);
                    }
                    else
                    {
                        result.Add(subVal.ToString());
                    }
                }
				return result.ToArray();
			}
			if (targetType != null && targetType.IsArray && targetType.GetElementType().IsEnum && value != null && value is string[])
            {
				Type elemType = targetType.GetElementType();
				Array result = Array.CreateInstance(elemType,((string[])value).Length);
				FieldInfo[] fields = elemType.GetFields(BindingFlags.Static | BindingFlags.Public);

				for (int i=0; i<result.Length; i++)
				{
					string strVal = ((string[])value)[i];
					FieldInfo descMatch = null;
					// A field whose name equals the string breaks out at once; a description match
					// only ends the inner loop, so scanning continues and a later name or
					// description match replaces it. A name match therefore wins, otherwise the
					// last matching description.
					foreach(System.Reflection.FieldInfo field in fields)
					{
						if (field.Name == strVal)
						{
							descMatch = field;
							break;
						}
						object[] descriptions = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
						if (descriptions != null && descriptions.Length > 0)
						{
							foreach(System.ComponentModel.DescriptionAttribute desc in descriptions)
							{
								// Descriptions compare case-sensitively under the invariant
								// culture, while names compare ordinally with ==.
								if(String.Compare(desc.Description , (strVal) , System.StringComparison.InvariantCulture ) == 0)
								{
									descMatch = field;
									break;
								}
							}
						}
						
					}
					// One unmatched string throws for the whole array, so no partly filled result
					// is returned.
					if (descMatch != null)
						result.SetValue(descMatch.GetValue(null),i);
					else
						throw new LoggedException(
							string.Format("value '{0}' does not belong to enum type '{1}'",strVal , elemType));
				}
				return result;
			}
			// Any other combination, including a null value or target, passes the value through
			// unconverted.
			return value;
		}

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            // The editor receives its item list under the single key "values"; target and member
            // are not used.
            result["values"] = this.BuildEditorData();

            return result;
        }

        private string[] BuildEditorData()
        {
            if (enumType != null && enumType.IsEnum)
            {
                FieldInfo[] fields = enumType.GetFields(BindingFlags.Static | BindingFlags.Public);
                List<string> result = new List<string>();

                for (int i = 0; i < fields.Length; i++)
                {
                    // Fields marked [Browsable(false)] are left out of the editor list.
                    object[] browsable = fields[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                    if (browsable != null && browsable.Length > 0 && ((BrowsableAttribute)browsable[0]).Browsable == false)
                        continue;

                    object[] descriptions = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (descriptions != null && descriptions.Length > 0)
                    {
                        result.Add(((DescriptionAttribute)descriptions[0]).Description);
                    }
                    else
                    {
                        result.Add(fields[i].Name);
                    }
                }

                // When sorting, items are ordered by display text with the default string comparer
                // instead of declaration order.
                if (sort) result.Sort();

                return result.ToArray();
            }

            // Also returned when enumType is set but is not an enum.
            return new string[] { };
        }
	}
}
