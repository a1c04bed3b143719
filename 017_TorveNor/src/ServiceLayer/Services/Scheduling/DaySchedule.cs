using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Linq.Expressions;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.ServiceLayer.Services.Scheduling
{	
	[Exportable()]
    [Writable]
	[ORMEntity("sch_daily")]
	public class DaySchedule : AbstractDayOfWeekSchedule {
		/// <summary>
		/// The lock guards calculations and computedTo, which are cached on the instance between
		/// calls.
		/// </summary>
		public override CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate){
			lock(this){
				// A query reaching past the end date is cut off at the end date.
				if(EndType == ScheduleEndType.ByDate && EndDateTime != null && toDate > EndDateTime.Value){
					toDate = EndDateTime.Value;
				}
				
				List<CalculationResult> results = new List<CalculationResult>();
				
				int numOccuranceScheduled = 0;
				DateTime current = this.StartDateTime;
                
				// Cached windows starting exactly at fromDate or toDate are left out, because both
				// comparisons are strict.
				if(computedTo.HasValue){//we have calculated some times, dateEnd is either greater than our date end so were done or our end date is less than date end so we need to calc more
					results.AddRange(calculations.Where(c => (c.StartDate > fromDate) && (c.StartDate < toDate) ));
					if(computedTo.Value > toDate){
						return results.ToArray();
					}else{
						current = computedTo.Value.AddDays(1);
					}
				}
				
				while(true) {
					if(EndCalc(current, toDate, numOccuranceScheduled)) {
						return results.ToArray();
					}

                    if(IncludeDate(current))
					{
                        numOccuranceScheduled += 1;

                        CalculationResult toAdd = new CalculationResult(current, current.Add(Length));
						
						calculations.Add(toAdd);
						computedTo = current;					
						
						if(toAdd.EndDate > fromDate && toAdd.StartDate < toDate)
						results.Add(new CalculationResult(current, current.Add(Length)));					
						
                    }
					
					// Steps one calendar day and keeps StartDateTime's time of day.
					current = current.AddDays(1);
				}
			}
		}
	}
}
