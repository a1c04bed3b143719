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
			if (value == null)
			{
				return;
			}
			using (MemoryStream stream = new MemoryStream((byte[])value))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				object obj = null;
					
				if (stream.Length > 0)
				{
					obj = formatter.Deserialize(stream);
				}

				accessor.SetValue(owner, obj);

			}
		}
		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			BinaryFormatter formatter = new BinaryFormatter();

			object obj = accessor.GetValue(owner);
			if (obj == null)
			{
				return null;
			}
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, obj);
				stream.Flush();
				return stream.ToArray();
			}
		}
    }
}
