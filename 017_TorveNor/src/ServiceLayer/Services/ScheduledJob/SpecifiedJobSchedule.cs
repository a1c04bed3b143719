/*
 * Holds one date on which a job runs once, and gives the scheduler that date as the next run time
 * until a run has happened after it. Its validation rejects a date more than a minute in the past.
 */
using System;
using System.Collections.Generic;

using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [Writable]
    [Exportable]
    public class SpecifiedJobSchedule : JobScheduleCalendar, IValidationSource
    {
        [WritableValue]
        [ORMField]
        private DateTime specifiedDate = DateUtilities.Now();

        [DataMember]
        [PropertyClassification(new string[] { "Specified Job Schedule Information" }, "Date", 0)]
        [DateTimeEditor]
        public DateTime SpecifiedDate
        {
            get { return specifiedDate; }
            set { specifiedDate = value; }
        }

        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {
            // Once a run is recorded and the date has passed, null ends the schedule. Before any
            // run, a past date gives now plus three minutes and a future date gives the date
            // itself.
            if (lastRunDate != null && DateUtilities.Now() > specifiedDate)
                return null;
            return DateUtilities.Now() > specifiedDate ? DateUtilities.Now().AddMinutes(3) : specifiedDate;
        }

        public override string ToString()
        {
            return string.Format("Specified Job Schedule - {0}", CultureHelper.GetDateTimeFormattedValue(SpecifiedDate));
        }
        
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retValue = new List<ValidationIssue>();
            // The one-minute grace lets a date set to about the current time still pass.
            if (DateUtilities.Now().AddMinutes(-1) > specifiedDate)
                retValue.Add(new ValidationIssue(this, "DateTime is not valid! Sepecified DateTime can't be less than Current DateTime", "Sepecified DateTime can't be less than Current DateTime", BreakLevel.Fatal, "SpecifiedDate"));
            return retValue.ToArray();
        }
    }
}
