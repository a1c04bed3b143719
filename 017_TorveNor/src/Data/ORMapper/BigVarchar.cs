/*
 * Converter for string columns that passes 500 as the last base-constructor argument. It takes the
 * driver from the caller or from DynamicORM.DatabaseDriver and adds no conversion of its own.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class BigVarchar : BaseConverter
	{
		public BigVarchar() : 
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_String, true, null, null, 500) 
		{ 
		}
		public BigVarchar(IORMDatabaseInterface driver) : 
			base(driver, DataBaseFieldType.t_String, true, null, null, 500)
		{
		}
	}
}
