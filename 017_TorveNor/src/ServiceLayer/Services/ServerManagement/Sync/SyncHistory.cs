/*
 * Tracks the sync state of one object for one instance as a stored row and drives its retries. A
 * record starts Pending, MarkSyncingAndIncreaseAttempts moves it to Syncing and counts the try,
 * and MarkSynced, MarkFailed or MarkNotSynced close it; every Mark method stores the row at once.
 * SyncMe rebuilds the payload from current data and queues a SyncDataJob that carries this
 * record's id.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Sync
{
    /// <summary>
    /// Record of one object synced (or to be synced) to one instance: what it is, how far the
    /// sync got and how often it was tried. Records left Pending are synced again when the
    /// instance starts (ObjectSynchronizer.SyncPendingObjectsToInstance).
    /// </summary>
    [ORMEntity("sync_history")]
    [Writable]
    public class SyncHistory : BaseORMEntity
    {
        /// <summary>
        /// Status values are stored as these exact strings, and GetPendingSyncToInstance matches on
        /// the STATUS_PENDING text.
        /// </summary>
        public const string STATUS_PENDING = "Pending";
        public const string STATUS_SYNCING = "Syncing";
        public const string STATUS_SYNCED = "Synced";
        public const string STATUS_FAILED = "Failed";
        public const string STATUS_NOT_SYNCED = "Not Synced";

        /// <summary>
        /// Attempts after which a failing sync is given up.
        /// </summary>
        public const int MAX_ATTEMPTS = 5;

        /// <summary>
        /// One static mapper shared by the lookups below.
        /// </summary>
        private static ORM<SyncHistory> orm = new ORM<SyncHistory>();

        /// <summary>
        /// Parameterless constructor for the mapper; it sets no id, status or date.
        /// </summary>
        public SyncHistory()
        {
        }

        public SyncHistory(string entityType, string entityId, string instanceId, SyncType syncType)
        {
            // A fresh GUID per record, so two records for the same object and instance are
            // separate rows. Attempts starts at 0.
            RecordId = Guid.NewGuid().ToString();
            EntityType = entityType;
            EntityId = entityId;
            InstanceId = instanceId;
            SyncType = syncType;
            Status = STATUS_PENDING;
            CreatedOn = DateUtilities.Now();
        }

        [WritableValue, ORMPrimaryKeyField]
        public string RecordId { get; set; }

        [WritableValue, ORMField]
        public string EntityType { get; set; }

        [WritableValue, ORMField]
        public string EntityId { get; set; }

        [WritableValue, ORMField]
        public string InstanceId { get; set; }

        [WritableValue, ORMField]
        public SyncType SyncType { get; set; }

        [WritableValue, ORMField]
        public string Status { get; set; }

        [WritableValue, ORMField]
        public int Attempts { get; set; }

        [WritableValue, ORMField(typeof(TextFieldConverter))]
        public string LastError { get; set; }

        [WritableValue, ORMField]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Null until the first MarkSyncingAndIncreaseAttempts.
        /// </summary>
        [WritableValue, ORMField]
        public DateTime? LastAttemptOn { get; set; }

        public bool IsSynced
        {
            get { return Status == STATUS_SYNCED; }
        }

        public bool CanTryAgain()
        {
            // Example: after five calls to MarkSyncingAndIncreaseAttempts, Attempts is 5 and this
            // returns false. None of the Mark methods resets the count.
            return Attempts < MAX_ATTEMPTS;
        }

        public void MarkPending()
        {
            // Attempts and LastError are kept, so a record set back to Pending still counts its
            // earlier tries.
            Status = STATUS_PENDING;
            Store();
        }

        public void MarkSyncingAndIncreaseAttempts()
        {
            Status = STATUS_SYNCING;
            // The count rises when a try starts, not when it fails.
            Attempts++;
            LastAttemptOn = DateUtilities.Now();
            Store();
        }

        public void MarkSynced()
        {
            Status = STATUS_SYNCED;
            // Clears any error left by an earlier failed try.
            LastError = null;
            Store();
        }

        public void MarkFailed(string error)
        {
            // Attempts is not changed here; it was counted when the try started.
            Status = STATUS_FAILED;
            LastError = error;
            Store();
        }

        public void MarkNotSynced()
        {
            Status = STATUS_NOT_SYNCED;
            Store();
        }

        public static SyncHistory GetById(string recordId)
        {
            // Returns null when no record has this id.
            return orm.Fetch(recordId, false, false);
        }

        public static SyncHistory[] GetPendingSyncToInstance(string instanceId)
        {
            // Filters on the instance_id and status columns with STATUS_PENDING, so Syncing,
            // Failed and other records are not returned.
            return orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("instance_id", QueryMatchType.Equals, instanceId),
                new FieldWhereCondition("status", QueryMatchType.Equals, STATUS_PENDING)
            });
        }

        /// <summary>
        /// Syncs the object again as it is now: an account as stored, or for SetPermissions the
        /// account's permissions on the instance. The sync reuses this record. A record whose
        /// object is gone is marked not synced.
        /// </summary>
        public void SyncMe()
        {
            object toSync = null;
            // Only Account records are handled. For any other EntityType toSync stays null and the
            // record is marked not synced.
            if (EntityType == typeof(Account).FullName)
            {
                if (SyncType == SyncType.SetPermissions)
                {
                    InstanceUserJoin join = InstanceUserJoin.Get(InstanceId, EntityId);
                    // A missing join gives null, so the record is marked not synced.
                    toSync = join == null ? null : join.GetPermissions();
                }
                else
                {
                    // Fetched fresh, so the account is sent as it is stored now, not as it was
                    // when the record was made.
                    toSync = new ORM<Account>().Fetch(EntityId, false, false);
                }
            }

            if (toSync == null)
            {
                MarkNotSynced();
                return;
            }

            SyncOptions options = new SyncOptions(EntityId, EntityType, SyncType);
            // Queued to run now on the SyncDataJob queue. The object is written with
            // WritableHelper, and the RecordId lets the job find this record.
            ThreadJobService.AddToQueue(DateUtilities.Now(), new SyncDataJob(InstanceId, WritableHelper.Write(toSync), options, RecordId), SyncDataJob.QUEUE_NAME);
        }
    }
}
