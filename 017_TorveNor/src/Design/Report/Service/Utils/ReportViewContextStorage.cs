/*
 * Keeps this process's report view contexts in a local dictionary keyed by context id, and mirrors
 * each into a second dictionary of SharedReportViewContext copies from which it can be restored.
 * Every create, update and release is reported to ReportViewContextInfoQueue, and contexts are
 * tagged with the current user's client event session id. When that session is removed, its
 * contexts go on an expiry list, and an ExpiredContextPurgeJob removes them two minutes later
 * unless GetById touches them first. Remove also asks the owning remote report service to release
 * a context this process does not hold.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Messaging;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Holds report contexts for async running reports.
    /// </summary>
    internal static class ReportViewContextStorage
    {
        private static Log log = new Log("ReportViewContextStorage");
        /// <summary>
        /// Local contexts by id. Only these are listed by GetContexts and counted as still stored
        /// by Remove.
        /// </summary>
        private static SyncDictionary<string, ReportViewContext> _reportContexts = new SyncDictionary<string, ReportViewContext>();
        private static SyncDictionary<string, SharedReportViewContext> sharedReportViewContextData = new SyncDictionary<string, SharedReportViewContext>();
        /// <summary>
        /// Ids waiting for the purge job. The same list instance is handed to cleanupJob, so both
        /// see the same entries.
        /// </summary>
        private static SyncList<string> _expiredContexts = new SyncList<string>();
        private static ReportViewContextInfoQueue statistics = ReportViewContextInfoQueue.Instance;
        /// <summary>
        /// A single job instance is reused for every scheduled purge.
        /// </summary>
        private static IThreadJob cleanupJob = new ExpiredContextPurgeJob(_expiredContexts);

        static ReportViewContextStorage()
        {
            // register event bus listeners
            NotificationBusRepository.GetBus("ClientEventsServiceBus").AddListener<ClientSessionMessage>(OnClientSessionRemoved, MessageThreadOption.SenderThread);
            NotificationBusRepository.GetBus("ClientEventsServiceBus").AddListener<ClientSessionVisibleFolderChangedMessage>(OnClientSessionVisibleFolderChanged, MessageThreadOption.SenderThread);
        }

        private static void OnClientSessionRemoved(ClientSessionMessage message)
        {
            CleanupClientContextBySession(message.SessionId);
        }

        private static void OnClientSessionVisibleFolderChanged(ClientSessionVisibleFolderChangedMessage message)
        {
            CleanupClientContextsUsingFoldersVisibility(message.SessionId);
        }

        /// <summary>
        /// Gets the report view context that matches a specified GUID,
        /// or null if none exists.
        /// </summary>
        internal static ReportViewContext GetById(string contextId)
        {
            if (!String.IsNullOrWhiteSpace(contextId))
            {
                ReportViewContext context = null;

                // Removing the id from the expiry list first means any read during the two-minute
                // delay keeps the context from being purged.
                _expiredContexts.Remove(contextId); //make sure the context stays valid

                //check this context storage
                if (_reportContexts.TryGetValue(contextId, out context))
                {
                    return context;
                }

                //check against the common storage
                SharedReportViewContext sharedContext;
                //check against the common storage
                if (sharedReportViewContextData.TryGetValue(contextId, out sharedContext))
                {
                    // A context found only in the shared data is rebuilt and stored locally. That
                    // also tags it with the current session and adds a new statistics entry.
                    context = sharedContext.RestoreReportViewContext();

                    //add the context to this storage
                    Store(context, contextId);
                    return context;
                }
            }

            return null;
        }

        /// <summary>
        /// Stores a report view context and assigns it an internal GUID,
        /// and returns that GUID.
        /// </summary>
        internal static string Store(ReportViewContext context)
        {
            string contextIdKey = Guid.NewGuid().ToString();
            return Store(context, contextIdKey);
        }

        internal static string Store(ReportViewContext context, string contextIdKey)
        {
            //add context to this storage
            if (_reportContexts.TryAdd(contextIdKey, context))
            {
                // The id is assigned only when the local add succeeds. If the key is already
                // taken, the existing local context stays, and the passed context keeps its own
                // ContextId, which is what gets returned.
                context.ContextId = contextIdKey;
            }

            //add context to the common storage
            if (!sharedReportViewContextData.ContainsKey(contextIdKey))
            {
                // The shared copy is added only once per key, so a later Store with the same key
                // does not replace it.
                sharedReportViewContextData.TryAdd(contextIdKey, new SharedReportViewContext(context));
            }

            var accountContext = UserContextHolder.GetCurrent();
            //make sure we associate the session id to avoid the automatic removal when session is invalidated
            context.SessionId = accountContext.ClientEventSessionId;

            //notify the statistics queue
            statistics.Update(context, ReportViewContextInfoQueueOperation.Create);

            return context.ContextId;
        }

        /// <summary>
        /// Updates a particular report view context.
        /// </summary>
        /// <param name="context">Report context that needs to be updated.</param>
        internal static string UpdateContext(ReportViewContext context,string contextId)
        {
            // GetById also restores a context from the shared data, so an update can succeed for a
            // context not yet held locally.
            ReportViewContext oldContext = GetById(contextId);
            if (oldContext != null)
            {
                context.ContextId = contextId;
                _reportContexts.TryUpdate(contextId, context, oldContext);
                sharedReportViewContextData.TryUpdate(contextId,new SharedReportViewContext(context),new SharedReportViewContext(oldContext));

                var accountContext = UserContextHolder.GetCurrent();
                //make sure we associate the session id to avoid the automatic removal when session is invalidated
                context.SessionId = accountContext.ClientEventSessionId;

                //notify the statistics queue
                statistics.Update(context, ReportViewContextInfoQueueOperation.Update);
            }

            // If no context exists for the id, nothing is stored and the passed context's own
            // ContextId is returned.
            return context.ContextId;
        }

        /// <summary>
        /// Removes a particular report view context from this data and from all remote data, if specified.
        /// </summary>
        /// <param name="contextId">GUID key of context to be removed.</param>
        /// <returns>Whether that context is still present in the current storage.</returns>
        internal static bool Remove(string contextId, bool removeContextFromAllServers = true)
        {
            if (!String.IsNullOrEmpty(contextId))
            {
                ReportViewContext removedContext = null;

                // Only a locally held context produces a Release in the statistics queue.
                if (_reportContexts.TryGetValue(contextId, out removedContext))
                {
                    _reportContexts.Remove(contextId);
                    //notify the statistics queue
                    statistics.Update(removedContext, ReportViewContextInfoQueueOperation.Release);
                }

                bool stillStored;
                SharedReportViewContext wasRemoved;
                sharedReportViewContextData.TryRemove(contextId, out wasRemoved);
                // Checked after both removals, so true means the id is present in local storage
                // again after this call's removal.
                stillStored = _reportContexts.ContainsKey(contextId);

                //also remove the context on all other servers
                if (removeContextFromAllServers && removedContext == null)
                {
                    // Reached only when this process did not hold the context and the caller asked
                    // for remote removal, which is the default.
                    try
                    {
                        //the context was not owned by this ReportViewContextStorage, so we can safely try to remove the context in all the other report services
                        ReportViewContextCacheOwnerProvider ownerProvider = new ReportViewContextCacheOwnerProvider();
                        ReportViewServiceClient serverReportClient = ownerProvider.GetOwnerClient(contextId) as ReportViewServiceClient;

                        if (serverReportClient != null)
                        {
                            serverReportClient.ReleaseReportContext(UserContextHolder.GetCurrent(), contextId);
                        }
                    }
                    catch (Exception e)
                    {
                        // Remote failures are logged and not rethrown, so Remove still returns the
                        // local result.
                        log.Error(e, "Error while removing ReportViewContext cache from other servers");
                    }
                }
                return stillStored;
            }
            return false;
        }

        /// <summary>
        /// Updates the internal ReportViewContext for the specified ReportViewContext data.
        /// </summary>
        internal static void Update(ReportViewContext context)
        {
            // Only the statistics entry changes; neither dictionary is touched.
            if (context != null)
            {
                statistics.Update(context, ReportViewContextInfoQueueOperation.Update);
            }
        }

        internal static ReportViewContext[] GetContexts()
        {
            // Returns a snapshot of the local contexts; contexts held only in the shared data are
            // not included.
            return _reportContexts?.Values?.ToArray();
        }

        private static void CleanupClientContextBySession(string sessionId)
        {
            ReportViewContext[] contexts = GetContexts();
            if (contexts == null)
            {
                contexts = new ReportViewContext[] { };
            }

            if (_expiredContexts == null)
            {
                _expiredContexts = new SyncList<string>();
            }

            foreach (ReportViewContext context in contexts)
            {
                // A zero result from string.Compare is a case-sensitive, culture-sensitive match
                // of the two session ids.
                if (string.Compare(context.SessionId, sessionId) == 0)
                {
                    _expiredContexts.Add(context.ContextId);
                }
            }

            if (_expiredContexts.Count > 0)
            {
                // The purge runs two minutes later, which leaves time for GetById to keep a
                // context that is still in use.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddMinutes(2), cleanupJob);
            }
        }

        private static void CleanupClientContextsUsingFoldersVisibility(string sessionId)
        {
            // Contexts are visited only when the session still sees at least one folder.
            if (!FolderService.GetUserFolders(sessionId).IsEmpty())
            {
                ReportViewContext[] contexts = GetContexts();

                if (contexts == null)
                {
                    contexts = new ReportViewContext[] { };
                }

                foreach (ReportViewContext context in contexts)
                {
                    context?.RemoveContextFromStorage(sessionId);
                }
            }
        }

        /// <summary>
        /// Purges the ids collected by CleanupClientContextBySession by calling Remove for each.
        /// That call also releases an id remotely when it is not held here.
        /// </summary>
        private class ExpiredContextPurgeJob : IThreadJob
        {
            private string _id;

            private SyncList<string> jobExpiredContexts;

            public ExpiredContextPurgeJob(SyncList<string> jobExpiredContexts)
            {
                _id = Guid.NewGuid().ToString();
                this.jobExpiredContexts = jobExpiredContexts;
            }

            string IThreadJob.Id
            {
                get { return _id; }
            }

            void IThreadJob.Run()
            {
                if (jobExpiredContexts != null)
                {
                    while (jobExpiredContexts.Count > 0)
                    {
                        // Always takes the head of the shared list; an id leaves the list only
                        // after Remove returns without throwing.
                        string id = jobExpiredContexts[0];
                        try
                        {
                            ReportViewContextStorage.Remove(id);
                            jobExpiredContexts.RemoveAt(0);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }
            }
        }
    }
}
