/*
 * Pairs a weekday with a DayTimeSpan as persisted input for ComputeBusinessTimeStep. ToString
 * shows only the day, so entries for the same weekday display identically.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.StepImplementations
{
    [Writable]
    public class DayOfWeekWorkingTime
    {
        [WritableValue]
        public DayOfWeek DayOfWeek
        {
            get;
            set;
        }

        [WritableValue]
        public DayTimeSpan DayTimeSpan
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format("{0}", DayOfWeek);
        }
    }
}
