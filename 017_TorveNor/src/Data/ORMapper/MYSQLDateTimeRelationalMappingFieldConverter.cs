/*
 * Two converters bound to the MySQL driver instance, with no logic of their own. One handles
 * date-time columns and the other date-only columns, each over the full DateTime range; the
 * date-only range is cut to whole days.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class MYSQLDateTimeRelationalMappingFieldConverter : BaseDateTimeConverter
	{
		public MYSQLDateTimeRelationalMappingFieldConverter() :
			base(MYSQLDatabaseInterface.GetInstance(), DateTime.MinValue, DateTime.MaxValue)
		{
		}
	}

	[DataContract]
	public class MYSQLDateRelationalMappingFieldConverter : BaseDateConverter
	{
		public MYSQLDateRelationalMappingFieldConverter() :
			base(MYSQLDatabaseInterface.GetInstance(), DateTime.MinValue.Date, DateTime.MaxValue.Date)
		{ }
	}
}
