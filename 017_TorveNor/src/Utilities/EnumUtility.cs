using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities
{
	public static class EnumUtility
	{
		/// <summary>
		/// Translate one enum into another.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="en"></param>
		/// <returns></returns>
		public static T Translate<T>(Enum en)
		{
			// Matched by member name, ignoring case, so both enums need a member of the same name;
			// a missing name makes Enum.Parse throw.
			return (T)Enum.Parse(typeof(T), en.ToString(), true);
		}


		/// <summary>
		/// Convert a string name to enum of given type. 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="value"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		public static T GetValueOrDefault<T>(string value, T defaultValue)
		{
			if (!typeof(T).IsEnum)
			{
				throw new InvalidOperationException("Type is not a enum");
			}

			// The parse ignores case, and a numeric string such as "5" parses too, even when 5
			// names no member.
			if (Enum.TryParse(typeof(T), value, true, out object parsedValue) && parsedValue != null)
			{
				return (T)parsedValue;
			}

			return defaultValue;
		}

		/// <summary>
		/// This will go through enum of given type and retrieve all their names.
		/// </summary>
		/// <param name="enumType"></param>
		/// <returns></returns>
		public static string[] GetNames(Type enumType)
		{
			FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
			List<string> names = new List<string>();
			for (int i = 0; i < fields.Length; i++)
			{
				object[] customAttributes = fields[i].GetCustomAttributes(typeof(BrowsableAttribute), inherit: false);
				if (customAttributes != null && customAttributes.Length != 0 && !((BrowsableAttribute)customAttributes[0]).Browsable)
				{
					continue;
				}

				customAttributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), inherit: false);
				if (customAttributes != null && customAttributes.Length != 0)
				{
					names.Add(((DescriptionAttribute)customAttributes[0]).Description);
				}
				else
				{
					names.Add(fields[i].Name);
				}
			}

			return names.ToArray();
		}

		/// <summary>
		/// This will try to get name of the enum of given type for the requested value.
		/// If the enum has description added it will return the decription rather than the name.
		/// </summary>
		/// <param name="enumType"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetName(Type enumType, object value)
		{
			if (value == null)
			{
				return null;
			}

			if (!enumType.IsEnum)
			{
				throw new InvalidOperationException("Type is not a enum");
			}

			string result = null;
			FieldInfo[] fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static);
			for (int i = 0; i < fields.Length; i++)
			{
				// Compares to value.ToString(), so an enum value or its exact, case-sensitive name
				// string both match.
				if (fields[i].Name == null || !fields[i].Name.Equals(value.ToString()))
				{
					continue;
				}

				object[] customAttributes = fields[i].GetCustomAttributes(typeof(BrowsableAttribute), inherit: false);
				if (customAttributes != null && customAttributes.Length != 0 && !((BrowsableAttribute)customAttributes[0]).Browsable)
				{
					continue;
				}

				result = fields[i].Name;
				customAttributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), inherit: false);
				if (customAttributes == null || customAttributes.Length == 0)
				{
					break;
				}

				string description = ((DescriptionAttribute)customAttributes[0]).Description;
				if (string.IsNullOrEmpty(description))
				{
					break;
				}

				result = description;
				break;
			}

			return result;
		}

		/// <summary>
		/// This method takes name of the enum of given type and try to get the corresponding value
		/// for the given name. The type needs to be passed as the generic of the method. 
		/// </summary>
		/// <typeparam name="TEnum"></typeparam>
		/// <param name="name"></param>
		/// <returns></returns>
		public static TEnum GetValue<TEnum>(string name) where TEnum : struct
		{
			TEnum result = default(TEnum);
			if (!Enum.TryParse<TEnum>(name, out result))
			{
				FieldInfo[] fields = result.GetType().GetFields(BindingFlags.Public | BindingFlags.Static);
				for (int i = 0; i < fields.Length; i++)
				{
					object[] customAttributes = fields[i].GetCustomAttributes(typeof(DescriptionAttribute), inherit: false);
					if (customAttributes != null && customAttributes.Length != 0)
					{
						object[] array = customAttributes;
						foreach (object attribute in array)
						{
							if (string.Compare(((DescriptionAttribute)attribute).Description, name, StringComparison.InvariantCulture) == 0)
							{
								result = (TEnum)fields[i].GetValue(null);
								// This break only leaves the attribute loop, so the member-name
								// check below still runs for the same field.
								break;
							}
						}
					}

                    if (fields[i].Name == name)
                    {
                        result = (TEnum)fields[i].GetValue(null);
                        break;
                    }

				}
			}

			return result;
		}
	}
}
