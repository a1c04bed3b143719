using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Schedules {
    /// <summary>
    /// Leaves the next run time to an IDynamicScheduler named by its type; kept out of the
    /// calendar pick list, so it is set from code.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    public class DynamicSchedule : JobScheduleCalendar {

        [WritableValue]
        [ORMField]
        private string schedulerTypeName;

        [DataMember]
        [PropertyHidden]
        public string SchedulerTypeName {
            get { return schedulerTypeName; }
            set { schedulerTypeName = value; }
        }

        /// <summary>
        /// Without a scheduler type there is no next run.
        /// </summary>
        public override DateTime? ComputeNextRunTime(object schedule, DateTime? lastRunDate) {
            if (string.IsNullOrEmpty(SchedulerTypeName))
                return null;
            Type type = TypeUtilities.FindTypeByFullName(SchedulerTypeName, true);
            IDynamicScheduler scheduler = (IDynamicScheduler)Activator.CreateInstance(type);
            return scheduler.ComputeNextRunTime(schedule, lastRunDate);
        }

        public override string ToString() {
            return string.Format("Dynamic Schedule - {0}", SchedulerTypeName);
        }
    }
}
