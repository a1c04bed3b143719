/*
 * Computes when a job set to a weekday and time of day runs next, optionally moved to the nearest
 * business day before or after. ComputeNextRunTime starts from the last run, or on the first call
 * from this week's run day. It walks forward to the first matching day after now and applies the
 * business-day shift using the default location's holiday and weekend checks. It returns null if
 * the owning job or event schedule has an end boundary that the result passes.
 */
using System;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [Writable]
    [Exportable]
    public class WeeklySchedule : JobScheduleCalendar
    {
        [WritableValue]
        [ORMField]
        private DayOfWeek runOnDay;
        [WritableValue]
        [ORMField]
        private int hour;
        [WritableValue]
        [ORMField]
        private int minute;
        [WritableValue]
        [ORMField (typeof(EnumFieldConverter))]
        private ComputeScheduleOptions computeScheduleOptions;

        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {
            DateTime now = DateUtilities.Now();
            DateTime ret = now;
            if (lastRunDate == null)
            {                
                // With no previous run, the search starts on the most recent date that falls on
                // the run day, today included, at the configured hour and minute. DateTime rejects
                // an hour outside 0 to 23 or a minute outside 0 to 59.
                DateTime lastDateForDay = GetLastDateForDay(this.RunOnDay);
                ret = new DateTime(lastDateForDay.Year, lastDateForDay.Month, lastDateForDay.Day, hour, minute, 0);
            }
            else
                ret = lastRunDate.Value;
            // At most seven days are added, and the loop stops at the first date after now that
            // falls on the run day. For Monday 09:00 with now at Wednesday 10:00, it starts at
            // this Monday 09:00 and ends on next Monday 09:00. After a previous run, the time of
            // day stays that of lastRunDate.
            for (int i = 1; i <= 7; i++)
            {
                if (ret > now && RunOnDay == ret.DayOfWeek)
                    break;
                ret = ret.AddDays(1);                
            }

            // A weekly run shifted back into the past moves on to the following week's run day,
            // since the shift is applied after the search.
            if (this.ComputeStrategy == ComputeScheduleOptions.FirstBusinessDayBefore)
            {
                DateTime unshifted = ret;
                // Steps back one day at a time until the date is neither a holiday nor a weekend
                // at the default location.
                while (ComputeBusinessTime.IsHolidayForDefaultLocation(ret) || ComputeBusinessTime.IsWeekendForDefaultLocation(ret))
                {
                    ret = ret.AddDays(-1);
                }
                if (ret <= now && unshifted > now)
                {
                    ret = unshifted.AddDays(7);
                    while (ComputeBusinessTime.IsHolidayForDefaultLocation(ret) || ComputeBusinessTime.IsWeekendForDefaultLocation(ret))
                        ret = ret.AddDays(-1);
                }
            }
            else if (this.ComputeStrategy == ComputeScheduleOptions.FirstBusinessDayAfter)
            {
                // Steps forward the same way until a business day is reached, and the result can
                // then land after the end boundary checked below.
                while (ComputeBusinessTime.IsHolidayForDefaultLocation(ret) || ComputeBusinessTime.IsWeekendForDefaultLocation(ret))
                {
                    ret = ret.AddDays(1);
                }
            }

            // Only JobSchedule and EventSchedule owners are checked against an end boundary. For
            // any other schedule object, the result is returned unchecked.
            if (schedule is JobSchedule)
            {
                JobSchedule js = schedule as JobSchedule;
                if (js.UseEndBoundary && js.EndBoundary < ret)
                    return null;
            }
            else if (schedule is Services.Events.EventSchedule)
            {
                Services.Events.EventSchedule es = schedule as Services.Events.EventSchedule;
                if (es.UseEndBoundary && es.EndBoundary < ret)
                    return null;
            }

            return ret;
        }

        /// <summary>
        /// Walks back from the current clock reading to the latest date on the given weekday, which
        /// is today if today matches. The time of day is kept, but the caller uses only the date
        /// part.
        /// </summary>
        private DateTime GetLastDateForDay(DayOfWeek dayOfWeek)
        {
            DateTime now = DateTime.Now;
            while (now.DayOfWeek != dayOfWeek)
                now = now.AddDays(-1);

            return now;
        }

        public override string ToString()
        {
            return string.Format("Weekly Schedule - Hour: {0}, Minute: {1}, Run on day: {2}", Hour, Minute, RunOnDay);
        }
        
        #region Properties
        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(24)]
        [PropertyClassification(new string[] { "Weekly Schedule Information" })]
        public int Hour
        {
            get { return hour; }
            set { hour = value; }
        }

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(60)]
        [PropertyClassification(new string[] { "Weekly Schedule Information" })]
        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Weekly Schedule Information" }, "Run on day", 0)]
        public DayOfWeek RunOnDay
        {
            get { return runOnDay; }
            set { runOnDay = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Weekly Schedule Information" }, "Compute mode", 1)]
        public ComputeScheduleOptions ComputeStrategy
        {
            get { return computeScheduleOptions; }
            set { computeScheduleOptions = value; }
        }
        #endregion
    }
}
