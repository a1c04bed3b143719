/*
 * Stores a member as XML text, using XmlSerializerFactory to get a serializer for the member type.
 * When isChildArray is set, childPropertyType is first turned into its array type through
 * ArrayUtilities. Both directions make the same choice, so the text written can be read back. Null
 * members are written as null, and null column values are skipped on read.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.Utilities;


namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class ORMXmlSerializedFieldConverter : BaseConverter
	{
		#region Constructor

		public ORMXmlSerializedFieldConverter() :
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_Text, false)
		{
            
		}

		public ORMXmlSerializedFieldConverter(IORMDatabaseInterface driver) : base(driver, DataBaseFieldType.t_Text, false)
		{
		}

		#endregion

		#region Setters and Getters

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			if (value == null)
			{
				return;
			}

			if (isChildArray)
			{
				childPropertyType = ArrayUtilities.GetArrayTypeFromType(childPropertyType);
			}

			XmlSerializer serializer = XmlSerializerFactory.GetSerializerForType(childPropertyType);
			// value.ToString() lets the column arrive as any type whose string form is the XML
			// text.
			StringReader sr = new StringReader(value.ToString());
			object deserializedValue = serializer.Deserialize(sr);
			accessor.SetValue(owner, deserializedValue);

		}
		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			if (isChildArray)
			{
				childPropertyType = ArrayUtilities.GetArrayTypeFromType(childPropertyType);
			}
			// The serializer is obtained before the null check, so it is looked up even for null
			// members.
			XmlSerializer serializer = XmlSerializerFactory.GetSerializerForType(childPropertyType);
			
			object obj = accessor.GetValue(owner);
			if (obj == null)
			{
				return null;
			}
			StringWriter writer = new StringWriter();
			serializer.Serialize(writer, obj);
			return writer.ToString();
		}

		#endregion
    }
}
