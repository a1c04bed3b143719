/*
 * Holds the in-memory editing state of flows and rules, one entry per edit session id in a shared
 * static dictionary. RegisterFlow creates a FlowInfo, which starts a rollback history at "Initial
 * State", and queues a repository revision check. GetFlowInfoFromSession looks in the dictionary
 * first, then rebuilds the session from rollback-stored data, and logs the remote cache owner when
 * both fail. Rolling back or forward replaces the session's flow, then AfterPointRestored drops
 * context providers, clears sample selections that no longer resolve, marks the flow changed and
 * notifies the client. Derived services supply the event hooking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Decisions.DesignerRepository.Client.Service;
using TorveNor;
using TorveNor.CacheOwnerProviders;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;






namespace TorveNor.Design.Flow.Service {

    /// <summary>
    /// Static fields of a generic class exist once per closed type, so each FlowType/StepType pair
    /// has its own flows dictionary and its own log instance.
    /// </summary>
    [ExcludeFromFlowStepFactory]
    [RegisterUser()]
    [RecordReplay]
    [HoldEvents]
    [LogCallStart]
    [LogCallEnd]
    public abstract class BaseEditService<FlowType, StepType> : AuthenticatedService, IDesignerEditService<FlowType> 
        where FlowType : AbstractFlow<StepType>
        where StepType : AbstractFlowStep
    {
        private static Log log = new Log("BaseEditService");

        #region Internal Methods

        /// <summary>
        /// Gives null when no session is found, but GetFlowInfoFromSession still throws a
        /// LoggedException for a null or empty id.
        /// </summary>
        internal static RollbackHandler<FlowType> GetRollbackHandler(string flowSessionId)
        {
            FlowInfo sessionInfo = GetFlowInfoFromSession(flowSessionId, false);

            return sessionInfo?.Handler;
        }

        /// <summary>
        /// Any exception from the lookup or the handler is swallowed, and a missing session makes
        /// this a no-op, so recording an undo point never breaks the edit that calls it.
        /// </summary>
        protected void AddRollbackEvent(string flowSessionId, string name)
        {
            try
            {
                FlowInfo sessionInfo = GetFlowInfoFromSession(flowSessionId, false);

                if (sessionInfo != null)
                {
                    sessionInfo.Handler.AddRollbackPoint(this, sessionInfo.flow, name, false);                    
                }
            }
            catch
            {

            }
        }


        /// <summary>
        /// Searches only the in-memory dictionary and never the stored sessions. When several
        /// entries share the current client event session and flow id, the newest CreationTime
        /// wins: with entries from 10:00 and 10:05, the 10:05 flow is returned. With no match it
        /// returns null.
        /// </summary>
        internal static FlowType GetFlowIAmEditing(string flowId)
        {
            string currentClientEventSessionId = UserContextHolder.GetRootUserContext().ClientEventSessionId;

            var itemsIWant = flows.Values
                .Where(info => info.clientEventSessionId == currentClientEventSessionId && info.flowId == flowId)
                .OrderByDescending(p => p.CreationTime);
            
            var itemIWant = itemsIWant.FirstOrDefault();

            if(itemIWant == null)
            {
                return default(FlowType);
            }

            return itemIWant.flow;            
        }

        /// <summary>
        /// The handler's roll-forward points are turned into strings, and a missing session gives
        /// an empty array.
        /// </summary>
        public string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string flowSessionId)
        {
            var session = GetFlowInfoFromSession(flowSessionId, false);

            if (session != null)
            {
                return session.Handler.RollForwardPoints.ToArray().Select(r => r.ToString()).ToArray();
            }

            return new string[0];
        }

        public string[] GetRollBackPointsForSession(AbstractUserContext userContext, string flowSessionId)
        {
            FlowInfo sessionInfo = GetFlowInfoFromSession(flowSessionId, false);

            if (sessionInfo != null)
            {
                // The order is reversed from the one RollbackPoints enumerates in.
                return sessionInfo.Handler.RollbackPoints.ToArray().Reverse().Select(r => r.ToString()).ToArray();
            }

            return new string[0];
        }

        public void RollBack(AbstractUserContext userContext, string flowSessionId, string rollbackName)
        {
            var sessionInfo = GetFlowInfoFromSession(flowSessionId, false);
            if (sessionInfo != null)
            {
                // When the handler returns null, the session keeps its current flow object, so the
                // lines after this one never see a null flow.
                sessionInfo.flow = sessionInfo.Handler.RollbackToPoint(this, sessionInfo.flow, rollbackName) ?? sessionInfo.flow;
                // The flow that comes back is stamped with this edit session id before listeners
                // are told of it.
                sessionInfo.flow.EditSessionId = flowSessionId;
                AfterPointRestored(sessionInfo);
            }
        }

        public void RollForward(AbstractUserContext userContext, string flowSessionId, string rollbackName)
        {
            var sessionInfo = GetFlowInfoFromSession(flowSessionId, false);
            if (sessionInfo != null)
            {
                sessionInfo.flow = sessionInfo.Handler.RollForwardToPoint(this, sessionInfo.flow, rollbackName) ?? sessionInfo.flow;
                sessionInfo.flow.EditSessionId = flowSessionId;
                AfterPointRestored(sessionInfo);
            }
        }

        /// <summary>
        /// Runs after every rollback or roll-forward. It resets per-session state tied to the
        /// replaced flow object, then sends the client a PointRestoredNotification.
        /// </summary>
        private void AfterPointRestored(FlowInfo session)
        {
            if (session.flow is Flow)
            {
                // unregister old providers.
                foreach (var item in session.Providers.ToArray())
                {
                    ContextProviderRegistration.UnregisterProvider(item.Value.ContextID);
                }
            }
            session.Providers.RemoveAll();
            RefreshSample(session);
            session.flow.SetChanged();

            // The display data stays null when the flow is neither a Flow nor a Rule, and the
            // notification is still sent.
            DesignerPromptDisplayData displayData = null;
            
            var flowDisplayData = session.flow as Flow;
            if (flowDisplayData != null)
            {
                displayData = new DesignerPromptDisplayData(flowDisplayData);
            }
            else
            {
                var ruleDisplayData = session.flow as Rule;
                if (ruleDisplayData != null)
                {
                    displayData = new DesignerPromptDisplayData(ruleDisplayData);
                }
            }

            ClientEventsService.SendEvent(session.flowSessionId, new PointRestoredNotification() { PromptDisplayData = displayData, SessionId = session.flowSessionId });
        }

        /// <summary>
        /// Clears a sample set id whose provider the restored flow no longer exposes, and a sample
        /// id whose sampling data can no longer be found. Because the setters clear the other field
        /// only for non-null values, setting either one to null here leaves the other as it was.
        /// </summary>
        private void RefreshSample(FlowInfo session)
        {
            if (!HasSampleProvider(session))
                session.SampleSetId = null;
            if (!HasSample(session))
                session.SampleId = null;
        }

        private bool HasSampleProvider(FlowInfo session)
        {
            if (String.IsNullOrEmpty(session.SampleSetId))
                return false;

            // A flow that is not an ISampleSetConsumer, or that has null providers, is checked
            // against an empty array, so the result is false and the set id gets cleared.
            return ((session.flow as ISampleSetConsumer)?.SampleSetProviders ?? new ISampleSetDataProvider[0]).Any<ISampleSetDataProvider>(item => item.ID == session.SampleSetId);
        }

        private bool HasSample(FlowInfo session)
        {
            if (String.IsNullOrEmpty(session.SampleId))
                return false;
            
            return SamplingDataHelper.GetSamplingData(session.SampleId, session.flow, false) != null;
        }

        //
        //
        // FLOW INFOS
        //
        //

        internal static string DEBUG_SESSION_SUFFIX = ".debugsession";

        /// <summary>
        /// Keyed by edit session id. RegisterFlow, the stored-session fallback in
        /// GetFlowInfoFromSession and UnregisterFlow change it, and the cache-owner methods below
        /// read it.
        /// </summary>
        protected static SyncDictionary<string, FlowInfo> flows = new SyncDictionary<string, FlowInfo>();

        public class FlowInfo
        {
            public FlowType flow;
            public string flowId;
            public string flowSessionId;
            public string clientEventSessionId;
            public SessionDesignerInfo DesignerInfo { get; set; }
            private string sampleId, sampleSetId;
            public RollbackHandler<FlowType> Handler;

            /// <summary>
            /// Context providers registered for this session. RemoveAll in AfterPointRestored
            /// empties it after each undo or redo.
            /// </summary>
            private TimeBoundCache<string, IContextProvider> providers = new TimeBoundCache<string, IContextProvider>(TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(10));

            public FlowInfo()
            {
            }

            /// <summary>
            /// Captures the root user context's client event session id, which GetFlowIAmEditing
            /// matches on, and seeds the rollback history with the given flow as "Initial State".
            /// It also builds the designer info from the last stored registration of flowId.
            /// </summary>
            public FlowInfo(FlowType flow, string flowId, string flowSessionId)
            {
                this.flow = flow;
                this.flowId = flowId;
                this.flowSessionId = flowSessionId;
                clientEventSessionId = UserContextHolder.GetRootUserContext().ClientEventSessionId;
                Handler = new RollbackHandler<FlowType>(flowId);
                Handler.LastEditObject = null;
                Handler.AddRollbackPoint(null, flow, "Initial State", false);
                ElementRegistration lastRev = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);
                DesignerInfo = new SessionDesignerInfo(lastRev);
                CreationTime = DateTime.UtcNow;
            }

            /// <summary>
            /// SampleId and SampleSetId exclude each other. For example, with SampleSetId "A",
            /// setting SampleId to "s1" sets SampleSetId to null. Assigning null to either one
            /// leaves the other alone.
            /// </summary>
            public string SampleId
            {
                get { return sampleId; }
                set
                {
                    sampleId = value;
                    if (sampleId != null)
                        sampleSetId = null;
                }
            }

            public string SampleSetId
            {
                get { return sampleSetId; }
                set
                {
                    sampleSetId = value;
                    if (sampleSetId != null)
                        sampleId = null;
                }
            }

            /// <summary>
            /// Set in the constructor with UTC time and used to choose the newest match in
            /// GetFlowIAmEditing.
            /// </summary>
            public DateTime CreationTime { get; set; }

            public TimeBoundCache<string, IContextProvider> Providers 
            { 
                get { return providers; }
            }

        }

        /// <summary>
        /// Throws on an empty session id, a null flow or an id that is already registered, so one
        /// session id never maps to two flows.
        /// </summary>
        protected static void RegisterFlow(AbstractUserContext userContext, string sessionId, FlowType flow)
        {
            if (string.IsNullOrEmpty(sessionId))
                throw new ArgumentNullException("sessionId");
            if (flow == null)
                throw new ArgumentNullException("flow");
            if (flows.ContainsKey(sessionId))
                throw new ArgumentException("Session ID already registered.", "sessionId");

            flows.Add(sessionId, new FlowInfo(flow, flow.Id, sessionId));
            StartRepositorySyncJob(userContext, flow);
        }
        
        /// <summary>
        /// Queues a "Repository" thread job one second ahead that asks the designer repository
        /// client to report a newer revision of this flow id.
        /// </summary>
        private static void StartRepositorySyncJob(AbstractUserContext userContext, FlowType flow)
        {
            DefaultThreadJob syncJob = new DefaultThreadJob("Resource Check " + flow.Id,
                delegate { DesignerRepositoryClientService.Instance.NotifyOnNewerRevision(userContext, flow.Id); });
            ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(1), syncJob, "Repository");
        }

        /// <summary>
        /// Removes only the dictionary entry and hands it back. It does not touch the entry's
        /// providers or event hooks. An empty or unknown id gives null.
        /// </summary>
        protected static FlowInfo UnregisterFlow(string flowSessionId)
        {
            if (string.IsNullOrEmpty(flowSessionId) || !flows.ContainsKey(flowSessionId))
                return null;

            FlowInfo session = flows[flowSessionId];
            flows.Remove(flowSessionId);

            return session;
        }

        public static FlowType GetFlowFromSession(string flowSessionId, bool throwExceptionIfNull = true)
        {
            // Debug-session ids skip the dictionary. Every occurrence of the suffix is removed and
            // the flow is loaded by id from FlowEngine: "abc.debugsession" loads "abc". A loaded
            // object that is not a FlowType yields null.
            if (flowSessionId.EndsWith(DEBUG_SESSION_SUFFIX)){
                object abstractFlow = FlowEngine.LoadFlowByID(flowSessionId.Replace(DEBUG_SESSION_SUFFIX, ""), false, true,true);
                return abstractFlow as FlowType;
            }
            // Uses the default throwing lookup, so a regular session id that is not found raises
            // InvalidOperationException.
            return GetFlowInfoFromSession(flowSessionId).flow;
        }
        
        internal static FlowInfo GetFlowInfoCache(string flowSessionId)
        {
            if (flows.ContainsKey(flowSessionId))
            {
                return flows[flowSessionId];
            }
            return null;
        }

        internal static FlowInfo GetFlowInfoFromSession(string flowSessionId, bool throwExceptionOnNull = true)
        {
            if (String.IsNullOrEmpty(flowSessionId))
                throw new LoggedException("Flow edit session id is null");

            FlowInfo session = GetFlowInfoCache(flowSessionId);

            // Falls back to stored rollback sessions only when the dictionary has no entry and the
            // store exists.
            if (session == null && RollbackStoredSessions.StoredSessions != null)
            {
                var data = RollbackStoredSessions.StoredSessions.Fetch(flowSessionId);

                if (data != null)
                {
                    FlowType flow = WritableHelper.Read<FlowType>(data);
                    // The rebuilt session starts a fresh rollback history whose "Initial State" is
                    // the deserialized flow.
                    session  = new FlowInfo(flow, flow.Id, flowSessionId);

                    ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
                    ElementRegistration lastRev = orm.Fetch(flow.Id, false, false);

                    // The rebuilt flow is set up through FlowEngine or RuleEngine against its last
                    // stored ElementRegistration, depending on whether it is a Flow or a Rule.
                    if ((flow is Flow))
                    {
                        FlowEngine.SetupFlow(flow as Flow, lastRev);
                    }
                    else if ((flow is Rule))
                    {
                        RuleEngine.SetupRule(flow as Rule, lastRev);
                    }

                    flows[flowSessionId] = session; // cache it off so we can work with it
                }
            }

            // When the session is still missing, the owner client is looked up only so its base
            // URL can be logged with the stack trace. The request is not forwarded there.
            if( session == null )
            {
                FlowInfoCacheOwnerProvider provider = new FlowInfoCacheOwnerProvider();
                FlowEditServiceClient client = provider.GetOwnerClient(flowSessionId) as FlowEditServiceClient;
                if (client != null)
                {
                    log.Error("FlowInfo Cache owner is " + client.ServiceBaseUrl + ", Stack: " + Environment.StackTrace);
                }
            }

            if (throwExceptionOnNull && session == null)
                throw new InvalidOperationException("Editing session " + flowSessionId + " not found.");

            return session;
        }

        internal static bool FlowSessionExists(string flowSessionId)
        {
            return flows.ContainsKey(flowSessionId);
        }

        /// <summary>
        /// Compares by reference and returns the first session holding this exact flow object. The
        /// out value stays an empty string when nothing matches.
        /// </summary>
        internal static bool FlowSessionExists(FlowType flow, out string flowSessionId)
        {
            flowSessionId = String.Empty;
            foreach (KeyValuePair<string, FlowInfo> kvp in flows)
            {
                if (kvp.Value.flow == flow)
                {
                    flowSessionId = kvp.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This and the other sample setters below throw InvalidOperationException when the session
        /// cannot be found. The FlowInfo setters then clear the opposite id.
        /// </summary>
        protected static void SetSampleId(string sessionId, string samplingId)
        {
            FlowInfo session = GetFlowInfoFromSession(sessionId);
            session.SampleId = samplingId;
        }

        protected static void UnSetSampleId(string sessionId)
        {
            FlowInfo session = GetFlowInfoFromSession(sessionId);
            session.SampleId = null;
        }

        /// <summary>
        /// For a regular session, a missing session throws in GetFlowFromSession. A debug session
        /// has no dictionary entry, so null is passed as the sample id.
        /// </summary>
        protected DataPair[] GetSessionSampleData(string sessionId)
        {
            IInputDataProvider flow = GetFlowFromSession(sessionId);
            if (flow != null)
            {
                FlowInfo session = GetFlowInfoCache(sessionId);
                return SamplingDataHelper.GetSamplingData(session?.SampleId, flow, false);
            }
            else
                return new DataPair[0];
        }

        protected static void SetSampleSetId(string sessionId, string sampleSetId)
        {
            FlowInfo session = GetFlowInfoFromSession(sessionId);
            session.SampleSetId = sampleSetId;
        }

        protected static void UnSetSampleSetId(string sessionId)
        {
            FlowInfo session = GetFlowInfoFromSession(sessionId);
            session.SampleSetId = null;
        }


        //
        //
        // SHARED METHODS
        //
        //

        protected abstract void OnFlowPropertyChanged(object sender, PropertyChangedEventArgs args);

        public abstract void UnhookAllEvents(FlowType target);

        public abstract void HookAllEvents(FlowType target);

        /// <summary>
        /// A null result from the validation engine becomes an empty array. Every issue's Source is
        /// overwritten with overrideSource, even when that is null.
        /// </summary>
        protected ValidationIssue[] GetValidationIssues(object target, FlowStep overrideSource)
        {
            ValidationIssue[] issues = (ValidationEngine.RunRulesOnObject(target) ?? new ValidationIssue[0]);
            foreach (var child in issues)
            {
                child.Source = overrideSource;
            }
            return issues;
        }

        #endregion

        #region Cache Related Methods

        /// <summary>
        /// This node counts as the owner only when the session is in its in-memory dictionary, and
        /// stored sessions are not consulted.
        /// </summary>
        public bool IsFlowInfoCacheOwner(AbstractUserContext userContext, string flowSessionId)
        {
            return FlowSessionExists(flowSessionId);
        }
        
        /// <summary>
        /// Removes the owner record when there is one, and returns true whether or not one existed.
        /// </summary>
        public bool RemovesFlowInfoCacheOwner(AbstractUserContext userContext, string flowSessionId)
        {
            if (FlowInfoCacheOwnerProvider.flowInfoCacheOwner.ContainsKey(flowSessionId))
            {
                FlowInfoCacheOwnerProvider.flowInfoCacheOwner.Remove(flowSessionId);
            }

            return true;
        }
        
        /// <summary>
        /// Reads the dictionary of the Flow/FlowStep closed type, whatever this instance's type
        /// arguments are, and gives null when the id is absent.
        /// </summary>
        public BaseEditService<Design.Flow.Flow, FlowStep>.FlowInfo GetFlowInfoFromCache(AbstractUserContext userContext, string flowSessionId)
        {
            BaseEditService<Design.Flow.Flow, FlowStep>.FlowInfo result;

            BaseEditService<Design.Flow.Flow, FlowStep>.flows.TryGetValue(flowSessionId, out result);

            return result;
        }

        #endregion
    }
}
