/*
 * Holds display labels for date and time format choices, plus helpers that classify CLR types as
 * numeric or date/time and map a DateFormat to a custom date pattern.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public static class FormatUtilities
    {
        public const string ShortDateTimeDescription = "Short Date and Time";
        public const string ShortDateDescription = "Short Date";
        public const string LongDateDescription = "Full Date";
        public const string ShortTimeDescription = "Short Time";
        public const string LongTimeDescription = "Full Time";
        public const string LongDateTimeDescription = "Long Date and Time";
        public const string FullDateTimeDescription = "Full Date and Time";
        public const string YearMonthDescription = "Year and Month";
        public const string MonthDayDescription = "Month and Day";
        public const string YearDescription = "Year";
        public const string MonthDescription = "Month";
        public const string DayDescription = "Day";
        public const string OtherDescription = "Other";

        /// <summary>
        /// Nullable numeric types count as numbers after unwrapping, so int? returns true; Char,
        /// Boolean and null return false.
        /// </summary>
        public static Boolean IsNumber(Type type)
        {
            if (type == null)
                return false;

            if (type.IsNullable())
                type = Nullable.GetUnderlyingType(type);

            return type == typeof(Byte)
                || type == typeof(SByte)
                || type == typeof(Single)
                || type == typeof(Int16)
                || type == typeof(Int32)
                || type == typeof(Int64)
                || type == typeof(UInt16)
                || type == typeof(UInt32)
                || type == typeof(UInt64)
                || type == typeof(Decimal)
                || type == typeof(Double);
        }

        /// <summary>
        /// No Nullable unwrapping is done here. DateTime? is listed explicitly, so a nullable of
        /// any other type returns false.
        /// </summary>
        public static Boolean IsDateTime(Type type)
        {
            if (type == null)
                return false;

            return type == typeof(DateTime)
                || type == typeof(TorveNor.Data.DataTypes.Date)
                || type == typeof(DateTime?);
        }

        /// <summary>
        /// The "/" in these patterns is the date-separator placeholder, which formatting replaces
        /// with the culture's separator. Any value not listed falls back to the month-first
        /// pattern.
        /// </summary>
        public static String GetDateFormatString(DateFormat dateFormat)
        {
            switch (dateFormat)
            {
                case DateFormat.MM_DD_YYYY:
                    return "MM/dd/yyyy";
                case DateFormat.DD_MM_YYYY:
                    return "dd/MM/yyyy";
                case DateFormat.YYYY_MM_DD:
                    return "yyyy/MM/dd";
                default:
                    return "MM/dd/yyyy";

            }
        }
    }
}
