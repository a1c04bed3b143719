/*
 * Defines the abstract persisted schedule that each concrete schedule type derives from. The
 * KnownType list lets data contract serialization read and write a JobScheduleCalendar reference
 * as any of the listed subclasses. The only shared state is the primary key. It is kept in a
 * private field so the ORM key mapping and writable marker sit on the field, while the DataMember
 * property exposes it for serialization and hides it from property editing.
 */
using System;

using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ScheduledJob.Schedules;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// This is the abstract class that represents a schedule for a reperitng job.
    /// All types of inherited implementations of actual schedule algorithms
    /// must implement this class.
    /// </summary>
    [ORMEntity]
	[Writable]
    [DataContract]
    [KnownType(typeof(SpecifiedJobSchedule))]
    [KnownType(typeof(DailySchedule))]
    [KnownType(typeof(WeeklySchedule))]
    [KnownType(typeof(MonthlySchedule))]
    [KnownType(typeof(FirstDayOfMonthSchedule))]
    [KnownType(typeof(LastDayOfMonthSchedule))]
    [KnownType(typeof(YearlySchedule))]
    [KnownType(typeof(DynamicSchedule))]
    [KnownType(typeof(TimeSpanSchedule))]
    [Exportable]
    public abstract class JobScheduleCalendar : BaseORMEntity
    {
        [ORMPrimaryKeyField("job_schedule_calendar_id")]
		[WritableValue]
		private string jobScheduleCalendarId;

        [DataMember]
        [PropertyHidden]
        public string JobScheduleCalendarId
        {
            get
            {
                return jobScheduleCalendarId;
            }
            set
            {
                jobScheduleCalendarId = value;
            }
        }

        /// <summary>
        /// Subclasses work out the next due time from a schedule object and the previous run date.
        /// The result is nullable, so callers must handle a null next run.
        /// </summary>
        public abstract DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate);
    }

}
