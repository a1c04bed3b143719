/*
 * Defines a persisted scheduled job: a serialized work item, plus a calendar that decides when it
 * next runs, with retry, failure-notification and folder-schedule options. A scheduler calls Run
 * or RunTarget. Run executes the item and records timing and state. On failure it may raise an
 * assignment, queue a retry through JobScheduleWorker, or clear the next run time, and then it
 * stores only the columns it changed. Next run times come from the calendar, may be moved into a
 * folder's schedule, and are raised to the start date. GetActions builds the user-facing actions,
 * and its edit form round-trips through GetJobAndCalendarInfo and EditJobAndCalendarObject.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.ServiceLayer.Services.Scheduling;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler.Heartbeat;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// The table index covers run_when, active, override_job_queue_name and deleted, the columns
    /// that Run and ImportEntityCompleted change when they reschedule or deactivate a job.
    /// </summary>
    [ORMEntity("job_schedule", CachePolicy = ORMCachePolicy.DoNotCache, OldName = "entity_job_schedule")]
    [DataContract]
    [Writable]
    [Exportable]
    [RestrictEntityFolder("SCHEDULED JOBS")]
    [ORMJobScheduleTrigger]
    [ORMTableIndex("ActiveJobsIndex", new [] { "run_when", "active", "override_job_queue_name", "deleted" }, false)]
    public class JobSchedule : AbstractFolderEntity, IWritable, IImportable, IPlatformEntityActionFilter, IArchivedEntity
    {
		private Log log = new Log(typeof(JobSchedule));

	    [WritableValue]
	    [ORMPrimaryKeyField("job_schedule_id")]
	    private string jobScheduleId;
		
	    // This is the serialized form of the scheduled item and the column that is persisted. The
	    // scheduledItem field below is only an in-memory cache, built from these bytes by the
	    // ScheduledItem getter.
	    [WritableValue]
	    [ORMField()]
        private byte[] scheduledItemData;
        private IScheduledItem scheduledItem;

	    [WritableValue]
	    [ORMField()]
	    private DateTime? runWhen;

	    [WritableValue]
	    [ORMField()]
	    private bool requeueFailedActions;

	    [WritableValue]
	    [ORMField()]
	    private int requeueFailedAttemptCount;

	    // Counts consecutive failures. Run and ManualRun reset it to zero on success, and Run
	    // compares it with requeueFailedAttemptCount before incrementing it.
	    [WritableValue]
	    [ORMField()]
	    private int currentFailedCount;

	    [WritableValue]
	    [ORMField()]
	    private DateTime? endBoundary;

	    [WritableValue]
	    [ORMField()]
	    private bool useEndBoundary;

	    [WritableValue]
	    [ORMField(typeof(EnumFieldConverter))]
	    private NoAdditionalScheduleAction actionOnInactive;

	    [WritableValue]
	    [ORMField()]
	    private bool createTaskOnJobFailure;

	    [WritableValue]
	    [ORMField()]
	    private bool runJobOnStartup;

	    [WritableValue]
	    [ORMField()]
	    private DateTime? lastRunDate;

	    [WritableValue]
	    [ORMField()]
	    private DateTime? lastRunEndDate;

	    [WritableValue]
	    [ORMField()]
	    private TimeSpan? lastRunDuration;

	    [WritableValue]
	    [ORMField()]
	    private string lastRunOnServer;

	    [WritableValue]
	    [ORMField()]
	    private bool respectFolder;

	    [WritableValue]
	    [ORMField(typeof(KeyFieldConverter))]
	    private string schedulesFolderId;

	    [WritableValue]
	    [ORMField()]
	    private string assignFailureToUser;

	    [ORMField()]
	    [WritableValue]
	    private string overrideJobQueueName;

	    // Defaults to the moment the instance is built. ComputeNextRunTime never returns a time
	    // earlier than this value.
	    [WritableValue]
	    [ORMField()]
	    private DateTime scheduleBaseDate = DateUtilities.Now();

	    [WritableValue]
	    [ORMField()]
	    private bool active = true;

	    [WritableValue]
	    [ORMField()]
	    private bool runOnScheduleAfterFailure = true;

	    // Minutes added to the current time when a failed Run queues a retry. With the default of
	    // 10, a failure that ends at 14:00 is queued for 14:10.
	    [WritableValue]
	    [ORMField()]
	    private int requeueDelayInMins = 10;


        // These values are written to State. Run stores Running before it executes the item, then
        // Success or Failed afterwards.
        public const string STATE_SUCCESS = "Success";
        public const string STATE_FAILED = "Failed";
        public const string STATE_RUNNING = "Running";
        public const string STATE_DISABLED = "Disabled";
        public const string STATE_ENABLED = "Enabled";

        // One instance is shared by all schedules for the column-limited stores in Run, SetState
        // and ImportEntityCompleted.
        private static ORM<JobSchedule> orm = new ORM<JobSchedule>();

        private static ORM<ElementRegistration> elementRegistrationORM = new ORM<ElementRegistration>();
        
        public JobSchedule()
		{

		}

		public override void AfterDelete()
		{
			//Remove the job from the thread work queue.
			base.AfterDelete();
			ThreadJobService.RemoveFromQueue(this.JobScheduleID);
		}

		[DataMember]
		[PropertyHidden]
	    public string JobScheduleID
		{
		    get { return this.jobScheduleId; }
		    set { this.jobScheduleId = value; }
		}

		[DataMember]
		[PropertyHidden]
		public DateTime? LastRunDate
		{
			get { return this.lastRunDate; }
			set { this.lastRunDate = value; }
		}

		[DataMember]
		[PropertyHidden]
		public TimeSpan? LastRunDuration
		{
			get { return this.lastRunDuration; }
			set { this.lastRunDuration = value; }
		}

		[DataMember]
		[PropertyHidden]
		public DateTime? LastRunEndDate
		{
			get { return this.lastRunEndDate; }
			set { this.lastRunEndDate = value; }
		}

		[DataMember]
		[PropertyHidden]
		public string LastRunOnServer
		{
			get { return this.lastRunOnServer; }
			set { this.lastRunOnServer = value; }
		}

		[DataMember]
		[PropertyHidden]
		[ExcludeInDescription()]
		public byte[] ScheduledItemData
		{
			get { return this.scheduledItemData; }
			set { this.scheduledItemData = value; }
		}

		// The folder is pinned. The getter always returns SCHEDULED JOBS, and the setter ignores
		// its value and passes that same constant to the base, matching the RestrictEntityFolder
		// attribute on the class.
		public override string EntityFolderID
		{
			get => "SCHEDULED JOBS";
			set => base.EntityFolderID = "SCHEDULED JOBS";
		}

		[WritableValue]
	    [PropertyClassification(new[] { "Scheduled Job Info" })]
		public JobScheduleCalendar Calendar
	    {
		    get
		    {
			    return this.calendar.Value;
		    }
		    set
		    {
			    this.calendar.Value = value;
		    }
	    }
		// The calendar is loaded through the job_schedule_calendar_id key, and the Calendar
		// property reads and writes its Value.
		private ORMRelationship<JobScheduleCalendar> calendar = new ORMRelationship<JobScheduleCalendar>("job_schedule_calendar_id", ORMRelationshipType.KeyContained, true);

	    [PropertyClassification(new[] { "Scheduled Job Info" })]
		public IScheduledItem ScheduledItem
	    {
		    // On first read the item is deserialized from scheduledItemData and cached. Later
		    // reads return the cached object without touching the bytes.
		    get
		    {
				if(this.scheduledItem == null && this.scheduledItemData != null)
				{
					this.scheduledItem = ObjectGraphSerializer.Deserialize<IScheduledItem>(this.scheduledItemData, ReferenceUpdatePolicy.ForceUpdate);
				}
			    return this.scheduledItem;
		    }
		    set
		    {
				// The setter serializes at once, so the persisted bytes follow every assignment;
				// assigning null clears both the cache and the bytes.
				this.scheduledItem = value;

				if(this.scheduledItem != null)
				{
					this.scheduledItemData = ObjectGraphSerializer.Serialize(this.scheduledItem);
				}
				else
				{
					this.scheduledItemData = null;
				}
			}
	    }

	    [DataMember]
		[PropertyClassification(new [] { "Schedule Properties" }, "Start date", order: 0)]
		public DateTime ScheduleBaseDate
		{
			get { return this.scheduleBaseDate; }
			set { this.scheduleBaseDate = value; }
		}

		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		public bool Active
		{
			get { return this.active; }
			set { this.active = value; }
		}

		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		public NoAdditionalScheduleAction ActionOnInactive
		{
			get { return this.actionOnInactive; }
			set { this.actionOnInactive = value; }
		}

		/// <summary>
		/// If true this will allow the scheduled event to run again if it failed
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		public bool RequeueFailedActions
		{
			get { return this.requeueFailedActions; }
			set { this.requeueFailedActions = value; }
		}

		/// <summary>
		/// If true, the job will continue to run on its original schedule after it has failed.
		/// </summary>
		[DataMember]
		[PropertyClassification(new[] { "Schedule Properties" })]
		public bool RunOnScheduleAfterFailure
		{
			get { return this.runOnScheduleAfterFailure; }
			set { this.runOnScheduleAfterFailure = value; }
		}

		/// <summary>
		/// If the job is requeued, this is the delay between attempts it will take to run again.
		/// </summary>
		[DataMember]
		[PropertyClassification(new[] { "Schedule Properties" })]
		public int RequeueDelayInMins
		{
			get { return this.requeueDelayInMins; }
			set { this.requeueDelayInMins = value; }
		}

		/// <summary>
		/// If the job failed then it will retry this many times
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		public int RequeueFailedAttemptCount
		{
			get { return this.requeueFailedAttemptCount; }
			set { this.requeueFailedAttemptCount = value; }
		}

		/// <summary>
		/// If the job failed then it will count the number of time the job is being attempted to be retry.
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		[PropertyHidden]
		public int CurrentFailedCount
		{
			get { return this.currentFailedCount; }
			set { this.currentFailedCount = value; }
		}

		/// <summary>
		/// Determines whether the server will create an assignment to notify a user of a job failure.
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		public bool CreateTaskOnJobFailure
		{
			get { return this.createTaskOnJobFailure; }
			set { this.createTaskOnJobFailure = value; }
		}

		/// <summary>
		/// The user to assign failed tasks to (only happens if CreateTaskOnJobFailure is true).
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		[SelectAccountEditor()]
		public string AssignFailureToUser
		{
			get { return this.assignFailureToUser; }
			set { this.assignFailureToUser = value; }
		}

		/// <summary>
		/// When this job should next be run. This time is based on the time schedule specified in the Calendar field.
		/// </summary>
		[DataMember]
		[PropertyHidden]
		public DateTime? RunWhen
		{
			get
			{
				return this.runWhen;
			}
			set
			{
				this.runWhen = value;
				// A null run time also deactivates and hides the schedule. Run and
				// CheckBeforeImport assign the runWhen field directly and so skip this side
				// effect.
				if (value == null)
				{
					this.Active = false;
					this.Hidden = true;
				}
			}
		}

		/// <summary>
		/// Whether the job should ever stop; default is false.
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" }, "Specify expiration", order: 1)]
		public bool UseEndBoundary
		{
			get { return this.useEndBoundary; }
			set { this.useEndBoundary = value; }
		}

		/// <summary>
		/// When this job will end, if ever (only takes effect when UseEndBoundary is true)
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" }, "Expire", order: 2)]
		[PropertyHiddenByValue("UseEndBoundary", true, true)]
		public DateTime? EndBoundary
		{
			get { return this.endBoundary; }
			set { this.endBoundary = value; }
		}

		/// <summary>
		/// Whether the schedule should start when the server starts.
		/// </summary>
		[DataMember]
		[PropertyClassification(new [] { "Schedule Properties" })]
		public bool RunJobOnStartup
		{
			get { return this.runJobOnStartup; }
			set { this.runJobOnStartup = value; }
		}
		
		/// <summary>
		/// If true, the job will respect any schedules in the folder selected below for execution.
		/// </summary>
		[PropertyClassification(new[] { "Schedule Properties" })]
		public bool RespectSchedulesInFolder
		{
			get { return this.respectFolder; }
			set { this.respectFolder = value; }
		}

		/// <summary>
		/// The folder to respect schedules in, if the above boolean is true.
		/// </summary>
		[FolderPickerEditor]
		[PropertyHiddenByValue("RespectSchedulesInFolder")]
		[PropertyClassification(new[] { "Schedule Properties" })]
		public string SchedulesFolderId
		{
			get { return this.schedulesFolderId; }
			set { this.schedulesFolderId = value; }
		}

	    [PropertyClassification(new string[] {"Advanced"})]
		[DataMember]
		public string OverrideJobQueueName
		{
			get { return this.overrideJobQueueName; }
			set { this.overrideJobQueueName = value; }
		}

		/// <summary>
		/// Gets the next run time for this job based on the date passed in.
		/// </summary>
		/// <param name="lastRunDate"></param>
		/// <returns>The next date and time this job will run.</returns>
		public DateTime? GetInitialRunTime(DateTime? lastRunDate)
		{
			// Throws InvalidOperationException when no item is attached. A null return, in
			// contrast, means the calendar produced no time.
			if (this.ScheduledItem == null)
			{
				throw new InvalidOperationException("No ScheduledItem attached. Cannot calculate initial run time.");
			}

			// Here the reference time is the supplied last run date, whereas GetNextRunTime and
			// RunTarget use the current time.
			return this.ComputeNextRunTime(lastRunDate);
		}

		// The calendar gives the candidate time first. If folder schedules are respected and that
		// time falls outside them, it is moved to the next valid slot. The result is then clamped
		// to ScheduleBaseDate. For example, if the calendar gives 1 Jan 08:00 and the base date is
		// 5 Jan 09:00, the result is 5 Jan 09:00. With no calendar the result is null.
		/// <summary>
		/// Runs the job and gives its next scheduled time, worked out from now so a late run does
		/// not cause catch-up runs. None when the run left the job inactive or without a run time.
		/// </summary>
		public DateTime? RunTarget()
		{
			// Run has already stored the outcome. The check then reads the fields Run may have
			// cleared, so a job disabled after running out of retries, or one told not to run on
			// schedule after a failure, yields null.
			Run();
			if (!this.active || this.runWhen == null)
			{
				return null;
			}
			return this.ComputeNextRunTime(DateUtilities.Now());
		}

		// The time parameter is the reference point handed to the calendar. The calendar receives
		// the schedule itself too, so it can read settings such as the end boundary.
		private DateTime? ComputeNextRunTime(DateTime? time)
		{
			DateTime? nextRunTime = null;
			if (this.Calendar != null)
			{
				nextRunTime = this.Calendar.ComputeNextRunTime(this, time);

				// The folder check runs only when the calendar produced a time,
				// RespectSchedulesInFolder is on and a folder id is set. Both SchedulingService
				// calls use the current thread's user context.
				if (nextRunTime != null && this.RespectSchedulesInFolder && !string.IsNullOrWhiteSpace(this.SchedulesFolderId))
				{
					if (!SchedulingService.Instance.IsInSchedule(UserContextHolder.GetCurrent(), this.schedulesFolderId, nextRunTime.Value))
					{
						nextRunTime = SchedulingService.Instance.ReturnNextValidSlotInSchedule(UserContextHolder.GetCurrent(), this.schedulesFolderId, nextRunTime.Value);
					}
				}
			}

			if (nextRunTime.HasValue
			    && nextRunTime < this.ScheduleBaseDate)
			{
				nextRunTime = this.ScheduleBaseDate;
			}

			return nextRunTime;
		}

		/// <summary>
		/// Gets the next time this job should run.
		/// </summary>
		/// <returns>The next time the job will run.</returns>
		public DateTime? GetNextRunTime()
		{
			return this.ComputeNextRunTime(DateUtilities.Now());
		}

		/// <summary>
		/// Runs the job.
		/// </summary>
        public void Run()
        {
			// Captured first, so LastRunDate and LastRunDuration cover the state store as well as
			// the item's execution.
			DateTime startedOn = DateUtilities.Now();

	        try
	        {
				// Cleared at the start of each run, so the thread-static value describes only this
				// thread's most recent Run.
				lastReportedException = null;

		        // Running is stored on its own before the item executes, so the persisted state
		        // shows the job as in progress while the item runs.
		        this.State = JobSchedule.STATE_RUNNING;
		        orm.Store(this,
			        false,
			        false,
			        "state");

				// When no item is attached, this call throws NullReferenceException, which lands
				// in the catch like any other failure and is recorded as Failed.
				this.ScheduledItem.RunScheduledItem();
				CaptureHeartbeat.CurrentCaptureData.NumberOfJobStarts++;
				this.State = JobSchedule.STATE_SUCCESS;

				// A successful run resets the consecutive failure count, so the retry limit
				// applies again from zero.
				this.currentFailedCount = 0;
	        }
			catch (Exception ex)
			{
				this.log.Warn("Error running scheduled job {0} [{1}] {2}", this.EntityName, this.JobScheduleID, ex.ToString());
				lastReportedException = ex;
				this.State = JobSchedule.STATE_FAILED;
				// The failure assignment is raised before any requeue decision. It is raised on
				// every failed attempt, retries included, while the flag is set.
				if (this.createTaskOnJobFailure)
				{
					this.CreateJobFailureErrorAssignment(this.EntityName, ex);
				}

				if (this.RequeueFailedActions)
				{
					// A limit of zero or less skips the check, so every failure is counted and
					// queued again.
					if (this.RequeueFailedAttemptCount > 0)
					{
						// The check comes before the increment below. With
						// RequeueFailedAttemptCount 3, the count reaches 3 after three failures,
						// and the fourth failure raises the limit assignment and clears active and
						// runWhen.
						if (this.CurrentFailedCount >= this.RequeueFailedAttemptCount)
						{
							this.CreateRequeueFailureErrorAssignment(this.EntityName, ex);
							active = false;
							runWhen = null;
							
						}
					}
					currentFailedCount++;
					// The retry time is measured from the end of the failed attempt, not from the
					// scheduled runWhen.
					DateTime requeueTime = DateUtilities.Now().AddMinutes(RequeueDelayInMins);
					JobScheduleWorker.AddPendingJob(this.JobScheduleID, OverrideJobQueueName, requeueTime, true);

				} else if(!RunOnScheduleAfterFailure)
				{
					// With no requeue, clearing runWhen stops scheduled runs after this failure.
					// Active stays true, so the finally block takes its second branch and stores
					// run_when but not active.
					runWhen = null;
				}
			}
			finally
			{
				// Runs on success and on failure alike, so the timing fields and the executing
				// machine name are always updated.
				this.LastRunDate = startedOn;
				this.LastRunEndDate = DateUtilities.Now();
				// The duration uses a fresh Now call, so it can differ slightly from
				// LastRunEndDate minus LastRunDate.
				this.LastRunDuration = DateUtilities.Now().Subtract(startedOn);
				this.LastRunOnServer = Environment.MachineName;
				
				// The column set depends on the outcome. A job left inactive with no run time also
				// stores active and run_when, and an active job with no run time stores run_when.
				// Otherwise the stored run_when is left untouched, since the scheduler sets the
				// next time elsewhere. State, run timings, server and failure count are stored in
				// every case.
				if (this.runWhen == null && this.active == false)
				{
					orm.Store(this, 
						false, 
						true, 
						"state", 
						"last_run_date",
						"last_run_end_date",
						"last_run_duration",
						"last_run_on_server",
						"run_when"
	                    ,"current_failed_count"
						,"active"
						);
				}
				else if (this.runWhen == null && this.active == true)
				{
					orm.Store(this, 
						false, 
						true, 
						"state", 
						"last_run_date",
						"last_run_end_date",
						"last_run_duration",
						"last_run_on_server",
						"run_when"
	                    ,"current_failed_count"
						);
				}
				else
				{
					orm.Store(this, 
						false,
						true,
						"state", 
						"last_run_date",
						"last_run_end_date",
						"last_run_duration",
						"last_run_on_server",
						"current_failed_count"
					);
				}

				this.log.Debug("{0} took {1} to complete job run", this.EntityName, this.LastRunDuration);
			}
		}

		/// <summary>
		/// Manually triggers a run
		/// </summary>
		public void ManualRun()
		{
			// Runs the item outside the schedule and writes a JobScheduleLog that names the
			// triggering user. Unlike Run, it does not store Running first, raise failure
			// assignments or requeue, and it stores the whole entity rather than chosen columns.
			DateTime startedOn = DateUtilities.Now();
			JobScheduleLog jobLog = new JobScheduleLog()
			{
				Id = Guid.NewGuid().ToString(),
				JobScheduleId = this.JobScheduleID,
				JobName = this.EntityName,
				ScheduledStart = DateUtilities.Now(),
				WhenStarted = DateUtilities.Now(),
				MachineName = Environment.MachineName,
				MachineIp = IPVerifier.GetCurrentIps().FirstOrDefault()?.ToString(),
				ManuallyTriggered = true,
				ManuallyTriggeredBy = UserContextHolder.GetRootUserContext().GetCurrentUserString()
			};
			try
			{
				this.ScheduledItem.RunScheduledItem();
				CaptureHeartbeat.CurrentCaptureData.NumberOfJobStarts++;
				this.State = JobSchedule.STATE_SUCCESS;

				this.currentFailedCount = 0;
				jobLog.WhenCompleted = DateUtilities.Now();
				
				// The log of a successful manual run is marked archived at once. Its archive date
				// lies the configured number of days ahead for JobScheduleLog.
				jobLog.Archived = true;
				jobLog.ArchivedDate = DateUtilities.FastNow().AddDays(ArchiveSettingsUtility.GetArchiveDays(typeof(JobScheduleLog).FullName));
				jobLog.ArchivedBy = "System";
				((DynamicORM)orm).Store(jobLog);
			}
			catch (Exception ex)
			{
				this.log.Warn("Error running scheduled job {0} [{1}] {2}", this.EntityName, this.JobScheduleID, ex.ToString());
				this.State = JobSchedule.STATE_FAILED;
				// A failed run's log is not archived and keeps the full exception text, including
				// the stack trace.
				jobLog.EndedInError = true;
				jobLog.ErrorMessage = ex.ToString();
			}
			finally
			{
				this.LastRunDate = startedOn;
				this.LastRunEndDate = DateUtilities.Now();
				this.LastRunDuration = DateUtilities.Now().Subtract(startedOn);

				this.log.Debug("{0} took {1} to complete job run", this.EntityName, this.LastRunDuration);

				orm.Store(this);
				((DynamicORM)orm).Store(jobLog);
			}
		}

		// Saves the assignment first so it has an AssignmentId, then routes it to
		// assignFailureToUser when that id names an existing account. It falls back to the
		// administrators group when the id is empty or does not resolve to an account.
		internal void CreateJobFailureErrorAssignment(string entityName, Exception ex)
		{
			this.log.Debug("Creating job failure error assignment");
			Assignment assignment = new Assignment()
			{
				EntityName = $"Job: {(String.IsNullOrEmpty(entityName) ? "" : entityName)} encountered errors during execution",
				EntityDescription = $"<p><span>Error Message: {ex.Message}</span></p>" +
				                    $"<p><span>Stack Trace: {ex.StackTrace}</span></p>",
				StartDate = DateUtilities.Now(),
				Priority = "High",
				Handler = new ToDoAssignmentHandler()
			};
			AssignmentService.Instance.Save(new SystemUserContext(), assignment);
			string groupName = "ADMINISTRATORS GROUP";

			if (!string.IsNullOrEmpty(this.assignFailureToUser) && new ORM<Account>().Fetch(this.assignFailureToUser) != null)
			{
				AssignmentService.Instance.AddAssignmentForUser(new SystemUserContext(), assignment.AssignmentId, this.assignFailureToUser, UserIdentifierType.AccountID);
			}
			else
			{
				AssignmentService.Instance.AddAssignmentForGroup(new SystemUserContext(), assignment.AssignmentId, groupName, GroupIdentifierType.GroupID);
			}
		}

		// This assignment always goes to the administrators group, whatever assignFailureToUser
		// holds.
		internal void CreateRequeueFailureErrorAssignment(string entityName, Exception ex)
		{
			Assignment assignment = new Assignment()
			{
				EntityName = $"Job: {(String.IsNullOrEmpty(this.EntityName) ? "" : this.EntityName)} cannot requeue further",
				EntityDescription = $"Job reach to its max requeue number and failed.",
				StartDate = DateUtilities.Now(),
				Priority = "High",
				Handler = new ToDoAssignmentHandler()
			};

			AssignmentService.Instance.Save(new SystemUserContext(), assignment);
			string groupName = "ADMINISTRATORS GROUP";

			AssignmentService.Instance.AddAssignmentForGroup(new SystemUserContext(), assignment.AssignmentId, groupName, GroupIdentifierType.GroupID);

		}

		// Copies twelve editable options into a separate settings object for the Edit Job Settings
		// form, and SetJobScheduleSettings copies the same twelve back. The override queue name
		// instead travels through the Advanced dictionary.
		internal JobScheduleSettings GetJobScheduleSettings()
		{
			return new JobScheduleSettings()
			{
				JobName = this.EntityName,
				Description = this.EntityDescription,
				RequeueFailedActions = this.RequeueFailedActions,
				RequeueFailedAttemptCount = this.RequeueFailedAttemptCount,
				AssignFailureToUser = this.AssignFailureToUser,
				CreateTaskOnJobFailure = this.CreateTaskOnJobFailure,
				RunJobOnStartup = this.RunJobOnStartup,
				RespectSchedulesInFolder = this.RespectSchedulesInFolder,
				SchedulesFolderId = this.SchedulesFolderId,
				ScheduleBaseDate = this.ScheduleBaseDate,
				UseEndBoundary = this.UseEndBoundary,
				EndBoundary = this.EndBoundary
			};
		}

		internal void SetJobScheduleSettings(JobScheduleSettings jobScheduleSettings)
		{
			this.EntityName = jobScheduleSettings.JobName;
			this.EntityDescription = jobScheduleSettings.Description;
			this.RequeueFailedActions = jobScheduleSettings.RequeueFailedActions;
			this.RequeueFailedAttemptCount = jobScheduleSettings.RequeueFailedAttemptCount;
			this.CreateTaskOnJobFailure = jobScheduleSettings.CreateTaskOnJobFailure;
			this.AssignFailureToUser = jobScheduleSettings.AssignFailureToUser;
			this.RunJobOnStartup = jobScheduleSettings.RunJobOnStartup;
			this.RespectSchedulesInFolder = jobScheduleSettings.RespectSchedulesInFolder;
			this.SchedulesFolderId = jobScheduleSettings.SchedulesFolderId;
			this.ScheduleBaseDate = jobScheduleSettings.ScheduleBaseDate;
			this.UseEndBoundary = jobScheduleSettings.UseEndBoundary;
			this.EndBoundary = jobScheduleSettings.EndBoundary;
		}

		// Builds the actions shown for this schedule. Without portal administrator rights or edit
		// permission on the job folder, the returned array is empty.
		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>();

			Account currentUser = userContext.GetAccount();
			// A user holding the portal administrator right gets the actions whatever their folder
			// permission is.
			bool isPortalAdmin = (currentUser.GetUserRights<PortalAdministratorModuleRight>() != null);

			FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.EntityFolderID, currentUser.AccountID);
			// Masks the effective permission with CanEdit: the flag must be set, and other bits
			// are ignored.
			bool isFolderEditRightsForCurrentUser = FolderPermission.CanEdit == (FolderPermission.CanEdit & permission);
			if (isPortalAdmin || (isFolderEditRightsForCurrentUser))
			{
				actions.Add(new YesNoAction("Delete Job Schedule", "Delete the current job schedule",
					new InvokeServiceMethod(this.DeleteScheduledJob),
					"Delete Job Schedule", $"Are you sure you want to delete the job {(this.EntityName ?? "")}"));

				// Edit 
				actions.Add(new EditProviderAction("Edit Scheduled Job", "Edit the current Job and Calendar", this.GetJobAndCalendarInfo(), this.EditJobAndCalendarObject));


				// A hidden or inactive job offers Enable besides Delete and Edit. Run Job and
				// Disable are offered only for a visible, active job.
				if (this.Hidden || !this.active)
				{
					// Enable
					actions.Add(new YesNoAction("Enable Job", "Enables the JobSchedule",
						delegate(AbstractUserContext usercontext, string entityid)
						{
							ScheduledJobService.Instance.EnableJob(userContext, this);
						},
						"Enables Job " + this.EntityName, $"Are you sure you want to enable the job {(this.EntityName ?? "")}?"));
				}
				else
				{
					// Run Job goes through ManualRun and has group actions turned off, so it runs
					// for this one schedule at a time.
					if (this.ScheduledItem != null)
					{
						actions.Add(new YesNoAction("Run Job", "Runs this job",
							(context, id) => this.ManualRun(),
							"Run Job", $"Are you sure you want to run '{(this.EntityName ?? "")}'?")
						{
							AllowGroupActions = false
						});
					}

					//Enable/Disable
					if (!Active)
					{
						if (GetInitialRunTime(RunWhen) == null)
						{
							actions.Add(new DisplayStringAction("Enable Schedule Job",
								"Enables this schedule job", "Schedule Job doesn't have next run time. Edit job calendar",
								false, false));
						}
						else
						{
							actions.Add(new YesNoAction("Enable Schedule Job",
								"Enables this schedule job",
								delegate(AbstractUserContext usercontext, string entityID)
								{
									ScheduledJobService.Instance.EnableJob(userContext, this);
								}, "Enable Schedule Job",
								"Enable this schedule job?"));
						}
					}
					else
					{
						actions.Add(new YesNoAction("Disable Schedule Job",
							"Disables this schedule job",
							delegate(AbstractUserContext usercontext, string entityID)
							{
								ScheduledJobService.Instance.DisableJob(userContext, this);
							}, "Disable Schedule Job",
							"Disable this schedule job?"));
					}
				}
			}

			return actions.ToArray();

		}

		// Hides any action whose name starts with Delete followed by this entity's short name, and
		// shows every other action.
		public bool ShowAction(IPlatformEntity entity, BaseActionType action)
		{
			if (action.Name.StartsWith("Delete " + this.GetEntityShortName()))
				return false;
			
			return true;
		}

		private void SetRequeueFailedAction(AbstractUserContext userContext, string id)
		{
			this.RequeueFailedActions = !this.RequeueFailedActions;
			ScheduledJobService.Instance.UpdateJob(UserContextHolder.GetCurrent(), this);
		}

		private void SetRunOnStartup(AbstractUserContext userContext, string id)
		{
			this.RunJobOnStartup = !this.RunJobOnStartup;
			ScheduledJobService.Instance.UpdateJob(UserContextHolder.GetCurrent(), this);
		}

		// Deletes by the id the action supplies rather than by this.JobScheduleID, then removes
		// that same id from the in-memory queue.
		private void DeleteScheduledJob(AbstractUserContext userContext, string id)
		{
			DynamicORM orm = new DynamicORM();
			orm.Delete(this.GetType(), id);

			//Remove job from memeory queue as well
			ThreadJobService.RemoveFromQueue(id);
		}

		private IContextProvider GetCalendarInfo()
		{
			CompositeContextProvider provider = new CompositeContextProvider();
			provider.AddProvider("Switch the Calendar", new ReflectionContextProvider(new JobScheduleCalendarData(provider)));

			return provider;
		}

		private void EditCalendarObject(IContextProvider provider, ContextProviderEditCompleteEventArgs e)
		{
			ReflectionContextProvider calendarProvider = (ReflectionContextProvider)((CompositeContextProvider)provider).GetProvider("Calendar Information");
			this.Calendar = (JobScheduleCalendar)calendarProvider.Target;

			ScheduledJobService.Instance.UpdateJob(UserContextHolder.GetCurrent(), this);
		}

		// The four section names added here must match the names EditJobAndCalendarObject looks
		// up, or its casts receive the wrong provider.
		private IContextProvider GetJobAndCalendarInfo()
		{
			CompositeContextProvider provider = new CompositeContextProvider();

			Dictionary<string, string> advancedSettings = new Dictionary<string, string>();
			advancedSettings.Add("Override Job Queue Name", this.overrideJobQueueName);
			
			provider.AddProvider("Edit Job Settings", new ReflectionContextProvider(this.GetJobScheduleSettings()));
			
			var jobSchedule = this.ScheduledItem;
			// The scheduled item is given the whole composite provider only when it is a
			// context-provider item, is a RunFlowJob, and its FlowId exists as an element
			// registration.
			if(jobSchedule is IContextProviderScheduledItem item && 
			   ScheduledItem is RunFlowJob runFlowJob && 
			   elementRegistrationORM.Exists(runFlowJob.FlowId))
			{
				item.Provider = provider;
			}

			// EditJobAndCalendarObject later reads each edited value back from the Target of the
			// matching provider.
			provider.AddProvider("Edit Job Info", new ReflectionContextProvider(jobSchedule));
			provider.AddProvider("Edit Calendar Info", new ReflectionContextProvider(this.Calendar));
			provider.AddProvider("Advanced", new DictionaryContextProvider(advancedSettings));

			return provider;

		}

		private void EditJobAndCalendarObject(IContextProvider provider, ContextProviderEditCompleteEventArgs e)
		{
			CompositeContextProvider allProvider = (CompositeContextProvider)provider;
			DictionaryContextProvider advancedProvider = (DictionaryContextProvider) allProvider.GetProvider("Advanced");
			ReflectionContextProvider jobInfoProvider = (ReflectionContextProvider)allProvider.GetProvider("Edit Job Info");
			ReflectionContextProvider jobSettingsProvider = (ReflectionContextProvider) allProvider.GetProvider("Edit Job Settings");
			ReflectionContextProvider calendarInfoProvider = (ReflectionContextProvider)allProvider.GetProvider("Edit Calendar Info");

			// The settings, item and calendar are applied from the form before the queue override,
			// and the whole schedule is then passed to ScheduledJobService.AddJobSchedule.
			this.SetJobScheduleSettings((JobScheduleSettings) jobSettingsProvider.Target);
			// Assigning through the property serializes the item into scheduledItemData again.
			this.ScheduledItem = (IScheduledItem)jobInfoProvider.Target;
			this.Calendar = (JobScheduleCalendar)calendarInfoProvider.Target;

			if (advancedProvider.Values.ContainsKey("Override Job Queue Name"))
			{
				string jobQueueName = advancedProvider.Values.FirstOrDefault(x => x.Key == "Override Job Queue Name").Value;
				// A blank entry clears the override instead of storing an empty queue name.
				if (String.IsNullOrEmpty(jobQueueName))
				{
					this.OverrideJobQueueName = null;
				}
				else
				{
					this.OverrideJobQueueName = jobQueueName;
				}
			}

			ScheduledJobService.Instance.AddJobSchedule(UserContextHolder.GetCurrent(), this);

		}

		public void ImportEntityCompleted()
		{
			// Uses the property setter, so a null next run time also marks the schedule inactive
			// and hidden in memory. The store call then names only the run_when column.
			RunWhen = GetNextRunTime();
			orm.Store(this,false, false, "run_when");
		}

		public void CheckBeforeImport()
		{
			// Assigns the field directly, bypassing the RunWhen setter, so Active and Hidden keep
			// their imported values. ImportEntityCompleted later computes a fresh run time.
			runWhen = null;
		}

		public void SetState(string stateRunning)
		{
			// Writes whatever state string it is given and stores only the state column.
			this.State = stateRunning;
			orm.Store(this, false, false,"state");
		}

		// Marked ThreadStatic, so each thread sees only its own value. Run clears it at the start
		// and sets it to the caught exception on failure; ManualRun never touches it.
		[ThreadStatic]
		internal static Exception lastReportedException;
	}}
