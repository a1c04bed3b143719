/*
 * Marks the string primary key member of an entity and gives it a KeyFieldConverter in place of
 * any other converter. GetPrimaryKeyPropertyInfo finds the single member carrying this attribute
 * and caches it per type. GetValue reads the key and, when asked, creates and stores a new
 * sequential GUID string for an entity that has none.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;

namespace TorveNor.Data.ORMapper
{
	public class ORMPrimaryKeyFieldAttribute : ORMFieldAttribute
	{
		private static DictionaryCache<Type, DataMemberAccessor> pkInfos = new DictionaryCache<Type, DataMemberAccessor>();

		public ORMPrimaryKeyFieldAttribute(string overrideFieldName) : base(overrideFieldName)
		{
			this.overrideConverter = new KeyFieldConverter();
		}

		public ORMPrimaryKeyFieldAttribute()
		{
			this.overrideConverter = new KeyFieldConverter();
		}

		/// <summary>
		/// Gets the key value on an object. If one does not exist, it will create it, if the boolean parameter is true.
		/// </summary>
		/// <param name="o">The object you are checking.</param>
		/// <param name="createIfNull">If this is a new object, it will create a primary key, if set to true.</param>
		/// <returns></returns>
		public static string GetKeyOnObject(object o, bool createIfNull = false)
		{
			// Goes through the entity's own GetPrimaryKeyValue rather than this attribute; any
			// object that is not an IORMEntity raises LoggedException.
			IORMEntity ent = o as IORMEntity;
			if (!(o is IORMEntity))
				throw new LoggedException("Not an orm entity");
			return ent.GetPrimaryKeyValue(createIfNull);
		}

		public string GetValue(DataMemberAccessor info, object o, bool createIfNull)
		{
			string value = info.GetValue(o) as string;
			if (value == null && createIfNull)
			{
				// A key is generated only when the member is null and createIfNull is true; an
				// empty string is returned as it is.
				value = CreateID();
				this.SetValue(info, o, value);
			}
			return value;
		}

		private static string CreateID()
		{
			return SequentialGuid.NewGuid().ToString();
		}

		public void SetValue(DataMemberAccessor info, object o, string newValue)
		{
			info.SetValue(o, newValue);
		}

		public static DataMemberAccessor GetPrimaryKeyPropertyInfo(Type objectType)
		{
			DataMemberAccessor property;
			if (pkInfos.TryGetValue(objectType, out property))
				return property;

			// Scans all accessors: a second primary key or a non-string key throws at once, and a
			// type with none throws MissingPrimaryKeyException. Only a successful result is
			// cached, so a failing type is scanned again and throws again on every call.
			DataMemberAccessor[] infos = DataUtilities.GetDataMemberAccessorsForClass(objectType, true, false);
			DataMemberAccessor result = null;
			foreach (DataMemberAccessor info in infos)
			{
				object pkAttr = ORMFieldAttribute.Of(info);
				// Type test on the subclass, so a plain ORMFieldAttribute on a member does not
				// count as a key.
				if (pkAttr is ORMPrimaryKeyFieldAttribute)
				{
					if (result != null)
						throw new LoggedException(String.Format("Cannot have more than one PK field in entity. Type:{0} PK1:{1} PK2:{2}", objectType.FullName, result.Name ?? "", info.Name ?? ""));
					if(info.DataType!=typeof(String))
						throw new LoggedException("Only string based primary keys are supported");
					result = info;
				}
			}
			if (result == null)
				throw new MissingPrimaryKeyException("No primary key attribute defined for type " + objectType);
			
			pkInfos[objectType] = result;
			return result;
		}

		public static ORMPrimaryKeyFieldAttribute GetPrimaryKeyAttribute(Type objectType)
		{
			return ORMFieldAttribute.Of(GetPrimaryKeyPropertyInfo(objectType)) as ORMPrimaryKeyFieldAttribute;
		}
	}
}
