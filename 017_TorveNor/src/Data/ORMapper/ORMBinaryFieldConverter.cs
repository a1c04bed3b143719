/*
 * Stores any member as a BinaryFormatter payload in a byte-array column. GetValue serializes the
 * member's current value and returns null for a null member. SetValue deserializes the stored
 * bytes back into the member.
 */
using System;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;

using System.IO;

namespace TorveNor.Data.ORMapper
{
	public class ORMBinaryFieldConverter : BaseConverter
	{
		public ORMBinaryFieldConverter() : base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_byteArray, false)
		{
		}

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			// A null column value leaves the member unchanged.
			if (value == null)
			{
				return;
			}
			using (MemoryStream stream = new MemoryStream((byte[])value))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				object propertyValue = null;
					
				// An empty array still clears the member, since propertyValue stays null and is
				// set anyway.
				if (stream.Length > 0)
				{
					propertyValue = formatter.Deserialize(stream);
				}

				accessor.SetValue(owner, propertyValue);

			}
		}
		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			BinaryFormatter formatter = new BinaryFormatter();

			object propertyValue = accessor.GetValue(owner);
			if (propertyValue == null)
			{
				return null;
			}
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, propertyValue);
				stream.Flush();
				return stream.ToArray();
			}
		}
    }
}
