using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Location;
using TorveNor.ServiceLayer.Utilities;
using LocationData = TorveNor.ServiceLayer.Services.Location.Location;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Business time over working windows per day of week, skipping holidays. The windows and
    /// holidays come from the caller or from a location: its working days, its common or per-day
    /// start and end times, and the holidays stored in its folder. Without a default location
    /// Saturday and Sunday are the weekend and there are no holidays.
    /// </summary>
    public static class ComputeBusinessTime
    {
        /// <summary>
        /// Moves on by the given number of working days, keeping the time of day, then adds the
        /// hours and minutes inside the working windows: a start outside a window counts from the
        /// next window's opening, and time left at a window's close carries on at the next one.
        /// </summary>
        public static DateTime AddBusinessTime(DateTime start, int days, int hours, int minutes, DateTime[] holidays, KeyValuePair<DayOfWeek, DayTimeSpan>[] allowedTimes)
        {
            if (allowedTimes == null || allowedTimes.Length == 0)
                throw new ArgumentException("No working time given", "allowedTimes");

            HashSet<DateTime> holidayDates = new HashSet<DateTime>((holidays ?? new DateTime[0]).Select(h => h.Date));
            Func<DateTime, bool> isWorkingDay = date => !holidayDates.Contains(date.Date) && allowedTimes.Any(t => t.Key == date.DayOfWeek);

            DateTime current = start;
            for (int i = 0; i < days; i++)
            {
                do
                {
                    current = current.AddDays(1);
                } while (!isWorkingDay(current));
            }

            int remaining = hours * 60 + minutes;
            while (remaining > 0)
            {
                if (isWorkingDay(current))
                {
                    foreach (DayTimeSpan window in allowedTimes.Where(t => t.Key == current.DayOfWeek).Select(t => t.Value).OrderBy(w => w.FromTime.Hour * 60 + w.FromTime.Minutes))
                    {
                        DateTime windowStart = current.Date.AddHours(window.FromTime.Hour).AddMinutes(window.FromTime.Minutes);
                        DateTime windowEnd = current.Date.AddHours(window.ToTime.Hour).AddMinutes(window.ToTime.Minutes);
                        if (current < windowStart)
                            current = windowStart;
                        if (current >= windowEnd)
                            continue;

                        // Counted in whole minutes from the current minute to the close.
                        int available = (int)(windowEnd - current.Date.AddHours(current.Hour).AddMinutes(current.Minute)).TotalMinutes;
                        if (remaining <= available)
                            return current.AddMinutes(remaining);

                        remaining -= available;
                        current = windowEnd;
                    }
                }
                current = current.Date.AddDays(1);
            }
            return current;
        }

        /// <summary>
        /// AddBusinessTime with the working windows and holidays of the location with this id.
        /// </summary>
        public static DateTime AddBusinessTimeForLocation(string locationId, DateTime start, int days, int hours, int minutes)
        {
            LocationData location = LocationService.Instance.GetLocationByID(new SystemUserContext(), locationId);
            if (location == null)
                throw new LoggedException("Location not found: " + locationId);

            return AddBusinessTime(start, days, hours, minutes, GetHolidays(location), GetAllowedTimes(location));
        }

        /// <summary>
        /// Working days of the named location from start to end. The start day counts when it is
        /// included or the range starts before that day's first opening; the end day counts when it
        /// is included or the range ends after that day's last close.
        /// </summary>
        public static int GetWorkingDaysBetweenDatesForLocation(string locationName, DateTime start, DateTime end, bool includeStart, bool includeEnd)
        {
            if (locationName == null)
                throw new ArgumentNullException("locationName");
            if (start > end)
                throw new ArgumentException("The start is after the end", "start");

            LocationData location = LocationService.Instance.GetLocationByName(new SystemUserContext(), locationName);
            if (location == null)
                throw new LoggedException("Location not found: " + locationName);

            HashSet<DateTime> holidays = new HashSet<DateTime>(GetHolidays(location).Select(h => h.Date));
            KeyValuePair<DayOfWeek, DayTimeSpan>[] allowedTimes = GetAllowedTimes(location);

            int count = 0;
            for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                DayTimeSpan[] windows = allowedTimes.Where(t => t.Key == day.DayOfWeek).Select(t => t.Value).ToArray();
                if (windows.Length == 0 || holidays.Contains(day))
                    continue;

                DateTime opening = windows.Select(w => day.AddHours(w.FromTime.Hour).AddMinutes(w.FromTime.Minutes)).Min();
                DateTime close = windows.Select(w => day.AddHours(w.ToTime.Hour).AddMinutes(w.ToTime.Minutes)).Max();
                if (day == start.Date && !includeStart && start > opening)
                    continue;
                if (day == end.Date && !includeEnd && end < close)
                    continue;
                count++;
            }
            return count;
        }

        public static bool IsWeekendForDefaultLocation(DateTime date)
        {
            LocationData location = LocationService.Instance.GetDefaultLocation(new SystemUserContext());
            if (location == null)
                return date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday;

            return !IsWorkingDay(location, date.DayOfWeek);
        }

        public static bool IsHolidayForDefaultLocation(DateTime date)
        {
            LocationData location = LocationService.Instance.GetDefaultLocation(new SystemUserContext());
            if (location == null)
                return false;

            return GetHolidays(location).Any(h => h.Date == date.Date);
        }

        private static bool IsWorkingDay(LocationData location, DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return location.IsWorkingMonday;
                case DayOfWeek.Tuesday: return location.IsWorkingTuesday;
                case DayOfWeek.Wednesday: return location.IsWorkingWednesday;
                case DayOfWeek.Thursday: return location.IsWorkingThursday;
                case DayOfWeek.Friday: return location.IsWorkingFriday;
                case DayOfWeek.Saturday: return location.IsWorkingSaturday;
                default: return location.IsWorkingSunday;
            }
        }

        private static DateTime[] GetHolidays(LocationData location)
        {
            if (string.IsNullOrEmpty(location.EntityId))
                return new DateTime[0];

            return new ORM<Holiday>().Fetch(new WhereCondition[] {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, location.EntityId)
            }).Select(h => h.HolidayDate).ToArray();
        }

        /// <summary>
        /// One window per working day: the common times when the location has them, else that
        /// day's own start and end.
        /// </summary>
        private static KeyValuePair<DayOfWeek, DayTimeSpan>[] GetAllowedTimes(LocationData location)
        {
            List<KeyValuePair<DayOfWeek, DayTimeSpan>> allowedTimes = new List<KeyValuePair<DayOfWeek, DayTimeSpan>>();
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                if (!IsWorkingDay(location, day))
                    continue;

                DateTime from;
                DateTime to;
                if (location.IsBusinessTimeCommon)
                {
                    from = location.CommonStartTime;
                    to = location.CommonEndTime;
                }
                else
                {
                    switch (day)
                    {
                        case DayOfWeek.Monday: from = location.StartTimeMonday; to = location.EndTimeMonday; break;
                        case DayOfWeek.Tuesday: from = location.StartTimeTuesday; to = location.EndTimeTuesday; break;
                        case DayOfWeek.Wednesday: from = location.StartTimeWednesday; to = location.EndTimeWednesday; break;
                        case DayOfWeek.Thursday: from = location.StartTimeThursday; to = location.EndTimeThursday; break;
                        case DayOfWeek.Friday: from = location.StartTimeFriday; to = location.EndTimeFriday; break;
                        case DayOfWeek.Saturday: from = location.StartTimeSaturday; to = location.EndTimeSaturday; break;
                        default: from = location.StartTimeSunday; to = location.EndTimeSunday; break;
                    }
                }

                allowedTimes.Add(new KeyValuePair<DayOfWeek, DayTimeSpan>(day, new DayTimeSpan
                {
                    FromTime = new TimeOfDay(from.Hour, from.Minute),
                    ToTime = new TimeOfDay(to.Hour, to.Minute)
                }));
            }
            return allowedTimes.ToArray();
        }
    }
}
