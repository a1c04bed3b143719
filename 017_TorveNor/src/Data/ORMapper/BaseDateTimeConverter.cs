/*
 * Maps DateTime members to t_DateTime columns, bounded by the minValue and maxValue given to the
 * constructor. On the way in, DateTime.MinValue is replaced by tick zero marked as UTC before the
 * base class stores it. On the way out, the member is read straight from the accessor, and a date
 * below minValue is raised to it. The bounds are also exposed for range checks through
 * IRangingConverter.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class BaseDateTimeConverter : BaseConverter, IRangingConverter
	{
		protected DateTime minValue;
		protected DateTime maxValue;

		//This method turns DateTime.MinValue into a UTC date when setting
		public override void SetValue(IORMEntity owner, Type childPropertyType, bool isChildArray, string fieldName, object value, TorveNor.Utilities.Data.DataMemberAccessor accessor)
		{
			if (value is DateTime && (DateTime)value == DateTime.MinValue)
			{
				value = new DateTime(0, DateTimeKind.Utc);
			}

			base.SetValue(owner, childPropertyType, isChildArray, fieldName, value, accessor);
		}

		//This method raises dates below the lower bound to the minimum value
		public override object GetValue(IORMEntity owner, Type t, bool array, string fieldName, DataMemberAccessor accessor)
		{
			object fieldValue = accessor.GetValue(owner);

			if (fieldValue is DateTime)
			{
				DateTime date = (DateTime)fieldValue;
				if (date < minValue)
				{
					fieldValue = minValue;
				}
				else
				{
					fieldValue = date;
				}
			}

			return fieldValue;
		}

		public BaseDateTimeConverter(IORMDatabaseInterface driver, DateTime minValue, DateTime maxValue) : 
			base(driver, DataBaseFieldType.t_DateTime, true)
		{
			var dbDataType = driver.GetTypeMatching(fieldType);
			var dbDataTypeType = dbDataType.ObjectType;
			// Nullability follows the driver's mapped .NET type for this field type: a reference
			// type or Nullable<T> allows nulls, and a plain value type does not.
			isNullable = !dbDataTypeType.IsValueType || Nullable.GetUnderlyingType(dbDataTypeType) != null;//isNullable depends on the database, since mySQL does not allow nulls
			this.minValue = minValue;
			this.maxValue = maxValue;
		}

		public virtual object GetMaxValue()
		{
			return maxValue;
		}

		public virtual object GetMinValue()
		{
			return minValue;
		}

		public virtual bool IsValueRanging(object value)
		{
			if(value == null)
				return true;

			if(value is DateTime)
			{
				var realValue = (DateTime)value;

				// Bounds are inclusive; null counts as in range and any value that is not a
				// DateTime counts as out of range.
				return realValue <= maxValue && realValue >= minValue;
			}

			return false;
		}
	}
}
