/*
 * Maps bool members to a numeric column through the Oracle driver. A stored value is true when it
 * is non-zero; true is written as 1, and false or null as 0.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class OracleBooleanConverter : BaseConverter
	{
		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			var member = accessor;
			// The column value must box a short; any other numeric type fails the cast.
			bool output = (value != null) && ((short)value != 0);
			member.SetValue(owner, output);
		}

		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			var value = accessor.GetValue(owner);
			return ((value != null) && ((bool)value)) ? 1 : 0;
		}

		public OracleBooleanConverter() :
			base(OracleDatabaseInterface.GetInstance(), DataBaseFieldType.t_bool, true)
		{ }
	}
}
