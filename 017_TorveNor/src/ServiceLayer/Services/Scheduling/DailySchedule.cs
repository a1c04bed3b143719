using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Scheduling
{   
    /// <summary>
    /// Used to execute a rule every day between a calculated start/end date.
    /// </summary>
    [ORMEntity("sch_daily")]
    public class DailySchedule : AbstractDayOfWeekSchedule
    {
        /// <summary>
        /// Calculates an array of CalculationResult objects that fall within the given time range
        /// </summary>
        /// <param name="fromDate">DateTime</param>
        /// <param name="toDate">DateTime</param>
        /// <returns></returns>
        public override CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate)
        {
            // Serializes callers so the cached calculations and computedTo stay consistent with
            // each other.
            lock (this)
            {
                // A request reaching past a by-date end is cut off at the end date.
                if (EndType == ScheduleEndType.ByDate && EndDateTime.HasValue && toDate > EndDateTime.Value)
                {
                    toDate = EndDateTime.Value;
                }
                var results = new List<CalculationResult>();
                int counter = 0;

                DateTime currentDate = StartDateTime;
                if (computedTo.HasValue)
                {
                    // Cached matches are filtered on start date with strict bounds, unlike the
                    // overlap test used for new days.
                    results.AddRange(calculations.Where(c => c.StartDate > fromDate && c.StartDate < toDate));
                    if (computedTo.Value > toDate)
                    {
                        return results.ToArray();
                    }

                    // Resumes the day after the last included date so no cached day is added
                    // twice.
                    currentDate = computedTo.Value.AddDays(1);
                }

                while (true){
                    if (EndCalc(currentDate, toDate, counter)){
                        return results.ToArray();
                    }
                    
                    if (IncludeDate(currentDate))
                    {
                        counter++;
                        // Every included day is cached, even when it falls before fromDate.
                        calculations.Add(new CalculationResult(currentDate, currentDate.Add(Length)));
                        computedTo = currentDate;

                        // Overlap test: a day starting 1 Mar 22:00 with Length 4h ends 2 Mar
                        // 02:00, so it counts for fromDate 2 Mar 00:00.
                        if (currentDate.Add(Length) > fromDate && currentDate < toDate)
                        {
                            results.Add(new CalculationResult(currentDate, currentDate.Add(Length)));
                        }
                    }

                    //
                    // This schedule is always by-day.
                    //
                    currentDate = currentDate.AddDays(1);
                }
            }                        
        }
    }
}
