/*
 * Computes the next run of a schedule that fires on the last day of each month at Hour:Minute.
 * ComputeNextRunTime takes the last day of the last run's month, or of the following month when
 * that is not after the last run. It optionally moves a weekend result to Monday, then drops it if
 * a JobSchedule or EventSchedule end boundary lies before it.
 */
using System;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [Writable]
    [Exportable]
    public class LastDayOfMonthSchedule : JobScheduleCalendar
    {
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        private int hour;
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        private int minute;

        /// <summary>
        /// Defaults to false, so a weekend last day runs as it falls unless this is set.
        /// </summary>
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        private bool runOnBusinessDays;

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(24)]
        [PropertyClassification(new[] { "Last Day Of Month Schedule Information" })]
        public int Hour
        {
            get { return hour; }
            set { hour = value; }
        }

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(60)]
        [PropertyClassification(new[] { "Last Day Of Month Schedule Information" })]
        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }


        [DataMember]
        [PropertyClassification(new[] { "Last Day Of Month Schedule Information" }, "Run only on business days", 0)]
        public bool RunOnBusinessDays
        {
            get { return runOnBusinessDays; }
            set { this.runOnBusinessDays = value; }
        }

        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {
            DateTime now = DateUtilities.Now();
            if (!lastRunDate.HasValue)
            {
                // With no last run, today at Hour:Minute stands in for it, so a first call
                // normally returns this month's last day.
                lastRunDate = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
            }

            DateTime dtLastRunDate = lastRunDate.Value;
            DateTime dtScheduleDate = new DateTime(dtLastRunDate.Year, dtLastRunDate.Month, DateTime.DaysInMonth(dtLastRunDate.Year, dtLastRunDate.Month),
                                                   Hour, Minute, 0);
            // Unlike the first-of-month schedule this uses <=, so a last run exactly at the
            // scheduled time moves on a month. A last run on the 10th at 12:00 with Hour 23
            // instead gives the same month's last day at 23:00.
            if (dtScheduleDate <= dtLastRunDate)
            {
                // AddMonths from the 31st lands on the last valid day of a shorter month.
                // DaysInMonth then recomputes the day, so February gets 28 or 29.
                dtLastRunDate = dtLastRunDate.AddMonths(1);
                dtLastRunDate = new DateTime(dtLastRunDate.Year, dtLastRunDate.Month, DateTime.DaysInMonth(dtLastRunDate.Year, dtLastRunDate.Month),
                                                   Hour, Minute, 0);
            }
            else
            {
                dtLastRunDate = dtScheduleDate;
            }
            if (RunOnBusinessDays)
            {
                // A Saturday last day moves to Monday the 2nd and a Sunday one to Monday the 1st,
                // so the shifted run always falls in the next month.
                if (dtLastRunDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    dtLastRunDate = dtLastRunDate.AddDays(2);
                }
                else if (dtLastRunDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    dtLastRunDate = dtLastRunDate.AddDays(1);
                }
            }

            // If the schedule has an end date honor that---for event or jobs
            if (schedule is JobSchedule)
            {
                // The boundary is checked after the weekend shift, against the possibly next-month
                // Monday.
                JobSchedule jobSchedule = (schedule as JobSchedule);
                // if you can get to the boundary ever...
                if (jobSchedule.UseEndBoundary && jobSchedule.EndBoundary < dtLastRunDate)
                {
                    return null;
                }
            }
            else if (schedule is EventSchedule)
            {
                EventSchedule jobSchedule = (schedule as EventSchedule);
                // if you can get to the boundary ever...
                if (jobSchedule.UseEndBoundary && jobSchedule.EndBoundary < dtLastRunDate)
                {
                    return null;
                }

            }

            return dtLastRunDate;
        }

        /// <summary>
        /// Shows only the time of day, not the business-day setting.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Last Day Of Month Schedule - Hour: {0}, Minute: {1}", Hour, Minute);
        }
    }
}
