/*
 * Manages server-side editing sessions for matrix rules. StartEditSession loads a rule and wraps
 * it in a MatrixRuleInfo. That object is stored in a static cache under a new GUID and, where the
 * rule names them, holds left and top flow edit sessions opened through FlowEditService. Every
 * later call passes that session ID and resolves it through GetSessionInfo, which throws for an
 * unknown ID. Those calls then edit cells, actions, validation issues or designer info on the
 * in-memory rule. Changes reach the client as events on the session's channel, either sent
 * directly or collected by a thread event sink and returned. Property editors are handed out as
 * registered context providers. Undo and redo history is merged across the matrix and its two
 * flows. Sampling runs the rule in the engine's static debug mode. SaveEditSession persists the
 * flows, then the rule's registration and serialized data, and DisposeEditSession ends the
 * session.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleAction;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using Log = TorveNor.Log;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Sealed implementation of IMatrixRuleEditService; callers normally reach it through Instance
    /// rather than constructing it, because intersection tracking lives in per-instance state.
    /// </summary>
    [HoldEvents]
    [RegisterUser]
    [AutoRegisterService("Matrix Rule Edit Service", typeof(IMatrixRuleEditService))]
    public sealed class MatrixRuleEditService: IMatrixRuleEditService
    {
        #region Singleton

        /// <summary>
        /// Looks up ServicesHolder under the interface type and registers a new
        /// MatrixRuleEditService on first access. It then returns whatever the holder has, so an
        /// implementation registered earlier under the same interface is returned instead of a new
        /// one.
        /// </summary>
        public static IMatrixRuleEditService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IMatrixRuleEditService)))
                {
                    ServicesHolder.RegisterService(typeof(IMatrixRuleEditService), new MatrixRuleEditService());
                }
                return ServicesHolder.GetService<IMatrixRuleEditService>();
            }
        }
        #endregion

        /// <summary>
        /// Routes edits made through intersection context providers back to their cell: the key is
        /// the ID returned by GetEditContextForIntersection, the value is (session ID, row ID,
        /// column ID). Entries are removed when that context's edit completes.
        /// </summary>
        private readonly Dictionary<string, Tuple<string, string, string>> intersectionContextsInfo = new Dictionary<string, Tuple<string, string, string>>(); // context ID, (sessionID, rowID, colID)

        private static readonly Log log = new Log(typeof(MatrixRuleEditService));

        /// <summary>
        /// Static cache of open edit sessions keyed by session ID and shared by every instance.
        /// StartEditSession adds entries and DisposeSession removes them.
        /// </summary>
        private static SharedContentCache<MatrixRuleInfo> matrixRules = new SharedContentCache<MatrixRuleInfo>("MatrixRuleEditServiceCache", true)
        {
            CacheItemDescription = "Edit Context",
        };

        /// <summary>
        /// Reads the cache by session ID. With throwError left at true a null result raises
        /// ArgumentOutOfRangeException naming sessionId; with false the null is returned so the
        /// caller can decide.
        /// </summary>
        public static MatrixRuleInfo GetSessionInfo(string sessionId, bool throwError = true)
        {
            var returnData = matrixRules[sessionId];
            if (throwError && returnData == null)
            {
                throw new ArgumentOutOfRangeException(nameof(sessionId));
            }
            return returnData;
        }

        /// <summary>
        /// Accepts either an edit-session ID or a rule ID. An open session wins, so action methods
        /// edit the in-memory copy; otherwise the stored rule is loaded through MatrixRuleEngine.
        /// For example, passing a rule ID that matches no session loads the stored rule, and a
        /// value matching neither raises LoggedException.
        /// </summary>
        public static MatrixRule GetByMatrixRuleOrSessionId(string matrixRuleOrSessionId)
        {
            var matrix = GetSessionInfo(matrixRuleOrSessionId, false)?.matrixRule;

            if (matrix == null)
            {
                matrix = MatrixRuleEngine.GetMatrixRuleById(matrixRuleOrSessionId, true, false, false);
                if (matrix == null)
                {
                    throw new LoggedException($"Matrix Rule was not found by flow or sessionId: '{matrixRuleOrSessionId}'");
                }
            }

            return matrix;

        }


        /// <summary>
        /// Gives the client a property editor for the rule's input data. The session must exist; a
        /// fresh context ID is built and any provider already registered under it is removed before
        /// the new one is registered.
        /// </summary>
        public string GetEditContextForRuleInputData(AbstractUserContext userContext, string ruleSessionId)
        {
            var session = GetSessionInfo(ruleSessionId);
            // For session "s1" the ID looks like "s1.<new guid>.input.data", so each call yields a
            // distinct context.
            var contextId = $"{ruleSessionId}.{Guid.NewGuid()}.input.data";
            if (ContextProviderRegistration.IsRegistered(contextId))
            {
                ContextProviderRegistration.UnregisterProvider(contextId);
            }

            var contextProvider = GetEditingInputDataContextProvider(session);
            return ContextProviderRegistration.RegisterContext(contextId, contextProvider);
        }

        /// <summary>
        /// Resolves the session, throwing if it is unknown, and forwards to the private overload.
        /// </summary>
        internal static void SendSessionInfo(string sessionId) {
            SendSessionInfo(GetSessionInfo(sessionId));
        }

        /// <summary>
        /// Pushes a MatrixRuleEditServiceEvent carrying the session's current info snapshot to the
        /// client channel named by the session ID.
        /// </summary>
        private static void SendSessionInfo(MatrixRuleInfo session) {
            ClientEventsService.SendEvent(session.sessionId, new MatrixRuleEditServiceEvent()
            {
                EditSessionInfo = session.GetSessionInfo(),
            });
        }

        /// <summary>
        /// Opens a new editing session: loads the rule, caches a MatrixRuleInfo under a fresh GUID,
        /// subscribes the caller to the session's event channel and opens whichever of the left and
        /// top flows the rule declares. The result is the same snapshot GetSession builds.
        /// </summary>
        public MatrixRuleEditSessionCreated StartEditSession(AbstractUserContext context, string matrixRuleId)
        {
            // A null result means the rule could not be loaded, which is reported as a
            // LoggedException naming the requested ID.
            var matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId, false, true, false);
            if (matrixRule == null)
            {
                throw new LoggedException("Could not load matrix rule " + matrixRuleId);
            }

            // With a newly generated GUID, GetOrAdd normally returns the instance just created;
            // the returned object is used from here on in either case.
            string sessionId = Guid.NewGuid().ToString();
            MatrixRuleInfo session = new MatrixRuleInfo(matrixRule, matrixRuleId, sessionId);
            session = matrixRules.GetOrAdd(sessionId, session);

            // Subscribes the caller's client event session to events sent on the matrix session
            // ID, which is where cell updates and session info are published.
            ClientEventsService.Instance.RegisterForEvent(context, session.clientEventSessionId, session.sessionId);
            // A left flow is opened only when the rule names one and the session has none yet. The
            // opened flow switches to MatrixRuleFlowBehavior and takes the rule's processed input
            // data, and the caller is subscribed to that flow session's events too.
            if (string.IsNullOrWhiteSpace(session.LeftFlowSessionId) && !string.IsNullOrWhiteSpace(session.matrixRule.LeftFlowId))
            {
                session.LeftFlowSessionId = FlowEditService.Instance
                    .OpenFlowForEditing(context, session.matrixRule.LeftFlowId)
                    .FlowSessionId;

                FlowEditService.GetFlowFromSession(session.LeftFlowSessionId, true).Also(it =>
                {
                    it.SetFlowBehaviorType(typeof(MatrixRuleFlowBehavior));
                    it.InputDataDefinitions = session.matrixRule.GetProcessedInputData();
                });
                ClientEventsService.Instance.RegisterForEvent(context, session.clientEventSessionId, session.LeftFlowSessionId);
            }
            // Same procedure as the left flow, applied to the top flow ID and stored in
            // TopFlowSessionId.
            if (string.IsNullOrWhiteSpace(session.TopFlowSessionId) && !string.IsNullOrWhiteSpace(session.matrixRule.TopFlowId))
            {
                session.TopFlowSessionId = FlowEditService.Instance
                    .OpenFlowForEditing(context, session.matrixRule.TopFlowId)
                    .FlowSessionId;

                FlowEditService.GetFlowFromSession(session.TopFlowSessionId, true).Also(it =>
                {
                    it.SetFlowBehaviorType(typeof(MatrixRuleFlowBehavior));
                    it.InputDataDefinitions = session.matrixRule.GetProcessedInputData();
                });
                ClientEventsService.Instance.RegisterForEvent(context, session.clientEventSessionId, session.TopFlowSessionId);
            }
            // The returned snapshot already includes entities from the flows opened above.
            return GetSession(context, session);
        }

        /// <summary>
        /// Builds the client payload for an existing session. It copies session fields with
        /// FillSessionInfo and adds entities for each flow session that exists. It then adds
        /// intersections, visible designer features from the rule's behavior, prompt, sample and
        /// header display data.
        /// </summary>
        public static MatrixRuleEditSessionCreated GetSession(AbstractUserContext context, MatrixRuleInfo session)
        {
            MatrixRuleEditSessionCreated returnInfo = new MatrixRuleEditSessionCreated();
            session.FillSessionInfo(returnInfo);
            
            if (!string.IsNullOrWhiteSpace(returnInfo.LeftFlowSessionId))
            {
                returnInfo.LeftFlowEntities = FlowEditService.Instance.GetAllFlowEntities(context, returnInfo.LeftFlowSessionId);
            }
            if (!string.IsNullOrWhiteSpace(returnInfo.TopFlowSessionId))
            {
                returnInfo.TopFlowEntities = FlowEditService.Instance.GetAllFlowEntities(context, returnInfo.TopFlowSessionId);
            }

            // Rows are ensured before GetClientIntersections so the returned cells reflect the
            // current row set; columns are not ensured here, unlike GetAllEntities.
            session.EnsureRows();

            returnInfo.Intersections = session.matrixRule.GetClientIntersections();
            returnInfo.VisibleFeatures = session.matrixRule.GetBehavior().VisibleDesignerFeatures;
            returnInfo.PromptDisplayData = new DesignerPromptDisplayData(session.matrixRule);
            returnInfo.SampleDisplayData = SampleDisplayData.CreateForMatrixRule(session.sessionId);
            returnInfo.HeaderDisplayData = new DesignerHeaderDisplayData()
            {
                Title = session.matrixRule.Name,
                Path = session.matrixRule.GetEntityPath()
            };

            return returnInfo;
        }

        /// <summary>
        /// Short-circuits in a fixed order: the rule's own change flag, then the left flow, then
        /// the top flow. It returns true at the first change found, skips flows with no open
        /// session and returns false when none report changes. Throws for an unknown session.
        /// </summary>
        public bool MatrixRuleHasChanges(AbstractUserContext context, string matrixSessionId)
        {
            MatrixRuleInfo session = GetSessionInfo(matrixSessionId);

            if (session.matrixRule.IsChanged())
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(session.LeftFlowSessionId))
            {
                if (FlowEditService.Instance.FlowHasChanges(context, session.LeftFlowSessionId))
                {
                    return true;
                }
            }

            if (!string.IsNullOrWhiteSpace(session.TopFlowSessionId))
            {
                if (FlowEditService.Instance.FlowHasChanges(context, session.TopFlowSessionId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Saves with no comment, no preview and no disposal, discarding the events the save
        /// collects.
        /// </summary>
        public void SaveMatrixRule(AbstractUserContext context, string matrixSessionId)
        {
            SaveEditSession(context, matrixSessionId, null, false, null);
        }

        /// <summary>
        /// Persists a session inside a thread event sink so that events raised while saving are
        /// returned to the caller. The flows are saved first, then the rule's registration is
        /// refreshed from designer info and rule properties. The rule is serialized and stored, its
        /// change flag is cleared, its generated service is regenerated or removed, and the session
        /// is disposed when asked.
        /// </summary>
        public EventsReturn SaveEditSession(AbstractUserContext context, string sessionId, string comment, bool dispose, byte[] preview)
        {
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                MatrixRuleInfo session = GetSessionInfo(sessionId);

                // LastComment is assigned even when the comment is null or blank; only a non-blank
                // comment is also stored against the rule ID through AddComment.
                ElementRegistration.LastComment = comment;
                if (!String.IsNullOrWhiteSpace(comment))
                {
                    ConfigurationStorageService.Instance.AddComment(context, session.matrixRuleId, comment);
                }
                // Each flow with an open session is saved before the rule's own registration is
                // written.
                if (!String.IsNullOrWhiteSpace(session.LeftFlowSessionId))
                {
                    FlowEditService.Instance.SaveFlow(context, session.LeftFlowSessionId);
                }
                if (!String.IsNullOrWhiteSpace(session.TopFlowSessionId))
                {
                    FlowEditService.Instance.SaveFlow(context, session.TopFlowSessionId);
                }

                ElementRegistration registration = ConfigurationStorageService.GetInternal(context, session.matrixRuleId, true);

                session.DesignerInfo.UpdateRegistration(registration);
                // Runs before InputData and OutcomeData are overwritten below, so it sees the
                // registration's previous values alongside the rule's current input data and
                // outcome scenarios.
                SystemDependencyValidation.CheckIssues(registration, session.matrixRule.InputData, session.matrixRule.OutcomeScenarios);
                
                // Copies the rule's declared input data, outcomes and generated-service and
                // integration settings onto the registration that will be stored.
                registration.InputData = session.matrixRule.GetDeclaredInputData();
                registration.OutcomeData = session.matrixRule.OutcomeScenarios;
                registration.GeneratedServiceName = session.matrixRule.GeneratedServiceName;
                registration.GeneratedServiceMethod = session.matrixRule.GeneratedServiceMethodName;
                registration.IntegrationType = session.matrixRule.IntegrationType;
                registration.ServiceDataFormat = session.matrixRule.ServiceDataFormat;
                registration.ServiceReferenceType = session.matrixRule.ServiceReferenceType;
                registration.OverrideServiceUrl = session.matrixRule.OverrideServiceUrl;
                registration.ServiceUrl = session.matrixRule.ServiceUrl;
                registration.ConfigureHttpMethods = session.matrixRule.ConfigureHttpMethods;
                registration.AllowedHttpMethods = session.matrixRule.AllowedHttpMethods;
                // REST calls are allowed for every IntegrationType except None.
                registration.AllowRESTAPICalls = session.matrixRule.IntegrationType != IntegrationType.None;

                // A null validation result compares as false here. Any non-empty result tags the
                // element as IsInvalid alongside MatrixRule; otherwise only MatrixRule is set.
                if(session.matrixRule.RunBehaviorValidation()?.Length > 0)
                    registration.ElementAttribute = new ElementType[] { ElementType.MatrixRule, ElementType.IsInvalid };
                else
                    registration.ElementAttribute = new ElementType[] { ElementType.MatrixRule };

                // Only a non-empty preview takes the history path, which stores the serialized
                // rule, an empty byte array and the preview. A null or zero-length preview stores
                // the serialized rule through SaveWithConfigurationData.
                if (preview != null && preview.Length != 0)
                {
                    ConfigurationStorageService.Instance.SaveWithHistory(
                        context,
                        registration,
                        ObjectGraphSerializer.Serialize(session.matrixRule),
                        new byte[0],
                        preview
                    );
                }
                else
                {
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(context, registration, ObjectGraphSerializer.Serialize(session.matrixRule));
                }
                // Cleared only after storage succeeds, so MatrixRuleHasChanges reports the rule
                // itself as unchanged until the next edit; an exception above leaves the flag set.
                session.matrixRule.ResetChanged();

                // Regenerates the rule service only when generation is enabled and the rule
                // reports that it needs generating, then lets the rule record that generation
                // happened.
                if (session.matrixRule.GenerateService && session.matrixRule.ServiceNeedsGenerating())
                {
                    new RuleServiceGenerator(session.matrixRule.MatrixRuleId, true).GenerateService();
                    session.matrixRule.AfterServiceGeneration();
                }

                // With generation switched off, removes the rule's code bucket from the
                // "GeneratedRuleServices" group, keyed by the rule ID.
                if (!session.matrixRule.GenerateService)
                {
                    CodeBucketHelper.RemoveCodeBucketWithId("GeneratedRuleServices", session.matrixRule.MatrixRuleId);
                }

                // Disposal happens inside the sink, so events raised while tearing the session
                // down are included in the return value.
                if (dispose)
                {
                    DisposeSession(session);
                }
                
                return new EventsReturn(sink.GetEvents());
            }
        }

        /// <summary>
        /// Disposes the session and returns the events raised while doing so. Throws for an unknown
        /// session ID.
        /// </summary>
        public EventsReturn DisposeEditSession(AbstractUserContext context, string sessionId)
        {
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                var session = GetSessionInfo(sessionId);
                DisposeSession(session);

                return new EventsReturn(sink.GetEvents());
            }
        }

        /// <summary>
        /// Disposes the session object before removing it from the cache. After this, any call with
        /// the same session ID fails in GetSessionInfo.
        /// </summary>
        private void DisposeSession(MatrixRuleInfo session)
        {
            session.Dispose();
            matrixRules.Remove(session.sessionId);
        }

        /// <summary>
        /// Registers a property editor for the whole rule under an ID chosen by
        /// ContextProviderRegistration and returns that ID.
        /// </summary>
        public string GetRootEditContext(AbstractUserContext context, string sessionId)
        {
            var session = GetSessionInfo(sessionId);
            return ContextProviderRegistration.RegisterContext(GetEditingContextProvider(session));
        }

        /// <summary>
        /// A behavior implementing IContextProviderMatrixRuleBehavior supplies its own provider.
        /// Otherwise the rule object itself is exposed through reflection, wrapped in a
        /// MatrixRuleContextProvider.
        /// </summary>
        private IContextProvider GetEditingContextProvider(MatrixRuleInfo info)
        {
            return (info.matrixRule.GetBehavior() as IContextProviderMatrixRuleBehavior)?.GetContextProvider(info.matrixRule)
                   ?? new MatrixRuleContextProvider(info.matrixRule, new ReflectionContextProvider(info.matrixRule));
        }

        /// <summary>
        /// Same choice as GetEditingContextProvider; only the fallback differs, reflecting over an
        /// EditMatrixRuleInputDataModel built from the rule instead of the rule itself.
        /// </summary>
        private IContextProvider GetEditingInputDataContextProvider(MatrixRuleInfo info)
        {
            return (info.matrixRule.GetBehavior() as IContextProviderMatrixRuleBehavior)?.GetContextProvider(info.matrixRule)
                   ?? new MatrixRuleContextProvider(info.matrixRule, new ReflectionContextProvider(new EditMatrixRuleInputDataModel(info.matrixRule)));
        }

        /// <summary>
        /// Returns a registered editor for one cell. EnsureIntersection supplies the cell, which is
        /// wrapped for mapping editing. The returned context ID is recorded against (session, row,
        /// column) so later notifications can find the cell.
        /// </summary>
        public string GetEditContextForIntersection(AbstractUserContext context, string sessionId, string rowId, string columnId)
        {
            var session = GetSessionInfo(sessionId);
            var intersection = session.matrixRule.EnsureIntersection(rowId, columnId);

            MatrixRuleContextProvider contextProvider = new MatrixRuleContextProvider(session.matrixRule,
                new MappingConsumerContextProvider(new MatrixIntersectionWrapper(session.matrixRule, intersection)));

            // When the edit finishes, saved or not, the handler detaches the property-change
            // callback. If the context is still tracked, it sends one final cell update and drops
            // the tracking entry, so the client sees the cell's state after editing.
            contextProvider.AfterEditComplete += (s, a) =>
            {
                s.NodeChanged -= OnIntersectionPropertyChanged;
                if (intersectionContextsInfo.ContainsKey(s.ContextID))
                {
                    OnIntersectionPropertyChanged(s, null);
                    intersectionContextsInfo.Remove(s.ContextID);
                }
            };

            var contextId = ContextProviderRegistration.RegisterContext(contextProvider);

            // Register Context info so we can update the intersection later
            intersectionContextsInfo[contextId] = new Tuple<string, string, string>(session.sessionId, rowId, columnId);

            return contextId;
        }

        /// <summary>
        /// Makes sure the rule has a left flow and opens it for editing, all inside an event sink.
        /// The new flow session ID is both the returned result and stored on the session. The
        /// flow's input data is then ensured, the caller is subscribed to it and refreshed session
        /// info is pushed.
        /// </summary>
        public EventsAndDataReturn EnsureLeftFlowEditingSession(AbstractUserContext context, string sessionId)
        {
            var session = GetSessionInfo(sessionId);

            EventsAndDataReturn returnValue = new EventsAndDataReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                session.matrixRule.EnsureLeftFlow(context);
                var left = session.matrixRule.LeftFlowId;
                // Raises an assertion if EnsureLeftFlow left the rule with a blank left flow ID.
                TorveNor.Utilities.Extenders.Assert(!string.IsNullOrWhiteSpace(left), "Left flow could not be found or created.");

                var leftFlow = FlowEditService.Instance.OpenFlowForEditing(context, left);
            
                // The assignment expression stores the flow session ID on the session and passes
                // the same value as the result.
                returnValue.SetResult(session.LeftFlowSessionId = leftFlow.FlowSessionId);
                session.EnsureFlowInputData();
                ClientEventsService.Instance.RegisterForEvent(context, session.clientEventSessionId, session.LeftFlowSessionId);
                SendSessionInfo(session);

                returnValue.Events = sink.GetEvents();
            }
            return returnValue;
        }

        /// <summary>
        /// Mirror of EnsureLeftFlowEditingSession for the top flow, with one extra step at the end:
        /// columns are ensured after the session info has been sent.
        /// </summary>
        public EventsAndDataReturn EnsureTopFlowEditingSession(AbstractUserContext context, string sessionId)
        {
            var session = GetSessionInfo(sessionId);

            EventsAndDataReturn returnValue = new EventsAndDataReturn();
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                session.matrixRule.EnsureTopFlow(context);
                var top = session.matrixRule.TopFlowId;
                TorveNor.Utilities.Extenders.Assert(!string.IsNullOrWhiteSpace(top), "Top flow could not be found or created.");

                FlowEditSession topFlow = FlowEditService.Instance.OpenFlowForEditing(context, top);
                returnValue.SetResult(session.TopFlowSessionId = topFlow.FlowSessionId);
                session.EnsureFlowInputData();
                ClientEventsService.Instance.RegisterForEvent(context, session.clientEventSessionId, session.TopFlowSessionId);
                SendSessionInfo(session);
                // Runs after the top flow session exists, so column setup happens once the top
                // flow is open; the events it raises are still captured because it runs inside the
                // sink.
                session.EnsureColumns();
                returnValue.Events = sink.GetEvents();
            }
            return returnValue;
        }

        /// <summary>
        /// Sets a cell's value from a string through the rule, sends the cell update and marks the
        /// rule changed. The returned events include that update because it is raised inside the
        /// sink.
        /// </summary>
        public EventsReturn SetIntersectionValueAsString(AbstractUserContext context, string sessionId, string rowId, string columnId, string newValue)
        {
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                var session = GetSessionInfo(sessionId);
                var intersection = session.matrixRule.EnsureIntersection(rowId, columnId);
                intersection.SetValueAsString(session.matrixRule, newValue);
                SendIntersectionUpdatedEvent(session, intersection, rowId, columnId);
                session.matrixRule.SetChanged();
                return new EventsReturn(sink.GetEvents());
            }
        }

        /// <summary>
        /// Relays a change in a tracked intersection editor to the client as a cell update; context
        /// IDs not in the map are ignored. The args parameter is not read, which lets the
        /// AfterEditComplete handler call it with null.
        /// </summary>
        private void OnIntersectionPropertyChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (intersectionContextsInfo.ContainsKey(sender.ContextID))
            {
                var info = intersectionContextsInfo[sender.ContextID];
                var session = GetSessionInfo(info.Item1);
                
                // Uses GetIntersection rather than EnsureIntersection, since the cell was already
                // ensured when the context was created.
                var intersection = session.matrixRule.GetIntersection(info.Item2, info.Item3);
                SendIntersectionUpdatedEvent(session, intersection, info.Item2, info.Item3);
            }
        }

        /// <summary>
        /// Convenience overload that takes the row and column from the intersection itself.
        /// </summary>
        internal static void SendIntersectionUpdatedEvent(MatrixRuleInfo session, MatrixIntersection intersection)
        {
            SendIntersectionUpdatedEvent(session, intersection, intersection.RowId, intersection.ColumnId);
        }

        /// <summary>
        /// Builds an Update event for a Cell entity: DimensionId carries the row ID and the single
        /// data entry carries the column ID with the intersection. The event is sent on the matrix
        /// session's channel, where StartEditSession subscribed the client.
        /// </summary>
        internal static void SendIntersectionUpdatedEvent(MatrixRuleInfo session, MatrixIntersection intersection, string rowId, string columnId)
        {
            string id = session.sessionId;
            MatrixRuleEvent @event = new MatrixRuleEvent()
            {
                EventType = MatrixRuleEventType.Update,
                EntityType = MatrixRuleEventEntityType.Cell,
                DimensionId = rowId,
                Data = new[] { new MatrixRuleEventData(columnId, intersection, session.matrixRule) },
            };
            ClientEventsService.SendEvent(id, @event);
        }

        /// <summary>
        /// Returns read-oriented data descriptions for a path, based on the session's rule; throws
        /// for an unknown session.
        /// </summary>
        public DataDescription[] GetDataForIntersection(AbstractUserContext context, string sessionId, string path)
        {
            var session = GetSessionInfo(sessionId);
            return MatrixRuleUtilities.GetDataDescriptions(session.matrixRule, path, DataDescriptionType.Read);
        }

        #region Actions

        /// <summary>
        /// Returns a context in which the user names a new linked action flow for one cell. Empty
        /// as well as null arguments raise ArgumentNullException. The rule is resolved by session
        /// or rule ID and must allow actions. Nothing is created until the user completes the edit.
        /// </summary>
        public string GetContextToCreateLinkedActionFlow(
            AbstractUserContext userContext,
            string ruleSessionId,
            string rowId,
            string columnId
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(rowId))
            {
                throw new ArgumentNullException(
                    nameof(rowId)
                );
            }

            if (string.IsNullOrEmpty(columnId))
            {
                throw new ArgumentNullException(
                    nameof(columnId)
                );
            }

            MatrixRule rule = GetByMatrixRuleOrSessionId(ruleSessionId);
            if (!rule.AllowActions)
            {
                throw new LoggedException(
                    $"Actions are not allowed for rule with Id: {rule.Id}"
                );
            }

            CreateRuleActionFlowContext flowContext = new CreateRuleActionFlowContext();
            IContextProvider provider = new MatrixRuleContextProvider(
                rule,
                new ReflectionContextProvider(flowContext)
            );

            // Runs after the user finishes the edit, which is after this method has returned, so
            // all work is deferred to this callback.
            provider.AfterEditComplete += (
                sender,
                _
            ) =>
            {
                // A canceled edit creates no flow and no action.
                if (sender.CompletedType == EditCompleteType.Canceled)
                {
                    return;
                }

                // Digs the reflected CreateRuleActionFlowContext out of the wrapper's first inner
                // provider; if that provider is not a ReflectionContextProvider the callback
                // quietly does nothing.
                ReflectionContextProvider contextProvider = (sender as MatrixRuleContextProvider)
                    .GetProviders()
                    .FirstOrDefault() as ReflectionContextProvider;

                if (contextProvider == null)
                {
                    return;
                }

                CreateRuleActionFlowContext context =
                    contextProvider.Target as CreateRuleActionFlowContext;

                // The callback opens its own sink because it runs outside any service call. The
                // flow is created in the rule's folder under the entered name and linked to the
                // cell through a RunFlowRuleAction. The designer is opened, and the collected
                // events are forwarded to the rule session's channel wrapped in SetEvents.
                using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
                {
                    var flowId = LinkedRuleActionFlowBehavior.CreateFlow(
                        rule,
                        context.Name,
                        rule.FolderId
                    );

                    RunFlowRuleAction action = new RunFlowRuleAction(flowId);
                    rule.AddAction(action, rowId, columnId);

                    NavigateCurrentSession.OpenFlowDesigner(
                        flowId,
                        null
                    );

                    ClientEventsService.SendEvent(
                        ruleSessionId,
                        new SetEvents()
                        {
                            Events = sink.GetEvents(ruleSessionId)
                        }
                    );
                }
            };

            // Registered under a new GUID, so each call produces a separate, independent editor.
            return ContextProviderRegistration.RegisterContext(
                Guid.NewGuid().ToString(),
                provider
            );
        }

        /// <summary>
        /// Validates that no argument except actionType is null or empty, lets the rule create an
        /// action of the named type on the cell, and sends the new action's display data to the
        /// channel named by ruleSessionId.
        /// </summary>
        public void AddActionOfType(
            AbstractUserContext userContext,
            string ruleSessionId,
            string rowId,
            string columnId,
            string actionType
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(rowId))
            {
                throw new ArgumentNullException(
                    nameof(rowId)
                );
            }

            if (string.IsNullOrEmpty(columnId))
            {
                throw new ArgumentNullException(
                    nameof(columnId)
                );
            }

            MatrixRule rule = GetByMatrixRuleOrSessionId(ruleSessionId);
            IRuleAction action = rule.AddActionOfType(
                actionType,
                rowId,
                columnId
            );

            ClientEventsService.SendEvent(
                ruleSessionId,
                new RuleActionChangeNotification
                {
                    ActionData = new RuleActionDisplayData(
                        rule,
                        action
                    )
                }
            );
        }

        /// <summary>
        /// Removes an action from the rule resolved by session or rule ID. No client event is sent
        /// and the rule is not explicitly marked changed here.
        /// </summary>
        public void RemoveAction(
            AbstractUserContext userContext,
            string ruleSessionId,
            string actionId
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException(
                    nameof(actionId)
                );
            }

            MatrixRule rule = GetByMatrixRuleOrSessionId(ruleSessionId);
            rule.RemoveAction(actionId);
        }

        /// <summary>
        /// Returns an editor for an existing action. Unlike the methods that call
        /// GetByMatrixRuleOrSessionId, this requires an open session. The rule must allow actions,
        /// the action must exist and it must implement IContextEditorRuleAction; otherwise an
        /// exception is thrown.
        /// </summary>
        public string GetEditContextForAction(
            AbstractUserContext userContext,
            string ruleSessionId,
            string actionId
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException(
                    nameof(actionId)
                );
            }

            var info = GetSessionInfo(ruleSessionId);

            MatrixRule rule = info.matrixRule;
            if (!rule.AllowActions)
            {
                throw new ArgumentException(
                    $"You cannot add an action to a flow that doesn't have the ActionRule type.",
                    nameof(ruleSessionId)
                );
            }

            // FindAction returns a pair: Item1 is the action and Item2 the intersection holding
            // it, used later to refresh that cell.
            var action = rule.FindAction(actionId);

            if (action.Item1 == null)
            {
                throw new ArgumentException("Specified rule action not found.", nameof(actionId));
            }

            if (action.Item1 is IContextEditorRuleAction contextEditor)
            {
                // The ID is deterministic, so reopening the same action replaces the earlier
                // editor. For session "s1", rule "r1" and action "a1" it is "s1.r1.a1.edit".
                var contextProviderId = $"{ruleSessionId}.{rule.Id}.{action.Item1.Id}.edit";
                if (ContextProviderRegistration.IsRegistered(contextProviderId))
                {
                    ContextProviderRegistration.UnregisterProvider(contextProviderId);
                }
            
                IContextProvider provider = new MatrixRuleContextProvider(rule, contextEditor.GetContextProvider(rule));
                // On completion a saved edit refreshes the action's cell on the client. In every
                // case the context is unregistered so its fixed ID is free for the next edit.
                provider.AfterEditComplete += (sender, args) =>
                {
                    if (sender == null) return;
                    if (args.Result == EditCompleteType.Saved)
                    {
                        SendIntersectionUpdatedEvent(info, action.Item2, action.Item2.RowId, action.Item2.ColumnId);
                    }
                    if (!String.IsNullOrWhiteSpace(sender.ContextID))
                    {
                        ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                    }
                };
                if (provider == null)
                {
                    return null;
                }
                return ContextProviderRegistration.RegisterContext(contextProviderId, provider);
            }

            throw new LoggedException("Action has to be IContextEditorRuleAction");
        }

        /// <summary>
        /// Starts a run of the flow an action points to, passing the action's own input data. The
        /// rule comes from a session or rule ID and must allow actions, and the action must exist
        /// and implement IFlowEditorRuleAction.
        /// </summary>
        public void RunFlowEditorForAction(
            AbstractUserContext userContext,
            string ruleSessionId,
            string actionId
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException(
                    nameof(actionId)
                );
            }

            MatrixRule rule = GetByMatrixRuleOrSessionId(ruleSessionId);
            if (!rule.AllowActions)
            {
                throw new ArgumentException(
                    $"You cannot run an action, rule doesn't allow run actions",
                    nameof(ruleSessionId)
                );
            }

            var action = rule.FindAction(actionId).Item1;

            if (action == null)
            {
                throw new ArgumentException("Specified rule action not found.", nameof(actionId));
            }

            if (action is IFlowEditorRuleAction flowAction)
            {
                FlowExecutionService.Instance.StartFlowWithData(
                    userContext,
                    flowAction.FlowId,
                    flowAction.GetFlowInputData()
                );

                return;
            }

            throw new LoggedException("Action must implement IFlowEditorRuleAction");
        }

        /// <summary>
        /// Returns the data descriptions an action can change at the given path, delegating to the
        /// action itself. Requires a rule that allows actions and an action that exists and
        /// implements IChangeDataRuleAction.
        /// </summary>
        public DataDescription[] GetActionDataDescriptions(
            AbstractUserContext userContext,
            string ruleSessionId,
            string actionId,
            string path
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException(
                    nameof(actionId)
                );
            }

            MatrixRule rule = GetByMatrixRuleOrSessionId(ruleSessionId);

            if (!rule.AllowActions)
            {
                throw new ArgumentException(
                    "Actions are not allowed",
                    nameof(ruleSessionId)
                );
            }

            var action = rule.FindAction(actionId).Item1;

            if (action == null)
            {
                throw new ArgumentException("Specified rule action not found.", nameof(actionId));
            }

            if (action is IChangeDataRuleAction dataChangingAction)
            {
                return dataChangingAction.GetDataDescriptionsToChange(rule, path);
            }

            throw new LoggedException("Rule action has to implement IChangeDataRuleAction");
        }

        /// <summary>
        /// Requires an open session. The action's value is changed through the rule, and the
        /// action's cell is then looked up and its update pushed to the client.
        /// </summary>
        public void ChangeActionValue(
            AbstractUserContext userContext,
            string ruleSessionId,
            string actionId,
            string value
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException(
                    nameof(actionId)
                );
            }

            var info = GetSessionInfo(ruleSessionId);
            info.matrixRule.ChangeActionValue(actionId, value);
            var intersection = info.matrixRule.FindAction(actionId).Item2;
            SendIntersectionUpdatedEvent(info, intersection, intersection.RowId, intersection.ColumnId);
        }

        /// <summary>
        /// Same pattern as ChangeActionValue but sets the action's data value and uses the overload
        /// that reads row and column from the intersection.
        /// </summary>
        public void SetActionConstantValue(
            AbstractUserContext userContext,
            string ruleSessionId,
            string actionId,
            string value
        )
        {
            if (string.IsNullOrEmpty(ruleSessionId))
            {
                throw new ArgumentNullException(
                    nameof(ruleSessionId)
                );
            }

            if (string.IsNullOrEmpty(actionId))
            {
                throw new ArgumentNullException(
                    nameof(actionId)
                );
            }

            var info = GetSessionInfo(ruleSessionId);
            var matrix = info.matrixRule;
            matrix.SetActionDataValue(actionId, value);
            var intersection = matrix.FindAction(actionId).Item2;
            SendIntersectionUpdatedEvent(info, intersection);
        }

        #endregion

        /// <summary>
        /// Builds a refresh payload: display data, entities from each open flow session and the
        /// current intersections. Columns and then rows are ensured first so the intersections
        /// match both flows.
        /// </summary>
        public MatrixRuleSessionData GetAllEntities(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSessionInfo(sessionId);

            MatrixRuleSessionData returnData = new MatrixRuleSessionData();
            returnData.PromptDisplayData = new DesignerPromptDisplayData(session.matrixRule);
            returnData.SampleDisplayData = SampleDisplayData.CreateForMatrixRule(sessionId);

            if (!string.IsNullOrWhiteSpace(session.LeftFlowSessionId))
            {
                returnData.LeftFlowEntities = FlowEditService.Instance.GetAllFlowEntities(userContext, session.LeftFlowSessionId);
            }

            if (!string.IsNullOrWhiteSpace(session.TopFlowSessionId))
            {
                returnData.TopFlowEntities = FlowEditService.Instance.GetAllFlowEntities(userContext, session.TopFlowSessionId);
            }

            session.EnsureColumns();
            session.EnsureRows();
            returnData.Intersections = session.matrixRule.GetClientIntersections();
            return returnData;
        }

        /// <summary>
        /// Lists undo points from the left flow, the top flow and the matrix itself. Each is
        /// labelled by source and formatted as "Label: point", newest first. A flow with no session
        /// or no rollback handler contributes nothing. The strings double as identifiers for
        /// RollBack.
        /// </summary>
        public string[] GetRollBackPointsForSession(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSessionInfo(sessionId);
            List<Tuple<string, RollbackPoint>> history = new List<Tuple<string, RollbackPoint>>();

            Action<string, string> addHistory = (id, label) =>
            {
                if (string.IsNullOrWhiteSpace(id)) return;
                var handler = FlowEditService.GetRollbackHandler(id);
                history.AddRange((handler?.RollbackPoints ?? new List<RollbackPoint>()).Select(x => new Tuple<string, RollbackPoint>(label, x)));
            };

            addHistory(session.LeftFlowSessionId, "Left");
            addHistory(session.TopFlowSessionId, "Top");
            history.AddRange(session.rollbackHandler.RollbackPoints.Select(x => new Tuple<string, RollbackPoint>("Matrix", x)));

            // Descending by When, so the most recent undo point comes first.
            history.Sort((a, b) => b.Item2.When.CompareTo(a.Item2.When));

            return history
                .Select(x => $"{x.Item1}: {x.Item2}")
                .ToArray();
        }

        /// <summary>
        /// Undoes all three parts to a point chosen from GetRollBackPointsForSession's list. The
        /// label is matched against the same formatted strings. Each source then rolls back to its
        /// earliest point at or after the chosen time. For example, choosing a matrix point at t=5
        /// with left points at t=3, 6 and 9 rolls the left flow back to t=6.
        /// </summary>
        public void RollBack(AbstractUserContext userContext, string sessionId, string snapshotName)
        {
            var session = GetSessionInfo(sessionId);

            List<Tuple<string, RollbackPoint>> history = new List<Tuple<string, RollbackPoint>>();

            // Collects labelled points into the shared history and also returns the flow's own
            // list, so each source can be searched separately below; an absent session or handler
            // yields an empty list.
            Func<string, string, List<RollbackPoint>> addHistory = (id, label) =>
            {
                List<RollbackPoint> points = null;
                if (!string.IsNullOrWhiteSpace(id))
                {
                    var handler = FlowEditService.GetRollbackHandler(id);
                    history.AddRange(((points = handler?.RollbackPoints) ?? new List<RollbackPoint>()).Select(x => new Tuple<string, RollbackPoint>(label, x)));
                }

                return points ?? new List<RollbackPoint>();
            };

            var leftPoints = addHistory(session.LeftFlowSessionId, "Left");
            var topPoints = addHistory(session.TopFlowSessionId, "Top");
            var matrixPoints = session.rollbackHandler.RollbackPoints;
            history.AddRange(matrixPoints.Select(x => new Tuple<string, RollbackPoint>("Matrix", x)));

            // Ascending here; ordering only decides which entry wins if two entries format to the
            // same string.
            history.Sort((a, b) => a.Item2.When.CompareTo(b.Item2.When));

            // An unmatched snapshot name leaves point null, and nothing is rolled back.
            var point = history.FirstOrDefault(x => snapshotName == $"{x.Item1}: {x.Item2}")?.Item2;

            if (point != null)
            {
                // Points earlier than the chosen time are excluded; FindMin picks the earliest
                // remaining one, and if none remain that source is left untouched.
                var closestLeft = leftPoints.Where(x => x.When >= point.When).FindMin((a, b) => a.When.CompareTo(b.When));
                if (closestLeft != null)
                {
                    FlowEditService.Instance.RollBack(userContext, session.LeftFlowSessionId, closestLeft.ToString());
                }
                
                var closestTop = topPoints.Where(x => x.When >= point.When).FindMin((a, b) => a.When.CompareTo(b.When));
                if (closestTop != null)
                {
                    FlowEditService.Instance.RollBack(userContext, session.TopFlowSessionId, closestTop.ToString());
                }
                
                var closestMatrix = matrixPoints.Where(x => x.When >= point.When).FindMin((a, b) => a.When.CompareTo(b.When));
                if (closestMatrix != null)
                {
                    session.RollBack(closestMatrix.ToString());
                }
            }
        }

        /// <summary>
        /// Same merge as GetRollBackPointsForSession but over redo stacks, sorted oldest first. A
        /// flow without a session or handler adds nothing.
        /// </summary>
        public string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSessionInfo(sessionId);
            List<Tuple<string, RollbackPoint>> history = new List<Tuple<string, RollbackPoint>>();

            Action<string, string> addHistory = (s, label) =>
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    var handler = FlowEditService.GetRollbackHandler(s);
                    history.AddRange((handler?.RollForwardPoints ?? new Stack<RollbackPoint>()).Select(x => new Tuple<string, RollbackPoint>(label, x)));
                }
            };

            addHistory(session.LeftFlowSessionId, "Left");
            addHistory(session.TopFlowSessionId, "Top");
            history.AddRange(session.rollbackHandler.RollForwardPoints.Select(x => new Tuple<string, RollbackPoint>("Matrix", x)));

            history.Sort((a, b) => a.Item2.When.CompareTo(b.Item2.When));
            return history
                .Select(x => $"{x.Item1}: {x.Item2}")
                .ToArray();
        }

        /// <summary>
        /// Redoes all three parts to a point chosen from GetRollForwardPointsForSession. Each
        /// source moves to its latest redo point at or before the chosen time. For example,
        /// choosing t=5 with top redo points at t=2, 4 and 7 rolls the top flow forward to t=4.
        /// </summary>
        public void RollForward(AbstractUserContext userContext, string sessionId, string snapshotName)
        {
            var session = GetSessionInfo(sessionId);

            List<Tuple<string, RollbackPoint>> history = new List<Tuple<string, RollbackPoint>>();

            Func<string, string, List<RollbackPoint>> addHistory = (id, label) =>
            {
                Stack<RollbackPoint> points = null;
                if (!string.IsNullOrWhiteSpace(id))
                {
                    var handler = FlowEditService.GetRollbackHandler(id);

                    history.AddRange(((points = handler?.RollForwardPoints)
                        ?? new Stack<RollbackPoint>())
                        .Select(x => new Tuple<string, RollbackPoint>(label, x)));
                }

                // The redo stack is copied to a list so it can be filtered below; no session or
                // handler gives an empty list.
                return points != null ? points.ToList() : new List<RollbackPoint>();
            };

            var leftPoints = addHistory(session.LeftFlowSessionId, "Left");
            var topPoints = addHistory(session.TopFlowSessionId, "Top");
            var matrixPoints = session.rollbackHandler.RollForwardPoints.ToList();
            history.AddRange(matrixPoints.Select(x => new Tuple<string, RollbackPoint>("Matrix", x)));

            // Descending by When; as in RollBack, this only matters when formatted names collide.
            history.Sort((a, b) => b.Item2.When.CompareTo(a.Item2.When));

            var point = history.FirstOrDefault(x => snapshotName == $"{x.Item1}: {x.Item2}")?.Item2;

            if (point != null)
            {
                // FindMax over points not after the chosen time picks the nearest earlier-or-equal
                // redo point; none means that source stays as it is.
                var closestLeft = leftPoints.Where(x => x.When <= point.When).FindMax((a, b) => a.When.CompareTo(b.When));
                if (closestLeft != null)
                {
                    FlowEditService.Instance.RollForward(userContext, session.LeftFlowSessionId, closestLeft.ToString());
                }

                var closestTop = topPoints.Where(x => x.When <= point.When).FindMax((a, b) => a.When.CompareTo(b.When));
                if (closestTop != null)
                {
                    FlowEditService.Instance.RollForward(userContext, session.TopFlowSessionId, closestTop.ToString());
                }

                var closestMatrix = matrixPoints.Where(x => x.When <= point.When).FindMax((a, b) => a.When.CompareTo(b.When));
                if (closestMatrix != null)
                {
                    session.RollForward(closestMatrix.ToString());
                }
            }
        }


        /// <summary>
        /// Fetches sample data for the sampling ID, records the ID on the session and runs the rule
        /// once in debug mode, returning its progress data.
        /// </summary>
        public FlowProgressData[] StartSampling(AbstractUserContext userContext, string sessionId, string samplingId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrEmpty(samplingId))
            {
                throw new ArgumentNullException(nameof(samplingId));
            }

            var session = GetSessionInfo(sessionId);
            MatrixRule matrix = session.matrixRule;
            DataPair[] data = SamplingDataHelper.GetSamplingData(samplingId, matrix, true);
            session.SampleId = samplingId;
            
            return DoRuleSampling(matrix, data);
        }

        /// <summary>
        /// Clears the session's single-sample marker; no debug state is touched here.
        /// </summary>
        public void StopSampling(AbstractUserContext userContext, string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var session = GetSessionInfo(sessionId);
            session.SampleId = null;
        }

        /// <summary>
        /// Clears the session's sample-set marker so the session no longer reports an active sample
        /// set.
        /// </summary>
        public void StopSampleSet(AbstractUserContext user, string sessionId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            var session = GetSessionInfo(sessionId);
            session.SampleSetId = null;
        }

        /// <summary>
        /// Runs the rule once under debugging and reads back its progress. It sets the engine's
        /// static debug flag and parameters, registers debug data and gives it this rule, then
        /// executes. Everything is reset in finally, and the debug sessions are disposed even on
        /// failure. Because the flags are static, they are visible process-wide while the run
        /// lasts.
        /// </summary>
        private static FlowProgressData[] DoRuleSampling(MatrixRule matrix, DataPair[] data)
        {
            var parameters = MatrixRuleDebugService.CreateDebugParameters(matrix.MatrixRuleId, data);
            MatrixRuleEngine.IsDebugging = true;
            MatrixRuleEngine.DebuggingParams = parameters;
            var dataInfo = MatrixRuleDebugService.RegisterDebugDataInfo(matrix.MatrixRuleId, parameters);
            
            (DebugDataStorage.Retrieve(dataInfo.DebugDataId) as MatrixRuleDebugData)?.SetMatrixRule(matrix);
            try
            {
                try
                {
                    // Errors from the rule run are logged as warnings and swallowed, so progress
                    // recorded up to the failure is still returned.
                    MatrixRuleEngine.RunMatrixRule(matrix, data, parameters.TopTrackingId);
                }
                catch (Exception e)
                {
                    log.Warn("Error on sampling rule '{0}' due to an error: {1}", matrix.MatrixRuleId, e.Message);
                }

                // Uses the current user context from UserContextHolder rather than a
                // caller-supplied one; any failure while reading progress is wrapped in a
                // LoggedException naming the rule.
                return DebugDataService.Instance.GetMatrixRuleProgress(UserContextHolder.GetCurrent(), dataInfo.DebugDataId);
            }
            catch (Exception e)
            {
                throw new LoggedException("Error running sampling for rule with Id: " + matrix.MatrixRuleId, e);
            }
            finally
            {
                MatrixRuleEngine.IsDebugging = false;
                MatrixRuleEngine.DebuggingParams = null;
                DebugDataService.Instance.DisposeSessions(UserContextHolder.GetCurrent(), dataInfo.DebugDataId);
            }
        }

        /// <summary>
        /// Records the sample-set ID on the session and runs the whole set against the in-memory
        /// rule, returning its data coverage.
        /// </summary>
        public SampleSetDataCoverage StartSamplingSet(AbstractUserContext user, string sessionId, string sampleSetId)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrEmpty(sampleSetId))
            {
                throw new ArgumentNullException(nameof(sampleSetId));
            }

            var session = GetSessionInfo(sessionId);
            session.SampleSetId = sampleSetId;
            return MatrixRuleSamplingEngine.RunSampleSet(session.matrixRule, sampleSetId);
        }

        /// <summary>
        /// Returns the session's current validation issues; throws for an unknown session.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSessionInfo(sessionId);
            return session.GetValidationIssues();
        }

        /// <summary>
        /// Adds the issue to the rule's ignored list; UnignoreValidationIssue below reverses it.
        /// </summary>
        public void IgnoreValidationIssue(AbstractUserContext userContext, string sessionId, ValidationIssue issue)
        {
            var session = GetSessionInfo(sessionId);
            session.matrixRule.AddIgnoredIssue(issue);
        }

        /// <summary>
        /// Removes the issue from the rule's ignored list so it is reported again.
        /// </summary>
        public void UnignoreValidationIssue(AbstractUserContext userContext, string sessionId, ValidationIssue issue)
        {
            var session = GetSessionInfo(sessionId);
            session.matrixRule.RemoveIgnoredIssue(issue);
        }

        /// <summary>
        /// Collects the in-memory rule of every open session editing this rule ID, then appends the
        /// stored version loaded from the engine. The array therefore holds one more entry than
        /// there are matching sessions, and the stored version is last.
        /// </summary>
        public static MatrixRule[] GetAllMatrixRules(string ruleId) {
            List<MatrixRule> returnData = new List<MatrixRule>();

            foreach (var value in matrixRules) {
                if (value.Value.matrixRuleId == ruleId) {
                    returnData.Add(value.Value.matrixRule);
                }
            }

            returnData.Add(MatrixRuleEngine.GetMatrixRuleById(ruleId, true, false, false));

            return returnData.ToArray();
        }

        /// <summary>
        /// Finds the rule the current client is editing. Sessions are matched on the root user
        /// context's client event session and on rule ID, and the most recently created one wins.
        /// Returns null when none match.
        /// </summary>
        public static MatrixRule GetMatrixRuleIAmEditing(string matrixRuleId)
        {
            // A way to share this info in the same user session across multiple sessions. They could be different users here...
            var cid = UserContextHolder.GetRootUserContext().ClientEventSessionId; // Because the Matrix Rule Edit stuff goes across multiple sessions...

            return matrixRules
                .Values
                .Where(info => info.clientEventSessionId == cid && info.matrixRuleId == matrixRuleId)
                .OrderByDescending(p => p.CreationTime)
                .FirstOrDefault()?.matrixRule;
        }
        
        /// <summary>
        /// Re-fetches the full snapshot for an existing session, as StartEditSession returns it.
        /// </summary>
        public MatrixRuleEditSessionCreated GetMatrixRuleEditingSession(AbstractUserContext context, string sessionId)
        {
            var session = GetSessionInfo(sessionId);
            return GetSession(context, session);
        }
        
        /// <summary>
        /// Renames a step in the left flow through the session; throws for an unknown session.
        /// </summary>
        public void SetLeftFlowStepName(AbstractUserContext userContext, string sessionId, string stepId, string name)
        {
            var session = GetSessionInfo(sessionId);
            session.SetLeftFlowStepName(stepId, name);
        }

        /// <summary>
        /// Renames a step in the top flow through the session; throws for an unknown session.
        /// </summary>
        public void SetTopFlowStepName(AbstractUserContext userContext, string sessionId, string stepId, string name)
        {
            var session = GetSessionInfo(sessionId);
            session.SetTopFlowStepName(stepId, name);
        }

        /// <summary>
        /// Marks the rule changed so MatrixRuleHasChanges reports true until the next save.
        /// </summary>
        public void SetChanged(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSessionInfo(sessionId);
            session.matrixRule.SetChanged();
        }

        /// <summary>
        /// Replaces the session's designer info, which SaveEditSession copies into the
        /// registration, and marks the rule changed.
        /// </summary>
        public void SetDesignerInfo(AbstractUserContext userContext, string sessionId, DesignerInfo info)
        {
            var session = GetSessionInfo(sessionId);
            session.DesignerInfo = info;
            session.matrixRule.SetChanged();
        }

        /// <summary>
        /// Uses the non-throwing lookup, so an unknown or already disposed session is silently
        /// ignored.
        /// </summary>
        public void SetDesignerChanged(AbstractUserContext userContext, string sessionId)
        {
            var session = GetSessionInfo(sessionId, false);
            session?.matrixRule.SetChanged();
        }
    }
}
