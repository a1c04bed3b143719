/*
 * Helpers for numbers and dates. They recognise numeric and date types, map a DateFormat choice to
 * a .NET date format string, and count decimal places in a value's text.
 */
using System;
using TorveNor;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.Data {
    public static class FormatUtilities {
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

        public const string DecisionsDate = "Date";

        /// <summary>
        /// returns true is type is a number
        /// </summary>
        /// <param name="type">the type to check</param>
        public static bool IsNumber(Type type) {
            if (type == null)
                return false;
            // Nullable numbers are unwrapped first, so int? counts as a number. Char and bool are
            // not counted as numbers.
            if (TypeExtensions.IsNullable(type))
                type = Nullable.GetUnderlyingType(type);
            return type == typeof(byte) || type == typeof(sbyte) || type == typeof(float) || type == typeof(short) || type == typeof(int) || type == typeof(long) || type == typeof(UInt16) || type == typeof(UInt32) || type == typeof(UInt64) || type == typeof(Double) || type == typeof(Decimal);
        }

        /// <summary>
        /// returns true is type is a datetime type
        /// </summary>
        /// <param name="type">the type to check</param>
        public static bool IsDateTime(Type type) {
            if(type == null)
                return false;
            // Only DateTime, DateTime? and Date are recognised.
            return type == typeof(DateTime) || type == typeof(Date) || type == typeof(DateTime?);
        }

        public static string GetDateFormatString(DateFormat dateFormat) {
            switch (dateFormat) {
                case DateFormat.MM_DD_YYYY:
                    return "MM/dd/yyyy";
                case DateFormat.DD_MM_YYYY:
                    return "dd/MM/yyyy";
                case DateFormat.YYYY_MM_DD:
                    return "yyyy/MM/dd";
            }
            // Any DateFormat value not matched above falls back to month-first order.
            return "MM/dd/yyyy";
        }

        //Used to get Decimal places easier
        public static int GetDecimalPlacesFromValue(object val) {
            // Counts the characters after the period in the value's text: 3.125 gives 3, 10 gives
            // 0, and a non-number gives 0. This relies on ToString writing a period as the decimal
            // separator.
            int decimals = 0;
            if (val != null && FormatUtilities.IsNumber(val.GetType())) {
                String[] attr = val.ToString().Split('.');
                if (attr.Length == 2) decimals = attr[1].Length;
            }
            return decimals;
        }
    }
}
