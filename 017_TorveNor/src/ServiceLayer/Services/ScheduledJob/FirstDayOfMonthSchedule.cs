/*
 * Computes the next run of a schedule that fires on the first day of each month at Hour:Minute.
 * ComputeNextRunTime takes the 1st of the last run's month, or the next month's 1st when that lies
 * before the last run. It optionally shifts a weekend result to Monday, then drops it if a
 * JobSchedule or EventSchedule end boundary lies before it.
 */
using System;
using System.Xml.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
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
    public class FirstDayOfMonthSchedule : JobScheduleCalendar
    {
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        private int hour;
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        private int minute;

        /// <summary>
        /// Defaults to false, so a 1st falling on a weekend runs that day unless this is set.
        /// </summary>
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField]
        private bool runOnBusinessDays;

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(24)]
        [PropertyClassification(new[] { "First Day Of Month Schedule Information" })]
        public int Hour
        {
            get { return hour; }
            set { hour = value; }
        }

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(60)]
        [PropertyClassification(new[] { "First Day Of Month Schedule Information" })]
        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }


        [DataMember]
        [PropertyClassification(new[] { "First Day Of Month Schedule Information" }, "Run only on business days", 0)]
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
                // With no last run, today at Hour:Minute stands in for it. On any day but the 1st
                // this yields the 1st of next month.
                lastRunDate = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
            }

            DateTime dtLastRunDate = lastRunDate.Value;
            DateTime dtScheduleDate = new DateTime(dtLastRunDate.Year, dtLastRunDate.Month, 1, Hour, Minute, 0);
            // A last run on the 15th at 09:00 with Hour 8 gives this month's 1st at 08:00, which
            // is earlier, so the result becomes next month's 1st at 08:00. A schedule date equal
            // to the last run is not earlier and is returned as it is.
            if (dtScheduleDate < dtLastRunDate)
            {
                dtLastRunDate = dtLastRunDate.AddMonths(1);
                // Rebuilding with day 1 after AddMonths lets December roll into January of the
                // next year.
                dtLastRunDate = new DateTime(dtLastRunDate.Year, dtLastRunDate.Month, 1, Hour, Minute, 0);;
            }
            else
            {
                dtLastRunDate = dtScheduleDate;
            }
            if (RunOnBusinessDays)
            {
                // Only Saturday and Sunday are shifted, to Monday the 3rd or the 2nd. Holidays are
                // not checked here.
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
                // The boundary is compared after the weekend shift, so a Monday past the boundary
                // is dropped even when the 1st was inside it.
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

        public override string ToString()
        {
            return string.Format("First Day Of Month Schedule - Hour: {0}, Minute: {1}", Hour, Minute);
        }
    }
}
