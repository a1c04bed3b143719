using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Runs again every SpecifiedTimeSpan after the last run; the first run comes one interval
    /// after now. The presets "Every 5 Min", "Every 15 Min" and "Every Hour" are TimeSpanSchedules.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    public class TimeSpanSchedule : JobScheduleCalendar
    {
        [WritableValue]
        [ORMField]
        private TimeSpan specifiedTimeSpan;

        [DataMember]
        [PropertyClassification(new[] { "Time Span Schedule Information" }, "Time Span", 0)]
        public TimeSpan SpecifiedTimeSpan
        {
            get { return specifiedTimeSpan; }
            set { specifiedTimeSpan = value; }
        }

        /// <summary>
        /// Returns null when the interval is not positive or the next run would fall after the end
        /// boundary. A last run so old that one interval after it has already passed gives now.
        /// </summary>
        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate)
        {
            if (SpecifiedTimeSpan <= TimeSpan.Zero)
            {
                return null;
            }

            DateTime now = DateUtilities.Now();
            DateTime dt = (lastRunDate ?? now).Add(SpecifiedTimeSpan);
            if (dt < now)
            {
                dt = now;
            }

            if (schedule is JobSchedule)
            {
                JobSchedule jobSchedule = (schedule as JobSchedule);
                if (jobSchedule.UseEndBoundary && jobSchedule.EndBoundary < dt)
                {
                    return null;
                }
            }
            else if (schedule is EventSchedule)
            {
                EventSchedule eventSchedule = (schedule as EventSchedule);
                if (eventSchedule.UseEndBoundary && eventSchedule.EndBoundary < dt)
                {
                    return null;
                }
            }

            return dt;
        }

        public override string ToString()
        {
            return string.Format("Time Span Schedule - {0}", SpecifiedTimeSpan);
        }
    }
}
