using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;


namespace TorveNor.Utilities
{
    /// <summary>
    /// Utility methods for use with the System.Enum for converting enumerations types, getting enum names from values, and values from name.
    /// Allows the user of a description attribute on an enum value to set a name other than the display default
    /// as well as set an enum as unbrowsable.
    /// </summary>
	public static class EnumUtility
	{
        /// <summary>
        /// Translates an enum of different type to a similar enum with different type
        /// </summary>
        /// <typeparam name="T">the enum type to translate the value to</typeparam>
        /// <param name="en">the value to translate</param>
        /// <returns>The translated value</returns>
        public static T Translate<T>(Enum en)
        {
            // Matching is by member name ignoring case; a name missing from T makes Enum.Parse
            // throw.
            return (T)Enum.Parse(typeof(T), en.ToString(), true);
        }

		public static T GetValueOrDefault<T>(string value, T defaultValue)
		{
			if(!typeof(T).IsEnum)
			{
				throw new InvalidOperationException("Type is not a enum");
			}
			object o;
			// Only a non-matching name falls back to the default; a null value makes Enum.Parse
			// throw ArgumentNullException, which is not caught here.
			try { o = Enum.Parse(typeof(T), value,true); }
			catch (ArgumentException) { o = null; }
			if(o != null)
			{
				return (T)o;
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets the Names of the enum. If any fields are decorated with the DescriptionAttribute the display name
        /// will be the description instead of its C# accessor name.
		/// </summary>
		/// <param name="enumType">the actual enum type to loop through</param>
		/// <returns>a string array of all the names of the enumeration</returns>
        public static string[] GetNames(Type enumType)
        {
            // Only public static fields are read, which for an enum are its members in declaration
            // order.
            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            List<string> retVal = new List<string>();
            for (int i = 0; i < fields.Length; i++)
            {
                object[] attributes = fields[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                // if the attribute is given and the Browsable property is set to false, do not add its name into the retVal array
                if (attributes != null && attributes.Length > 0 && !((BrowsableAttribute)attributes[0]).Browsable)
                {
                    // do nothing, just skip this case
                }
                else
                {
                    /// Determine if the value has a description value
                    attributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
                    if (attributes != null && attributes.Length > 0) retVal.Add(((DescriptionAttribute)attributes[0]).Description);
                    else retVal.Add(fields[i].Name);
                }
            }
            return retVal.ToArray();
        }


        /// <summary>
        /// Gets the name of the enum value. If the enum value is decorated with a description attribute
        /// the description will be returned instead of the actual value.
        /// </summary>
        /// <param name="enumType">the enum type to get the value from</param>
        /// <param name="value">the value of the enum accessor</param>
        /// <returns>the display name of the enum value</returns>
        public static String GetName(Type enumType, object value)
        {
            // This compares references, so it only returns null for a null value.
            if (value == default!) return null!;
            if (!enumType.IsEnum) throw new InvalidOperationException("Type is not a enum");

            string? retVal = null;

            FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
            for (int i = 0; i < fields.Length; i++)
            {
                // Matching uses the value's ToString, so a combined flag value or an undefined
                // number never matches a field and null comes back.
                if (fields[i].Name != null && fields[i].Name.Equals(value.ToString()))
                {
                    object[] attributes = fields[i].GetCustomAttributes(typeof(BrowsableAttribute), false);
                    // A value marked not browsable returns null instead of its name.
                    if (attributes != null && attributes.Length > 0 && !((BrowsableAttribute)attributes[0]).Browsable) continue;

                    retVal = fields[i].Name;

                    attributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), false);

                    if (attributes != null && attributes.Length > 0)
                    {
                        string? description = ((DescriptionAttribute)attributes[0]).Description;
                        if (!string.IsNullOrEmpty(description)) retVal = description;
                    }

                    break;
                }
            }
            return retVal!;
        }

		/// <summary>
		/// Gets the enum member value for the specified name. will also check to see if 
		/// any values have custom names.
		/// </summary>
		/// <typeparam name="TEnum">enum type</typeparam>
		/// <param name="name">its name (or default string value)</param>
		/// <returns>the enum member accessor</returns>
		public static TEnum GetValue<TEnum>(string name) where TEnum : struct
		{
			TEnum ret = default(TEnum);
			// Enum.TryParse is case-sensitive here and also accepts numeric strings.
			if (!Enum.TryParse(name, out ret))
			{
				//we try one last time checking custom names
				FieldInfo[] fields = ret.GetType().GetFields(BindingFlags.Public | BindingFlags.Static);

				for (var i = 0; i < fields.Length; i++)
				{
					//we do value names first (which are not browsable)
					object[] attributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), false);
					if (attributes != null && attributes.Length > 0)
					{
						foreach (DescriptionAttribute da in attributes)
						{
							if (String.Compare(da.Description, name, StringComparison.InvariantCulture) == 0)
							{
								ret = (TEnum)fields[i].GetValue(null);
								// This break only leaves the attribute loop, and ret is kept
								// unless a later field's name equals the input exactly. When
								// nothing matches, ret is left as whatever TryParse set it to.
								break;
							}
						}
					}
					if (fields[i].Name == name)
					{
						ret = (TEnum)fields[i].GetValue(null);
						break;
					}
				}
			}

			return ret;
		}
	}
}
