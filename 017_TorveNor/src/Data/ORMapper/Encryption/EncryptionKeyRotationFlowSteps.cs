/*
 * Runs encryption key rotation for ORM data: checking candidate keys, validating stored
 * ciphertext, re-encrypting every entity of each type with encrypted fields, and swapping the
 * active key in place and across the cluster. StartFieldRotation records an
 * EncryptionKeyChangeHistory row and queues a background job. The job validates every encrypted
 * column against the current "ORM" key and, unless it is a test run or validation failed,
 * continues into ExecuteEncryptionUpdatesInThreadJob. That method creates the new key, rewrites
 * all entities in pages and finalizes the key names. A one-time prefix upgrade
 * (RunOneTimeUpdateOfAllDatabaseData) must have stored the "PREFIX EXISTS RECORD" marker before
 * any rotation may start. Progress and failures are shared through the static
 * ACTIVE_ROTATION_ACTION guard, history and audit rows, and EncryptionKeyChangeIssue rows read
 * back by the status and issue queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.Utilities;
using TorveNor.Utilities.Data;

using TorveNor.ServiceLayer.Services.Portal;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper.Encryption
{
    /// <summary>
    /// Flow steps for starting, monitoring and finishing key rotation; the static
    /// ACTIVE_ROTATION_ACTION guard is per process, so it only blocks a second start made on the
    /// same server.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Integration/Internal Services/Encryption Keys")]
    public class EncryptionKeyRotationFlowSteps
    {
        /// <summary>
        /// Fixed plaintext for the key round-trip checks; it is converted with Encoding.Unicode
        /// (UTF-16) on both the encrypt and decrypt side so non-ASCII characters compare equal.
        /// </summary>
        const string TESTSTRING = "DecisionsEncryptionKeyTestString1234{}[]!!@(ą)ë";
        
        public const string STATUS_IDLE = "Idle";
        /// <summary>
        /// Written to the history Status while validation runs;
        /// IsFieldRotationCurrentlyRunningForSession compares against this exact text, so changing
        /// it changes what counts as running.
        /// </summary>
        private const string STATUS_RUNNING = "CURRENTLY RUNNING";

        // The specific status of the active key rotation process on the "thread job server"
        // This isn't to be used for status checks from the UI though.
        static EncryptionKeyChangeHistory ACTIVE_ROTATION_ACTION = null;

        /// <summary>
        /// Given bytes of a key, use encryption helper to encrypt and check a test string if can be it has the same result as caught test string
        /// </summary>
        public bool IsExternalKeyFileValid(byte[] KeyFileToTest)
        {
            // A null or zero-length key is rejected before any cryptography is attempted.
            if (KeyFileToTest == null || KeyFileToTest.Length == 0)
                return false;

            EncryptionHelper encHelper = new EncryptionHelper(EncryptionScheme.Deterministic);
            encHelper.Encoding = Encoding.Unicode;

            // Round trip: encrypt the test string with the supplied key, then decrypt with the
            // same key; the method returns true only when the decrypted text equals TESTSTRING.
            byte[] encdResult = encHelper.EncryptByteArray(KeyFileToTest, Encoding.Unicode.GetBytes(TESTSTRING), SymetricalCryptographyTypes.Aes);

           
            string encdResultString = encHelper.DecryptString(KeyFileToTest, encdResult, SymetricalCryptographyTypes.Aes);

            return encdResultString.Equals(TESTSTRING);
        }

        public bool IsNewORMKeyValid()
        {
            // Same round-trip check as IsExternalKeyFileValid, but on the key stored under
            // "ORM-NEW", the name FinalizeRotateORMKey and RecordFailedORMKey pass to
            // ReplaceKeyByName.
            byte[] NewKey = EncryptionKeys.Instance.GetKeyRespectingSettings("ORM-NEW");
            if (NewKey == null || NewKey.Length == 0)
                return false;

            EncryptionHelper encHelper = new EncryptionHelper(EncryptionScheme.Deterministic);
            encHelper.Encoding = Encoding.Unicode;

            byte[] encdResult = encHelper.EncryptByteArray(NewKey, Encoding.Unicode.GetBytes(TESTSTRING), SymetricalCryptographyTypes.Aes);

            string encdResultString = encHelper.DecryptString(NewKey, encdResult, SymetricalCryptographyTypes.Aes);

            return encdResultString.Equals(TESTSTRING);
        }

        

        /// <summary>
        /// Returns up to 1000 unresolved issue rows; only when there are none does it build issues
        /// from failed or status-less history records instead.
        /// </summary>
        public EncryptionKeyChangeIssue[] GetActiveEncryptionIssues()
        {
            ORM<EncryptionKeyChangeIssue> orm = new ORM<EncryptionKeyChangeIssue>();
            List<EncryptionKeyChangeIssue> issuesReturn = new List<EncryptionKeyChangeIssue>();
            issuesReturn.AddRange(orm.Fetch(new WhereCondition[] {
                    new FieldWhereCondition(
                        ORMFieldAttribute.GetFieldNameFromPropertyName("IsResolved"), QueryMatchType.Equals, false )
                    }, 1000));
            

            // if no issues from 'issue' objects, look for statuses on the history objects
            if (issuesReturn.Count == 0)
            {
                // Each synthesized issue carries the history record id, the rotation start time
                // and who started it, so failed runs still show up even if no issue row was
                // written.
                EncryptionKeyChangeHistory[] errorAndUnresolvedHistory = GetUnresolvedErrorHistoryRecordsFromDB(new ORM<EncryptionKeyChangeHistory>());
                foreach(EncryptionKeyChangeHistory eachHistoryWithError in errorAndUnresolvedHistory)
                {
                    issuesReturn.Add(new EncryptionKeyChangeIssue(
                        eachHistoryWithError.HistoryRecordId,
                        String.Format("Failed Rotation on {0}", eachHistoryWithError.RotationStart),
                        "Run was started by: " + eachHistoryWithError.PerformedBy
                        ));
                }
            }

            return issuesReturn.ToArray();
        }

        
        /// <summary>
        /// The prefix upgrade may only be queued here, so the returned id is the marker record's
        /// id, not a new session id.
        /// </summary>
        public string RunOneTimeUpdateOfAllDatabaseData()
        {
            InitializeValidationPrefixOnAllEncryptedData();
            return "PREFIX EXISTS RECORD";
        }

        /// <summary>
        /// Static check used without an instance: first a count of unresolved issue rows, then the
        /// same history fallback GetActiveEncryptionIssues uses.
        /// </summary>
        public static bool DoAnyEncryptionIssuesExist()
        {
            // quick sql check to see if exists
            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
            SqlQueryWithParams countQuery = new SqlQueryWithParams(
                "select count(1) from " + ORMEntityAttribute.GetTableNameFromTypeName("EncryptionKeyChangeIssue") +
                " where " + ORMFieldAttribute.GetFieldNameFromPropertyName("IsResolved") + " = @resolved", new CommandParam[] {
                    new CommandParam("@resolved", false)
                });
            
            DataSet countResult = orm.RunQuery(countQuery);
            // Null-conditional access yields null when the query returns no DataSet, in which case
            // the count is treated as zero.
            object oIssueCount = countResult?.Tables[0]?.Rows[0][0];
            bool returnValue = (oIssueCount != null && (long)oIssueCount > 0);
            // Only reached when the count is zero, so the history query runs only in the no-issue
            // case.
            if (!returnValue)  // also check if a history record has failed and is not resolved
            {
                EncryptionKeyChangeHistory[] matchingHistoryRecords = GetUnresolvedErrorHistoryRecordsFromDB(orm);
                returnValue = matchingHistoryRecords != null && matchingHistoryRecords.Length != 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Matches history rows whose Status is "Failed" or null, whatever their run type,
        /// including test runs and the prefix marker.
        /// </summary>
        private static EncryptionKeyChangeHistory[] GetUnresolvedErrorHistoryRecordsFromDB(ORM<EncryptionKeyChangeHistory> orm)
        {
            return orm.Fetch(new WhereCondition[] { new OrWhereSet(
                        new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("Status"), QueryMatchType.Equals, "Failed"),
                        new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("Status"), QueryMatchType.IsNull)
                    ), }, includeDeleted: false, runChecksum: false);
        }

        /// <summary>
        /// Order matters: ReplaceKeyByName is called for "ORM" with the per-session name and with
        /// "ORM-OLD" before the key under the session id is read; an empty result throws before
        /// "ORM" is touched.
        /// </summary>
        public void CreateNewEncryptionKeyForInstance(string historyRecordId)
        {
            // step 1 all this could be executed on each thread, but execute once per cluster is better
            // creates a new key from random, in memory.
            EncryptionKeys.Instance.ReplaceKeyByName("ORM", "ORM-" + historyRecordId);
            EncryptionKeys.Instance.ReplaceKeyByName("ORM", "ORM-OLD");

            byte[] NewKey = EncryptionKeys.Instance.GetKeyRespectingSettings(historyRecordId);
            if (NewKey == null || NewKey.Length == 0 )
                throw new Exception("Error creating new ORM key.  Please check settings and logs for more help.");
            // Only after the new key is confirmed non-empty is it placed under "ORM", and the same
            // bytes are then sent to peers under that name.
            EncryptionKeys.Instance.ReplaceKeyByName(historyRecordId, "ORM");

            NotifyClusterPeersOfNewKey("ORM", NewKey);
        }

        /// <summary>
        /// Peers are notified only when this instance has settings and is in Started status;
        /// otherwise the key change stays local.
        /// </summary>
        private void NotifyClusterPeersOfNewKey(string keyName, byte[] newKey)
        {
            if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == ServiceLayer.InstanceStatus.Started)
            {
                // notifies peers
                ServiceLayer.Services.PeerCache.NotifyClusterHelper.AddServerEventToList(new ServiceLayer.Services.PeerCache.NewEncryptionKeyEvent()
                {
                    KeyName = keyName,
                    NewKey = newKey
                }, false);
            }
        }

        /// <summary>
        /// Counterpart of NotifyClusterPeersOfNewKey that tells peers to commit, with the same
        /// Started-status condition.
        /// </summary>
        private void NotifyClusterPeersToCommitNewKey()
        {
            if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == ServiceLayer.InstanceStatus.Started)
            {
                // notifies peers
                ServiceLayer.Services.PeerCache.NotifyClusterHelper.AddServerEventToList(new ServiceLayer.Services.PeerCache.CommitNewEncryptionKeyEvent(), false);
            }
        }

        public static bool EncryptedDataPrefixExists()
        {
            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();

            // The prefix upgrade is considered done as soon as the marker row exists, which is
            // when InitializeValidationPrefixOnAllEncryptedData stores it, before its background
            // job finishes.
            bool exists = orm.Exists("PREFIX EXISTS RECORD", false, false);
                
            return exists;
        }
        
        /// <summary>
        /// Gathers per-type audit messages and issues for one session id, then reads the history
        /// row to decide IsRunning.
        /// </summary>
        public EncryptionKeyRotationStatusResult GetEncryptionRotationStatusForSession(string RotationSessionId)
        {
            EncryptionKeyRotationStatusResult result = new EncryptionKeyRotationStatusResult();

            ORM<EncryptionKeyChangeAuditHistory> orm = new ORM<EncryptionKeyChangeAuditHistory>();
            EncryptionKeyChangeAuditHistory[] records = orm.Fetch(new WhereCondition[] {
                new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("HistoryRecordId"), QueryMatchType.Equals, RotationSessionId)
            }, includeDeleted: false, runChecksum: false);
            result.Messages = records;

            ORM<EncryptionKeyChangeIssue> issueOrM = new ORM<EncryptionKeyChangeIssue>();
            EncryptionKeyChangeIssue[] issues = issueOrM.Fetch(new WhereCondition[] {
                new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("KeyChangeHistoryId"), QueryMatchType.Equals, RotationSessionId)
            }, includeDeleted: false, runChecksum: false);
            result.Issues = issues;

            // IsRunning is read from the database row rather than the static field, so it reflects
            // the job's stored status.
            result.IsRunning = IsFieldRotationCurrentlyRunningForSession(RotationSessionId);

            return result;
        }

        public bool IsFieldRotationCurrentlyRunningForSession(string RotationStatusId)
        {
            // This is the best way to know what's going on on the underlying thread
            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
            EncryptionKeyChangeHistory data = orm.Fetch(RotationStatusId, false, false);
            
            // Only STATUS_RUNNING counts; "Started", "Completed" or "Failed" all return false, as
            // does a missing record.
            return data != null && data.Status == STATUS_RUNNING;
        }
        /// <summary>
        /// Entry point for both real rotation and test validation; returns the new session id, the
        /// id of a run already active in this process, or null when this server is not a job
        /// server.
        /// </summary>
        public string StartFieldRotation(bool IsTestRun)
        {
            // Non-job servers only get a popup for the current account and a warning; no history
            // record is created.
            if (!PlatformServer.GetMe(true).IsJobServer)
            {
#pragma warning disable
                AbstractUserContext userContext = UserContextHolder.GetCurrent();
                if(userContext != null)
                {
                    Account eachAccount = userContext.GetAccount();

                    if (eachAccount != null)
                    {
                        ServiceLayer.Services.Notifications.NotificationService.Instance.SendPopupNotificationToAccount(
                        new SystemUserContext(), eachAccount.AccountID, ServiceLayer.Utilities.UserIdentifierType.AccountID,
                        new NotificationMessage("Encryption Data Changes must be run on Job Server", "The server you are using is not a valid job server.  Encryption data changes happen as " +
                                    "background processes and must be run on a job server.")
                        );
                    }
                }
#pragma warning restore
                
                LogConstants.SYSTEM.Warn("Encryption Key rotation cannot be run on a server that is NOT a JobServer.  If this server is in a cluster, you can simply check the job server in this cluster.  To correct please " +
                    "go to /System/Administration/Servers and select job server capabilities correctly.");
                return null;
            }
            

            // A second start while a run is active returns the running session's id instead of
            // queuing another job.
            if (ACTIVE_ROTATION_ACTION != null)
            {
                LogConstants.SYSTEM.Warn("Key rotation was started, but there appears to already be a key rotation process in progress.  ID of the current process is [{0}]", ACTIVE_ROTATION_ACTION.HistoryRecordId);
                return ACTIVE_ROTATION_ACTION.HistoryRecordId;
            }

            bool encryptedPrefixExists = EncryptedDataPrefixExists();
            string encryptionChangeSessionID = null;

            // create history records
            if (!encryptedPrefixExists)
            {
                // Rotation refuses to start until the prefix marker exists, because validation
                // relies on that upgrade having been applied.
                throw new EncryptionKeyRotationProcessException("Prefix for encrypted data validation has not been set and needs to be applied before any safe encryption data rotation can happen.");
            }
            else
            {
                encryptionChangeSessionID = Guid.NewGuid().ToString();
                // Format arguments are in reverse order: {1} is the session id and {0} the prefix
                // flag.
                LogConstants.SYSTEM.Info("Starting encryption key rotation, session [{1}].  Can validate data using prefix: {0}", encryptedPrefixExists, encryptionChangeSessionID);
                    
                EncryptionKeyChangeHistory newHistoryRecord = new EncryptionKeyChangeHistory();
                newHistoryRecord.RotationActionType = IsTestRun ? "Test Encrypted Data" : "Key Rotation";
                newHistoryRecord.RotationStart = DateUtilities.FastNow();
                newHistoryRecord.HistoryRecordId = encryptionChangeSessionID;
                newHistoryRecord.Status = "Started";
                newHistoryRecord.IsTestRun = IsTestRun;
                // performedBy is captured outside the job so the completion popup can be sent
                // later; a failure reading the user context only leaves PerformedBy unset.
                string performedBy = null;
                try
                {
                    performedBy = UserContextHolder.GetCurrent()?.GetAccount()?.EmailAddress;
                    newHistoryRecord.PerformedBy = performedBy;
                }
                catch
                {
                    LogConstants.SYSTEM.Warn("Could not set 'PerformedBy' on the encryption key change history because of a problem with the user context");
                }
                


                // The history row is stored and the static guard set before the job is queued, so
                // a repeated call immediately sees the active run.
                new ORM<EncryptionKeyChangeHistory>().Store(newHistoryRecord);
                ACTIVE_ROTATION_ACTION = newHistoryRecord;

                // Queued on the priority queue for immediate execution; the job runs validation
                // and, for real runs, the rewrite, then notifies the starter by email address.
                ThreadJobService.AddToPriorityQueue(DateTime.Now, new DefaultThreadJob( () => { 

                    RunFullValidationAndDataRotationInThreadJob(newHistoryRecord);

                    // send notification when done to PerformedBy
                    if (!string.IsNullOrEmpty(performedBy))
                    {
                        ServiceLayer.Services.Notifications.NotificationService.Instance.
                            SendPopupNotificationToAccount(new SystemUserContext(), performedBy,
                                UserIdentifierType.EmailAddress, new NotificationMessage("Encryption Data Changes Complete", "Process complete, please check dashboards for detailed status and issues."));
                    }

                }));
                
            }

            return encryptionChangeSessionID;
        }

        /// <summary>
        /// Validates every encrypted column first; only a non-test run with no failures goes on to
        /// re-encrypt, and a test run ends as "Completed" once validation is done.
        /// </summary>
        private void RunFullValidationAndDataRotationInThreadJob(EncryptionKeyChangeHistory newHistoryRecord)
        {
            // Re-set here because the job runs separately from StartFieldRotation; finally clears
            // it whatever happens.
            ACTIVE_ROTATION_ACTION = newHistoryRecord;

            Type[] ormTypesWithEncryptedData = GetTypesWithEncryptedFields();

            // The type count is stored on the history record so progress can be compared against
            // it.
            newHistoryRecord.CountOfToBeProcessedTypes = ormTypesWithEncryptedData.Length;

            // validate first
            try
            {
                newHistoryRecord.Status = STATUS_RUNNING;
                new ORM<EncryptionKeyChangeHistory>().Store(newHistoryRecord);
                foreach (Type eachType in ormTypesWithEncryptedData)
                {
                    LogConstants.SYSTEM.Info("Running field encryption for: {0}", eachType.FullName);

                    DataMemberAccessor[] dmas = CheckAllORMTypesUtilities.GetEncryptedFieldsForType(eachType);

                    // validate all data for each key
                    ValidateEncryptedDataInTable(newHistoryRecord, eachType, dmas);
                }

                // ValidateEncryptedDataInTable sets Status to "Failed" on the first bad value, so
                // one invalid row in any table stops the rewrite for the whole run.
                if (!newHistoryRecord.IsTestRun && newHistoryRecord.Status != "Failed")
                {
                    // if validated all the fields, then execute
                    ExecuteEncryptionUpdatesInThreadJob(newHistoryRecord);
                }
                else if (newHistoryRecord.IsTestRun)
                {
                    // A test run is marked Completed here even when validation raised issues;
                    // those remain visible through IssueCount and the issue rows.
                    newHistoryRecord.Status = "Completed";
                }
            } 
            catch(Exception ex)
            {
                LogConstants.SYSTEM.Warn("An error occured during data validation on an encrypted data test.  Enable debug logging for detail.");
                LogConstants.SYSTEM.Debug(ex); // keep it a warn and not error to not show errors
                
                newHistoryRecord.Status = "Failed";
            }
            finally
            {
                // The final Store persists whichever status was reached: Completed, Failed, or the
                // value set by the update step.
                ACTIVE_ROTATION_ACTION = null; // release the active file rotation process
                new ORM<EncryptionKeyChangeHistory>().Store(newHistoryRecord);
            }
        }

        /// <summary>
        /// Reads each encrypted column directly with SQL and checks every stored value against the
        /// current "ORM" key without decrypting entities.
        /// </summary>
        private void ValidateEncryptedDataInTable(EncryptionKeyChangeHistory history, Type eachType, DataMemberAccessor[] dmas)
        {
            ORMEntityAttribute entityAttribute = new ORMEntityAttribute(); // can be static, non persistable class

            // table and field name
            string tableName = entityAttribute.GetTableName(eachType);

            // PK name
            string pkName = ORMFieldAttribute.GetFieldNameFromPropertyName(ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(eachType).Name);

            // encryption helper strings are converted to bytes before storage

            DynamicORM dORM = new DynamicORM();

            EncryptionHelper encHelper = new EncryptionHelper(EncryptionScheme.Deterministic);
            // The current "ORM" key, requested as a 256-bit AES key, is the one existing data must
            // decrypt under before a new key is introduced.
            byte[] decryptKey = EncryptionKeys.Instance.GetKey("ORM", SymetricalCryptographyTypes.Aes, 256);

            foreach (DataMemberAccessor eachField in dmas)
            {
                // Errors are caught per field, so one unreadable column records an issue and
                // validation moves on to the next field.
                try
                {
                    string fieldName = ORMFieldAttribute.GetFieldNameFromPropertyName(eachField.Name);

                    // fetch all PK and data members

                    DataSet results = dORM.RunQuery("select " + pkName + ", " + fieldName + " from " + tableName);
                    
                    // Column 0 is the primary key and column 1 the encrypted value, matching the
                    // select list order.
                    foreach (DataRow row in results.Tables[0].Rows)
                    {

                        byte[] encbBytes = row[1] as byte[];
                        // A null or non-byte value from "as byte[]" is passed straight to the
                        // validity check.
                        bool validationResult = encHelper.IsEncryptedByteArrayValidForKey(decryptKey, encbBytes, SymetricalCryptographyTypes.Aes);


                        if (!validationResult)
                        {
                            // store to issue
                            dORM.Store(new EncryptionKeyChangeIssue(history.HistoryRecordId, tableName, row[0] as string)
                            {
                                OldEncryptedData = encbBytes
                            });

                            // Each invalid row adds one issue row and one to IssueCount; for
                            // example three bad rows in one column give IssueCount 3 and Status
                            // "Failed".
                            history.IssueCount = history.IssueCount + 1;
                            history.Status = "Failed";
                        }
                    }
                }
                catch (Exception ex)
                {
                    // When the query or a check throws, a single column-level issue is stored
                    // instead of per-row issues.
                    LogConstants.SYSTEM.Error(ex, "Encryption Key Rotation failed validating data on table " + tableName + ", field " + eachField.Name);
                    dORM.Store(new EncryptionKeyChangeIssue(history.HistoryRecordId, tableName, eachField.Name + " Column has data that cannot be decrypted"));

                    history.IssueCount = history.IssueCount + 1;
                    history.Status = "Failed";
                }
            }
        }

        
        /// <summary>
        /// Returns the most relevant open non-test rotation: any with Status "Failed" first,
        /// otherwise the first open record, or null when none match.
        /// </summary>
        public static EncryptionKeyChangeHistory GetKeyRotationStatus(string RotationStatusId = null)
        {
            List<WhereCondition> wheres = new List<WhereCondition>();
            if (!string.IsNullOrEmpty(RotationStatusId))
            {
                wheres.Add(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("HistoryRecordId"), QueryMatchType.Equals, RotationStatusId)); 
            }
            // Completed and Resolved runs are excluded, as are test runs.
            wheres.Add(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("Status"), QueryMatchType.DoesNotEqual, "Completed"));
            wheres.Add(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("Status"), QueryMatchType.DoesNotEqual, "Resolved"));
                wheres.Add(new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("IsTestRun"), QueryMatchType.Equals, false));

            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
            
            EncryptionKeyChangeHistory[] historyData = orm.Fetch(wheres.ToArray(), includeDeleted: false, runChecksum: false);
            EncryptionKeyChangeHistory foundFailed = null;
            if (historyData != null && historyData.Length > 0)
            {
                // A failed record gets a message telling the caller it must be fixed before
                // continuing.
                foundFailed = historyData.FirstOrDefault(x => x.Status.Equals("Failed")); // check the not resolved, but failed ones first
                if (foundFailed != null)
                {
                    foundFailed.Message = "Last Rotation Failed.  Must be fixed before continuing.";
                }
                else
                {
                    // no failed, take the first one
                    foundFailed = historyData[0];
                }
            }

            return foundFailed;
        }

        /// <summary>
        /// Clears the static guard unconditionally, and only finalizes key names when the stored
        /// record is Completed.
        /// </summary>
        public void CompleteKeyRotation(string KeyRotationProcessId)
        {
            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
            EncryptionKeyChangeHistory historyRecord = orm.Fetch(KeyRotationProcessId, false, false);
            ACTIVE_ROTATION_ACTION = null;

            if (historyRecord.Status.Equals("Completed"))
            {
                LogConstants.SYSTEM.Warn("Data rotation complete, finalizing keys across cluster.");
                FinalizeRotateORMKey();
            }
        }

        /// <summary>
        /// Clears the per-process guard so a new rotation can start, for example after a run was
        /// interrupted without reaching its finally block.
        /// </summary>
        public void ResetActiveRotationStatus()
        {
            ACTIVE_ROTATION_ACTION = null;
        }
        

        /// <summary>
        /// Stores the marker record and queues a rewrite of all encrypted entities under the
        /// current key; ExecuteEncryptionUpdatesInThreadJob recognises the marker id and skips key
        /// creation.
        /// </summary>
        void InitializeValidationPrefixOnAllEncryptedData()
        {
            // A second request after the marker exists only logs a warning.
            if (EncryptedDataPrefixExists())
            {
                LogConstants.SYSTEM.Warn("Encyrpted data upgrade is being requested but has already occured. Process will not run.");
                return;
            }

            ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
            EncryptionKeyChangeHistory prefixHistoryRecord = new EncryptionKeyChangeHistory();
            prefixHistoryRecord.HistoryRecordId = "PREFIX EXISTS RECORD";
            prefixHistoryRecord.RotationStart = DateUtilities.FastNow();
            // Unlike StartFieldRotation, the current user context and account are read without
            // null checks or try/catch.
            prefixHistoryRecord.PerformedBy = ServiceLayer.Utilities.UserContextHolder.GetCurrent().GetAccount().EmailAddress;
            prefixHistoryRecord.RotationActionType = "Validation Upgrade";
            prefixHistoryRecord.Status = "Started";

            orm.Store(prefixHistoryRecord);
            
            ThreadJobService.AddToPriorityQueue(DateTime.Now, new DefaultThreadJob(() => {
                ExecuteEncryptionUpdatesInThreadJob(prefixHistoryRecord);
            }));

            
        }
        /// <summary>
        /// Shared by rotation and the prefix upgrade; generates the new key for rotation, rewrites
        /// every type, then stores the final status and either finalizes or records the failure.
        /// </summary>
        private void ExecuteEncryptionUpdatesInThreadJob(EncryptionKeyChangeHistory rotationHistoryRecord)
        {
            try
            {
                // The marker id is the only case that skips key creation, so the prefix upgrade
                // rewrites data with the existing key.
                if (rotationHistoryRecord.HistoryRecordId != "PREFIX EXISTS RECORD")
                {
                    // step 1: needed unless a field is encrypted with new key before validation is done
                    CreateNewEncryptionKeyForInstance(rotationHistoryRecord.HistoryRecordId);
                }

                Type[] ormTypesWithEncryptedData = GetTypesWithEncryptedFields();
                DynamicORM dORM = new DynamicORM();

                // these two could be moved to a thread per node
                foreach (Type eachType in ormTypesWithEncryptedData)
                {
                    LogConstants.SYSTEM.Info("Running field encryption for: {0}", eachType.FullName);

                    ConvertEncyrptedDataInTableByFetchAndSave(dORM, rotationHistoryRecord, eachType);

                }

                // On success the record is stored as Completed before CompleteKeyRotation re-reads
                // it, because that method checks the stored status; this applies to the prefix
                // upgrade too, which also reaches FinalizeRotateORMKey.
                if (rotationHistoryRecord.Status != "Failed")
                {
                    rotationHistoryRecord.Status = "Completed";
                    new ORM<EncryptionKeyChangeHistory>().Store(rotationHistoryRecord);

                    CompleteKeyRotation(rotationHistoryRecord.HistoryRecordId);
                }
            }
            catch (Exception ex)
            {
                // An exception marks the run Failed; it is only logged as a warning and not
                // rethrown.
                LogConstants.SYSTEM.Warn("Error occured during encryption key rotation. {0}", ex);
                rotationHistoryRecord.Status = "Failed";
            }
            finally
            {
                ORM<EncryptionKeyChangeHistory> orm = new ORM<EncryptionKeyChangeHistory>();
                orm.Store(rotationHistoryRecord);

                // On failure ReplaceKeyByName is called with a session-specific "ORM-FAIL-" name
                // and "ORM-NEW".
                if(rotationHistoryRecord.Status == "Failed")
                {
                    RecordFailedORMKey(rotationHistoryRecord.HistoryRecordId);
                }
            }
        }

        /// <summary>
        /// Walks the type's table in primary-key order, 5000 entities per page, marks each entity
        /// dirty and stores the page so every encrypted field is written again.
        /// </summary>
        private void ConvertEncyrptedDataInTableByFetchAndSave(DynamicORM dORM, EncryptionKeyChangeHistory prefixHistoryRecord, System.Type eachType)
        {
            LogConstants.SYSTEM.Debug("Converting encrypted data on type by fetching and saving all entities in " + eachType.Name + ".");


            // Perform actual re-encryption
            string pkName = ORMFieldAttribute.GetFieldNameFromPropertyName(ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(eachType).Name);
            // lastPK remembers the highest key of the previous page so the next fetch starts after
            // it.
            int totalEntityRowCount = 0;
            string lastPK = null;
            WhereCondition[] pkWhere = null;
            IORMEntity[] fetchedEntities = null;


            // create a history record to be kept for "START" of this type
            EncryptionKeyChangeAuditHistory concatHistoryRecord = new EncryptionKeyChangeAuditHistory();
            concatHistoryRecord.HistoryRecordId = prefixHistoryRecord.HistoryRecordId;
            concatHistoryRecord.TypeName = eachType.FullName;
            concatHistoryRecord.RotationStart = DateUtilities.FastNow();
            // The audit row is stored at the start of each type so a type in progress has a record
            // with a start time but no completion time.
            dORM.Store(concatHistoryRecord);
            // loop fetch/save
            do {
                // The first page matches every non-null key; later pages use GreaterThan lastPK,
                // keyset paging that needs no offset.
                if (lastPK == null)
                {
                    pkWhere = new WhereCondition[] { new FieldWhereCondition(pkName, QueryMatchType.IsNotNull, null) };
                }
                else
                {
                    pkWhere = new WhereCondition[] { new FieldWhereCondition(pkName, QueryMatchType.GreaterThan, lastPK) };
                }


                // Sorted ascending by primary key so the last entity of a page really holds the
                // largest key fetched.
                fetchedEntities = dORM.Fetch(eachType, pkWhere, 5000, pkName, ORMResultOrder.Ascending, includeDeleted: false, runChecksum: false);

                // set all dirty then save them all
                if (fetchedEntities != null && fetchedEntities.Length > 0)
                {
                    foreach (IORMEntity eachEntity in fetchedEntities)
                    {
                        // SetDirty makes Store write the entity even though no property changed,
                        // which is what triggers re-encryption.
                        eachEntity.SetDirty();
                        totalEntityRowCount = totalEntityRowCount + 1;
                        lastPK = eachEntity.GetPrimaryKeyValue(false);
                    }

                    LogConstants.SYSTEM.Debug(String.Format("Key Rotation Modified Entity Count = {0}.  Total = {1}", fetchedEntities.Length, totalEntityRowCount));
                    // Each page is stored as one batch after the loop has updated the count and
                    // lastPK.
                    dORM.Store(fetchedEntities);
                }
                else
                {
                    LogConstants.SYSTEM.Debug("No instances of this data type in the database.");
                }
            }
            while ( fetchedEntities != null && fetchedEntities.Length == 5000 ); // If we didn't grab the maximum number of records there cannot be more to process for this type.

            // The loop ends on the first page shorter than 5000; for example 12,000 rows give
            // pages of 5000, 5000 and 2000, while exactly 10,000 need one extra empty fetch.
            concatHistoryRecord.ConvertedDataCount = totalEntityRowCount;
            concatHistoryRecord.RotationComplete = DateUtilities.FastNow();
            dORM.Store(concatHistoryRecord);

            LogConstants.SYSTEM.Debug("Re-encryption for type completed.");
        }

        private void FinalizeRotateORMKey()
        {
            // last step is to rename new encryption key to old so that new data is encrypted with new key
            // new data will be encrypted with new key, and can still be decrypted with the new key during rotation process
            // after rotation is complete, new keys can keep getting encrypted with new key, and no worrying about 'not encrypted at rest' data going into encrypted system
            
            EncryptionKeys.Instance.ReplaceKeyByName("ORM", "ORM-NEW");
            // After the local key name change, peers are told to commit, under the same
            // Started-status condition as the new-key notification.
            NotifyClusterPeersToCommitNewKey();
        }

        /// <summary>
        /// Called only from the finally block of ExecuteEncryptionUpdatesInThreadJob when the run
        /// ends as Failed.
        /// </summary>
        private void RecordFailedORMKey(string rotationHistoryId)
        {
            EncryptionKeys.Instance.ReplaceKeyByName("ORM-FAIL-" + rotationHistoryId, "ORM-NEW");
        }

        /// <summary>
        /// Starts a validation-only run; the returned session id is discarded.
        /// </summary>
        public void TestRunKeyRotation()
        {
            StartFieldRotation(true);
        }

        /// <summary>
        /// Returns full type names for display, or an empty array when the type lookup returns
        /// null.
        /// </summary>
        public string[] GetTypeNamesForAllEncryptedTypes()
        {
            Type[] returnTypesWithEncryptedData = GetTypesWithEncryptedFields();

            if (returnTypesWithEncryptedData != null)
                return returnTypesWithEncryptedData.Select(x => x.FullName).ToArray();
            else
                return new string[] {};
        }


        /// <summary>
        /// Every type whose encrypted fields are found by CheckAllORMTypesUtilities; validation and
        /// rewrite both call this, so the type list is looked up again on each call.
        /// </summary>
        public Type[] GetTypesWithEncryptedFields()
        {
            Type[] returnTypesWithEncryptedData = CheckAllORMTypesUtilities.GetAllTypesWithEncryptedFields();
            LogConstants.SYSTEM.Info("{0} types in system have data with encryption in the database and need to be processed.", returnTypesWithEncryptedData.Length);

            // Per-type names are logged only when debug logging is enabled.
            if(LogConstants.SYSTEM.IsDebugEnabled)
            {
                foreach(Type eachEncryptedType in returnTypesWithEncryptedData)
                {
                    LogConstants.SYSTEM.Debug("Data type with an encrypted field: {0}", eachEncryptedType.FullName);
                }
            }

            return returnTypesWithEncryptedData;
        }
    }


    /// <summary>
    /// Thrown by StartFieldRotation when the prefix marker is missing; it has the usual message,
    /// inner-exception and serialization constructors.
    /// </summary>
    [Serializable]
    internal class EncryptionKeyRotationProcessException : Exception
    {
        public EncryptionKeyRotationProcessException()
        {
        }

        public EncryptionKeyRotationProcessException(string message) : base(message)
        {
        }

        public EncryptionKeyRotationProcessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EncryptionKeyRotationProcessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Serializable status for one rotation session, filled by
    /// GetEncryptionRotationStatusForSession.
    /// </summary>
    [DataContract]
    public class EncryptionKeyRotationStatusResult
    {
        /// <summary>
        /// Set from the stored history status, so it is true only while the record reads
        /// STATUS_RUNNING.
        /// </summary>
        [DataMember]
        public bool IsRunning { get; set; }
        [DataMember]
        public EncryptionKeyChangeAuditHistory[] Messages { get; set; }
        [DataMember]
        public EncryptionKeyChangeIssue[] Issues { get; set; }
        [DataMember]
        public int TotalToProcess { get; set; }
        [DataMember]
        public int ProcessedCount { get; set; }
    }
}
