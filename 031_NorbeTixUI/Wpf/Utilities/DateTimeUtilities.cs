namespace NorbeTix.UI.Utilities
{
    using System;
    using System.Globalization;

    /// <summary>
    /// The calendar views' date arithmetic, on the Gregorian calendar and in the client's culture
    /// (UserCultureHelper sets it from the portal).
    /// </summary>
    public static class DateTimeUtilities
    {
        /// <summary>
        /// The current culture's date format, with a Gregorian calendar.
        /// </summary>
        public static DateTimeFormatInfo GetCurrentDateFormat()
        {
            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            if (cultureInfo.Calendar is GregorianCalendar)
            {
                return cultureInfo.DateTimeFormat;
            }
            DateTimeFormatInfo dateTimeFormat = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
            foreach (Calendar calendar in cultureInfo.OptionalCalendars)
            {
                if (calendar is GregorianCalendar)
                {
                    dateTimeFormat.Calendar = calendar;
                    return dateTimeFormat;
                }
            }
            dateTimeFormat.Calendar = new GregorianCalendar();
            return dateTimeFormat;
        }

        /// <summary>
        /// Adds the days.  Returns null if there's an overflow
        /// </summary>
        public static DateTime? AddDays(DateTime time, int days)
        {
            try
            {
                return new GregorianCalendar().AddDays(time, days);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the months.  Returns null if there's an overflow
        /// </summary>
        public static DateTime? AddMonths(DateTime time, int months)
        {
            try
            {
                return new GregorianCalendar().AddMonths(time, months);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the years.  Returns null if there's an overflow
        /// </summary>
        public static DateTime? AddYears(DateTime time, int years)
        {
            try
            {
                return new GregorianCalendar().AddYears(time, years);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Compares the dates only, as DateTime.Compare does.
        /// </summary>
        public static int CompareDays(DateTime dt1, DateTime dt2)
        {
            return DateTime.Compare(dt1.Date, dt2.Date);
        }

        /// <summary>
        /// The signed difference in months.
        /// </summary>
        public static int CompareYearMonth(DateTime dt1, DateTime dt2)
        {
            return (dt1.Year - dt2.Year) * 12 + (dt1.Month - dt2.Month);
        }

        /// <summary>
        /// The date at midnight, or null for null.
        /// </summary>
        public static DateTime? DiscardTime(DateTime? d)
        {
            return d == null ? (DateTime?)null : d.Value.Date;
        }

        /// <summary>
        /// The first day of the month, at midnight.
        /// </summary>
        public static DateTime DiscardDayTime(DateTime d)
        {
            return new DateTime(d.Year, d.Month, 1, 0, 0, 0);
        }

        /// <summary>
        /// The name of the index-th day of the week, counted from the culture's first day.
        /// </summary>
        public static string GetDayName(int index)
        {
            if (index < 0 || index > 6)
                return string.Empty;
            DateTimeFormatInfo format = GetCurrentDateFormat();
            return format.DayNames[(index + (int)format.FirstDayOfWeek) % 7];
        }

        /// <summary>
        /// The shortest name of the index-th day of the week, counted from the culture's first day.
        /// </summary>
        public static string GetShortestDayName(int index)
        {
            if (index < 0 || index > 6)
                return string.Empty;
            DateTimeFormatInfo format = GetCurrentDateFormat();
            return format.ShortestDayNames[(index + (int)format.FirstDayOfWeek) % 7];
        }

        /// <summary>
        /// The day from midnight to 23:59:59.
        /// </summary>
        public static void GetDateTimeRangeForDay(DateTime day, out DateTime rangeStart, out DateTime rangeEnd)
        {
            rangeStart = new DateTime(day.Year, day.Month, day.Day);
            rangeEnd = new DateTime(rangeStart.Year, rangeStart.Month, rangeStart.Day, 23, 59, 59);
        }
    }
}
