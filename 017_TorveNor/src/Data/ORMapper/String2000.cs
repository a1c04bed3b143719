/*
 * Converter for string columns that passes 2000 as the last base-constructor argument. It takes
 * the driver from the caller or from DynamicORM.DatabaseDriver and adds no conversion logic.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class String2000 : BaseConverter
	{
		public String2000() : 
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_String, true, null, null, 2000) 
		{ 
		}
		public String2000(IORMDatabaseInterface driver) : 
			base(driver, DataBaseFieldType.t_String, true, null, null, 2000)
		{
		}
	}
}
