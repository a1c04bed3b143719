/*
 * Time-of-day converter built on the t_Time field type. It reports a range from 00:00:00 to
 * 23:59:59 through IRangingConverter and checks values against that range.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Converter for time of day fields, limited to the range of a single day.
    /// </summary>
    [DataContract]
    public class TimeFieldConverter : BaseConverter, IRangingConverter
    {
        private TimeSpan maxValue = new TimeSpan(0, 23, 59, 59);
        private TimeSpan minValue = new TimeSpan(0, 0, 0, 0);

        public TimeFieldConverter()
            : base(DynamicORM.DatabaseDriver, DataBaseFieldType.t_Time, true)
        {
        }

        public TimeFieldConverter(IORMDatabaseInterface driver)
            : base(driver, DataBaseFieldType.t_Time, true)
        {
        }

        public virtual object GetMaxValue()
        {
            return maxValue;
        }

        public virtual object GetMinValue()
        {
            return minValue;
        }

        /// <summary>
        /// Null counts as in range, and any non-TimeSpan value is out of range. The maximum has no
        /// fractional seconds, so 23:59:59.5 fails, as do negative spans and 1.00:00:00.
        /// </summary>
        public virtual bool IsValueRanging(object value)
        {
            if (value == null)
            {
                return true;
            }

            if (value is TimeSpan)
            {
                TimeSpan time = (TimeSpan)value;
                return time <= maxValue && time >= minValue;
            }

            return false;
        }
    }
}
