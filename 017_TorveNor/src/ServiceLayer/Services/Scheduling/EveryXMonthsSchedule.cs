/*
 * Computes occurrences that recur every EveryXMonths months on DayOfMonth. The day is adjusted per
 * occurrence according to IncludeDate and ComputeAvailablityType inherited from MonthlySchedule.
 * Only the stepping between occurrences differs from the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [Exportable()]
    [Writable]
	[ORMEntity("sch_every_x_months")]
	public class EveryXMonthsSchedule : MonthlySchedule {
		
		/// <summary>
		/// A value of 1 steps month by month, like the base class.
		/// </summary>
		[WritableValue, ORMField]
		int everyXMonths = 1;
		
		[PropertyClassification(new string[] { "Schedule Setup" }, 11)]
		public int EveryXMonths {
			get { return everyXMonths; }
			set { everyXMonths = value; }
		}

        public override CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate)
        {
            // The search below never ends unless DayOfMonth is between 1 and 31.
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

                // Walks forward day by day from StartDateTime to the first date whose day equals
                // DayOfMonth. For example, starting 20 Mar with DayOfMonth 5 gives 5 Apr at the
                // same time of day.
                DateTime dateStart = this.StartDateTime;
                // DayOfMonth is between 1 and 31 here, checked above.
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

                    // A rejected day is moved one day back for PreviousAvailableDay, and otherwise
                    // one day forward. The end test runs on each step.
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

                    if (current.Add(Length) > fromDate)
                    {
                        if (current < toDate)
                        {
                            results.Add(new CalculationResult(current, current.Add(Length)));
                        }
                    }
                    // Each occurrence is derived from dateStart rather than the previous one, so
                    // month-end clamping does not accumulate. With every 2 months from 31 Jan, the
                    // second occurrence is 31 Mar, not a clamped 29 or 28.
                    initiated = dateStart.AddMonths(numOccuranceScheduled * everyXMonths);
                }
            }
        }
	}
}
