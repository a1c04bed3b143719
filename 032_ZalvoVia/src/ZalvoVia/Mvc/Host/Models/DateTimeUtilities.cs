namespace ZalvoVia.Mvc.Host.Models
{
    using System;
        using System.Linq;
    using TorveNor;
    using System.Timers;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
        using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
        using TorveNor.Utilities.Data;
    using System.Globalization;
    using System.Resources;
    using ZalvoVia.Mvc.Host.Helpers;

    /// <summary>
    /// Various Date Time Utilities
    /// </summary>
    public static class DateTimeUtilities
    {
        /// <summary>
        /// Gets the current date format.
        /// </summary>
        public static DateTimeFormatInfo GetCurrentDateFormat()
        {
            // Every formatter here uses the culture of the current user rather than the thread
            // culture.
            CultureInfo cultureInfo = UserSpecificCache.GetUserCulture();

            // Callers depend on Gregorian dates, so for cultures whose default calendar is
            // different, a Gregorian calendar is put in place below.
            if (cultureInfo.Calendar is GregorianCalendar)
            {
                return cultureInfo.DateTimeFormat;
            }

            // An optional Gregorian calendar is preferred over a new one, because it keeps that
            // culture's own Gregorian variant.
            foreach (Calendar calendar in cultureInfo.OptionalCalendars)
            {
                if (calendar is GregorianCalendar)
                {
                    // Setting the Calendar throws InvalidOperationException when the
                    // DateTimeFormatInfo is read-only, as it is for cultures from
                    // CultureInfo.GetCultureInfo.
                    DateTimeFormatInfo dateTimeFormat = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
                    dateTimeFormat.Calendar = calendar;
                    return dateTimeFormat;
                }
            }

            // The fallback is the default Gregorian calendar, used when the culture offers none.
            DateTimeFormatInfo newDateTimeFormat = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
            newDateTimeFormat.Calendar = new GregorianCalendar();
            return newDateTimeFormat;
        }

        /// <summary>
        /// Adds the days.  Returns null if there's an overflow
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="days">The days.</param>
        public static DateTime? AddDays(DateTime time, int days)
        {
            // A new GregorianCalendar is used so results do not depend on the user's culture.
            Calendar calendar = new GregorianCalendar();
            try
            {
                // Results outside the range DateTime supports throw ArgumentException, which is
                // returned as null.
                return calendar.AddDays(time, days);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the months.  Returns null if there's an overflow
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="months">The months.</param>
        public static DateTime? AddMonths(DateTime time, int months)
        {
            Calendar calendar = new GregorianCalendar();
            try
            {
                // The day is clamped to the end of the target month; for example, Jan 31 plus 1
                // month gives Feb 28, or Feb 29 in a leap year.
                return calendar.AddMonths(time, months);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the years.  Returns null if there's an overflow
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="years">The years.</param>
        public static DateTime? AddYears(DateTime time, int years)
        {
            Calendar calendar = new GregorianCalendar();
            try
            {
                // Feb 29 plus 1 year gives Feb 28.
                return calendar.AddYears(time, years);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Compares the days.
        /// </summary>
        /// <param name="dt1">The dt1.</param>
        /// <param name="dt2">The dt2.</param>
        public static int CompareDays(DateTime dt1, DateTime dt2)
        {
            // Only the dates are compared, so 23:59 and 00:01 on the same day give 0; the sign
            // follows DateTime.Compare.
            return DateTime.Compare(DiscardTime(dt1).Value, DiscardTime(dt2).Value);
        }

        /// <summary>
        /// Compares the year month.
        /// </summary>
        /// <param name="dt1">The dt1.</param>
        /// <param name="dt2">The dt2.</param>
        public static int CompareYearMonth(DateTime dt1, DateTime dt2)
        {
            // The result is the signed difference in months. For example, 2021-03 against 2020-11
            // gives 12 + (3 - 11) = 4.
            return (dt1.Year - dt2.Year) * 12 + (dt1.Month - dt2.Month);
        }

        /// <summary>
        /// Discards the time.
        /// </summary>
        /// <param name="d">The d.</param>
        public static DateTime? DiscardTime(DateTime? d)
        {
            if (d == null)
            {
                return null;
            }

            // The time becomes midnight, and the Kind is kept.
            return d.Value.Date;
        }

        /// <summary>
        /// Discards the day time.
        /// Day will always set to First day
        /// Time will set to 12.00 midnigt
        /// </summary>
        /// <param name="d">Decimed</param>
        /// <returns>new date object</returns>
        public static DateTime DiscardDayTime(DateTime d)
        {
            // The new value has Kind Unspecified, whatever the Kind of the input was.
            return new DateTime(d.Year, d.Month, 1, 0, 0, 0);
        }

        /// <summary>
        /// Gets the name of the day.
        /// </summary>
        /// <param name="index">The index.</param>
        public static string GetDayName(int index)
        {
            // Only indexes 0 to 6 are accepted, and any other index gives an empty string.
            if (index < 0 || index > 6)
                return string.Empty;
            // The index counts from the culture's first day of the week. With Monday first (1),
            // index 0 gives DayNames[1] and index 6 gives DayNames[0].
            return GetCurrentDateFormat().DayNames[(index + (int)GetCurrentDateFormat().FirstDayOfWeek) % 7];
        }

        /// <summary>
        /// Gets the name of the shortest day.
        /// </summary>
        /// <param name="index">The index.</param>
        public static string GetShortestDayName(int index)
        {
            if (index < 0 || index > 6)
                return string.Empty;

            // This uses the same rotation as GetDayName, applied to the shortest day names.
            return GetCurrentDateFormat().ShortestDayNames[(index + (int)GetCurrentDateFormat().FirstDayOfWeek) % 7];
        }   

        /// <summary>
        /// Gets the date time range for day.
        /// </summary>
        /// <param name="day">The day.</param>
        /// <param name="rangeStart">The range start.</param>
        /// <param name="rangeEnd">The range end.</param>
        public static void GetDateTimeRangeForDay(DateTime day, out DateTime rangeStart, out DateTime rangeEnd)
        {
            // The Kind of the input is dropped, so both ends have Kind Unspecified.
            rangeStart = new DateTime(day.Year, day.Month, day.Day);
            // The end is 23:59:59 with no fraction, so times later in that last second fall
            // outside the range.
            rangeEnd = new DateTime(rangeStart.Year, rangeStart.Month, rangeStart.Day, 23, 59, 59);
        }

        /// <summary>
        /// formats the date time based on the date time format sent in 
        /// </summary>
        /// <param name="dateTime">date time to be formatted</param>
        /// <param name="format">the date time format to use to format</param>
        /// <returns>Formatted string</returns>
        public static string DateTimeFormatting(DateTime dateTime, DateTimeFormat format)
        {
            // The pattern comes from the user's culture, but ToString formats with the thread
            // culture, so month and day names follow the thread.
            return dateTime.ToString(DateTimeUtilities.GetDateTimeFormatString(format));
        }

        /// <summary>
        /// Formats the date time object to string.
        /// </summary>
        /// <param name="dateTime">The date time object</param>
        /// <returns>Short Date String</returns>
        public static string ToShortDate(this DateTime dateTime)
        {
            return dateTime.ToString(DateTimeUtilities.GetShortDateFormat());
        }

        /// <summary>
        /// Gets the short date format.
        /// </summary>
        /// <returns>Short Date String Format</returns>
        public static string GetShortDateFormat()
        {
            return DateTimeUtilities.GetDateTimeFormatString(DateTimeFormat.ShortDate);
        }

        /// <summary>
        /// Gets the default date time format.
        /// </summary>
        /// <returns>Default Date Time Format</returns>
        public static string GetDefaultDateTimeFormat()
        {
            return DateTimeUtilities.GetDateTimeFormatString(DateTimeFormat.ShortDateAndLongTime);
        }

        /// <summary>
        /// Get the date time format string
        /// </summary>
        /// <param name="dateTimeFormat">The date time format</param>
        /// <param name="cultureInfo">The culture info, if null will be picked from thread</param>
        /// <returns>Date time format string</returns>
        public static string GetDateTimeFormatString(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo = null)
        {
            // A null culture means the user's culture, not the thread culture.
            if (cultureInfo == null)
                cultureInfo = UserSpecificCache.GetUserCulture();

            DateTimeFormatInfo f = cultureInfo.DateTimeFormat;
            switch (dateTimeFormat)
            {
                case DateTimeFormat.ShortTime:
                    return f.ShortTimePattern;
                case DateTimeFormat.LongTime:
                    return f.LongTimePattern;
                case DateTimeFormat.ShortDate:
                    return f.ShortDatePattern;
                case DateTimeFormat.LongDate:
                    return f.LongDatePattern;
                case DateTimeFormat.ShortDateTime:
                    // For example, in en-US this gives "M/d/yyyy h:mm tt".
                    return string.Format("{0} {1}", f.ShortDatePattern, f.ShortTimePattern);
                case DateTimeFormat.LongDateTime:
                    return string.Format("{0} {1}", f.LongDatePattern, f.LongTimePattern);
                case DateTimeFormat.FullDateTime:
                    return f.FullDateTimePattern;
                case DateTimeFormat.YearMonth:
                    return f.YearMonthPattern;
                case DateTimeFormat.MonthDay:
                    return f.MonthDayPattern;
                case DateTimeFormat.Year:
                    // Year, Month and Day use fixed patterns that are the same in every culture.
                    return "yyyy";
                case DateTimeFormat.Month:
                    return "MM";
                case DateTimeFormat.Day:
                    return "dd";
                default:
                    // ShortDateAndLongTime and any value not listed here fall back to the short
                    // date with the long time.
                    return string.Format("{0} {1}", f.ShortDatePattern, f.LongTimePattern);
            }
        }


        public static string GetCurrencySymbol()
        {
            CultureInfo cultureInfo = UserSpecificCache.GetUserCulture();

            // A null culture gives an empty symbol rather than throwing.
            return cultureInfo != null ? cultureInfo.NumberFormat.CurrencySymbol : string.Empty;
        }
    }
}
