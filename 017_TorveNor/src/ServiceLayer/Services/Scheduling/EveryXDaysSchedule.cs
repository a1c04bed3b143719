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
	[ORMEntity("sch_every_x_days")]
	public class EveryXDaysSchedule : AbstractSchedule
	{		
		[WritableValue, ORMField]	
		int everyXDays = 2;
	    
	    [PropertyClassification(new string[] { "Schedule Setup" }, 10)]
		public int EveryXDays {
	        get { return everyXDays; }
	        set { everyXDays = value; }
	    }
	    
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
                DateTime current = this.StartDateTime;
                // The cached-result filter uses strict comparisons, so windows starting exactly at
                // fromDate or toDate are skipped.
                if (computedTo.HasValue)
                {//we have calculated some times, dateEnd is either greater than our date end so were done or our end date is less than date end so we need to calc more
                    results.AddRange(calculations.Where(c => (c.StartDate > fromDate) && (c.StartDate < toDate)));
                    if (computedTo.Value > toDate)
                    {
                        return results.ToArray();
                    }
                    else
                    {
                        current = computedTo.Value;
                    }
                }

                if (EndCalc(current, toDate, numOccuranceScheduled))
                {
                    return results.ToArray();
                }
                
                // start scheduling from next day after start date
                current = current.AddDays(1);

                while (true)
                {
                    current = current.AddDays(EveryXDays);
                    // The count rises before EndCalc, so the check sees this occurrence included.
                    numOccuranceScheduled++;

                    if (EndCalc(current, toDate, numOccuranceScheduled))
                    {
                        return results.ToArray();
                    }

                    calculations.Add(new CalculationResult(current, current.Add(Length)));
                    computedTo = current;

                    // Reported only if the window overlaps the span from fromDate to toDate.
                    if (current.Add(Length) > fromDate)
                    {
                        if (current < toDate)
                        {
                            results.Add(new CalculationResult(current, current.Add(Length)));
                        }
                    }
                }
            }
        }
	}
	
}
