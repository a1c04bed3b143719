/*
 * Returns the one window from StartDateTime to StartDateTime plus Length, but only when it
 * overlaps the requested range.
 */
using System;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    [ORMEntity("sch_single_occurance")]
    [Writable]
    [Exportable]
    public class SingleOccuranceSchedule : AbstractSchedule
    {
        #region Implementation

        public override CalculationResult[] CalculateSchedule(DateTime fromDate, DateTime toDate)
        {
            // Both comparisons are strict, so a window that only touches the range edge is left
            // out. With StartDateTime 10:00, Length 1h and range 11:00–12:00, fromDate < 11:00
            // fails, so the result is empty.
            if (fromDate < StartDateTime.Add(Length) && toDate > StartDateTime)
            {
                // The window is returned whole, not clipped to fromDate or toDate.
                return new CalculationResult[] { new CalculationResult(StartDateTime, StartDateTime.Add(Length)) };
            }
            return AbstractSchedule.EMPTY;
        }
        #endregion
    }
}
