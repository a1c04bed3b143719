/*
 * Persists one integration job together with its retry state, so failed jobs can be retried on a
 * schedule and managed from the user interface. The job is kept serialized in Data, and GetJob
 * rebuilds it. RunJob executes the job. On success it clears the failure state. On an exception it
 * records the error and either queues another attempt or stops once the failure count passes the
 * allowed retries. GetEntityActions offers delete, reset, stop and re-run actions and appends any
 * actions the rebuilt job exposes. CleanOldIntegrationActivities ties a SQL cleanup script to this
 * entity type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.IntegrationActvities
{
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class IntegrationActivity : BaseORMEntity, IPlatformEntity, IAutoArchiveEntity, ILogicalDeleteEntity
    {
        /// <summary>
        /// Primary key. IntegrationActivityService sets it from the job's own Id when posting, so
        /// the activity and its job share an identifier.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;
        [ORMField]
        private string activityName;
        [ORMField]
        private string activityType;
        [ORMField]
        private string submittedBy;
        [ORMField]
        private DateTime firstSubmittedOn;
        /// <summary>
        /// Delay in seconds between attempts, exposed as TimeBetweenRetrysInSeconds.
        /// </summary>
        [ORMField]
        private int timeBetweenRetrys;
        /// <summary>
        /// Number of automatic retries allowed. RunJob stops scheduling once FailedCount exceeds
        /// this value.
        /// </summary>
        [ORMField]
        private int nbrAutomaticRetries;
        [ORMField]
        private DateTime? lastRetry;
        /// <summary>
        /// Null means no retry is pending. IntegrationActivityRunner queues only rows where this is
        /// set.
        /// </summary>
        [ORMField]
        private DateTime? nextRetryTime;
        [ORMField]
        private DateTime? clearOnDate;
        [ORMField]
        private int failedCount;
        /// <summary>
        /// Holds the full exception text that RunJob writes on failure.
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        private string failedReason;
        [ORMField]
        private string referenceType;
        [ORMField]
        private string referenceName;
        [ORMField]
        private string referenceId;
        [ORMField]
        private bool isFailed;
        /// <summary>
        /// Serialized job written by WritableHelper.Write when the activity is posted and read back
        /// by GetJob.
        /// </summary>
        [ORMField]
        private byte[] data;

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; }
        }
        public string ActivityType
        {
            get { return activityType; }
            set { activityType = value; }
        }
        public string SubmittedBy
        {
            get { return submittedBy; }
            set { submittedBy = value; }
        }
        public DateTime FirstSubmittedOn
        {
            get { return firstSubmittedOn; }
            set { firstSubmittedOn = value; }
        }
        public int TimeBetweenRetrysInSeconds
        {
            get { return timeBetweenRetrys; }
            set { timeBetweenRetrys = value; }
        }
        public int NbrAutomaticRetries
        {
            get { return nbrAutomaticRetries; }
            set { nbrAutomaticRetries = value; }
        }
        public DateTime? LastRetry
        {
            get { return lastRetry; }
            set { lastRetry = value; }
        }
        public DateTime? NextRetryTime
        {
            get { return nextRetryTime; }
            set { nextRetryTime = value; }
        }
        public DateTime? ClearOnDate
        {
            get { return clearOnDate; }
            set { clearOnDate = value; }
        }
        public int FailedCount
        {
            get { return failedCount; }
            set { failedCount = value; }
        }
        public string ReferenceType
        {
            get { return referenceType; }
            set { referenceType = value; }
        }
        public string ReferenceName
        {
            get { return referenceName; }
            set { referenceName = value; }
        }
        public string ReferenceId
        {
            get { return referenceId; }
            set { referenceId = value; }
        }
        public bool IsFailed
        {
            get { return isFailed; }
            set { isFailed = value; }
        }
        public string FailedReason
        {
            get { return failedReason; }
            set { failedReason = value; }
        }
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }
        /// <summary>
        /// Archive and logical-delete state, persisted alongside the activity.
        /// </summary>
        [ORMField]
        public bool Archived { get; set; }
        [ORMField]
        public string ArchivedBy { get; set; }
        [ORMField]
        public DateTime ArchivedDate { get; set; }
        [ORMField]
        public bool Deleted { get; set; }
        [ORMField]
        public string DeletedBy { get; set; }
        [ORMField]
        public DateTime DeletedOn { get; set; }

        /// <summary>
        /// For example, an activity named Export yields "Activity Export".
        /// </summary>
        public string GetEntityShortName()
        {
            return "Activity " + activityName;
        }
        public override void BeforeSave()
        {
            base.BeforeSave();
        }
        public string GetEntityDescription()
        {
            return "";
        }
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // Deletes the stored record after confirmation; AllowGroupActions is set on every
            // action built here.
            actions.Add(new ConfirmAction("Delete", null, "Delete Integration Activity", "Delete " + ActivityName, delegate()
            {
                new ORM<IntegrationActivity>().Delete(this);
            }) { AllowGroupActions = true});
            actions.Add(new ConfirmAction("Reset Failed Count", null, "Reset Failed Count", "Reset " + ActivityName, delegate()
            {
                // Schedules the next attempt one interval ahead and zeroes the count. With a
                // 3600-second interval, the next retry is an hour from now. Only the stored time
                // changes and nothing is queued here.
                this.NextRetryTime = DateUtilities.FastNow().AddSeconds(this.TimeBetweenRetrysInSeconds);
                this.FailedCount = 0;
                this.Store();
            }) { AllowGroupActions = true });
            actions.Add(new ConfirmAction("Stop Retry", null, "Stop Retrying", "Stop Retrying " + ActivityName, delegate ()
            {
                // Clearing NextRetryTime keeps the runner from selecting this row; this action
                // does not touch the job queue.
                this.NextRetryTime = null;
                this.Store();
            }) { AllowGroupActions = true });
            actions.Add(new SimpleAction("Re-Run Now", null, delegate ()
            {
                // Runs through RunJob on the calling thread, so a failure here counts toward
                // FailedCount and may queue a retry.
                this.RunJob();
            }) { AllowGroupActions = true });
            // GetJob deserializes Data on each call, so the job is rebuilt twice here.
            if (GetJob() != null)
            {
                IPlatformEntity pl = GetJob() as IPlatformEntity;
                if (pl != null)
                {
                    // The job's own actions follow the four built-in ones.
                    actions.AddRange(pl.GetEntityActions(userContext, types));
                }
            }
            return actions.ToArray();
        }

        public IThreadJob GetJob()
        {
            // Deserializes Data with the ForceUpdate reference policy; the `as` cast gives null
            // when the stored object is not an IThreadJob.
            return TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Read(this.Data, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate) as IThreadJob;
        }
        public void RunJob()
        {
            IThreadJob job = GetJob();
            try
            {
                job.Run();
                // Success clears the retry time, reason and count, so the runner no longer picks
                // up this row.
                this.NextRetryTime = null;
                this.FailedReason = null;
                this.FailedCount = 0;
                this.Store();
            }
            catch(Exception e)
            {
                // The attempt time is recorded only when the job fails.
                this.LastRetry = DateUtilities.FastNow();
                this.FailedCount++;
                this.FailedReason = e.ToString();
                // Retries continue while FailedCount is at most NbrAutomaticRetries. For example,
                // with a count starting at 0 and 2 retries allowed, failures 1 and 2 queue another
                // attempt and failure 3 sets NextRetryTime to null.
                if (FailedCount > this.NbrAutomaticRetries)
                {
                    NextRetryTime = null;
                }
                else
                {
                    NextRetryTime = DateUtilities.Now().AddSeconds(TimeBetweenRetrysInSeconds);
                    // The queued job calls RunJob on this same instance, so the next attempt
                    // repeats this success-or-failure handling.
                    ThreadJobService.AddToQueue(NextRetryTime.Value, new DefaultThreadJob(delegate ()
                    {
                        this.RunJob();
                    })
                    {
                        // Queued under the job's Id when Data could be rebuilt into a job,
                        // otherwise under the activity Id.
                        Id = job != null ? job.Id : this.Id
                    }, "IntegrationActivity");
                }
                // Stored in both branches so that the new count, reason and schedule persist.
                this.Store();
            }
        }
        public void AfterUndelete()
        {
        }
    }

    /// <summary>
    /// Links the script CleanOldIntegrationActivities.sql to the IntegrationActivity type through
    /// ORMBacisTypes.
    /// </summary>
    public class CleanOldIntegrationActivities : ORMDatabaseObject
    {
        public override string SqlScriptName
        {
            get { return "CleanOldIntegrationActivities.sql"; }
        }
        public override Type[] ORMBacisTypes
        {
            get { return new Type[] { typeof(IntegrationActivity) }; }
        }
    }
}
