using System;
using System.Collections.Generic;
using System.Globalization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{    
    [Writable]
    [Exportable]
    public class MonthlySchedule : JobScheduleCalendar
    {
        #region Private fields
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
        [ORMField]
        private bool runJanuary = true;
        [WritableValue]
        [ORMField]
        private bool runFebruary = true;
        [WritableValue]
        [ORMField]
        private bool runMarch = true;
        [WritableValue]
        [ORMField]
        private bool runApril = true;
        [WritableValue]
        [ORMField]
        private bool runMay = true;
        [WritableValue]
        [ORMField]
        private bool runJune = true;
        [WritableValue]
        [ORMField]
        private bool runJuly = true;
        [WritableValue]
        [ORMField]
        private bool runAugust = true;
        [WritableValue]
        [ORMField]
        private bool runSeptember = true;
        [WritableValue]
        [ORMField]
        private bool runOctober = true;
        [WritableValue]
        [ORMField]
        private bool runNovember = true;
        [WritableValue]
        [ORMField]
        private bool runDecember = true;
        [WritableValue]
        [ORMField (typeof(EnumFieldConverter))]
        private ComputeScheduleOptions computeScheduleOption;
        #endregion
        /// <summary>
        /// Returns null when every month is switched off or when the computed run falls after an
        /// enabled end boundary of a JobSchedule or EventSchedule; any other schedule object gets
        /// no end check.
        /// </summary>
        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {
            List<string> skipMonthsList = new List<string>();
            // The list is filled with invariant English month names for each month whose Run flag
            // is false, so the lookup below must also use invariant names.
            if (!IsSchceduleValid(ref skipMonthsList))
                return null;

            DateTime now = DateUtilities.Now();
            // With no previous run, the current time truncated to the minute stands in, so a run
            // later today in this month can still be picked.
            if (lastRunDate == null)
                lastRunDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);

            DateTime lrd = lastRunDate.Value;  

            //find the right day
            if (DayOfMonth > DateTime.DaysInMonth(lrd.Year, lrd.Month))
                lrd = new DateTime(lrd.Year, lrd.Month, DateTime.DaysInMonth(lrd.Year, lrd.Month));
            else
            {
                DateTime proposedRunDate = new DateTime(lrd.Year, lrd.Month, DayOfMonth, Hour, Minute, 0);
                // Strictly later is required; a proposed time equal to the last run would repeat
                // it, so that case moves on to the next month.
                if (proposedRunDate > lrd)
                    lrd = proposedRunDate;
                else
                {
                    // AddMonths keeps the day where it can, then the date is rebuilt with
                    // DayOfMonth, e.g. 31 Jan moves to Feb but DayOfMonth 30 cannot be built in
                    // February.
                    lrd = lrd.AddMonths(1);
                    lrd = new DateTime(lrd.Year, lrd.Month, DayOfMonth, Hour, Minute, 0);
                }
            }

            // Each step moves the date by whole months from where it stands, and the loop always
            // ends because IsSchceduleValid guarantees at least one enabled month.
            if (skipMonthsList.Count > 0)
            {
                while (skipMonthsList.Contains(DateTimeFormatInfo.InvariantInfo.GetMonthName(lrd.Month)))
                {
                    lrd = lrd.AddMonths(1);
                }
            }

            // The business-day shift runs after the skipped-month check, so stepping back or
            // forward can land the run in a skipped month or across a month boundary. A run moved
            // back onto or before the last run moves on to the next run month.
            if(this.ComputeStrategy == ComputeScheduleOptions.FirstBusinessDayBefore)
            {
                DateTime unshifted = lrd;
                while(ComputeBusinessTime.IsHolidayForDefaultLocation(lrd) || ComputeBusinessTime.IsWeekendForDefaultLocation(lrd))
                {
                    lrd = lrd.AddDays(-1);
                }
                if (lrd <= lastRunDate.Value && unshifted > lastRunDate.Value)
                    return ComputeNextRunTime(schedule, unshifted);
            }
            else if (this.ComputeStrategy == ComputeScheduleOptions.FirstBusinessDayAfter)
            {
                while (ComputeBusinessTime.IsHolidayForDefaultLocation(lrd) || ComputeBusinessTime.IsWeekendForDefaultLocation(lrd))
                {
                    lrd = lrd.AddDays(1);
                }
            }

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

        /// <summary>
        /// Returns false only when all twelve Run flags are false; the list is filled as a side
        /// effect and is expected to be empty on entry.
        /// </summary>
        private bool IsSchceduleValid(ref List<string> skipMonthsList)
        {
            if(!runJanuary) skipMonthsList.Add(MonthNames[0]);
            if (!runFebruary) skipMonthsList.Add(MonthNames[1]);
            if (!runMarch) skipMonthsList.Add(MonthNames[2]);
            if (!runApril) skipMonthsList.Add(MonthNames[3]);
            if (!runMay) skipMonthsList.Add(MonthNames[4]);
            if (!runJune) skipMonthsList.Add(MonthNames[5]);
            if (!runJuly) skipMonthsList.Add(MonthNames[6]);
            if (!runAugust) skipMonthsList.Add(MonthNames[7]);
            if (!runSeptember) skipMonthsList.Add(MonthNames[8]);
            if (!runOctober) skipMonthsList.Add(MonthNames[9]);
            if (!runNovember) skipMonthsList.Add(MonthNames[10]);
            if (!runDecember) skipMonthsList.Add(MonthNames[11]);
            
            return (skipMonthsList.Count < 12);
        }

        public override string ToString()
        {
            return string.Format("Monthly Schedule - Hour: {0}, Minute: {1}, Day of month: {2}", Hour, Minute, DayOfMonth);
        }

        #region Properties
        [DataMember]
        [NumberAboveRule(0)]
        [NumberBelowRule(32)]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Day of month", 0)]
        public int DayOfMonth
        {
            get { return dayOfMonth; }
            set { dayOfMonth = value; }
        }

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(24)]
        [PropertyClassification(new string[] { "Monthly Schedule Information" })]
        public int Hour
        {
            get { return hour; }
            set { hour = value; }
        }

        [DataMember]
        [NumberAboveRule(-1)]
        [NumberBelowRule(60)]
        [PropertyClassification(new string[] { "Monthly Schedule Information" })]
        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Compute mode", 3)]
        public ComputeScheduleOptions ComputeStrategy
        {
            get { return computeScheduleOption; }
            set { computeScheduleOption = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run January", 4)]
        public bool RunJanuary
        {
            get { return runJanuary; }
            set { runJanuary = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run February", 5)]
        public bool RunFebruary
        {
            get { return runFebruary; }
            set { runFebruary = value; }
        }
                 
        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run March", 6)]
        public bool RunMarch
        {
            get { return runMarch; }
            set { runMarch = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run April", 7)]
        public bool RunApril
        {
            get { return runApril; }
            set { runApril = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run May", 8)]
        public bool RunMay
        {
            get { return runMay; }
            set { runMay = value; }
        }
                      
        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run June", 9)]
        public bool RunJune
        {
            get { return runJune; }
            set { runJune = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run July", 10)]
        public bool RunJuly
        {
            get { return runJuly; }
            set { runJuly = value; }
        }
                  
        [DataMember]         
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run August", 11)]
        public bool RunAugust
        {
            get { return runAugust; }
            set { runAugust = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run September", 12)]
        public bool RunSeptember
        {
            get { return runSeptember; }
            set { runSeptember = value; }
        }
                      
        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run October", 13)]
        public bool RunOctober
        {
            get { return runOctober; }
            set { runOctober = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run November", 14)]
        public bool RunNovember
        {
            get { return runNovember; }
            set { runNovember = value; }
        }
                  
        [DataMember]
        [PropertyClassification(new string[] { "Monthly Schedule Information" }, "Run December", 15)]
        public bool RunDecember
        {
            get { return runDecember; }
            set { runDecember = value; }
        }

        /// <summary>
        /// Invariant month names, where index 0 is January; the array has a thirteenth entry that
        /// is an empty string, which is never used here.
        /// </summary>
        [PropertyHidden]
        public string[] MonthNames
        {
            get
            {
                return CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
            }
        }
        #endregion
    }
}
