/*
 * Keeps a live count for each folder that has a matching count flow, and pushes changes to
 * client-event sessions. On a folder's first request, GetResultsForFolder adds it to the static
 * maintainedFolders map, runs its flow once and records the caller's session. CalculateFolderCount
 * runs the flow either once for the folder or once per distinct account, stores the result, and
 * sends FolderCountChange events when a non-initial run changes the count. FolderChanged flags
 * registered folders, and UpdateFolderCountJob uses that flag, UpdateWhen and the session map to
 * decide when to recalculate and when to drop entries.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder.FolderCount
{
    public class FolderCountsToMaintain
    {
        private string folderId;
        private DateTime updateWhen;
        private int lastCount = 0;
        private bool _lastImportant;
        private FolderCountExtensionData folderCountData;
        /// <summary>
        /// Keyed by client-event session id, with one entry per session that has requested this
        /// folder.
        /// </summary>
        private ConcurrentDictionary<string, FolderCountUserData> clientEventSessions = new ConcurrentDictionary<string, FolderCountUserData>();

        public ConcurrentDictionary<string, FolderCountUserData> ClientEventSessions
        {
            get
            {
                return this.clientEventSessions;
            }
        }
         
      

        public string FolderId
        {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }

        public DateTime UpdateWhen
        {
            get
            {
                return updateWhen;
            }

            set
            {
                updateWhen = value;
            }
        }

        public int LastCount
        {
            get
            {
                return lastCount;
            }

            set
            {
                lastCount = value;
            }
        }

        public bool LastImportant
        {
            get
            {
                return _lastImportant;
            }

            set
            {
                _lastImportant = value;
            }
        }

        public FolderCountExtensionData FolderCountData
        {
            get
            {
                return folderCountData;
            }

            set
            {
                folderCountData = value;
            }
        }

        /// <summary>
        /// Shared with UpdateFolderCountJob and FolderChanged, keyed by folder id, with one entry
        /// per folder that has a matching count flow.
        /// </summary>
        internal static ConcurrentDictionary<string, FolderCountsToMaintain> maintainedFolders = new ConcurrentDictionary<string, FolderCountsToMaintain>();

        private static ORM<Folder> folderORM = new ORM<Folder>();

        /// <summary>
        /// Returns null for a null folder or when no count flow matches, and in either case nothing
        /// is added to maintainedFolders.
        /// </summary>
        public static FolderCountResults GetResultsForFolder(Folder f)
        {
            if (f == null)
            {
                return null; 
            } 
            FolderCountsToMaintain fc = null;
            if (!maintainedFolders.TryGetValue(f.FolderID, out fc))
            {
                // An exact folder counter wins over a folder-type counter, even when both match.
                FolderCountExtensionData[] all = AllCountFlows;
                // First, look for counter with exact folder only match
                FolderCountExtensionData flow = all.FirstOrDefault(ff => ff.CounterType == FolderCountType.ForFolder && ff.FolderId == f.FolderID);
                if (flow == null)
                {
                    // Next, look for counter with FolderTypeOnly matcher.
                    FolderCountExtensionData originalFlow = all.FirstOrDefault(fb => fb.CounterType == FolderCountType.ForFolderType && f.FolderBehaviorType != null &&
                                                                                f.FolderBehaviorType.Contains(fb.FolderType));
                    flow = originalFlow;
                }

                if (flow == null)
                {
                    return null;
                }
                fc = new FolderCountsToMaintain();
                fc.folderId = f.FolderID;
                fc.FolderCountData = flow;


                // The entry is stored before the first calculation. Because initial is true no
                // events are sent, and in per-user mode no account runs yet because the session
                // map is still empty.
                maintainedFolders[fc.folderId] = fc;


                CalculateFolderCount(fc, true, false);
            }
            // Every request refreshes UpdateWhen, which the job's interval check measures from.
            fc.UpdateWhen = DateUtilities.Now();

            // Return a FolderCount for this user
            string clientEventSessionId = UserContextHolder.GetRootUserContext()?.ClientEventSessionId;
            // Callers without a client-event session get the shared counts and are not registered;
            // fc.LastCount is written only by the shared branch of CalculateFolderCount, not the
            // per-user one.
            if (clientEventSessionId == null)
            {
                return new FolderCountResults  { FolderId = f.FolderID, Count = fc.LastCount, Important = fc.LastImportant};
            }


            FolderCountUserData uData = null;
            // A new session takes its account from the root user context; the account id is null
            // when no account is available.
            if (!fc.ClientEventSessions.TryGetValue(clientEventSessionId, out uData))
            {
                uData = new FolderCountUserData();
                uData.AccountId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID;
                uData.ClientSessionId = clientEventSessionId;
                fc.ClientEventSessions[clientEventSessionId] = uData;

                // This is new user, run it.
                if(fc.folderCountData.MaintainCountForEachUser)
                {
                    // Runs the flow only for this session's account, so other accounts are not
                    // recalculated; initial is true, so no event is sent.
                    CalculateFolderCount(fc, true, false, uData.AccountId);

                }

            }


            if (fc.FolderCountData.MaintainCountForEachUser)
            {
                return new FolderCountResults { FolderId = f.FolderID, Count = uData.LastCount, Important = uData.LastImportant };
            }
            else
            {
                return new FolderCountResults { FolderId = f.FolderID, Count = fc.LastCount, Important = fc.LastImportant };
            }
        }


        /// <summary>
        /// initial suppresses events, and triggeredByFolderChange is passed into the flow as an
        /// input. When onlyForAccountId is non-empty it limits the per-user run to that account;
        /// null or empty means every account.
        /// </summary>
        internal static void CalculateFolderCount(FolderCountsToMaintain fc, bool initial, bool triggeredByFolderChange, string onlyForAccountId = null)
        {
            // Clearing the flag first means a change flagged while the flow is running stays set
            // for the job's next pass.
            fc.HasFolderChange = false;
            // The folder is reloaded rather than taken from the caller; if it no longer exists,
            // the stored counts are left unchanged.
            Folder f = folderORM.Fetch(fc.FolderId);
            if (f == null)
            {
                return;
            }

            if (fc.FolderCountData.MaintainCountForEachUser)
            {
                 // Flow failures are logged as warnings filtered for duplicates and not rethrown,
                 // so counts keep their earlier values.
                 try
                 {
                
                    // Run the count flow for each account
 
                    var accounts = fc.ClientEventSessions?.Values?.Select(sc => sc.AccountId)?.Distinct();
                    if (accounts != null)
                    {
                        // Accounts are distinct, so several sessions sharing one account cause a
                        // single flow run; a null account id is included as its own entry.
                        foreach (string accountId in accounts)
                        {
                            if ((!string.IsNullOrEmpty(onlyForAccountId) && accountId != onlyForAccountId))
                            {
                                continue;
                            }
                           
                            // Flow inputs are Folder, TriggeredByFolderChange, AccountId and
                            // PriorCount, where PriorCount is the folder's shared LastCount rather
                            // than the account's.
                            FlowCompletedInstruction results =  FlowEngine.StartSyncFlow(FlowEngine.LoadFlowByID(fc.FolderCountData.EntityId), new FlowStateData( new DataPair("Folder", f), new DataPair("TriggeredByFolderChange", triggeredByFolderChange),
                                                                                                                           new DataPair("AccountId", accountId),
                                                                                                                          new DataPair("PriorCount", fc.LastCount)));
                            DataPair countData = results.ResultData.FirstOrDefault(d => d.Name == "FolderCount");
                            // A run with no FolderCount output returns from the whole method, so
                            // accounts after this one are not processed in this call.
                            if (countData == null)
                            {
                                return;
                            }
                            // Any output that is not an int becomes -1, which is still stored but
                            // never sends an event.
                            int count = countData.OutputValue is int ? (int)countData.OutputValue : -1;

                            DataPair importantData = results.ResultData.FirstOrDefault(d => d.Name == "Important");
                            // Important is true only when the output is a boolean true; a missing
                            // or non-bool value gives false.
                            bool important = importantData != null && importantData.OutputValue != null && importantData.OutputValue is bool && (bool) importantData.OutputValue;

                            // Send an event if we changed
                            bool sendEvent = !initial && count != -1 &&  (fc.lastCount != count);

                            // Every session of this account receives the same values.
                            foreach (FolderCountUserData sc in fc.ClientEventSessions.Values.Where(s => s.AccountId == accountId))
                            {
                                sc.LastCount = count;
                                sc.LastImportant = important;
                            }
                            if (sendEvent)
                            {
                                // This overload is given the account id but no session id.
                                ClientEventsService.SendEvent(accountId, "FolderCountChange",
                                    new FolderCountResults() { FolderId = f.FolderID, Count = count, Important = important });
                            }
                        }


                    }
                }
                catch (Exception ex)
                {
                    // Calling the count flow failed
                    new Log("FolderCount").WarnFilteredForDuplicates("Error running flow count for folder " + f.EntityName + "  " + ex.Message);

                }



            }
            else
            {
                try
                {
                    // In shared mode the flow runs once, with no AccountId input.
                    FlowCompletedInstruction results = FlowEngine.StartSyncFlow(FlowEngine.LoadFlowByID(fc.FolderCountData.EntityId), new FlowStateData( new DataPair("Folder", f), new DataPair("TriggeredByFolderChange", triggeredByFolderChange),
                                                                                                                                 new DataPair("PriorCount", fc.LastCount)));
                    DataPair countData = results.ResultData.FirstOrDefault(d => d.Name == "FolderCount");
                    if (countData == null)
                    {
                        return;
                    }
                    int count = countData.OutputValue is int ? (int)countData.OutputValue : -1;
                    DataPair importantData = results.ResultData.FirstOrDefault(d => d.Name == "Important");
                    // Send an event if we changed
                    bool sendEvent = !initial && count != -1 && (fc.lastCount != count);
                    // The change test above uses the value before this assignment. For example,
                    // with a prior count of 3, a non-initial result of 5 sends events carrying 5,
                    // while a result of 3 sends none.
                    fc.LastCount = count;
                    fc.LastImportant = importantData != null && importantData.OutputValue != null && importantData.OutputValue is bool && (bool)importantData.OutputValue;
                    if (sendEvent)
                    {
                        // Each registered session gets its own event, addressed by both account id
                        // and session id.
                        foreach (FolderCountUserData sc in fc.ClientEventSessions.Values)
                        {
                            ClientEventsService.SendEvent(sc.AccountId, sc.ClientSessionId, "FolderCountChange",
                                                           new FolderCountResults() { FolderId = f.FolderID, Count = fc.LastCount , Important = fc.LastImportant });
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Calling the count flow failed
                    new Log("FolderCount").WarnFilteredForDuplicates("Error running flow count for folder " + f.EntityName + "  " + ex.Message);

                }
            }
        }



        private static FolderCountExtensionData[] AllCountFlows
        {
            get
            {
                // Reads the entity cache on every call; GetResultsForFolder searches this list
                // only for folders not yet maintained.
                return EntityCache<FolderCountExtensionData>.GetCache().AllEntities;
            }
        }

        public bool HasFolderChange { get; set; }

        /// <summary>
        /// Only folders already in maintainedFolders are flagged and other ids are ignored; the job
        /// acts on the flag only for counters whose ChangeType is OnFolderChange.
        /// </summary>
        public static void FolderChanged(string entityFolderId)
        {
            FolderCountsToMaintain fc = null;
            if (maintainedFolders.TryGetValue(entityFolderId, out fc))
            {
                fc.HasFolderChange = true;
            }
            
        }
    }
}
