/*
 * Queued job that pushes one serialized entity to the started server instances of a target
 * instance and tracks the outcome in a SyncHistory record. Run validates its inputs, then loads or
 * creates the history record. When no instance is started, it marks the record pending. Otherwise
 * it tries each instance, then either stops, re-queues itself a minute later, or marks the record
 * not synced once retries run out.
 */
using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Sync
{
    /// <summary>
    /// A job to sync data to instances; It finds the started instances and syncs the object to them.
    /// </summary>
    public class SyncDataJob : IThreadJob
    {
        /// <summary>
        /// Shared with ObjectSynchronizer, which enqueues new jobs on this queue.
        /// </summary>
        internal const string QUEUE_NAME = "MT_SYNC_DATA";
        const int SYNC_PERIOD_MINS = 1;

        Log log = new Log(typeof(SyncDataJob));

        /// <summary>
        /// Unique per job object, so a re-queued job keeps the same Id.
        /// </summary>
        string id = Guid.NewGuid().ToString();
        public string Id => id;

        string instanceId;
        SyncOptions options;
        byte[] data;
        /// <summary>
        /// Null on the first run; set once the history record is created, so retries reuse it.
        /// </summary>
        string historyId;

        public SyncDataJob(string instanceId, byte[] data, SyncOptions options, string historyId = null)
        {
            this.instanceId = instanceId;
            this.data = data;
            this.options = options;
            this.historyId = historyId;
        }

        public void Run()
        {
            if (string.IsNullOrEmpty(instanceId))
                throw new LoggedException("InstanceId is not provided");

            if (options == null)
                throw new LoggedException("Options are not provided");

            var historyRecord = GetOrCreateHistoryRecord();
            if (historyRecord == null)
                return;

            // A record loaded through historyId may already be synced, and then nothing is sent.
            if (historyRecord.IsSynced) // somehow already synced
                return;

            var startedInstances = ServerInstanceService.Instance.GetStartedServerInstances(new SystemUserContext(), instanceId);

            //if instances are offline yet, mark the record pending and let the recovery process handle the request
            if (ArrayUtilities.IsEmpty(startedInstances))
            {
                // Pending records are left for the pending-sync path in ObjectSynchronizer, which
                // calls SyncMe on each.
                historyRecord.MarkPending();
                return;
            }

            historyRecord.MarkSyncingAndIncreaseAttempts();

            // Every started instance is tried, and a failure on one does not stop the rest. Each
            // success or failure is recorded on the same history record.
            foreach (var instance in startedInstances)
            {
                try
                {
                    InterServerCommunicationProxy.SyncObjectToInstance(instance, data, options);
                    historyRecord.MarkSynced();
                }
                catch (Exception ex)
                {
                    historyRecord.MarkFailed(ex.Message);
                    log.Warn(ex, $"Error to sync object with Id '{options.ID}' of type {options.Type} to the instance: {instanceId}");
                }
            }

            if (historyRecord.IsSynced)
                return;

            if (historyRecord.CanTryAgain())
            {
                // Re-queues this same object, whose historyId now points at the stored record, so
                // each retry counts toward the same attempt total.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(SYNC_PERIOD_MINS), this, QUEUE_NAME);
            }
            else
            {
                log.Info("The object of type {0} with Id '{1}' can not be synchronized to the instance: '{2}' after {3} attempts", options.Type, options.ID, instanceId, historyRecord.Attempts);
                historyRecord.MarkNotSynced();
            }
        }

        private SyncHistory GetOrCreateHistoryRecord()
        {
            SyncHistory historyRecord = null;

            if (string.IsNullOrEmpty(historyId))
            {
                historyRecord = new SyncHistory(options.Type, options.ID, instanceId, options.SyncType);
                // Keeping the new record's ID makes later runs of this job load it instead of
                // creating duplicates.
                historyId = historyRecord.RecordId;
                historyRecord.Store();
            }
            else
            {
                historyRecord = SyncHistory.GetById(historyId);
                if (historyRecord == null)
                {
                    log.Warn($"Sync history record is not found with id: {historyId}");
                }
            }

            return historyRecord;
        }
    }
}
