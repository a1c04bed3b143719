/*
 * Static helpers for date arithmetic, date comparison and culture-dependent date formatting.
 * GetCurrentDateFormat supplies the Gregorian-calendar format info that GetShortestDayName reads
 * day names from. GetDateTimeFormatString maps a DateTimeFormat value to a pattern string, which
 * ToShortDate, GetShortDateFormat and DateTimeFormatting pass to DateTime.ToString. The month and
 * year additions run through GregorianCalendar and return null instead of throwing when the result
 * is out of range.
 */
using System;
using System.Globalization;
using TorveNor.Utilities.Data;

namespace RalroRel.Utilities
{
    public static class DateTimeUtilities
    {
        /// <summary>
        /// Returns the culture's format info with a Gregorian calendar, preferring the culture's
        /// own Gregorian variant from OptionalCalendars. The Calendar is set on a copy, so the
        /// passed culture is left as it is, also when it is read-only.
        /// </summary>
        public static DateTimeFormatInfo GetCurrentDateFormat(CultureInfo cultureInfo)
        {
            // When the culture already uses a Gregorian calendar, its own DateTimeFormat instance
            // is returned rather than a copy, so the result may be read-only and any change to it
            // reaches the culture.
            if (cultureInfo.Calendar is GregorianCalendar) return cultureInfo.DateTimeFormat;

            foreach (var cal in cultureInfo.OptionalCalendars)
            {
                if (cal is GregorianCalendar)
                {
                    DateTimeFormatInfo info = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
                    info.Calendar = cal;
                    return info;
                }
            }
            DateTimeFormatInfo info2 = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
            info2.Calendar = new GregorianCalendar();
            return info2;
        }

        public static int CompareYearMonth(DateTime dt1, DateTime dt2)
        {
            // Gives the signed month distance, ignoring days and times: 2024-03-31 against
            // 2023-11-01 gives 1*12 + (3-11) = 4, and a negative result means dt1 falls in an
            // earlier month.
            return (dt1.Year - dt2.Year) * 12 + (dt1.Month - dt2.Month);
        }

        public static int CompareDays(DateTime dt1, DateTime dt2)
        {
            // Both dates are cut to midnight first, so two times on the same day compare as 0.
            return DateTime.Compare(DiscardTime(dt1).Value, DiscardTime(dt2).Value);
        }
        public static string GetShortestDayName(CultureInfo cultureInfo, int index)
        {
            if (index < 0 || index > 6)
                return string.Empty;

            // The index counts from the culture's first day of the week and maps onto the
            // Sunday-based ShortestDayNames array: with FirstDayOfWeek Monday (1), index 0 gives
            // (0+1)%7 = 1, Monday, and index 6 gives 7%7 = 0, Sunday. Indexes outside 0..6 return
            // an empty string.
            return GetCurrentDateFormat(cultureInfo).ShortestDayNames[
                (index + (int)GetCurrentDateFormat(cultureInfo).FirstDayOfWeek) % 7];
        }

        public static DateTime DiscardDayTime(DateTime d)
        {
            // Keeps the year and month, sets day 1 at midnight, and does not carry over the
            // input's DateTime Kind.
            return new DateTime(d.Year, d.Month, 1, 0, 0, 0);
        }

        public static DateTime? DiscardTime(DateTime? d)
        {
            if (d == null) return null;
            return d.Value.Date;
        }
        
        
        public static string ToShortDate(this DateTime dateTime, CultureInfo cultureInfo = null)
        {
            // Only the pattern comes from cultureInfo; ToString still resolves separators such as
            // '/' and month names with the current culture.
            return dateTime.ToString(GetShortDateFormat(cultureInfo));
        }

        public static string GetShortDateFormat(CultureInfo cultureInfo = null)
        {
            return GetDateTimeFormatString(DateTimeFormat.ShortDate, cultureInfo);
        }

        public static string GetDateTimeFormatString(DateTimeFormat dateTimeFormat, CultureInfo cultureInfo = null)
        {
            // A null culture falls back to the current culture, and patterns are read from its own
            // DateTimeFormat rather than from GetCurrentDateFormat.
            if (cultureInfo == null)
                cultureInfo = CultureInfo.CurrentCulture;

            var dtFormat = cultureInfo.DateTimeFormat;

            string format;

            switch (dateTimeFormat)
            {
                case DateTimeFormat.ShortTime:
                    format = dtFormat.ShortTimePattern;
                    break;
                case DateTimeFormat.LongTime:
                    format = dtFormat.LongTimePattern;
                    break;
                case DateTimeFormat.ShortDate:
                    format = dtFormat.ShortDatePattern;
                    break;
                case DateTimeFormat.LongDate:
                    format = dtFormat.LongDatePattern;
                    break;
                case DateTimeFormat.ShortDateTime:
                    format = $"{dtFormat.ShortDatePattern} {dtFormat.ShortTimePattern}";
                    break;
                case DateTimeFormat.LongDateTime:
                    format = $"{dtFormat.LongDatePattern} {dtFormat.LongTimePattern}";
                    break;
                case DateTimeFormat.FullDateTime:
                    format = dtFormat.FullDateTimePattern;
                    break;
                case DateTimeFormat.YearMonth:
                    format = dtFormat.YearMonthPattern;
                    break;
                case DateTimeFormat.MonthDay:
                    format = dtFormat.MonthDayPattern;
                    break;
                case DateTimeFormat.Year:
                    format = "yyyy";
                    break;
                case DateTimeFormat.Month:
                    format = "MM";
                    break;
                case DateTimeFormat.Day:
                    format = "dd";
                    break;
                default:
                    // Any other enum value gets the short date pattern followed by the long time
                    // pattern.
                    format = $"{dtFormat.ShortDatePattern} {dtFormat.LongTimePattern}";
                    break;
            }

            return format;
        }

        public static string DateTimeFormatting(DateTime dateTime, DateTimeFormat format)
        {
            // No culture is passed, so both the pattern and the formatting use the current
            // culture.
            return dateTime.ToString(GetDateTimeFormatString(format));
        }

        public static string GetCurrencySymbol(CultureInfo cultureInfo)
        {
            return cultureInfo == null ? string.Empty : cultureInfo.NumberFormat.CurrencySymbol;
        }

        public static DateTime? AddMonths(DateTime time, int months)
        {
            var calendar = new GregorianCalendar();
            try
            {
                // GregorianCalendar.AddMonths clamps the day to the target month's length, so Jan
                // 31 plus one month gives Feb 28, or Feb 29 in a leap year. A result outside the
                // DateTime range throws an ArgumentException subtype, which becomes null.
                return calendar.AddMonths(time, months);
            }
            catch(ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// As AddMonths, by years: Feb 29 plus one year becomes Feb 28, and a result outside the
        /// DateTime range yields null.
        /// </summary>
        public static DateTime? AddYears(DateTime time, int years)
        {
            var calendar = new GregorianCalendar();
            try
            {
                return calendar.AddYears(time, years);
            }
            catch(ArgumentException)
            {
                return null;
            }
        }
    }
}
