/*
 * Stores TimeSpan members in an Int64 column as a count of milliseconds.
 */
using System;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;

namespace TorveNor.Data.ORMapper
{
	public class TimeSpanORMFieldConverter : BaseConverter
	{
		public TimeSpanORMFieldConverter() :
			base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_Int64, false)
		{ }
		public TimeSpanORMFieldConverter(IORMDatabaseInterface driver) :
			base(driver, DataBaseFieldType.t_Int64, false)
		{ }

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			// Anything other than a boxed long, including null, leaves the member unchanged. The
			// stored number is read as milliseconds, so 1500 becomes 1.5 seconds.
			if (value == null || !(value is long))
			{
				return;
			}
			long ticks = (long)value;
			accessor.SetValue(owner, TimeSpan.FromMilliseconds(ticks));
		}
		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			object value = accessor.GetValue(owner);

			if (value == null || !(value is TimeSpan))
			{
				// A null or non-TimeSpan member is written as 0. TotalMilliseconds is a double, so
				// fractions of a millisecond are kept in the returned value.
				return 0;
			}
			return ((TimeSpan)value).TotalMilliseconds;
		}
	}
}
