/*
 * Computes when a job set to a month, day of month and time of day runs next, optionally moved off
 * a weekend to the Friday before or the Monday after. ComputeNextRunTime takes the configured date
 * in the year of the last run, or of now on the first call. It moves to the next year if that date
 * is not later, then applies the weekend shift. It returns null when the owning job or event
 * schedule's end boundary falls before the result. No holiday check is made here, unlike the
 * weekly schedule.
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
    public class YearlySchedule : JobScheduleCalendar
    {
        #region Private fields
        [WritableValue]
        [ORMField]
        private int month;
        [WritableValue]
        [ORMField]
        private int dayOfMonth;
        [WritableValue]
        [ORMField]
        private int hour;
        [WritableValue]
        [ORMField]
        private int minute;
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private ComputeScheduleOptions computeScheduleOption;
        #endregion

        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {            
            DateTime now = DateUtilities.Now();
            // With no previous run, now truncated to the minute is used as the last run, so a date
            // equal to the current minute counts as already past.
            if (lastRunDate == null)            
                lastRunDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            
            DateTime lrd = lastRunDate.Value;

            //find the right day
            DateTime proposedRunDate = new DateTime(lrd.Year, Month, Math.Min(DayOfMonth, DateTime.DaysInMonth(lrd.Year, Month)), Hour, Minute, 0);
            // The day is clamped to the month's length, so DayOfMonth 31 in February 2023 gives 28
            // February. It is not clamped from below, and a Month outside 1 to 12 makes
            // DaysInMonth throw. A date that is not strictly after the last run moves to the same
            // month and day of the following year.
            if ( proposedRunDate > lrd)
                lrd = proposedRunDate;
            else
            {                
                lrd = lrd.AddYears(1);                
                lrd = new DateTime(lrd.Year, Month, Math.Min(DayOfMonth, DateTime.DaysInMonth(lrd.Year, Month)), Hour, Minute, 0);
            }
            
            if (this.ComputeStrategy == ComputeScheduleOptions.FirstBusinessDayBefore)
            {
                // Saturday moves back one day and Sunday back two, both landing on Friday. The
                // unshifted date is kept so that the recursive call below, given it as the last
                // run, computes the following year's date.
                DateTime unshifted = lrd;
                if (lrd.DayOfWeek == DayOfWeek.Saturday)
                    lrd = lrd.AddDays(-1);
                if (lrd.DayOfWeek == DayOfWeek.Sunday)
                    lrd = lrd.AddDays(-2);
                // A date moved back across the year onto the last run (1 January on a Sunday) gives
                // the following year's run.
                if (lrd <= lastRunDate.Value)
                    return ComputeNextRunTime(schedule, unshifted);
            }
            else if (this.ComputeStrategy == ComputeScheduleOptions.FirstBusinessDayAfter)
            {                
                // Saturday moves forward two days and Sunday one, both landing on Monday.
                if (lrd.DayOfWeek == DayOfWeek.Saturday)
                    lrd = lrd.AddDays(2);
                if (lrd.DayOfWeek == DayOfWeek.Sunday)
                    lrd = lrd.AddDays(1);
            }

            // The end boundary is checked only for JobSchedule and EventSchedule owners, and a
            // result after that boundary gives null.
            if (schedule is JobSchedule)
            {
                JobSchedule js = schedule as JobSchedule;
                if (js.UseEndBoundary && js.EndBoundary < lrd)
                    return null;
            }
            else if (schedule is Services.Events.EventSchedule)
            {
                Services.Events.EventSchedule es = schedule as Services.Events.EventSchedule;
                if (es.UseEndBoundary && es.EndBoundary < lrd)
                    return null;
            }

            return lrd;
        }

        public override string ToString()
        {
            return string.Format("Yearly Schedule - Hour: {0}, Minute: {1}, Day of Month: {2}, Month: {3} ", Hour, Minute, DayOfMonth, Month);
        }
        
        #region Properties
        [DataMember]
         [NumberAboveRule(0)]
        [NumberBelowRule(13)]
        [PropertyClassification(new string[] { "Yearly Schedule Information" })]
        public int Month        
        {
             get {   return month;  }
            set { month = value;   }
        }

        [DataMember]
         [NumberAboveRule(0)]
        [NumberBelowRule(32)]
        [PropertyClassification(new string[] { "Yearly Schedule Information" }, "Day of month", 1)]
        public int DayOfMonth        
        {
             get {   return dayOfMonth;  }
            set { dayOfMonth = value;   }
        }

        [DataMember]
         [NumberAboveRule(-1)]
        [NumberBelowRule(24)]
        [PropertyClassification(new string[] { "Yearly Schedule Information" })]
        public int Hour
        {
            get { return hour; }
            set { hour = value; }
        }

        [DataMember]
         [NumberAboveRule(-1)]
        [NumberBelowRule(60)]
        [PropertyClassification(new string[] { "Yearly Schedule Information" })]
        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Yearly Schedule Information" }, "Compute mode", 3)]
        public ComputeScheduleOptions ComputeStrategy
        {
            get { return computeScheduleOption; }
            set { computeScheduleOption = value; }
        }
        #endregion
    }
}
