/*
 * Creates and stores an IntegrationActivity for a job. It serializes the job into the activity and
 * takes the submitter from the current user's email address. When the activity is posted as
 * already failed, it starts with a failed count of 1. If automatic retries are allowed, the first
 * retry is queued one interval ahead. The record is inserted through AutoBatchInsert with a
 * 30-second TimeSpan.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.IntegrationActvities
{
    public static class IntegrationActivityService
    {
        static ORM<IntegrationActivity> orm = new ORM<IntegrationActivity>();

        /// <summary>
        /// The defaults give a retry interval of 86400 seconds, one day, and zero automatic
        /// retries, so a failed post with default arguments is recorded but never retried
        /// automatically.
        /// </summary>
        public static void PostIntegrationActivity(string activityName, string activityTypeName, IThreadJob job, string submittedBy, DateTime? clearOnDate, bool isFailed = false, string failedReason = null, int secondsBetweenRetries = 60 * 60 * 24, int nbrAutomaticRetries = 0, string referenceTypeName = null, string referenceName = null, string referenceId = null )
        {
            IntegrationActivity act = new IntegrationActivity();
            // The activity takes the job's Id, which later retry jobs reuse as their queue Id.
            act.Id = job.Id;
            act.ActivityName = activityName;
            act.ActivityType = activityTypeName;
            act.Data = WritableHelper.Write(job);

            act.SubmittedBy = UserContextHolder.GetCurrent().GetAccount().EmailAddress;
            act.ClearOnDate = clearOnDate;
            act.IsFailed = isFailed;
            act.TimeBetweenRetrysInSeconds = secondsBetweenRetries;
            act.NbrAutomaticRetries = nbrAutomaticRetries;
            act.ReferenceType = referenceTypeName;
            act.ReferenceName = referenceName;
            act.ReferenceId = referenceId;
            act.FirstSubmittedOn = DateUtilities.Now();
            act.FailedReason = failedReason;
            if (isFailed)
            {
                act.FailedCount = 1;
                // For example, nbrAutomaticRetries of 3 with the default interval queues a first
                // retry one day later, while 0 leaves NextRetryTime null.
                if (nbrAutomaticRetries > 0)
                {
                    act.NextRetryTime = DateUtilities.FastNow().AddSeconds(act.TimeBetweenRetrysInSeconds);
                    ThreadJobService.AddToQueue(act.NextRetryTime.Value, new DefaultThreadJob(delegate ()
                    {
                        act.RunJob();
                    })
                    { Id = act.GetJob().Id }, "IntegrationActivity");
                }
            }
            orm.AutoBatchInsert(act, new TimeSpan(0, 0, 30));
        }
    }
}
