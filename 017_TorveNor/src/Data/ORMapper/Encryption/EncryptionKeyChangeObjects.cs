/*
 * Persists the records of an encryption key rotation as three uncached ORM entity types.
 * EncryptionKeyChangeHistory holds one rotation's status and counts, EncryptionKeyChangeIssue
 * holds one value tied to a rotation that needs attention, and EncryptionKeyChangeAuditHistory
 * holds per-type conversion counts. History and issue records link through the issue's
 * KeyChangeHistoryId, which holds the history's HistoryRecordId. A Failed history record offers a
 * "Check Issues" action, which counts the linked unresolved issues, moves the status between
 * Failed and Resolved and stores the record. An unresolved issue offers a "Resolve Issue" action
 * that records who resolved it, when, and with what notes.
 */
using System;
using System.Collections.Generic;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.Encryption {
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class EncryptionKeyChangeAuditHistory : BaseORMEntity, IPlatformEntity {
        /// <summary>
        /// The primary key sits in this private field, which the class never sets or exposes, so
        /// HistoryRecordId and TypeName are ordinary stored columns here.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id = null;
        [ORMField(typeof(KeyFieldConverter))]
        public string HistoryRecordId { get; set; }
        [ORMField]
        public DateTime RotationStart { get; set; }
        [ORMField]
        public DateTime? RotationComplete { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string TypeName { get; set; }
        [ORMField]
        public int ConvertedDataCount { get; set; }

        /// <summary>
        /// Returns an empty array, so audit rows offer no actions whatever types are asked for.
        /// </summary>
        public ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext, ServiceLayer.Actions.EntityActionType[] types) {
            return new ServiceLayer.Actions.BaseActionType[] { };
        }

        public string GetEntityDescription() {
            return null;
        }

        public string GetEntityShortName() {
            return "Encryption Key Audit Record";
        }
    }
    
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class EncryptionKeyChangeHistory : BaseORMEntity, IPlatformEntity {
        public const string PREFIX_RECORD_ID = "PREFIX EXISTS RECORD";
        /// <summary>
        /// Status values: the constructor starts every record at Started, and RunHistoryValidation
        /// moves a record only between Failed and Resolved.
        /// </summary>
        internal const string STATE_STARTED = "Started";
        internal const string STATE_COMPLETE = "Completed";
        internal const string STATE_FAILED = "Failed";
        internal const string STATE_FAIL_RESOLVED = "Resolved";

        /// <summary>
        /// New records default to a "Key Rotation" action type and Started status, so callers need
        /// not set either before storing.
        /// </summary>
        public EncryptionKeyChangeHistory()
        {
            this.RotationActionType = "Key Rotation";
            this.Status = STATE_STARTED;
        }

        /// <summary>
        /// Unlike the other two entities, the key here is a public property, and it is the value
        /// issues store in KeyChangeHistoryId.
        /// </summary>
        [ORMPrimaryKeyField]
        public string HistoryRecordId { get; set; }
        [ORMField]
        public byte[] OldEncryptionKey { get; set; }
        [ORMField]
        public DateTime RotationStart { get; set; }
        [ORMField]
        public DateTime? RotationComplete { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string RotationActionType { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string Status { get; set; }
        [ORMField]
        public int IssueCount { get; set; }
        [ORMField]
        public int CountOfToBeProcessedTypes { get; set; }
        [ORMField]
        public int CountOfActualProcessedTypes { get; set; }
        [ORMField]
        public string PerformedBy { get; set; }
        [ORMField]
        public bool IsTestRun { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string Message { get; set; }

        /// <summary>
        /// The "Check Issues" action is offered only while Status is Failed. Started, Completed and
        /// Resolved records get an empty array.
        /// </summary>
        public ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext, ServiceLayer.Actions.EntityActionType[] types) {
            List<ServiceLayer.Actions.BaseActionType> actionTypes = new List<ServiceLayer.Actions.BaseActionType>();
            if (STATE_FAILED.Equals(Status))
            {
                actionTypes.Add(new ServiceLayer.Actions.Common.SimpleAction(
                    "Check Issues",
                    "Runs validation on all issues associated with this history entry to ensure they're satisfied.",
                    RunHistoryValidation
                ));
            }
            return actionTypes.ToArray();
        }
        
        /// <summary>
        /// Notifications go to the account of UserContextHolder.GetCurrent(), not to the
        /// userContext parameter. The status is captured first so the closing message can show both
        /// the old and the new value.
        /// </summary>
        private void RunHistoryValidation(AbstractUserContext userContext, string entityID)
        {
            string existingStatus = this.Status;
            NotificationService.Instance.SendNotificationToAccount(
                UserContextHolder.GetCurrent(),
                UserContextHolder.GetCurrent().GetAccount().AccountID,
                UserIdentifierType.AccountID,
                NotificationCommunicationType.PopUp,
                new NotificationMessage("Validation Started", "Encryption key history record with current status of [" + this.Status + "] is being recalidated.")
            );
            // Looks up only this record's unresolved issues, translating the property names
            // KeyChangeHistoryId and IsResolved into their stored field names.
            ORM<EncryptionKeyChangeIssue> issueOrm = new ORM<EncryptionKeyChangeIssue>();
            EncryptionKeyChangeIssue[] openIssues = issueOrm.Fetch(
                new WhereCondition[]
                {
                    new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("KeyChangeHistoryId"), QueryMatchType.Equals, this.HistoryRecordId),
                    new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("IsResolved"), QueryMatchType.Equals, false)
                },
                false,
                false
            );
            // Example: a Failed record with no open issues becomes Resolved, and a Resolved record
            // with two open issues goes back to Failed. Started and Completed records keep their
            // status either way.
            if (openIssues == null || openIssues.Length == 0)
            {
                if(STATE_FAILED.Equals(this.Status))
                {
                    this.Status = STATE_FAIL_RESOLVED;
                }
            }
            else if (STATE_FAIL_RESOLVED.Equals(this.Status))
            {
                this.Status = STATE_FAILED;
            }

            // The record is stored even when its status did not change, and the completion popup
            // is sent after the store.
            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
            orm.Store(this);
            NotificationService.Instance.SendNotificationToAccount(
                UserContextHolder.GetCurrent(),
                UserContextHolder.GetCurrent().GetAccount().AccountID,
                UserIdentifierType.AccountID,
                NotificationCommunicationType.PopUp,
                new NotificationMessage("Validation Complete", "Encryption key history record status is changed to [" + this.Status + "] from [" + existingStatus + "].")
            );
        }

        public string GetEntityDescription() {
            return null;
        }

        public string GetEntityShortName() {
            return "Encryption Key History";
        }
    }
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class EncryptionKeyChangeIssue : BaseORMEntity, IPlatformEntity {
        /// <summary>
        /// As in the audit entity, the primary key is a private field that this class never sets.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id = null;
        [ORMField]
        public byte[] OldEncryptedData { get; set; }
        [ORMField]
        public string KeyChangeHistoryId { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string SourceTable { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string SourceTablePKValue { get; set; }
        [ORMField]
        public bool IsResolved { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string ResolvedBy { get; set; }
        [ORMField]
        public DateTime? ResolvedOn { get; set; }
        [ORMField(typeof(KeyFieldConverter))]
        public string ResolveNotes { get; set; }

        public EncryptionKeyChangeIssue() {
        }

        /// <summary>
        /// Links a new issue to a history record through ekId and names the affected source row.
        /// IsResolved starts false.
        /// </summary>
        public EncryptionKeyChangeIssue(string ekId, string ekSourceTable, string ekSourceTablePKValue) {
            this.KeyChangeHistoryId = ekId;
            this.SourceTable = ekSourceTable;
            this.SourceTablePKValue = ekSourceTablePKValue;
        }

        /// <summary>
        /// Once IsResolved is true the prompt is no longer offered, so this action cannot overwrite
        /// an existing resolution.
        /// </summary>
        public ServiceLayer.Actions.BaseActionType[] GetEntityActions(AbstractUserContext userContext, ServiceLayer.Actions.EntityActionType[] types) {
            if (!IsResolved) {
                return new ServiceLayer.Actions.BaseActionType[] {
                    new ServiceLayer.Actions.Common.GetStringAction("Resolve Issue", "Provide notes and mark issue resolved", SaveResolution, "Resolution Notes", "Notes", null, GetTextType.ShortText) };
            } else {
                return new ServiceLayer.Actions.BaseActionType[] { };
            }
        }

        /// <summary>
        /// The user's text answer becomes ResolveNotes. ResolvedBy is null when there is no current
        /// user context, because the ?. stops the whole chain. The issue is stored right away.
        /// </summary>
        private void SaveResolution(AbstractUserContext userContext, String entityID, String answer) {
            this.IsResolved = true;
            this.ResolvedBy = UserContextHolder.GetCurrent()?.GetAccount().EmailAddress;
            this.ResolvedOn = DateUtilities.FastNow();
            this.ResolveNotes = answer;
            ORM<EncryptionKeyChangeIssue> orm = new ORM<EncryptionKeyChangeIssue>();
            orm.Store(this);
        }

        public string GetEntityDescription() {
            return null;
        }

        public string GetEntityShortName() {
            return "Encryption Issue";
        }

        /// <summary>
        /// Sets only the encrypted bytes and the type name as SourceTable. KeyChangeHistoryId and
        /// SourceTablePKValue stay null, and IsResolved stays false.
        /// </summary>
        public static void RecordIssue(string typeFullName, byte[] encryptedValue) {
            EncryptionKeyChangeIssue issue = new EncryptionKeyChangeIssue();
            issue.OldEncryptedData = encryptedValue;
            issue.SourceTable = typeFullName;
            ORM<EncryptionKeyChangeIssue> orm = new ORM<EncryptionKeyChangeIssue>();
            orm.Store(issue);
        }
    }
}
