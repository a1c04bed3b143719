/*
 * Computes one occurrence per month on the last day that IncludeDate accepts. It walks backward
 * from the end of each month, starting with the month of StartDateTime, and returns the
 * occurrences that overlap the query window.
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
    [ORMEntity("sch_lastday_of_month")]
	public class LastDayOfMonthSchedule : AbstractDayOfWeekSchedule
	{		
        public override CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate)
        {
            lock (this)
            {
                // A query reaching past the end date is cut off at the end date.
                if (EndType == ScheduleEndType.ByDate && EndDateTime != null && toDate > EndDateTime.Value)
                {
                    toDate = EndDateTime.Value;
                }

                List<CalculationResult> results = new List<CalculationResult>();
                int numOccuranceScheduled = 0;
                // The 1st of the month after StartDateTime, at the start's time of day. For
                // example, 20 Mar 09:30 gives 1 Apr 09:30, so the first candidate is 31 Mar 09:30,
                // in the start month itself.
                DateTime dateEnd = new DateTime(this.StartDateTime.Year, this.StartDateTime.Month, 1, this.StartDateTime.Hour, this.StartDateTime.Minute, this.StartDateTime.Second, this.StartDateTime.Millisecond).AddMonths(1);

                if (EndCalc(dateEnd, toDate, numOccuranceScheduled))
                {
                    return results.ToArray();
                }

                while (true)
                {//ok first day of month
                    numOccuranceScheduled++;
                    // EndCalc is given dateEnd, which is the 1st of the following month, not the
                    // chosen day.
                    if (EndCalc(dateEnd, toDate, numOccuranceScheduled))
                    {
                        return results.ToArray();
                    }

                    //Foreach day of month starting from the last day of month
                    DateTime current = dateEnd.Subtract(TimeSpan.FromDays(1));

                    // Steps back one day at a time from the month's last day until IncludeDate
                    // accepts one.
                    while (this.IncludeDate(current) == false)//find the last day of the month that suits our criteria
                    {
                        current = current.Subtract(TimeSpan.FromDays(1));
                    }

                    // An occurrence is kept when it ends after fromDate and starts before toDate,
                    // so one that is only partly inside the window is still returned.
                    if (current.Add(Length) > fromDate)
                    {
                        if (current < toDate)
                        {
                            results.Add(new CalculationResult(current, current.Add(Length)));
                        }
                    }

                    dateEnd = dateEnd.AddMonths(1);
                }
            }
        }
    }
}
