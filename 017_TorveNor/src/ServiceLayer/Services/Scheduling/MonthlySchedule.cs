/*
 * Computes one occurrence per month on DayOfMonth. When IncludeDate rejects that date, the
 * occurrence moves to an earlier or later day according to ComputeAvailablityType. Only
 * occurrences overlapping the query window are returned, and the window is clipped at EndDateTime
 * for by-date schedules. EveryXMonthsSchedule reuses these fields with a larger month step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [Exportable()]
    [Writable]
	[ORMEntity("sch_monthly")]
	public class MonthlySchedule : AbstractDayOfWeekSchedule
	{
		/// <summary>
		/// Stored with the schedule. It must be between 1 and 31 when CalculateSchedule runs.
		/// </summary>
		[WritableValue, ORMField]
		int dayOfMonth;

		/// <summary>
		/// Chooses whether a rejected day moves to the previous day or the next day.
		/// </summary>
		[WritableValue, ORMField]
		PriorOrNext computeAvailablityType;

		[PropertyClassification(new string[] { "Schedule Setup" }, 10)]
		public int DayOfMonth {
			get { return dayOfMonth; }
			set { dayOfMonth = value; }
		}

        [PropertyClassification(new string[] { "Schedule Setup" }, 12)]
		public PriorOrNext ComputeAvailablityType {
			get { return computeAvailablityType; }
			set { computeAvailablityType = value; }
		}
	    
        public override CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate)
        {
            // Values above 31 or below 1 are rejected here. The search below needs DayOfMonth to be
            // at least 1.
            if (DayOfMonth > 31 || DayOfMonth < 1)
            {
                throw new TorveNor.LoggedException("Day of month must be between 1 and 31");
            }

            lock (this)
            {
                if (EndType == ScheduleEndType.ByDate && EndDateTime != null && toDate > EndDateTime.Value)
                {
                    toDate = EndDateTime.Value;
                }

                List<CalculationResult> results = new List<CalculationResult>();
                int numOccuranceScheduled = 0;

                DateTime dateStart = this.StartDateTime;
                // Walks forward day by day until the day number matches. For a day missing from
                // the start month, the walk passes into a month that has it. For example,
                // DayOfMonth 31 starting 1 Apr lands on 31 May.
                while (dateStart.Day != this.DayOfMonth)//find the first day of the month after the start date that is our day of month
                {
                    dateStart = dateStart.AddDays(1);
                }

                DateTime initiated = dateStart;
                if (EndCalc(initiated, toDate, numOccuranceScheduled))
                {
                    return results.ToArray();
                }

                while (true)
                {
                    numOccuranceScheduled++;

                    DateTime current = initiated;
                    if (EndCalc(current, toDate, numOccuranceScheduled))
                    {
                        return results.ToArray();
                    }

                    // The end test is repeated on each shifted day, so that moving past toDate
                    // stops the calculation.
                    while (this.IncludeDate(current) == false)//ok handle the prior and next and all that
                    {
                        if (EndCalc(current, toDate, numOccuranceScheduled))
                        {
                            return results.ToArray();
                        }
                        if (this.ComputeAvailablityType == PriorOrNext.PreviousAvailableDay)
                            current = current.Subtract(new TimeSpan(1, 0, 0, 0));
                        else
                            current = current.AddDays(1);
                    }

                    // The occurrence must end after fromDate and start before toDate.
                    if (current.Add(Length) > fromDate)
                    {
                        if (current < toDate)
                        {
                            results.Add(new CalculationResult(current, current.Add(Length)));
                        }
                    }
                    // The next occurrence is always computed from dateStart. For example, 31 May
                    // plus 1 month clamps to 30 Jun, and plus 2 months gives 31 Jul.
                    initiated = dateStart.AddMonths(numOccuranceScheduled);//ok bump up the month
                }
            }
        }
	}
}
