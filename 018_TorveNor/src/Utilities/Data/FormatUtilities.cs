/*
 * Exposes the parts of a DateTime to the data mapping layer as named read-only members, and wraps
 * a date value so it can be shown in several culture-aware formats. DataDescriptionDateTimeFactory
 * lists the members, reads them from a boxed DateTime and reports their types. Its Formatting
 * member hands out a DefaultDateTimeFormatProperty around the same value. That wrapper creates one
 * DefaultDateTimeFormatSubProperty per format on first access and caches it. Both classes produce
 * text the same way: they clone the default culture, ask CultureHelper for the format string and
 * apply it, and values that are not dates fall back to their own ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.Data
{
	internal sealed class DataDescriptionDateTimeFactory : DataDescriptionTypeBasedFactory
	{
        #region Constants
        /// <summary>
        /// Name of the date property (composition of date with time of day part set to the midnight).
        /// </summary>
        private const String Property_Date = "Date";

        /// <summary>
        /// Name of the time of day property.
        /// </summary>
        private const String Property_TimeOfDay = "Time of day";

        /// <summary>
        /// Name of the day of week property.
        /// </summary>
        private const String Property_DayOfWeek = "Day of week";

        /// <summary>
        /// Name of the day of year property.
        /// </summary>
        private const String Property_DayOfYear = "Day of year";

        /// <summary>
        /// Name of the year property.
        /// </summary>
        private const String Property_Year = "Year";

        /// <summary>
        /// Name of the month property.
        /// </summary>
        private const String Property_Month = "Month";

        /// <summary>
        /// Name of the day property.
        /// </summary>
        private const String Property_Day = "Day";

        /// <summary>
        /// Name of the hour property.
        /// </summary>
        private const String Property_Hour = "Hour";

        /// <summary>
        /// Name of the minute property.
        /// </summary>
        private const String Property_Minute = "Minute";

        /// <summary>
        /// Name of the second property.
        /// </summary>
        private const String Property_Second = "Second";

        /// <summary>
        /// Name of the millisecond property.
        /// </summary>
        private const String Property_Millisecond = "Millisecond";

        /// <summary>
        /// Name of the ticks property.
        /// </summary>
        private const String Property_Ticks = "Ticks";

        /// <summary>
        /// Name of the value property.
        /// </summary>
        private const String Property_Value = "Value";

        /// <summary>
        /// Name of the formatting property.
        /// </summary>
        private const String Property_Formatting = "Formatting";
        #endregion

		/// <summary>
		/// Constructs the data description factory for \see DateTime type.
		/// </summary>
		public DataDescriptionDateTimeFactory()
			: base(typeof(DateTime))
		{
		}
	
#region Implementation

		internal override Boolean HasSubDescriptions(DataDescriptionType descriptionType)
		{
			// Sub-descriptions are reported whenever the Read flag is set; GetDescriptions still
			// fills its list only for a request of exactly Read, so Read combined with another
			// flag gives an empty array.
			return ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read);
		}

		internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
		{
			// Without the Read flag the result is an empty array, not null.
			if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
				return new DataDescription[0];

            List<DataDescription> descriptions = new List<DataDescription>();
            if (descriptionType == DataDescriptionType.Read)
            {
                // The two start-of-period members come first and are marked IsSealed, unlike the
                // plain DateTime properties below; their names come from the public static fields
                // at the end of the class.
                descriptions.Add(new DataDescription(typeof(DateTime), FIRST_OF_MONTH_NAME, false, false, false) {IsSealed = true});
                descriptions.Add(new DataDescription(typeof(DateTime), FIRST_OF_YEAR_NAME, false, false, false) {IsSealed = true});
                // TimeOfDay and DayOfWeek are typed as TimeSpan and as the DayOfWeek enum rather
                // than as plain numbers.
                descriptions.Add(new DataDescription(typeof(TimeSpan), Property_TimeOfDay, false, false, false));
                descriptions.Add(new DataDescription(typeof(DayOfWeek), Property_DayOfWeek, false, false, false));
                // Date is the same day at midnight and is still a DateTime, while Year through
                // Millisecond below are the integer calendar and clock components.
                descriptions.Add(new DataDescription(typeof(DateTime), Property_Date, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_DayOfYear, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Year, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Month, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Day, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Hour, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Minute, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Second, false, false, false));
                descriptions.Add(new DataDescription(typeof(Int32), Property_Millisecond, false, false, false));
                // Ticks counts 100-nanosecond units since midnight of the first day of year 1,
                // which needs Int64.
                descriptions.Add(new DataDescription(typeof(Int64), Property_Ticks, false, false, false));
                // Formatting is typed as the wrapper class, whose properties offer the value in
                // the named display formats.
                descriptions.Add(new DataDescription(typeof(DefaultDateTimeFormatProperty), Property_Formatting, false, false, false));
            }

            return descriptions.ToArray();
		}

		internal override Object GetValue(Object source, String member, Boolean throwError = true)
		{
			// A null or non-DateTime source throws ArgumentException whatever throwError says.
			if (!(source is DateTime)) throw new ArgumentException("Invalid source object type.", "source");

			DateTime dt = (DateTime) source;
            // Start of month keeps the year and month and sets day 1 at midnight: a value on the
            // 17th at 14:05 gives the 1st of that month at 00:00, and start of year likewise gives
            // the first of January. The DateTime constructor leaves Kind as Unspecified whatever
            // the source's Kind was.
            if (member == FIRST_OF_MONTH_NAME)
                return new DateTime(dt.Year, dt.Month, 1);
            else if (member == FIRST_OF_YEAR_NAME)
                return new DateTime(dt.Year, 1, 1);
            else if (member == Property_Date)
                return dt.Date;
            else if (member == Property_TimeOfDay)
				return dt.TimeOfDay;
			else if (member == Property_DayOfWeek)
				return dt.DayOfWeek;
			else if (member == Property_DayOfYear)
				return dt.DayOfYear;
			else if (member == Property_Year)
				return dt.Year;
			else if (member == Property_Month)
				return dt.Month;
			else if (member == Property_Day)
				return dt.Day;
			else if (member == Property_Hour)
				return dt.Hour;
			else if (member == Property_Minute)
				return dt.Minute;
			else if (member == Property_Second)
				return dt.Second;
			else if (member == Property_Millisecond)
				return dt.Millisecond;
			else if (member == Property_Ticks)
				return dt.Ticks;
            else if (member == Property_Value)
                return source;
            else if (member == Property_Formatting)
                return new DefaultDateTimeFormatProperty(source);
            else
            {
                // Formatting, the last known name, builds a new wrapper on each call, so cached
                // sub-properties are not shared between reads. An unknown name throws, or returns
                // null when throwError is false.
                if (throwError) throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));
                return null;
            }
		}

		internal override Object SetValue(Object target, String member, Object value)
		{
			// Every write is refused.
			throw new InvalidOperationException("DateTime has no writable properties.");
		}

		internal override Type GetMemberType(String member, Boolean throwError = true)
		{
			// Keeps the names and result types of GetValue's branches, with Date and both
			// start-of-period members all typed DateTime.
			if (member == FIRST_OF_MONTH_NAME || member == FIRST_OF_YEAR_NAME)
				return typeof(DateTime);
			else if (member == Property_Date)
				return typeof(DateTime);
			else if (member == Property_TimeOfDay)
				return typeof(TimeSpan);
			else if (member == Property_DayOfWeek)
				return typeof(DayOfWeek);
			else if (member == Property_DayOfYear)
				return typeof(Int32);
			else if (member == Property_Year)
				return typeof(Int32);
			else if (member == Property_Month)
				return typeof(Int32);
			else if (member == Property_Day)
				return typeof(Int32);
			else if (member == Property_Hour)
				return typeof(Int32);
			else if (member == Property_Minute)
				return typeof(Int32);
			else if (member == Property_Second)
				return typeof(Int32);
			else if (member == Property_Millisecond)
				return typeof(Int32);
			else if (member == Property_Ticks)
				return typeof(Int64);
			else if (member == Property_Value)
				return typeof(DateTime);
            else if (member == Property_Formatting)
                return typeof(DefaultDateTimeFormatProperty);
            else
            {
                // Unknown names follow the same throwError rule as GetValue.
                if (throwError) throw new InvalidOperationException(String.Format("Member '{0}' not found.", member));
                return null;
            }
		}

        /// <summary>
        /// GetDescriptions, GetValue and GetMemberType all read these two fields at call time, so
        /// the listed name and the looked-up name come from the same place.
        /// </summary>
        public static String FIRST_OF_MONTH_NAME = "Start Of month";
        public static String FIRST_OF_YEAR_NAME = "Start Of year";
        #endregion
        
    }

    /// <summary>
    /// Wraps a value for display in a fixed set of date and time formats; the value is held as
    /// object, and culture formatting is applied only when FormatUtilities.IsDateTime accepts its
    /// type.
    /// </summary>
    public class DefaultDateTimeFormatProperty : IConvertible
    {
        #region Constructors

        public DefaultDateTimeFormatProperty(object dateTime)
        {
            // The value is stored as given, with no check; the text methods later call ToString
            // and GetType on it.
            this.dateTime = dateTime;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Each property builds its sub-property on first read and caches it in its own field, so
        /// later reads on the same wrapper return that instance; the attribute carries a label and
        /// a position from 1 to 11 for each format.
        /// </summary>
        [PropertyClassification("Short Date and Time", 1)]
        public DefaultDateTimeFormatSubProperty ShortDateTime
        {
            get
            {
                return shortDateTime ?? (shortDateTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.ShortDateTime));
            }
        }

        [PropertyClassification("Short Date", 2)]
        public DefaultDateTimeFormatSubProperty ShortDate
        {
            get
            {
                return shortDate ?? (shortDate = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.ShortDate));
            }
        }

        /// <summary>
        /// The label reads Full Date while the property uses DateTimeFormat.LongDate; the same
        /// pairing holds for Full Time and LongTime.
        /// </summary>
        [PropertyClassification("Full Date", 3)]
        public DefaultDateTimeFormatSubProperty LongDate
        {
            get
            {
                return longDate ?? (longDate = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.LongDate));
            }
        }

        [PropertyClassification("Short Time", 4)]
        public DefaultDateTimeFormatSubProperty ShortTime
        {
            get
            {
                return shortTime ?? (shortTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.ShortTime));
            }
        }

        [PropertyClassification("Full Time", 5)]
        public DefaultDateTimeFormatSubProperty LongTime
        {
            get
            {
                return longTime ?? (longTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.LongTime));
            }
        }

        [PropertyClassification("Long Date and Time", 6)]
        public DefaultDateTimeFormatSubProperty LongDateTime
        {
            get
            {
                return longDateTime ?? (longDateTime = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.LongDateTime));
            }
        }

        [PropertyClassification("Year and Month", 7)]
        public DefaultDateTimeFormatSubProperty YearMonth
        {
            get
            {
                return yearMonth ?? (yearMonth = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.YearMonth));
            }
        }

        [PropertyClassification("Month and Day", 8)]
        public DefaultDateTimeFormatSubProperty MonthDay
        {
            get
            {
                return monthDay ?? (monthDay = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.MonthDay));
            }
        }

        [PropertyClassification("Year", 9)]
        public DefaultDateTimeFormatSubProperty Year
        {
            get
            {
                return year ?? (year = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.Year));
            }
        }

        [PropertyClassification("Month", 10)]
        public DefaultDateTimeFormatSubProperty Month
        {
            get
            {
                return month ?? (month = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.Month));
            }
        }

        [PropertyClassification("Day", 11)]
        public DefaultDateTimeFormatSubProperty Day
        {
            get
            {
                return day ?? (day = new DefaultDateTimeFormatSubProperty(dateTime, DateTimeFormat.Day));
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// With no format chosen, the wrapper shows the FullDateTime format, which is not among the
        /// eleven offered by its properties; other value types keep their own ToString text.
        /// </summary>
        public override string ToString()
        {
            // Display full date and time by default, but only for DateTime object.
            String value = dateTime.ToString();
            if (FormatUtilities.IsDateTime(dateTime.GetType()))
            {
                // Clone gives a separate, writable CultureInfo, so the shared default instance is
                // not the one handed to the helpers.
                CultureInfo culture = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                // CultureHelper supplies the pattern for this culture, ApplyFormat renders the
                // value with it, and the result is turned into text with ToString.
                String format = CultureHelper.GetDateTimeFormatString(DateTimeFormat.FullDateTime, culture);
                value = CultureHelper.ApplyFormat(dateTime, culture, format).ToString();
            }
            return value;
            
        }

        #region IConvertible Members

        TypeCode IConvertible.GetTypeCode()
        {
            // Reports String so that IConvertible callers treat the wrapper as text; only the
            // string conversions below succeed.
            return TypeCode.String;
        }

        Boolean IConvertible.ToBoolean(IFormatProvider provider)
        {
            // This and every other numeric, Boolean, Char and DateTime conversion throws
            // PlatformNotSupportedException naming the wrapper type.
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Boolean", GetType().FullName));
        }

        Byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Byte", GetType().FullName));
        }

        Char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Char", GetType().FullName));
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.DateTime", GetType().FullName));
        }

        Decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Decimal", GetType().FullName));
        }

        Double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Double", GetType().FullName));
        }

        Int16 IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int16", GetType().FullName));
        }

        Int32 IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int32", GetType().FullName));
        }

        Int64 IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Int64", GetType().FullName));
        }

        SByte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.SByte", GetType().FullName));
        }

        Single IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.Single", GetType().FullName));
        }

        String IConvertible.ToString(IFormatProvider provider)
        {
            // The provider is ignored; the text always uses the default culture chosen in
            // ToString.
            return ToString();
        }

        Object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Converting to the wrapper's own type returns this instance, converting to String
            // returns the formatted text, and any other target type throws.
            if (conversionType == typeof(DefaultDateTimeFormatProperty))
                return this;

            else if (conversionType == typeof(String))
                return ToString();

            else
                throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to {1}", GetType().FullName, conversionType.FullName));
        }

        UInt16 IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt16", GetType().FullName));
        }

        UInt32 IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt32", GetType().FullName));
        }

        UInt64 IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new PlatformNotSupportedException(String.Format("Cannot convert {0} to System.UInt64", GetType().FullName));
        }

        #endregion

        /// <summary>
        /// Holds the date and time value
        /// </summary>
        private object dateTime;

        /// <summary>
        /// sub property for ShortDateTime format
        /// </summary>
        private DefaultDateTimeFormatSubProperty shortDateTime;

        /// <summary>
        /// sub property for ShortDate format
        /// </summary>
        private DefaultDateTimeFormatSubProperty shortDate;

        /// <summary>
        /// sub property for LongDate format
        /// </summary>
        private DefaultDateTimeFormatSubProperty longDate;

        /// <summary>
        /// sub property for ShortTime format
        /// </summary>
        private DefaultDateTimeFormatSubProperty shortTime;

        /// <summary>
        /// sub property for LongTime format
        /// </summary>
        private DefaultDateTimeFormatSubProperty longTime;

        /// <summary>
        /// sub property for LongDateTime format
        /// </summary>
        private DefaultDateTimeFormatSubProperty longDateTime;

        /// <summary>
        /// sub property for YearMonth format
        /// </summary>
        private DefaultDateTimeFormatSubProperty yearMonth;

        /// <summary>
        /// sub property for MonthDay format
        /// </summary>
        private DefaultDateTimeFormatSubProperty monthDay;

        /// <summary>
        /// sub property for Year format
        /// </summary>
        private DefaultDateTimeFormatSubProperty year;

        /// <summary>
        /// sub property for Month format
        /// </summary>
        private DefaultDateTimeFormatSubProperty month;

        /// <summary>
        /// sub property for Day format
        /// </summary>
        private DefaultDateTimeFormatSubProperty day;

        #endregion
        
        /// <summary>
        /// One display format for the wrapped value; the wrapper's properties create and cache
        /// these, each holding the same value object and one DateTimeFormat.
        /// </summary>
        public class DefaultDateTimeFormatSubProperty
        {
            public DefaultDateTimeFormatSubProperty(object value, DateTimeFormat format)
            {
                this.value = value;
                this.format = format;
            }

            /// <summary>
            /// Holds a value by which a format is to be applied.
            /// </summary>
            private Object value;

            /// <summary>
            /// Holds format for a value.
            /// </summary>
            private DateTimeFormat format;

            /// <summary>
            /// Converts the current instance to a String of the held format.
            /// </summary>
            /// <returns>Culture sensitive text in the held format.</returns>
            public override string ToString()
            {
                // The plain text is computed first and kept only when the value is not a DateTime;
                // for a DateTime it is replaced by the culture-formatted text, using the wrapper's
                // clone-and-apply steps but with the held format.
                String _value = value.ToString();
                if (FormatUtilities.IsDateTime(value.GetType()))
                {
                    CultureInfo culture = (CultureInfo)DataDescriptionNumberFactory.GetDefaultCulture().Clone();
                    String format = CultureHelper.GetDateTimeFormatString(this.format, culture);
                    _value = CultureHelper.ApplyFormat(value, culture, format).ToString();
                }
                else
                    return value.ToString();
                
                // For a DateTime this is the formatted text; a null held value would already have
                // failed at the first ToString call.
                return _value;

            }
        }
    }
}
