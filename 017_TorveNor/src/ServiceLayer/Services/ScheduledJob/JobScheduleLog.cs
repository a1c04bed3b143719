using System;
using System.Linq;

using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// This entity stores job schedule log information.  The log information can be used for debugging and to track
    /// when a job schedule was exectuded and how long the execution took.
    /// </summary>
    [ORMTableIndex("JobLogIndex", new string[] { "when_started", "deleted", "scheduled_start" }, false)]
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class JobScheduleLog : 
        BaseORMEntity, 
        ILogicalDeleteEntity,
        IAutoArchiveEntity
    {
        /// <summary>
        /// The unique id for this schedule
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;
        /// <summary>
        /// When the job started in UTC
        /// </summary>
        [ORMField]
        private DateTime? whenStarted;
        /// <summary>
        /// When the job should have started before being queued
        /// </summary>
        [ORMField]
        [ORMFieldIndex]
        private DateTime? scheduledStart;
        /// <summary>
        /// When the job completed
        /// </summary>
        [ORMField]
        private DateTime? whenCompleted;

        [ORMField]
        private DateTime? nextRunTime;
        /// <summary>
        /// The job Id of the job to log information on.  Each job has mutiple logs.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [ORMFieldIndex]
        private string jobScheduleId;
        /// <summary>
        /// When the job name.  This name is not currently used, it's just added for debug purposes as we are only
        /// logging the Job Id
        /// </summary>
        [ORMField]
        private string jobName;
        /// <summary>
        /// Machine that called the job
        /// </summary>
        [ORMField]
        private string machineName;
        /// <summary>
        /// IP address of the machine that called the job
        /// </summary>
        [ORMField]
        private string machineIp;
        /// <summary>
        /// If the execution ended in error this will be true
        /// </summary>
        [ORMField]
        private bool endedInError;
        /// <summary>
        /// The error message that caused the error if any.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        private string errorMessage;
        /// <summary>
        /// If the job was called by the admin user via the UI it will be true
        /// </summary>
        [ORMField]
        private bool manuallyTriggered;
        /// <summary>
        /// Name of user that manually requested the job
        /// </summary>
        [ORMField]
        private string manuallyTriggeredBy;

        /// <summary>
        /// Whether the Job is in Failure
        /// </summary>
        [ORMField]
        private bool failure;

        /// <summary>
        /// Name of the Job queue that this job was submitted to
        /// </summary>
        [ORMField]
        public string QueueName { get; set; }

        // The ORM attributes are on the private fields, not on these properties. Column names such
        // as when_started and deleted are used as strings in JobLogIndex and
        // RemoveJobScheduleLogJob, so those strings must be kept in step with these fields.
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        public DateTime? WhenStarted
        {
            get
            {
                return this.whenStarted;
            }
            set
            {
                this.whenStarted = value;
            }
        }
        // The time the job was due. It differs from WhenStarted by however long the job waited in
        // the queue.
        public DateTime? ScheduledStart
        {
            get
            {
                return this.scheduledStart;
            }
            set
            {
                this.scheduledStart = value;
            }
        }
        /// <summary>
        /// When the job is due next, as worked out at the end of this run.
        /// </summary>
        public DateTime? NextRunTime
        {
            get
            {
                return this.nextRunTime;
            }
            set
            {
                this.nextRunTime = value;
            }
        }
        public DateTime? WhenCompleted
        {
            get
            {
                return this.whenCompleted;
            }
            set
            {
                this.whenCompleted = value;
            }
        }
        public string JobScheduleId
        {
            get
            {
                return this.jobScheduleId;
            }
            set
            {
                this.jobScheduleId = value;
            }
        }
        public string JobName
        {
            get
            {
                return this.jobName;
            }
            set
            {
                this.jobName = value;
            }
        }
        public string MachineName
        {
            get
            {
                return this.machineName;
            }
            set
            {
                this.machineName = value;
            }
        }
        public string MachineIp
        {
            get
            {
                return this.machineIp;
            }
            set
            {
                this.machineIp = value;
            }
        }
        // EndedInError and Failure are stored as separate columns. Nothing in this class sets one
        // from the other.
        public bool EndedInError
        {
            get
            {
                return this.endedInError;
            }
            set
            {
                this.endedInError = value;
            }
        }
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.errorMessage = value;
            }
        }
        public bool ManuallyTriggered
        {
            get
            {
                return this.manuallyTriggered;
            }
            set
            {
                this.manuallyTriggered = value;
            }
        }
        public string ManuallyTriggeredBy
        {
            get
            {
                return this.manuallyTriggeredBy;
            }
            set
            {
                this.manuallyTriggeredBy = value;
            }
        }

        public bool Failure
        {
            get
            {
                return this.failure;
            }
            set
            {
                this.failure = value;
            }
        }

        // Error messages are capped at 1000 characters before saving. For example, a
        // 1500-character message is stored as its first 1000 characters. A null message is saved
        // as null.
        public override void BeforeSave()
        {
            if (this.ErrorMessage != null)
            {
                if (this.ErrorMessage.Length > 1000)
                {
                    // Writes the backing field directly. The property setter would do the same.
                    this.errorMessage = this.ErrorMessage.Substring(0, 1000);
                }
            }
            base.BeforeSave();
        }

        // Every save, including one from the weekly cleanup's entity path, queues another
        // JobScheduleWorkerWatcher at the current time. Saving many logs therefore queues one
        // watcher per save.
        public override void AfterSave()
        {
            base.AfterSave();
            // just in case this it not being saved through the server queue, we want to ensure a job
            // watcher gets scheduled for the later time.
            ThreadJobService.AddToPriorityQueue(DateUtilities.Now(), new JobScheduleWorkerWatcher());
        }

        #region ILogicalDeleteEntity members
        /// <summary>
        /// Used to determine if this record is "deleted", when a "delete"
        /// is performed, this property will be set to true and the object
        /// will be saved into the database (an update) rather than removed
        /// from the database.
        /// </summary>
        [ORMField]
        public bool Archived { get; set;}

        /// <summary>
        /// When the object was deleted (if ever), this will contain the
        /// identifier of the user that delete the object.  For more information
        /// see Archived member.
        /// </summary>
        [ORMField]
        public string ArchivedBy { get; set; }

        // Defaults to tick zero in UTC rather than null, so a row that was never archived holds
        // the minimum DateTime value.
        [ORMField]
        DateTime archivedDate = new DateTime(0, DateTimeKind.Utc);
        public DateTime ArchivedDate
        {
            get
            {
                return this.archivedDate;
            }
            set
            {
                this.archivedDate = value;
            }
        }

        /// <summary>
        /// Used to determine if this record is "deleted", when a "delete"
        /// is performed, this property will be set to true and the object
        /// will be saved into the database (an update) rather than removed
        /// from the database.
        /// </summary>
        [ORMField]
        public bool Deleted { get; set;}

        /// <summary>
        /// When the object was deleted (if ever), this will contain the
        /// identifier of the user that delete the object.  For more information
        /// see Deleted member.
        /// </summary>
        [ORMField]
        public string DeletedBy { get; set; }


        
        // Defaults to tick zero in UTC, so a row that was never deleted holds the minimum DateTime
        // value rather than null.
        [ORMField]
        DateTime deletedOn = new DateTime(0, DateTimeKind.Utc);
        public DateTime DeletedOn
        {
            get
            {
                return this.deletedOn;
            }
            set
            {
                this.deletedOn = value;
            }
        }

        // Restoring a deleted log needs no follow-up work.
        public void AfterUndelete()
        {
            return;
        }
        #endregion
    }
}
