using System;
using System.Globalization;

namespace TorveNor.Design.Report.Matrix.Dimensions
{
    /// <summary>
    /// Week arithmetic for grouping dates by week. Weeks start on Monday, like the day-of-week
    /// grouping; week 1 of a year or month is the week holding its first day.
    /// </summary>
    internal static class DateGroupingExtenders
    {
        public static DateTime AddWeeks(this DateTime date, int weeks)
        {
            return date.AddDays(7 * weeks);
        }

        public static int WeekOfYear(this DateTime date)
        {
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
        }

        public static int WeekOfMonth(this DateTime date)
        {
            DateTime firstOfMonth = new DateTime(date.Year, date.Month, 1);
            // Days of the first week that fall before the 1st, counted from Monday.
            int offset = ((int)firstOfMonth.DayOfWeek + 6) % 7;
            return (date.Day - 1 + offset) / 7 + 1;
        }
    }
}
