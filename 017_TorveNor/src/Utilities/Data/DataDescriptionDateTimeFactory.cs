/*
 * Exposes a DateTime as read-only named parts: start of month and of year, the date, time of day,
 * weekday, calendar and clock components, ticks, and a formatting object. GetDescriptions
 * advertises the readable names, GetValue computes each one from the DateTime, and GetMemberType
 * reports its type, so all three must stay aligned by name. "Value" is served by GetValue and
 * GetMemberType but is not advertised. Writes are refused entirely, and the default value is tick
 * zero marked as UTC.
 */
using System;
using System.Collections.Generic;

using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This class can generate a set of DataDescriptions for a given DateTime Type.
    /// </summary>
    internal sealed class DataDescriptionDateTimeFactory : DataDescriptionTypeBasedFactory
    {
        private const string Property_Date = "Date";
        private const string Property_TimeOfDay = "Time of day";
        private const string Property_DayOfWeek = "Day of week";
        private const string Property_DayOfYear = "Day of year";
        private const string Property_Year = "Year";
        private const string Property_Month = "Month";
        private const string Property_Day = "Day";
        private const string Property_Hour = "Hour";
        private const string Property_Minute = "Minute";
        private const string Property_Second = "Second";
        private const string Property_Millisecond = "Millisecond";
        private const string Property_Ticks = "Ticks";
        private const string Property_Value = "Value";
        private const string Property_Formatting = "Formatting";

        /// <summary>
        /// Names of the two start-of-period parts; the descriptions built from them are the only
        /// ones here marked IsSealed.
        /// </summary>
        public static string FIRST_OF_MONTH_NAME = "Start Of month";
        public static string FIRST_OF_YEAR_NAME = "Start Of year";

        public DataDescriptionDateTimeFactory()
            : base(typeof(DateTime))
        {
            // Nothing here
        }

        internal override bool HasSubDescriptions(DataDescriptionType descriptionType)
        {
            // A flag test, so this is true whenever the Read bit is set, even when other bits are
            // set too.
            return ((descriptionType & DataDescriptionType.Read) == DataDescriptionType.Read);
        }

        internal override DataDescription[] GetDescriptions(DataDescriptionType descriptionType)
        {
            // A value that carries the Read bit along with other bits passes this check but fails
            // the equality test below and gets an empty array.
            if ((descriptionType & DataDescriptionType.Read) != DataDescriptionType.Read)
                return new DataDescription[0];

            List<DataDescription> list = new List<DataDescription>();

            if (descriptionType == DataDescriptionType.Read)
            {
                list.Add(new DataDescription(typeof(DateTime), FIRST_OF_MONTH_NAME, false){IsSealed = true});
                list.Add(new DataDescription(typeof(DateTime), FIRST_OF_YEAR_NAME, false){IsSealed = true});
                list.Add(new DataDescription(typeof(TimeSpan), Property_TimeOfDay, false));
                list.Add(new DataDescription(typeof(DayOfWeek), Property_DayOfWeek, false));
                list.Add(new DataDescription(typeof(DateTime), Property_Date, false));
                list.Add(new DataDescription(typeof(int), Property_DayOfYear, false));
                list.Add(new DataDescription(typeof(int), Property_Year, false));
                list.Add(new DataDescription(typeof(int), Property_Month, false));
                list.Add(new DataDescription(typeof(int), Property_Day, false));
                list.Add(new DataDescription(typeof(int), Property_Hour, false));
                list.Add(new DataDescription(typeof(int), Property_Minute, false));
                list.Add(new DataDescription(typeof(int), Property_Second, false));
                list.Add(new DataDescription(typeof(int), Property_Millisecond, false));
                list.Add(new DataDescription(typeof(long), Property_Ticks, false));
                list.Add(new DataDescription(typeof(DefaultDateTimeFormatProperty), Property_Formatting, false));
            }

            return list.ToArray();
        }

        internal override object GetValue(object source, string member, bool throwError = true)
        {
            if (!(source is DateTime))
                throw new ArgumentException("Invalid source object type.", nameof(source));

            DateTime time = (DateTime)source;

            if (member == FIRST_OF_MONTH_NAME)
                return new DateTime(time.Year, time.Month, 1);
            if (member == FIRST_OF_YEAR_NAME)
                return new DateTime(time.Year, 1, 1);
            if (member == Property_Date)
                return time.Date;
            if (member == Property_TimeOfDay)
                return time.TimeOfDay;
            if (member == Property_DayOfWeek)
                return time.DayOfWeek;
            if (member == Property_DayOfYear)
                return time.DayOfYear;
            if (member == Property_Year)
                return time.Year;
            if (member == Property_Month)
                return time.Month;
            if (member == Property_Day)
                return time.Day;
            if (member == Property_Hour)
                return time.Hour;
            if (member == Property_Minute)
                return time.Minute;
            if (member == Property_Second)
                return time.Second;
            if (member == Property_Millisecond)
                return time.Millisecond;
            // Ticks count 100-nanosecond intervals from the start of the DateTime range, so they
            // are returned as long.
            if (member == Property_Ticks)
                return time.Ticks;
            // "Value" hands back the boxed source unchanged.
            if (member == Property_Value)
                return source;
            // The formatting wrapper receives the boxed source, not the unboxed copy.
            if (member == Property_Formatting)
                return new DefaultDateTimeFormatProperty(source);
            if (throwError)
                throw new InvalidOperationException($"Member '{member}' not found.");

            return null;
        }

        internal override object SetValue(object target, string member, object value)
        {
            // Every member is rejected, including "Value", which GetValue does serve.
            throw new InvalidOperationException("DateTime has no writable properties.");
        }

        /// <summary>
        /// Returns the type of each member that GetValue serves; with throwError an unknown member throws.
        /// </summary>
        internal override Type GetMemberType(string member, bool throwError = true)
        {
            if (member == FIRST_OF_MONTH_NAME)
                return typeof(DateTime);
            if (member == FIRST_OF_YEAR_NAME)
                return typeof(DateTime);
            if (member == Property_Date)
                return typeof(DateTime);
            if (member == Property_TimeOfDay)
                return typeof(TimeSpan);
            if (member == Property_DayOfWeek)
                return typeof(DayOfWeek);
            if (member == Property_DayOfYear)
                return typeof(int);
            if (member == Property_Year)
                return typeof(int);
            if (member == Property_Month)
                return typeof(int);
            if (member == Property_Day)
                return typeof(int);
            if (member == Property_Hour)
                return typeof(int);
            if (member == Property_Minute)
                return typeof(int);
            if (member == Property_Second)
                return typeof(int);
            if (member == Property_Millisecond)
                return typeof(int);
            if (member == Property_Ticks)
                return typeof(long);
            // Covers "Value" even though GetDescriptions does not advertise it.
            if (member == Property_Value)
                return typeof(DateTime);
            if (member == Property_Formatting)
                return typeof(DefaultDateTimeFormatProperty);
            if (throwError)
                throw new InvalidOperationException($"Member '{member}' not found.");

            return null;
        }

        internal override object GetDefaultValue()
        {
            // Tick zero marked as UTC; it is the same instant as DateTime.MinValue but differs
            // from it in Kind, which is Unspecified there.
            return new DateTime(0, DateTimeKind.Utc);
        }
    }
}
