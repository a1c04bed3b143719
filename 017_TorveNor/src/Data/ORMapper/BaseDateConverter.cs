/*
 * Date-only form of the date-time converter. Values from the database are wrapped in a Date before
 * the base class stores them. Values read back are unwrapped and raised to minValue if needed.
 * Range checks compare calendar days only, ignoring the time of day. The field type is switched to
 * t_Date after the base constructor has chosen nullability.
 */
using System;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class BaseDateConverter : BaseDateTimeConverter
	{

		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, DataMemberAccessor accessor)
		{
			base.SetValue(owner, childPropertyType, isChildArray, fieldName, new Date((DateTime)value), accessor);
		}


		public override object GetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, DataMemberAccessor accessor)
		{
			var date = base.GetValue(owner, childPropertyType, isChildArray, fieldName, accessor) as Date;

			if (date != null)
			{
				// A Date with no value, or one earlier than minValue, comes back as minValue
				// rather than null; a result that is not a Date yields null.
				if (!date.Value.HasValue || date.Value < minValue)
				{
					return minValue;
				}
				return date.Value;
			}
			return null;
		}

		public BaseDateConverter(IORMDatabaseInterface driver, DateTime minValue, DateTime maxValue) : base(driver, minValue, maxValue)
		{
			fieldType = DataBaseFieldType.t_Date;
		}

		public override bool IsValueRanging(object value)
		{
			if(value == null)
				return true;

			if(value is DateTime)
			{
				var realValue = ((DateTime)value).Date;

				// Both bounds are inclusive, so 23:59 on the day of maxValue still counts as in
				// range.
				return realValue <= maxValue.Date && realValue >= minValue.Date;
			}

			return false;
		}
	}
}
