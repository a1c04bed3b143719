/*
 * Stores enum members in a string column as the name of their value, passing 254 as the last base
 * argument. On write, Enum.GetName gives the name. On read, the stored name is looked up in a
 * per-type map of public static field names to values. That map is built once per enum type and
 * shared across instances through a static ConcurrentDictionary. An empty or unknown name leaves
 * the member unchanged.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using System.Collections.Concurrent;

namespace TorveNor.Data.ORMapper
{
	/// <summary>
	/// The enum converter assumes that the value of the enum will always alphebetically match the value it represents
	/// (i.e just like how it look in the code using the prefix) as to make refactoring ORMapper.cs easier.
	/// </summary>
	[DataContract]
	public class EnumFieldConverter : BaseConverter
	{
		public EnumFieldConverter() : 
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_String, true, null, null, 254)
		{
		}

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			TorveNor.Utilities.Data.DataMemberAccessor member = accessor;
			// childPropertyType is treated as the enum type here and in GetValue; for a non-enum
			// type nothing is set.
			var newValue = ConvertToEnumValue(childPropertyType, (string)value);
			if(newValue != null)
				member.SetValue(owner, newValue);
		}

		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			var valueObject = accessor.GetValue(owner);
			return ConvertToString(childPropertyType, valueObject);
		}

		/// <summary>
		/// Converts any provided enum value into a string by getting the name of that enum value.
		/// </summary>
		private string ConvertToString(Type enumType, object value)
		{

			// Values outside the enum, and flag combinations that are not one defined value, both
			// become an empty string.
			if (!enumType.IsEnum || !Enum.IsDefined(enumType, value)) //if not an enum type or not actually an enum value,
				return string.Empty;

			return Enum.GetName(enumType, value);
		}

		private static ConcurrentDictionary<Type, ConcurrentDictionary<string, object>> enumTypes = new ConcurrentDictionary<Type, ConcurrentDictionary<string, object>>();
		
		private ConcurrentDictionary<string, object> GetEnumMap(Type t)
		{
			try
			{
				ConcurrentDictionary<string, object> values = null;

				// Two threads may build the same map at once; the last write wins, and both maps
				// hold the same entries.
				if (enumTypes.TryGetValue(t, out values))
				{
					return values;
				}

				values = new ConcurrentDictionary<string, object>();

				// An enum's public static fields are its members, so aliases that share a value
				// each get their own entry.
				var fields = t.GetFields(BindingFlags.Static | BindingFlags.Public);
				for (var i = 0; i < fields.Length; i++)
				{
					values[fields[i].Name] = fields[i].GetValue(null);
				}

				enumTypes[t] = values;
				return values;
			}
			catch (Exception e)
			{
				throw new LoggedException("Error getting enum values - " + t.Name, e);
			}
		}

		/// <summary>
		/// Converts a string with the same value as an enum prefix example and converts it to a true example
		/// (or whatever happens to be in that first place, no longer specific.)
		/// </summary>
		private object ConvertToEnumValue(Type enumType, string valueName)
		{
			if (!enumType.IsEnum || String.IsNullOrEmpty(valueName))
				return null;

            // Only double quotes at either end are removed, and the lookup that follows is
            // case-sensitive.
            valueName = valueName.Trim('"');

			var map = GetEnumMap(enumType);

			object value;
			
			if (map.TryGetValue(valueName, out value))
			{
				return value;
			}

			LogConstants.ORM.Warn("could not find enum value " + valueName + " in type " + enumType.Name);
			return null;
		}

		public override object ConvertParameterValue(object currentValue)
		{
			// Uses the global DynamicORM driver even when this instance was built with another
			// one.
			return DynamicORM.DatabaseDriver.ConvertEnumParameterValue(currentValue);
		}

		public EnumFieldConverter(IORMDatabaseInterface driver) :
			base(driver, DataBaseFieldType.t_String, true, null, null, 254)
		{
		}
	}
}
