/*
 * Stores a member as a DataPair of field name and value, serialized with ObjectGraphSerializer
 * into a byte-array column. On read, the bytes are deserialized with the ForceUpdate reference
 * policy, and the pair's OutputValue is set on the member. If that throws, the same bytes are read
 * with BinaryFormatter instead. A null or non-byte[] column value leaves the member unchanged.
 */
using System;
using System.IO;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Data.ORMapper
{
	/// <summary>
	/// This class allows us to store things like arrays directly into the ORM and have it
	/// spit out a ORM-valid value.
	/// </summary>
	public class ORMDataPairFieldConverter : BaseConverter
	{
		#region Constructor

		public ORMDataPairFieldConverter() :
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_byteArray, false)
		{
			// Empty
		}

		#endregion

		#region Setters and Getters

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName,
			object value, DataMemberAccessor accessor)
		{
			if (value == null || !(value is byte[]))
			{
				return;
			}
			try
			{
				object rawValue = ObjectGraphSerializer.Deserialize((byte[])value, DataGraph.ReferenceUpdatePolicy.ForceUpdate);
				// A result that is not a DataPair is ignored, so the member keeps its value.
				if (rawValue != null)
				{
					DataPair pair = rawValue as DataPair;
					if (pair != null)
					{
						accessor.SetValue(owner, pair.OutputValue);
					}
				}
			}
			catch
			{
				// legacy support for old ORMBinary converter that used a binary formatter.
				using (MemoryStream stream = new MemoryStream((byte[])value))
				{
					// Any exception from the graph read leads here. An empty array sets the member
					// to null, and an exception from BinaryFormatter is not caught.
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					object deserializedValue = null;

					if (stream.Length > 0)
					{
						deserializedValue = formatter.Deserialize(stream);
					}

					accessor.SetValue(owner, deserializedValue);
				}
			}
		}
		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			object value = accessor.GetValue(owner);
			if (value == null)
			{
				return null;
			}
			return ObjectGraphSerializer.Serialize(new DataPair(fieldName, value));
		}
        #endregion

    }
}
