/*
 * Computes the next run time for a schedule that fires once a day at a fixed hour and minute on
 * chosen weekdays. IsSchceduleValid turns the seven weekday flags into a skip list and rejects a
 * schedule with no day selected. ComputeNextRunTime then steps forward from the last run, or from
 * today on a first run. It passes skipped days and, when RunOnBusinessDays is set, holidays and
 * weekends for the default location. An end boundary on a JobSchedule or EventSchedule passed in
 * can cut the result off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
   

    /// <summary>
    /// Every weekday flag and RunOnBusinessDays start true, so a new instance runs on business days
    /// only, at 00:00 until Hour and Minute are set.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    public class DailySchedule : JobScheduleCalendar
    {

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private int hour;
        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private int minute;

        /// <summary>
        /// The validation rules keep Hour above -1 and below 24, so 0 to 23. The setter itself
        /// stores any value, and an out-of-range one would make the DateTime constructors in
        /// ComputeNextRunTime throw.
        /// </summary>
        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(24)]
        [PropertyClassification(new[] { "Daily Schedule Information" })]
        public int Hour
        {
            get { return hour; }
            set { hour = value; }
        }

        /// <summary>
        /// The rules allow 0 to 59, mirroring Hour.
        /// </summary>
        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(60)]
        [PropertyClassification(new[] { "Daily Schedule Information" })]
        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runMonday = true;

        /// <summary>
        /// When true, the search also skips holidays and weekends for the default location, on top
        /// of the unselected weekdays.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Respect Business Days for Selected Days", 7)]
        public bool RunOnBusinessDays
        {
            get { return runOnBusinessDays; }
            set { this.runOnBusinessDays = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runOnBusinessDays = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Monday", 0)]
        public bool RunMonday
        {
            get { return runMonday; }
            set { runMonday = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runTuesday = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Tuesday", 1)]
        public bool RunTuesday
        {
            get { return runTuesday; }
            set { runTuesday = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runWednesday = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Wednesday", 2)]
        public bool RunWednesday
        {
            get { return runWednesday; }
            set { runWednesday = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runThursday = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Thursday", 3)]
        public bool RunThursday
        {
            get { return runThursday; }
            set { runThursday = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runFriday = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Friday", 4)]
        public bool RunFriday
        {
            get { return runFriday; }
            set { runFriday = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runSaturday = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Saturday", 5)]
        public bool RunSaturday
        {
            get { return runSaturday; }
            set { runSaturday = value; }
        }

        [WritableValue]
        [TorveNor.Data.ORMapper.ORMField()]
        private bool runSunday = true;

        [DataMember]
        [PropertyClassification(new[] { "Daily Schedule Information" }, "Run Sunday", 6)]
        public bool RunSunday
        {
            get { return runSunday; }
            set { runSunday = value; }
        }
        

        /// <summary>
        /// Returns null when no weekday is selected, when the business-day search finds nothing
        /// within a year, or when the end boundary lies before the candidate. Otherwise it returns
        /// the next date at Hour:Minute. The schedule argument is read only for its end boundary.
        /// </summary>
        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {
            List<DayOfWeek> skipDaysList = new List<DayOfWeek>();

            // Fills skipDaysList with every unselected weekday. The skip loops below rely on at
            // least one day remaining, or they would never stop.
            if (!IsSchceduleValid(ref skipDaysList))
            {
                return null;
            }

            DateTime now = DateUtilities.Now();
            if (!lastRunDate.HasValue)
            {
                // On a first run the candidate is today at Hour:Minute, moved forward past skipped
                // days. If it is still in the future it is the answer.
                lastRunDate = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
                while (skipDaysList.Contains(lastRunDate.Value.DayOfWeek))
                {
                    lastRunDate = lastRunDate.Value.AddDays(1);
                }
                // A candidate already past falls through and is treated as the last run. For
                // example, Hour 9 checked at 10:00 on a selected day gets a day added below,
                // giving tomorrow at 09:00.
                if (lastRunDate > now)
                {
                    return lastRunDate;
                }
            }

            DateTime dt = lastRunDate.Value;
            // At least one day always passes after the last run, so two runs never share a date.
            dt = dt.AddDays (1);

            // This loop is bounded because at least one weekday is selected, so at most six days
            // in a row are skipped.
            while (skipDaysList.Contains (dt.DayOfWeek))
            {
                dt = dt.AddDays(1);
            }

            // Steps forward a day at a time until the date is neither a holiday nor a weekend for
            // the default location, nor an unselected weekday. If only weekend days are selected
            // no date qualifies, so the search gives up after a year.
            if (RunOnBusinessDays)
            {
                int daysTried = 0;
                while ((ComputeBusinessTime.IsHolidayForDefaultLocation(dt) || 
                    ComputeBusinessTime.IsWeekendForDefaultLocation(dt) ||
                    skipDaysList.Contains(dt.DayOfWeek)))
                {
                    if (++daysTried > 366)
                        return null;
                    dt = dt.AddDays(1);
                }
            }

            // dt still carries the time of day of lastRunDate, so the clock part is reset to the
            // configured Hour and Minute with zero seconds.
            dt = new DateTime(dt.Year, dt.Month, dt.Day, Hour, Minute, 0);

            // If the schedule has an end date honor that---for event or jobs
            if (schedule is JobSchedule)
            {
                JobSchedule jobSchedule = (schedule as JobSchedule);
                // if you can get to the boundary ever...
                if (jobSchedule.UseEndBoundary && jobSchedule.EndBoundary < dt)
                {
                    return null;
                }
            }
            else if (schedule is EventSchedule)
            {
                EventSchedule jobSchedule = (schedule as EventSchedule);
                // if you can get to the boundary ever...
                if (jobSchedule.UseEndBoundary && jobSchedule.EndBoundary < dt)
                {
                    return null;
                }

            }

            return dt;
        }


        /// <summary>
        /// Adds each weekday whose flag is false and reports whether any day remains. Seven entries
        /// match the seven DayOfWeek values and mean nothing can run. The list passed in is
        /// expected empty, since existing entries count too.
        /// </summary>
        private bool IsSchceduleValid(ref List<DayOfWeek> skipDaysList)
        {
            if (!runMonday)
            {
                skipDaysList.Add(DayOfWeek.Monday);
            }
            if(!runTuesday){
                skipDaysList.Add(DayOfWeek.Tuesday);
            }
            if(!runWednesday){
                skipDaysList.Add(DayOfWeek.Wednesday);
            }
            if(!runThursday){
                skipDaysList.Add(DayOfWeek.Thursday);
            }
            if(!runFriday){
                skipDaysList.Add(DayOfWeek.Friday);
            }
            if(!runSaturday){
                skipDaysList.Add(DayOfWeek.Saturday);
            }
            if (!runSunday)
            {
                skipDaysList.Add(DayOfWeek.Sunday);
            }

            return skipDaysList.Count < Enum.GetValues(typeof(DayOfWeek)).Length;

        }

        /// <summary>
        /// Shows only the time of day, not the selected weekdays or the business-day setting.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Daily Schedule - Hour: {0}, Minute: {1}", Hour, Minute);
        }
    }
}
