/*
 * Supplies sixteen extra members for DateTime values, such as Year, Day of week and Start Of
 * month, each as a small accessor that reads one part of the date. Every part-reading accessor
 * first shifts the value into the user's time zone when the UseTimeZoneTranslation setting is on,
 * so the parts match what the user sees. Accessors that build a new DateTime (Date, Start Of
 * month, Start Of year) shift their result back to UTC, keeping it on the same basis as the input.
 * Value returns the input untouched, and Formatting wraps it in a DefaultDateTimeFormatProperty.
 */
using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.Data
{
    internal class DateExtensionProvider : IDataExtensionProvider, IDataFilterProvider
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
        /// Public and mutable, unlike the constants above; a change only reaches accessors built
        /// afterwards, since the name is passed to the base constructor.
        /// </summary>
        public static string FIRST_OF_MONTH_NAME = "Start Of month";
        public static string FIRST_OF_YEAR_NAME = "Start Of year";

        public IDataMemberAccessor[] Accessors
        {
            get
            {
                // A fresh array of new accessor instances is built on every read, so no instance
                // is shared between reads.
                return new IDataMemberAccessor[]
                {
                    new PropertyDate(),
                    new PropertyDayOfMonth(),
                    new PropertyDayOfweek(),
                    new PropertyDayOfYear(),
                    new PropertyFormatting(),
                    new PropertyHour(),
                    new PropertyMillisecond(),
                    new PropertyMiniute(),
                    new PropertyMonth(),
                    new PropertySecond(),
                    new PropertyStartOfMonth(),
                    new PropertyStartOfYear(),
                    new PropertyTicks(),
                    new PropertyTimeOfDay(),
                    new PropertyValue(),
                    new PropertyYear()
                };
            }
        }

        public bool Filter(string name, string dataTypeName, bool isList, bool isExtension)
        {
            // Returns false for members already flagged as extensions and true for all others.
            return !isExtension;
        }


        class PropertyStartOfMonth : BaseExtensionDataAccessor
        {
            public PropertyStartOfMonth() : base(FIRST_OF_MONTH_NAME, typeof(DateTime), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                // The month start is taken in user time before converting back: a UTC value late
                // on a month's last day that is already the next month for the user yields the
                // start of the user's month, expressed in UTC.
                DateTime now = GetUserDateTime((DateTime)target);
                return GetServerDateTime(new DateTime(now.Year, now.Month, 1));
            }
        }

        class PropertyStartOfYear : BaseExtensionDataAccessor
        {
            public PropertyStartOfYear() : base(FIRST_OF_YEAR_NAME, typeof(DateTime), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                // Same user-time handling as Start Of month, applied to the first day of the year.
                return GetServerDateTime(new DateTime(GetUserDateTime((DateTime)target).Year, 1, 1));
            }
        }

        class PropertyDate : BaseExtensionDataAccessor
        {

            public PropertyDate()  : base (Property_Date, typeof(DateTime), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                DateTime now = GetUserDateTime((DateTime)target);
                
                // Truncates to midnight in user time and then converts that midnight back, so with
                // translation on the result is usually not midnight UTC.
                return GetServerDateTime(now.Date);
            }
        }

        class PropertyTimeOfDay : BaseExtensionDataAccessor
        {

            public PropertyTimeOfDay() : base(Property_TimeOfDay, typeof(System.TimeSpan), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                // Returned as a TimeSpan in user time and, unlike Date, not converted back.
                return GetUserDateTime((DateTime)target).TimeOfDay;
            }
        }

        class PropertyDayOfweek : BaseExtensionDataAccessor
        {

            public PropertyDayOfweek() : base(Property_DayOfWeek, typeof(DayOfWeek), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).DayOfWeek;
            }
        }

        class PropertyDayOfYear : BaseExtensionDataAccessor
        {

            public PropertyDayOfYear() : base(Property_DayOfYear, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).DayOfYear;
            }
        }

        class PropertyYear : BaseExtensionDataAccessor
        {

            public PropertyYear() : base(Property_Year, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).Year;
            }
        }

        class PropertyMonth : BaseExtensionDataAccessor
        {

            public PropertyMonth() : base(Property_Month, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).Month;
            }
        }

        class PropertyDayOfMonth : BaseExtensionDataAccessor
        {

            public PropertyDayOfMonth() : base(Property_Day, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                // Day of month in user time, so near midnight it can differ from the UTC day.
                return GetUserDateTime((DateTime)target).Day;
            }
        }

        class PropertyHour : BaseExtensionDataAccessor
        {

            public PropertyHour() : base(Property_Hour, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).Hour;
            }
        }

        class PropertyMiniute : BaseExtensionDataAccessor
        {

            public PropertyMiniute() : base(Property_Minute, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).Minute;
            }
        }

        class PropertySecond : BaseExtensionDataAccessor
        {

            public PropertySecond() : base(Property_Second, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).Second;
            }
        }

        class PropertyMillisecond : BaseExtensionDataAccessor
        {

            public PropertyMillisecond() : base(Property_Millisecond, typeof(int), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                return GetUserDateTime((DateTime)target).Millisecond;
            }
        }

        class PropertyTicks : BaseExtensionDataAccessor
        {

            public PropertyTicks() : base(Property_Ticks, typeof(long), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                // Ticks are counted on the user-time value, so with translation on they differ
                // from the stored value's Ticks by the zone offset.
                return GetUserDateTime((DateTime)target).Ticks;
            }
        }

        class PropertyValue : BaseExtensionDataAccessor
        {

            /// <summary>
            /// The only accessor here that passes true as the last base argument; it returns the
            /// stored value with no time-zone shift.
            /// </summary>
            public PropertyValue() : base(Property_Value, typeof(DateTime), typeof(DateTime), true)
            {
            }

            public override object GetValue(object target)
            {
                return ((DateTime)target);
            }
        }

        class PropertyFormatting : BaseExtensionDataAccessor
        {

            public PropertyFormatting() : base(Property_Formatting, typeof(DefaultDateTimeFormatProperty), typeof(DateTime), false)
            {
            }

            public override object GetValue(object target)
            {
                // The cast throws InvalidCastException for a non-DateTime target before any
                // wrapper is made.
                _ = (DateTime)target;
                return new DefaultDateTimeFormatProperty(target);
            }
        }

        /// <summary>
        /// Settings are read on every call, so toggling UseTimeZoneTranslation changes results
        /// without rebuilding accessors.
        /// </summary>
        private static DateTime GetUserDateTime(DateTime dateTime)
        {
            return Settings.GetSettings().UseTimeZoneTranslation
                       ? DateUtilities.ToUserTime(dateTime)
                       : dateTime;
        }
        /// <summary>
        /// The inverse of GetUserDateTime, used only by accessors whose result is itself a
        /// DateTime.
        /// </summary>
        private static DateTime GetServerDateTime(DateTime dateTime)
        {
            return Settings.GetSettings().UseTimeZoneTranslation
                       ? DateUtilities.ToUTC(dateTime)
                       : dateTime;
        }
    }
}
