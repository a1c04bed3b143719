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
	[ORMEntity("sch_firstday_of_month")]
	public class FirstDayOfMonthSchedule : AbstractDayOfWeekSchedule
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
                // The 1st of the month after StartDateTime, at its time of day, unless StartDateTime
                // is itself a 1st. For example, 20 Mar 09:30 gives 1 Apr 09:30, so a start month
                // begun after its 1st is never scheduled. This
                // constructor sets no Kind, so the result is Unspecified.
                DateTime dateEnd = new DateTime(this.StartDateTime.Year, this.StartDateTime.Month, 1, this.StartDateTime.Hour, this.StartDateTime.Minute, this.StartDateTime.Second, this.StartDateTime.Millisecond).AddMonths(this.StartDateTime.Day == 1 ? 0 : 1);

                if (EndCalc(dateEnd, toDate, numOccuranceScheduled))
                {
                    return results.ToArray();
                }

                while (true)
                {//ok first day of month
                    numOccuranceScheduled++;
                    if (EndCalc(dateEnd, toDate, numOccuranceScheduled))
                    {
                        return results.ToArray();
                    }

                    DateTime current = dateEnd;
                    // Needs IncludeDate to accept some day, or this walk never ends.
                    while (this.IncludeDate(current) == false)//find the first day of the month that suits our criteria
                    {
                        current =current.AddDays(1);
                    }

                    if (current.Add(Length) > fromDate)
                    {
                        if (current < toDate)
                        {
                            results.Add(new CalculationResult(current, current.Add(Length)));
                        }
                    }

                    // AddMonths on the 1st never clamps, so each step lands on the next month's
                    // 1st.
                    dateEnd = dateEnd.AddMonths(1);
                }
            }
        }
	}
}
