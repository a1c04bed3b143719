/*
 * Copies parsed options into an object's public properties through reflection. Each string,
 * string[], int or int? property whose OptionProperty name has a value gets that value. Any other
 * class-typed property is read and mapped recursively, which is how the nested Clients and
 * Resources objects get filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TorveNor;

namespace CreateModule
{
	internal static class OptionsMapper
	{
		/// <summary>
		/// Holds the objects currently being mapped, so a property that points back to an object
		/// already on the path is not visited again and cannot recurse without end.
		/// </summary>
		static private HashSet<object> parsing = new HashSet<object>();

		public static void MapToProperties(Dictionary<string, Option> options, object instance)
		{
			if (options == null) throw new ArgumentNullException( "options" );
			if (instance == null) throw new ArgumentNullException("instance");

			parsing.Add(instance);

			foreach (PropertyInfo prop in instance.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty))
			{
				var attrs = (OptionPropertyAttribute[]) prop.GetCustomAttributes(typeof (OptionPropertyAttribute), false);

				// Only these four types are filled from options; every other class-typed property
				// is handled by the recursion below.
				if (prop.PropertyType == typeof (string) || prop.PropertyType == typeof (string[]) || prop.PropertyType == typeof(int) 
                    ||prop.PropertyType == typeof(int?))
				{
					if (attrs.Length > 0 && !string.IsNullOrEmpty(attrs[0].OptionName) && options.HasValue(attrs[0].OptionName))
					{
						Option option = options[attrs[0].OptionName];

						if (option != null && option.HasValue)
						{
							if (prop.PropertyType == typeof (string))
							{
								// A string property takes only the first value, so "-version 2.1
								// x" sets "2.1".
								prop.SetValue(instance, option.Values[0], null);
							}
							else if (prop.PropertyType == typeof (string[]))
							{
								prop.SetValue(instance, option.Values, null);
							}
							else if (prop.PropertyType == typeof(int?) || prop.PropertyType == typeof(int))
							{
								int result;

								// "-parallel 4" sets 4; "-parallel x" leaves an int property
								// unchanged but sets an int? property to null.
								if(int.TryParse(option.Values[0], out result))
								{
									prop.SetValue(instance, result, null);
								}
                                else if(prop.PropertyType == typeof(int?))
                                {
                                    prop.SetValue(instance, null, null);
                                }
							}
						}
					}
				}
				else
				{
					//sub class of some type, map its properties too
					if (prop.PropertyType.IsClass)
					{
						// Reading the property can create the object, as the lazy Clients and
						// Resources getters do, so the recursion always has a target there.
						var objInstance = prop.GetValue(instance, null);

						if (objInstance != null 
							&& !parsing.Contains(objInstance)) MapToProperties(options, objInstance);
					}
				}
			}

			// Removing the instance afterwards allows the same object to be mapped again in a
			// later call.
			parsing.Remove(instance);
		}
	}

	internal class OptionPropertyAttribute : Attribute
	{
		public string OptionName { get; set; }

		public OptionPropertyAttribute() { }

		public OptionPropertyAttribute(string optionName)
		{
			OptionName = optionName;
		}
	}
}
