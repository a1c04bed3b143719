/*
 * Stores a string array in a text column as its items joined by newline characters, and splits
 * them back on read.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;

namespace TorveNor.Data.ORMapper
{
	public class StringArrayFieldConverter : BaseConverter
	{
		public StringArrayFieldConverter() :
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_Text, false) 
		{ 
		}
		public StringArrayFieldConverter(IORMDatabaseInterface driver) :
			base(driver, DataBaseFieldType.t_Text, false)
		{
		}

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			string temp = (value as string) ?? "";
			// A null or non-string column value becomes an array holding one empty string, not an
			// empty array. An item that contains a newline comes back split in two.
			string[] stringArray = temp.Split('\n');
			accessor.SetValue(owner, stringArray);
		}

		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			string[] temp = (accessor.GetValue(owner) as string[]);
			// A null member is written as an empty string.
			return (string.Join("\n", temp ?? new string[] { }));
		}
	}
}
