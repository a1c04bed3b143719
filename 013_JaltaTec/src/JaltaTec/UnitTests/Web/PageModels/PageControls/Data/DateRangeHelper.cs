/*
 * Computes calendar periods relative to the machine's current date and checks arrays of dates
 * against them. Weeks start on Sunday. Each Assert method walks the array and throws a plain
 * Exception at the first date outside the period. An empty array always passes. Week checks
 * compare whole dates, while month, quarter and year checks compare only the Month or Year fields.
 * Each call reads the clock again, except for Tomorrow and Yesterday.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Data
{
    public static class DateRangeHelper
    {
        /// <summary>
        /// These are static fields, so they are fixed once when the class initializes. A long test
        /// run that crosses midnight keeps the old values.
        /// </summary>
        public static DateTime Tomorrow = DateTime.Today.AddDays(1);
        public static DateTime Yesterday = DateTime.Today.AddDays(-1);

        /// <summary>
        /// Steps back one day at a time until Sunday. For example, from a Wednesday it subtracts
        /// three days, and on a Sunday it returns today.
        /// </summary>
        private static DateTime GetFirstDayOfWeek()
        {
            DateTime dt = DateTime.Today;
            while (dt.DayOfWeek != DayOfWeek.Sunday) dt = dt.Subtract(TimeSpan.FromDays(1));
            return dt;
        }

        private static DateTime GetFirstDayOfMonth()
        {
            return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }

        /// <summary>
        /// Sunday through Saturday of the current week, such as Sun 3rd to Sat 9th.
        /// </summary>
        public static (DateTime firstDay, DateTime lastDay) ThisWeek => (GetFirstDayOfWeek(), GetFirstDayOfWeek().AddDays(6));
        public static (DateTime firstDay, DateTime lastDay) LastWeek => (GetFirstDayOfWeek().AddDays(-7), GetFirstDayOfWeek().AddDays(-1));

        /// <summary>
        /// Adding one month and then subtracting one day lands on the last day. For February 2024
        /// that is Mar 1 minus a day, giving Feb 29.
        /// </summary>
        public static (DateTime firstDay, DateTime lastDay) ThisMonth => (GetFirstDayOfMonth(), GetFirstDayOfMonth().AddMonths(1).AddDays(-1));
        /// <summary>
        /// The previous month's first day through the day before this month began. Run on 15 March
        /// 2024, this gives Feb 1 to Feb 29.
        /// </summary>
        public static (DateTime firstDay, DateTime lastDay) LastMonth => (GetFirstDayOfMonth().AddMonths(-1), GetFirstDayOfMonth().AddDays(-1));
        public static void AssertDatesInThisWeek(DateTime[] dateTime)
        {
            // The upper bound is this Sunday plus seven days, so accepted dates run from this
            // week's Sunday through the following Sunday inclusive.
            DateTime lastDayOfWeek = GetFirstDayOfWeek().AddDays(7);
            foreach (DateTime date in dateTime)
            {
                if (!(date.Date >= GetFirstDayOfWeek().Date && date.Date <= lastDayOfWeek.Date))
                {
                    throw new Exception($"Given dateTime {date} does not comes in this week.");
                }
            }
        }

        public static int GetNumberOfDaysInYear(int year)
        {
            int numberOfDays;
            if (DateTime.IsLeapYear(year))
            {
                numberOfDays = 366;
            }
            else
            {
                numberOfDays = 365;
            }
            return numberOfDays;
        }
        public static void AssertDatesInLastWeek(DateTime[] dateTime)
        {
            foreach (DateTime date in dateTime)
            {
                // The upper bound is last week's Saturday plus 24 hours, so accepted dates run
                // from last week's Sunday through this week's Sunday.
                if (!(date.Date >= LastWeek.firstDay.Date && date.Date <= LastWeek.lastDay.AddHours(24).Date))
                {
                    throw new Exception($"Given dateTime {date} does not comes in last week.");
                }
            }           
        }

        /// <summary>
        /// Checks only each date's Month field against the quarter's three months, so the year does
        /// not matter. The default branch covers Fourth and any other value, accepting months 10 to
        /// 12.
        /// </summary>
        private static void AssertDatesInQuarter(DateTime[] dateTime, MonthQuarter quarter) {
            switch (quarter)
            {
                case MonthQuarter.First:
                    {
                        foreach (DateTime date in dateTime)
                        {
                            if (!(date.Month >= 1 && date.Month <= 3))
                            {
                                throw new Exception($"Given dateTime {date} does not comes in first quarter.");
                            }
                        }
                        break;
                    }
                case MonthQuarter.Second:
                    {
                        foreach (DateTime date in dateTime)
                        {
                            if (!(date.Month >= 4 && date.Month <= 6))
                            {
                                throw new Exception($"Given dateTime {date} does not comes in second quarter.");
                            }
                        }
                        break;
                    }
                case MonthQuarter.Third:
                    {
                        foreach (DateTime date in dateTime)
                        {
                            if (!(date.Month >= 7 && date.Month <= 9))
                            {
                                throw new Exception($"Given dateTime {date} does not comes in third quarter.");
                            }
                        }
                        break;
                    }
                default:
                    {
                        foreach (DateTime date in dateTime)
                        {
                            if (!(date.Month >= 10 && date.Month <= 12))
                            {
                                throw new Exception($"Given dateTime {date} does not comes in fourth quarter.");
                            }
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Maps the current month to its quarter: 1 to 3 is First, 4 to 6 Second, 7 to 9 Third,
        /// otherwise Fourth. In May, it accepts only dates in April, May or June.
        /// </summary>
        public static void AssertDatesInThisQuarter(DateTime[] dateTime)
        {
            DateTime currentDateTime = DateTime.Now;
            if (currentDateTime.Month >= 1 && currentDateTime.Month <= 3)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.First);
            }
            else if (currentDateTime.Month >= 4 && currentDateTime.Month <= 6)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Second);
            }
            else if(currentDateTime.Month >= 7 && currentDateTime.Month <= 9)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Third);
            }
            else
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Fourth);
            }
        }

        /// <summary>
        /// Takes the quarter before the current one and wraps around. When run in February it
        /// checks against Fourth, meaning months 10 to 12.
        /// </summary>
        public static void AssertDateInLastQuarter(DateTime[] dateTime)
        {
            DateTime currentDateTime = DateTime.Now;
            if (currentDateTime.Month >= 1 && currentDateTime.Month <= 3)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Fourth);
            }
            else if (currentDateTime.Month >= 4 && currentDateTime.Month <= 6)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.First);
            }
            else if (currentDateTime.Month >= 7 && currentDateTime.Month <= 9)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Second);
            }
            else
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Third);
            }
        }
        /// <summary>
        /// Takes the quarter after the current one and wraps from Fourth back to First. When run in
        /// November it accepts January to March.
        /// </summary>
        public static void AssertDateInNextQuarter(DateTime[] dateTime)
        {
            DateTime currentDateTime = DateTime.Now;
            if (currentDateTime.Month >= 1 && currentDateTime.Month <= 3)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Second);
            }
            else if (currentDateTime.Month >= 4 && currentDateTime.Month <= 6)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Third);
            }
            else if (currentDateTime.Month >= 7 && currentDateTime.Month <= 9)
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.Fourth);
            }
            else
            {
                AssertDatesInQuarter(dateTime, MonthQuarter.First);
            }
        }

        public static DateTime[] StringToDateTime(string[] datetime, string culture = "en-US")
        {
            var list = new List<DateTime>();
            foreach (string date in datetime)
            {
                // The TryParse result is discarded. On failure, dt holds default(DateTime), which
                // is 0001-01-01, and is still added, so the output has one entry per input.
                DateTime.TryParse(date, new CultureInfo(culture), DateTimeStyles.None, out DateTime dt);
                list.Add(dt);
            }
            return list.ToArray();
        }
        public static void AssertDatesInThisYear(DateTime[] dateTime)
        {
            DateTime date = DateTime.Now;

            foreach (DateTime dateOfDateTime in dateTime)
            {
                if (!(dateOfDateTime.Year == date.Year))
                {
                    throw new Exception($"Given dateTime {dateOfDateTime} does not comes in this year {date.Year}");
                }
            }
        }

        public static void AssertDatesInLastYear(DateTime[] dateTime)
        {
            DateTime date = DateTime.Now;
            // AddYears(-1) takes the year from the current date, giving 2023 when run in 2024.
            DateTime lastYear = date.AddYears(-1);

            foreach (DateTime dateOfDateTime in dateTime)
            {
                if (!(dateOfDateTime.Year == lastYear.Year))
                {
                    throw new Exception($"Given dateTime {dateOfDateTime} does not comes in last year {lastYear.Year}");
                }
            }
        }

        public static void AssertDatesInThisMonth(DateTime[] dateTime)
        {
            DateTime date = DateTime.Now;

            foreach (DateTime dateOfDateTime in dateTime)
            {
                // Only the month number is compared, so a March date from any year passes when run
                // in March.
                if (!(dateOfDateTime.Month == date.Month))
                {
                    throw new Exception($"Given dateTime {dateOfDateTime} does not comes in this month {date.Month}");
                }
            }
        }

        public static void AssertDatesInLastMonth(DateTime[] dateTime)
        {
            DateTime date = DateTime.Now;
            // AddMonths(-1) wraps correctly across the year boundary: run in January,
            // lastMonth.Month is 12.
            DateTime lastMonth = date.AddMonths(-1);

            foreach (DateTime dateOfDateTime in dateTime)
            {
                if (!(dateOfDateTime.Month == lastMonth.Month))
                {
                    throw new Exception($"Given dateTime {dateOfDateTime} does not comes in last month {lastMonth.Month}");
                }
            }
        }
    }
}
