/*
 * Runs the designer's editing of flows. A session loads a flow, gives it a new GUID and stores it,
 * and every later call names that session and works on the one Flow object kept for it. Edits go
 * through the flow model's own methods, and the handlers hooked on the flow then record a rollback
 * event, push a notification to the session's client and mark the flow changed. Most public entry
 * points set the static flowSessionId first and then fetch the flow with GetFlowFromSession. Two
 * static composite toolboxes, read together with the thread-static ToolboxFlow, answer the toolbox
 * queries, and a per-client buffer of serialized step snippets carries copy and paste.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.DiagramTile;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service
{
    public sealed partial class FlowEditService
    {
        #region Toolbox factories

        /// <summary>
        /// The toolbox of ordinary flows, built on the system Components folder.
        /// </summary>
        internal static CompositeStepFactory rootToolboxFactory;

        /// <summary>
        /// The toolbox of diagram tile flows.
        /// </summary>
        internal static CompositeStepFactory businessToolboxFactory;

        /// <summary>
        /// The flow whose toolbox is being read on this thread; factories that depend on the flow
        /// (current folder, recycle bin) read it.
        /// </summary>
        [ThreadStatic]
        internal static Flow ToolboxFlow;

        /// <summary>
        /// Builds the root toolbox lazily on the first call, over the Components system folder of
        /// the current user context. Later calls return that same instance, so factories added to
        /// it afterwards stay in it.
        /// </summary>
        public static CompositeStepFactory GetRootToolboxFactory()
        {
            if (rootToolboxFactory == null)
            {
                string componentsFolderId = FolderService.Instance.GetSystemFolderID(UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components);
                rootToolboxFactory = CreateRootToolboxFactory(componentsFolderId);
            }
            return rootToolboxFactory;
        }

        /// <summary>
        /// Builds a composite toolbox over the given root folder with every standard step source.
        /// </summary>
        public static CompositeStepFactory CreateRootToolboxFactory(string rootToolboxFolderId)
        {
            // Every folder-based factory reads the given folder id. The registered step, snippet,
            // flow, current folder and annotation factories get false here, while
            // CreateBusinessToolboxFactory passes true to its snippet and annotation factories.
            CompositeStepFactory factory = new CompositeStepFactory();
            factory.AddFactory(new RegisteredStepFactory(rootToolboxFolderId, false));
            factory.AddFactory(new RegisteredSnippetFactory(rootToolboxFolderId, false));
            factory.AddFactory(new FlowStepFactory(rootToolboxFolderId, false));
            factory.AddFactory(new RuleStepFactory(rootToolboxFolderId));
            factory.AddFactory(new FormStepFactory(rootToolboxFolderId));
            factory.AddFactory(new EndFormStepFactory(rootToolboxFolderId));
            factory.AddFactory(new TextMergeStepFactory(rootToolboxFolderId));
            factory.AddFactory(new RunReportStepFactory(rootToolboxFolderId));
            factory.AddFactory(new ExternalFormReferenceStepFactory(rootToolboxFolderId));
            factory.AddFactory(new CurrentFolderStepFactory(false));
            factory.AddFactory(new InvokeMethodStepFactory());
            factory.AddFactory(new InvokeInternalServiceMethodStepFactory());
            factory.AddFactory(new InvokeExternalServiceMethodStepFactory());
            factory.AddFactory(new InvokeExternalWebServiceMethodStepFactory());
            factory.AddFactory(new AnnotationStepsStepFactory(false));
            factory.AddFactory(new FlowAnnotationFactory());
            factory.AddFactory(new ClipboardStepFactory());
            factory.AddFactory(new RecycleBinStepFactory());
            return factory;
        }

        /// <summary>
        /// Adds a module's step factory (its own toolbox categories and steps) to the root toolbox;
        /// modules call it from their initializers.
        /// </summary>
        public static void RegisterModuleBasedFlowStepFactory(IFlowEntityFactory factory)
        {
            // This goes through GetRootToolboxFactory, so a module that registers before
            // Initialize creates the root toolbox itself. Initialize then keeps that instance
            // instead of building a new one, and the module's factory survives.
            GetRootToolboxFactory().AddFactory(factory);
        }

        /// <summary>
        /// Holds diagram tile and business metric steps, snippets and annotations flagged true, and
        /// the clipboard. Unlike the root toolbox it is not created lazily: only Initialize builds
        /// it, so businessToolboxFactory is null until Initialize has run.
        /// </summary>
        private static CompositeStepFactory CreateBusinessToolboxFactory(string rootToolboxFolderId)
        {
            CompositeStepFactory factory = new CompositeStepFactory();
            factory.AddFactory(new DiagramTileStepFactory());
            factory.AddFactory(new BusinessMetricStepFactory());
            factory.AddFactory(new RegisteredSnippetFactory(rootToolboxFolderId, true));
            factory.AddFactory(new AnnotationStepsStepFactory(true));
            factory.AddFactory(new ClipboardStepFactory());
            return factory;
        }

        /// <summary>
        /// Builds both toolboxes. Factories registered before (SpecifiedStepFactory) stay in the
        /// root toolbox.
        /// </summary>
        public void Initialize()
        {
            // The folder id is looked up even when the root toolbox already exists, because the
            // business toolbox is always built from it.
            string componentsFolderId = FolderService.Instance.GetSystemFolderID(UserContextHolder.GetCurrent(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components);
            if (rootToolboxFactory == null)
            {
                rootToolboxFactory = CreateRootToolboxFactory(componentsFolderId);
            }
            // The business toolbox is rebuilt on every Initialize call and replaces the previous
            // instance, while the root toolbox is only created when missing.
            businessToolboxFactory = CreateBusinessToolboxFactory(componentsFolderId);
        }

        #endregion

        #region Session

        /// <summary>
        /// Each call opens a new session with a new GUID; the caller ends it with CancelFlowEdit.
        /// </summary>
        public FlowEditSession OpenFlowForEditing(AbstractUserContext userContext, string flowId)
        {
            // Loads the flow with all three flags false. GetFlowInfo and the external form lookups
            // pass false, true, true, and rollback passes true first.
            Flow flow = FlowEngine.LoadFlowByID(flowId, false, false, false);
            string sessionId = Guid.NewGuid().ToString();
            // The static flowSessionId points at the new session before the flow is registered
            // under it, as in the other entry points.
            FlowEditService.flowSessionId = sessionId;
            RegisterFlow(userContext, sessionId, flow);
            // The flow carries its session id, which ties the object back to its session;
            // PublishFlow and RollbackFlowEdits rely on it.
            flow.EditSessionId = sessionId;
            // Handlers are hooked after registration: they look the session up by the flow.
            HookAllEvents(flow);

            IFlowBehavior behavior = flow.GetFlowBehavior();
            FlowEditSession session = new FlowEditSession()
            {
                FlowSessionId = sessionId,
                ShowInitialScreen = flow.ShowStartupScreen,
                DesignerHeaderDisplayData = new DesignerHeaderDisplayData() { Title = flow.Name }
            };
            // A behavior decides the user message and the visible features. A behavior that
            // returns null features gives an empty list, while a flow with no behavior shows every
            // feature.
            if (behavior != null)
            {
                session.UserMessage = behavior.GetUserMessage(flow);
                // Feature names go to the client lowercased: an enum value named AbcDef is sent as
                // "abcdef".
                session.VisibleFeatures = behavior.GetVisibleDesignerFeatures(flow)?.Select(f => f.ToString().ToLower()).ToArray() ?? new string[0];
            }
            else
            {
                // With no behavior every FlowDesignerFeature value is listed, in the order
                // Enum.GetValues returns them.
                session.VisibleFeatures = Enum.GetValues(typeof(FlowDesignerFeature)).Cast<FlowDesignerFeature>().Select(f => f.ToString().ToLower()).ToArray();
            }
            return session;
        }

        public bool FlowHasChanges(AbstractUserContext userContext, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            // An unknown session id is rejected here with InvalidOperationException before the
            // session info is read.
            if (!FlowSessionExists(flowSessionId))
            {
                throw new InvalidOperationException("Unknown flow session.");
            }
            // IsChanged reports the SetChanged calls made by the event handlers and by the editing
            // methods in this class.
            return GetFlowInfoFromSession(flowSessionId).flow.IsChanged();
        }

        public void SaveFlow(AbstractUserContext userContext, string flowSessionId)
        {
            // Saving without preview passes null for both the preview and the thumbnail images.
            SaveFlowWithPreview(userContext, flowSessionId, null, null);
        }

        public void SaveFlowWithPreview(AbstractUserContext userContext, string flowSessionId, byte[] preview, byte[] thumbnail)
        {
            FlowEditService.flowSessionId = flowSessionId;
            if (!FlowSessionExists(flowSessionId))
            {
                throw new InvalidOperationException("Unknown flow session.");
            }
            FlowInfo info = GetFlowInfoFromSession(flowSessionId);
            // The issues are gathered with the same arguments GetValidationIssues uses. A null
            // result becomes an empty array, so the save overload always gets an array.
            ValidationIssue[] issues = info.flow.GetValidationIssues(false, true) ?? new ValidationIssue[0];
            // Hands the session info, the images and the issues to the internal SaveFlow overload,
            // which does the storing.
            SaveFlow(userContext, info, preview, thumbnail, issues);
        }

        /// <summary>
        /// A whitespace-only comment is not added to storage; it is still kept as the last comment.
        /// </summary>
        public void SaveFlowWithPreviewAndComment(AbstractUserContext userContext, string flowSessionId, byte[] preview, byte[] thumbnail, string comment)
        {
            FlowEditService.flowSessionId = flowSessionId;
            if (!FlowSessionExists(flowSessionId))
            {
                throw new InvalidOperationException("Unknown flow session.");
            }
            FlowInfo info = GetFlowInfoFromSession(flowSessionId);

            // LastComment is set on every call, also when the comment is null or blank.
            ElementRegistration.LastComment = comment;
            if (!string.IsNullOrWhiteSpace(comment))
            {
                // The comment is stored under the flow id before the flow is saved. If the save
                // below throws, the comment is already in storage.
                ConfigurationStorageService.Instance.AddComment(userContext, info.flowId, comment);
            }

            // Goes back through SaveFlowWithPreview, which checks the session again and collects
            // validation issues.
            SaveFlowWithPreview(userContext, flowSessionId, preview, thumbnail);
        }

        public void DisableStartupScreen(AbstractUserContext userContext, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Only the flag changes; SetChanged follows so that FlowHasChanges reports the edit.
            flow.ShowStartupScreen = false;
            flow.SetChanged();
        }

        public void EnableStartupScreen(AbstractUserContext userContext, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Mirrors DisableStartupScreen with the flag set to true.
            flow.ShowStartupScreen = true;
            flow.SetChanged();
        }

        /// <summary>
        /// Drops the unsaved edits of every session of this flow: each session gets the stored
        /// flow again and its designer is told to reload.
        /// </summary>
        public void RollbackFlowEdits(AbstractUserContext userContext, string flowId)
        {
            // Covers every edit session open on this flow id, so other clients editing the same
            // flow lose their unsaved edits too.
            foreach (string sessionId in GetEditSessionsForFlow(flowId))
            {
                // A session that no longer returns info is skipped rather than treated as an
                // error.
                FlowInfo info = GetFlowInfoFromSession(sessionId, false);
                if (info == null)
                {
                    continue;
                }
                // The old object is unhooked first, so later events raised on it no longer reach
                // the handlers of this service.
                UnhookAllEvents(info.flow);
                // A fresh stored flow is loaded for each session, so two sessions never share one
                // Flow object after a rollback.
                Flow stored = FlowEngine.LoadFlowByID(flowId, true, false, false);
                stored.EditSessionId = sessionId;
                info.flow = stored;
                // The context providers registered through RegisterSessionContext wrap the old
                // flow object, so they are dropped with it.
                info.Providers.RemoveAll();
                HookAllEvents(stored);
                // The reload notice goes out last, after the new flow is in place and hooked, so a
                // reload reads the rolled-back flow.
                ClientEventsService.SendEvent(sessionId, new FlowServiceReloadDesignerNotification(flowId));
            }
        }

        /// <summary>
        /// Saves the open edit session of the current client for this flow, if there is one.
        /// </summary>
        public void PublishFlow(AbstractUserContext userContext, string flowId)
        {
            Flow flow = GetFlowIAmEditing(flowId);
            // Publishing needs a flow that is open by this client, carries an edit session id, and
            // whose session still exists; anything else throws.
            if (flow == null || string.IsNullOrEmpty(flow.EditSessionId) || !FlowSessionExists(flow.EditSessionId))
            {
                throw new InvalidOperationException("Flow " + flowId + " is not open for editing.");
            }
            // Publishing is an ordinary save of that session, with validation issues and without
            // preview images.
            SaveFlow(userContext, flow.EditSessionId);
        }

        /// <summary>
        /// Stores a copy of one step as a snippet in the given folder, so it shows in the toolbox.
        /// </summary>
        public void CreateFlowStepTemplate(AbstractUserContext userContext, string flowSessionId, string stepId, string folderId, string name)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The step is looked up in the session copy, so unsaved edits of the step go into the
            // template.
            FlowStep step = flow.GetStepById(stepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // The step is cloned, so the stored snippet does not share objects with the live flow.
            // A single step needs no connections.
            StepGraphSnippet snippet = new StepGraphSnippet()
            {
                Steps = new FlowStep[] { ObjectGraphSerializer.Clone(step) },
                Connections = new StepConnection[0]
            };
            // A new registration id is made on each call, so saving the same step twice gives two
            // separate snippets. A blank name falls back to the step's name.
            ElementRegistration registration = new ElementRegistration()
            {
                ComponentRegistrationId = Guid.NewGuid().ToString(),
                Name = string.IsNullOrWhiteSpace(name) ? step.Name : name,
                EntityFolderID = folderId,
                ElementAttribute = new ElementType[] { ElementType.FlowSnippet }
            };
            // The serialized snippet is stored as the configuration data of the FlowSnippet
            // registration.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, registration, ObjectGraphSerializer.Serialize(snippet));
        }

        public TorveNor.ServiceLayer.Services.ConfigurationStorage.FlowInfo GetFlowInfo(AbstractUserContext userContext, string flowId)
        {
            // Reads the stored flow, not any session copy, so unsaved edits are not part of the
            // result.
            return new TorveNor.ServiceLayer.Services.ConfigurationStorage.FlowInfo(FlowEngine.LoadFlowByID(flowId, false, true, true));
        }

        #endregion

        #region Events

        /// <summary>
        /// Service handlers first, then the flow's own editing events; UnhookAllEvents removes
        /// them again.
        /// </summary>
        public override void HookAllEvents(Flow flow)
        {
            // These handlers send the client notifications; each one checks that the flow belongs
            // to a session before doing anything.
            flow.PropertyChanged += new PropertyChangedEventHandler(this.OnFlowPropertyChanged);
            flow.FlowStepAdded += new FlowStepEventHandler<FlowStep>(this.OnFlowStepAdded);
            flow.FlowStepLinkAdded += new FlowStepLinkEventHandler<FlowStep>(this.OnFlowStepLinkAdded);
            flow.FlowStepLinkRemoved += new FlowStepLinkEventHandler<FlowStep>(this.OnFlowStepLinkRemoved);
            flow.FlowStepRemoved += new FlowStepEventHandler<FlowStep>(this.OnFlowStepRemoved);

            flow.FlowAnnotationAdded += new FlowAnnotationEventHandler(this.OnFlowAnnotationAdded);
            flow.FlowAnnotationRemoved += new FlowAnnotationEventHandler(this.OnFlowAnnotationRemoved);
            flow.FlowAnnotationUpdated += new FlowAnnotationEventHandler(this.OnFlowAnnotationUpdated);

            // The flow's own editing events are hooked after the service handlers.
            flow.HookEditingEvents();
        }

        /// <summary>
        /// A change of the flow itself or of one of its steps: the rollback point is recorded and
        /// the designer gets the new display data.
        /// </summary>
        protected override void OnFlowPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A step sender is handled against the step's own flow, which is the flow that gets
            // the rollback event and the change mark.
            if (sender is FlowStep step)
            {
                Flow stepFlow = step.Flow;
                // A step with no flow, or whose flow is in no session, is ignored.
                if (stepFlow == null || !FlowSessionExists(stepFlow, out string stepSessionId)) return;

                // The rollback text names the step and the property: a step "Check" whose "Amount"
                // changes gives "Step Check Amount changed". With null args the property part is
                // empty.
                AddRollbackEvent(stepSessionId, "Step " + step.Name + " " + args?.PropertyName + " changed");
                // The update carries fresh display data and the step's current validation issues,
                // so the designer can redraw the step and its warnings in one event.
                FlowServiceStepNotification notification = new FlowServiceStepNotification(stepFlow.Id, step.Id, FlowServiceNotificationType.Update)
                {
                    ChangedPropertyName = args?.PropertyName,
                    DisplayData = new StepDisplayData(step),
                    ValidationIssues = step.GetValidationIssues()
                };
                ClientEventsService.SendEvent(stepSessionId, notification);
                stepFlow.SetChanged();
                return;
            }

            Flow flow = sender as Flow;
            // Any other sender that is not a Flow in a session is ignored.
            if (flow == null || !FlowSessionExists(flow, out string sessionId)) return;

            AddRollbackEvent(sessionId, "Flow " + args?.PropertyName + " changed");
            // Two notices go out for a flow change: the property name, then the full settings
            // display data.
            ClientEventsService.SendEvent(sessionId, new FlowPropertyChangedNotification(flow.Id) { ChangedPropertyName = args?.PropertyName });
            ClientEventsService.SendEvent(sessionId, new FlowServiceSettingsNotification(flow.Id) { DisplayData = new FlowDisplayData(flow) });
            flow.SetChanged();
        }

        private void OnFlowStepAdded(object sender, FlowStepEventArgs<FlowStep> args)
        {
            // The flow is taken from the event args, not from the sender, and must be in a
            // session.
            Flow flow = args?.Flow as Flow;
            if (flow == null || !FlowSessionExists(flow, out string sessionId)) return;

            AddRollbackEvent(sessionId, "Step Added");
            // Add notices carry the step's display data and validation issues. The Delete notice
            // in OnFlowStepRemoved carries only the ids.
            FlowServiceStepNotification notification = new FlowServiceStepNotification(flow.Id, args.FlowStep.Id, FlowServiceNotificationType.Add)
            {
                DisplayData = new StepDisplayData(args.FlowStep),
                ValidationIssues = args.FlowStep.GetValidationIssues()
            };
            ClientEventsService.SendEvent(sessionId, notification);
            flow.SetChanged();
        }

        private void OnFlowStepRemoved(object sender, FlowStepEventArgs<FlowStep> args)
        {
            Flow flow = args?.Flow as Flow;
            if (flow == null || !FlowSessionExists(flow, out string sessionId)) return;

            AddRollbackEvent(sessionId, "Step Removed");
            ClientEventsService.SendEvent(sessionId, new FlowServiceStepNotification(flow.Id, args.FlowStep.Id, FlowServiceNotificationType.Delete));
            flow.SetChanged();
        }

        private void OnFlowStepLinkAdded(object sender, FlowStepLinkEventArgs<FlowStep> args)
        {
            Flow flow = args?.Flow as Flow;
            if (flow == null || !FlowSessionExists(flow, out string sessionId)) return;

            AddRollbackEvent(sessionId, "Connection Added");
            // The new connection's display data travels with the Add notice, so the designer can
            // draw it without asking again.
            FlowServiceConnectionNotification notification = new FlowServiceConnectionNotification(flow.Id, args.Link.Id, FlowServiceNotificationType.Add)
            {
                DisplayData = new StepConnectionData(args.Link)
            };
            ClientEventsService.SendEvent(sessionId, notification);
            flow.SetChanged();
        }

        private void OnFlowStepLinkRemoved(object sender, FlowStepLinkEventArgs<FlowStep> args)
        {
            Flow flow = args?.Flow as Flow;
            if (flow == null || !FlowSessionExists(flow, out string sessionId)) return;

            AddRollbackEvent(sessionId, "Connection Removed");
            // Like step removal, a connection Delete notice carries only the flow id and the
            // connection id.
            ClientEventsService.SendEvent(sessionId, new FlowServiceConnectionNotification(flow.Id, args.Link.Id, FlowServiceNotificationType.Delete));
            flow.SetChanged();
        }

        #endregion

        #region Step naming

        /// <summary>
        /// Names a new step after what it wraps: a step from a registered factory keeps the name
        /// the factory gave it, any other step is named after its wrapped step.
        /// </summary>
        private static void SetDefaultStepName(Flow flow, FlowStep flowStep, bool hasRegisteredProviders)
        {
            // The factory's name is kept only when there are registered providers and the name is
            // not blank; otherwise the wrapped step's ToString is used.
            string baseName = hasRegisteredProviders && !string.IsNullOrWhiteSpace(flowStep.Name)
                ? flowStep.Name
                : flowStep.WrappedStep?.ToString();
            // object.ToString returns the full type name when a step does not override it, so such
            // a result is replaced. A wrapped step of a type like A.B.RuleStep then gets the base
            // name "RuleStep".
            if (string.IsNullOrWhiteSpace(baseName) || baseName == flowStep.WrappedStep?.GetType().FullName)
            {
                // With no wrapped step at all the base name is "Step".
                baseName = flowStep.WrappedStep?.GetType().Name ?? "Step";
            }
            SetDefaultStepName(flow, flowStep, baseName);
        }

        /// <summary>
        /// Gives the step the name, made unique among the flow's other steps by a number:
        /// "Name", "Name 2", "Name 3", ...
        /// </summary>
        public static void SetDefaultStepName(Flow flow, FlowStep flowStep, string name)
        {
            // The step itself is left out, so naming a step that is already in the flow does not
            // count its own name. A null flow gives no used names.
            string[] usedNames = (flow?.Steps ?? new FlowStep[0]).Where(s => s != flowStep).Select(s => s.Name).ToArray();
            string newName = name;
            int i = 2;
            // With "Rule" and "Rule 2" in use, the name "Rule" becomes "Rule 3". Only names equal
            // to the candidate count, so "Rule 5" alone does not stop "Rule".
            while (usedNames.Contains(newName))
            {
                newName = name + " " + i++;
            }
            flowStep.Name = newName;
        }

        /// <summary>
        /// A link made from a step path that already has a connection replaces that connection.
        /// </summary>
        private static void TestForExistingConnectionToReplace(StepCreationInfo additionalInfo, Flow flow, FlowStep flowStep)
        {
            // An unknown from-step means there is nothing to replace.
            FlowStep fromStep = flow.GetStepById(additionalInfo.LinkFromStepId);
            if (fromStep == null)
            {
                return;
            }
            // Outbound connections on that path are copied to an array before any removal. Any
            // that do not already lead to the new step are removed, and one that does is kept.
            foreach (StepConnection existing in flow.GetOutboundConnectionsFromStep(fromStep, additionalInfo.LinkFromStepPath).ToArray())
            {
                if (existing.ToStep != flowStep)
                {
                    flow.RemoveStepConnection(existing);
                }
            }
        }

        #endregion

        #region Metadata

        public DataDescription[] GetFlowDataDescriptions(AbstractUserContext userContext, string flowSessionId, string path, DataDescriptionType descriptionType)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // A null result from FlowUtilities becomes an empty array, so callers can enumerate
            // it.
            return FlowUtilities.GetFlowDataDescription(flow, descriptionType, path) ?? new DataDescription[0];
        }

        public DataDescriptionWithValue[] GetDataDescriptionsWithValue(AbstractUserContext userContext, string flowSessionId, DataDescriptionType descriptionType)
        {
            // Pairs the whole flow data (null path) with the session's sample values.
            return DataDescriptionWithValue.Create(GetFlowDataDescriptions(userContext, flowSessionId, null, descriptionType), GetSessionSampleData(flowSessionId));
        }

        public DataDescriptionWithValue[] GetSubDataDescriptionsWithValue(AbstractUserContext userContext, string flowSessionId, DataDescriptionType descriptionType, string path)
        {
            return DataDescriptionWithValue.Create(GetFlowDataDescriptions(userContext, flowSessionId, path, descriptionType), GetSessionSampleData(flowSessionId));
        }

        /// <summary>
        /// The data readable (or writable) at the step: what the steps before it produce, plus
        /// the flow inputs.
        /// </summary>
        public DataDescription[] GetDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, DataDescriptionType descriptionType)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // An empty step id gives the whole flow's data, the same as GetFlowDataDescriptions
            // with a null path.
            if (string.IsNullOrEmpty(flowStepId))
            {
                return FlowUtilities.GetFlowDataDescription(flow, descriptionType, null) ?? new DataDescription[0];
            }
            // An unknown step id throws instead of returning empty data.
            if (flow.GetStepById(flowStepId) == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // The false here is the same argument passed in GetOutboundDataForStep and
            // CreateLinkedElementForStep.
            return flow.GetDataDescriptionsForStep(flowStepId, descriptionType, false) ?? new DataDescription[0];
        }

        public DataDescriptionWithValue[] GetDataDescriptionsWithValueForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, DataDescriptionType descriptionType)
        {
            return DataDescriptionWithValue.Create(GetDataDescriptionsForStep(userContext, flowSessionId, flowStepId, descriptionType), GetSessionSampleData(flowSessionId));
        }

        public DataDescription[] GetSubDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType descriptionType)
        {
            DataDescription[] data = GetDataDescriptionsForStep(userContext, flowSessionId, flowStepId, descriptionType);
            // An empty path returns the step's data unfiltered; otherwise only the part under the
            // path is returned.
            if (string.IsNullOrEmpty(path))
            {
                return data;
            }
            return data.GetDataDescriptions(path, descriptionType, false) ?? new DataDescription[0];
        }

        /// <summary>
        /// One pair per path: the path as name, its sub data as value.
        /// </summary>
        public DataPair[] GetSubDataDescriptionsForStepPaths(AbstractUserContext userContext, string flowSessionId, string flowStepId, string[] paths, DataDescriptionType descriptionType)
        {
            DataDescription[] data = GetDataDescriptionsForStep(userContext, flowSessionId, flowStepId, descriptionType);
            // Each path is resolved against the same step data. Paths ["", "Customer"] give ("",
            // all data) and ("Customer", its sub data). A null path list gives no pairs.
            return (paths ?? new string[0])
                .Select(p => new DataPair(p, string.IsNullOrEmpty(p) ? data : (data.GetDataDescriptions(p, descriptionType, false) ?? new DataDescription[0])))
                .ToArray();
        }

        public DataDescriptionWithValue[] GetSubDataDescriptionsWithValueForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType descriptionType)
        {
            return DataDescriptionWithValue.Create(GetSubDataDescriptionsForStep(userContext, flowSessionId, flowStepId, path, descriptionType), GetSessionSampleData(flowSessionId));
        }

        public DataPair[] SearchDataDescriptions(AbstractUserContext userContext, string flowSessionId, string criteria, DataDescriptionType descriptionType)
        {
            DataDescription[] data = GetFlowDataDescriptions(userContext, flowSessionId, null, descriptionType);
            // Flow constants are skipped before the search, so they are never search results.
            return DataUtilities.SearchDataDescriptions(data.SkipFlowConstants().ToArray(), criteria, 5, descriptionType).ToDataPairs().ToArray();
        }

        /// <summary>
        /// Like SearchDataDescriptions, with each found description paired with its sample value.
        /// </summary>
        public DataPair[] SearchDataDescriptionsWithValue(AbstractUserContext userContext, string flowSessionId, string criteria, DataDescriptionType descriptionType)
        {
            // The sample data is read once and reused for every result.
            DataPair[] sample = GetSessionSampleData(flowSessionId);
            // Only results whose value is a DataDescription are wrapped with sample values; other
            // values pass through unchanged.
            return SearchDataDescriptions(userContext, flowSessionId, criteria, descriptionType)
                .Select(p => new DataPair(p.Name, p.OutputValue is DataDescription dd ? (object)DataDescriptionWithValue.Create(dd, sample) : p.OutputValue))
                .ToArray();
        }

        public DataPair[] SearchDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string criteria, DataDescriptionType descriptionType)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Search at a step is left entirely to the flow, with the step id and the criteria.
            return flow.SearchDataDescriptions(flowStepId, criteria, descriptionType);
        }

        /// <summary>
        /// The data a step hands on along one of its outcome paths: its outcome data, and with
        /// includeExisting also the data already in the flow at the step.
        /// </summary>
        public DataDescription[] GetOutboundDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string outcomePath, string dataPath, DataDescriptionType descriptionType, bool includeExisting)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // Existing data is added first, so the outcome data can override it by name.
            List<DataDescription> data = new List<DataDescription>();
            if (includeExisting)
            {
                data.AddRange(flow.GetDataDescriptionsForStep(flowStepId, descriptionType, false) ?? new DataDescription[0]);
            }
            // An unknown outcome name gives no outcome data, and then only the existing data (if
            // requested) is returned.
            OutcomeScenarioData outcome = step.GetOutcomeScenarioByName(outcomePath, false);
            foreach (DataDescription dd in outcome?.OutputData ?? new DataDescription[0])
            {
                // Outcome data replaces existing data of the same name. Existing [Customer, Total]
                // and outcome [Total] give [Customer, Total] with Total from the outcome, placed
                // last.
                data.RemoveAll(d => d.Name == dd.Name);
                data.Add(dd);
            }
            DataDescription[] result = data.ToArray();
            if (string.IsNullOrEmpty(dataPath))
            {
                return result;
            }
            // A non-empty data path narrows the merged list to the part under that path.
            return result.GetDataDescriptions(dataPath, descriptionType, false) ?? new DataDescription[0];
        }

        public DataDescriptionWithValue[] GetOutboundDataWithValueForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string outcomePath, string dataPath, DataDescriptionType descriptionType, bool includeExisting)
        {
            return DataDescriptionWithValue.Create(GetOutboundDataForStep(userContext, flowSessionId, flowStepId, outcomePath, dataPath, descriptionType, includeExisting), GetSessionSampleData(flowSessionId));
        }

        /// <summary>
        /// The steps that can run before this one, each with the path it arrives on.
        /// </summary>
        public PreviousStepInformation[] GetPreviousSteps(AbstractUserContext userContext, string flowSessionId, string flowStepId, bool incluseSelf)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // Entries without a step are dropped. The step itself is dropped unless incluseSelf is
            // set, because a loop can list the step among its own predecessors.
            List<PreviousStepInformation> list = step.GetStepsBeforeStep()
                .Where(p => p.Step != null && (incluseSelf || p.Step != step))
                .Select(p => new PreviousStepInformation()
                {
                    StepId = p.Step.Id,
                    StepName = p.Step.Name,
                    OutboundPath = p.OutcomeName,
                    HasOutcomeData = p.Step.HasOutcomeData(p.OutcomeName)
                })
                .ToList();
            return list.ToArray();
        }

        /// <summary>
        /// The previous steps plus the step itself on the given outcome path.
        /// </summary>
        public PreviousStepInformation[] GetPreviousStepsAndSelf(AbstractUserContext userContext, string flowSessionId, string flowStepId, string outcomePath)
        {
            List<PreviousStepInformation> list = new List<PreviousStepInformation>(GetPreviousSteps(userContext, flowSessionId, flowStepId, false));
            // The step is not checked for null here because GetPreviousSteps above has already
            // thrown for an unknown id.
            FlowStep step = GetFlowFromSession(flowSessionId, true).GetStepById(flowStepId);
            // The step itself goes last, on the outcome path the caller names.
            list.Add(new PreviousStepInformation()
            {
                StepId = step.Id,
                StepName = step.Name,
                OutboundPath = outcomePath,
                HasOutcomeData = step.HasOutcomeData(outcomePath)
            });
            return list.ToArray();
        }

        /// <summary>
        /// Where a flow data item is used: the steps that take it as input and the steps that
        /// write it.
        /// </summary>
        public StepDataInformation[] GetDataUsageInformation(AbstractUserContext userContext, string flowSessionId, string dataPath)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            List<StepDataInformation> list = new List<StepDataInformation>();
            // Readers are listed before writers. A step that both reads and writes the path
            // appears twice, once of each type.
            foreach (FlowStep step in FlowUtilities.GetStepsUsingDataAsInput(flow, dataPath) ?? new FlowStep[0])
            {
                list.Add(new StepDataInformation() { MappingType = StepDataInformationType.Input, DataPath = dataPath, StepId = step.Id });
            }
            foreach (FlowStep step in FlowUtilities.GetStepsUsingDataAsOutput(flow, dataPath) ?? new FlowStep[0])
            {
                list.Add(new StepDataInformation() { MappingType = StepDataInformationType.Output, DataPath = dataPath, StepId = step.Id });
            }
            return list.ToArray();
        }

        #endregion

        #region Display and layout

        public void SetStepDisplayData(AbstractUserContext userContext, string flowSessionId, StepDisplayData[] displayData)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Entries whose step id is not found are skipped; a null array changes nothing.
            foreach (StepDisplayData data in displayData ?? new StepDisplayData[0])
            {
                FlowStep step = flow.GetStepById(data.StepID);
                if (step != null)
                {
                    data.UpdateStep(step);
                }
            }
            // The flow is marked changed even if no entry matched a step.
            flow.SetChanged();
        }

        public ExternalFormStepInfo GetExternalFormStepInfoForFlowInSession(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowStep step = GetFlowFromSession(flowSessionId, true).GetStepById(flowStepId);
            // Returns null for an unknown step instead of throwing, unlike most step lookups in
            // this class.
            return step == null ? null : new ExternalFormStepInfo(step);
        }

        public ExternalFormStepInfo GetExternalFormStepInfoForFlow(AbstractUserContext userContext, string flowId, string flowStepId)
        {
            // Reads the stored flow, not the session copy; a missing flow or step gives null.
            FlowStep step = FlowEngine.LoadFlowByID(flowId, false, true, true)?.GetStepById(flowStepId);
            return step == null ? null : new ExternalFormStepInfo(step);
        }

        public StepInfo[] GetAllExternalFormStepInfoForFlow(AbstractUserContext userContext, string flowId)
        {
            Flow flow = FlowEngine.LoadFlowByID(flowId, false, true, true);
            // Only steps whose info has a StepType are kept.
            return (flow?.Steps ?? new FlowStep[0])
                .Select(s => new ExternalFormStepInfo(s))
                .Where(i => i.StepType != null)
                .Select(i => (StepInfo)i)
                .ToArray();
        }

        public DataPair[] GetDefaultEditorDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowStep step = GetFlowFromSession(flowSessionId, true).GetStepById(flowStepId);
            // Steps whose wrapped step has no default editor give an empty array.
            return (step?.WrappedStep as IStepWithDefaultEditor)?.GetDefaultEditorData() ?? new DataPair[0];
        }

        public DataPair[] GetDefaultHtmlEditorDataForStep(AbstractUserContext context, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowStep step = GetFlowFromSession(flowSessionId, true).GetStepById(flowStepId);
            return (step?.WrappedStep as IStepWithDefaultHtmlEditor)?.GetDefaultHtmlEditorData() ?? new DataPair[0];
        }

        #endregion

        #region Step editing

        /// <summary>
        /// Adds a copy of the step at the given point, with new ids and a unique name.
        /// </summary>
        public NewFlowEntityInfo DuplicateStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, int x, int y, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // The clone gets new ids and a unique name when it is added. Its group is cleared so
            // the copy does not join the original's group.
            FlowStep copy = ObjectGraphSerializer.Clone(step);
            copy.StepGroupId = null;
            // The copy keeps the original's width and height but is placed at the given point.
            return AddStepInternal(userContext, flowSessionId, null, x, y, step.Width, step.Height, additionalInfo, copy);
        }

        public void ReplaceStep(AbstractUserContext userContext, string flowSessionId, string existingStepId, string[] stepConfigNodes, string stepConfigId)
        {
            ReplaceStepWithAdditionalInfo(userContext, flowSessionId, existingStepId, stepConfigNodes, stepConfigId, null);
        }

        /// <summary>
        /// Puts a new step from the toolbox in the place of an existing one: the new step takes
        /// its position and its connections, then the old step is removed.
        /// </summary>
        public void ReplaceStepWithAdditionalInfo(AbstractUserContext userContext, string flowSessionId, string existingStepId, string[] stepConfigNodes, string stepConfigId, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep existing = flow.GetStepById(existingStepId);
            if (existing == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // The connections are captured before the new step is added, so they are those of the
            // old step only.
            StepConnection[] inbound = flow.GetInboundConnectionsFromStep(existing).ToArray();
            StepConnection[] outbound = flow.GetOutboundConnectionsFromStep(existing).ToArray();

            NewFlowEntityInfo added = AddStepWithAdditionalInfo(userContext, flowSessionId, stepConfigNodes, stepConfigId, existing.X, existing.Y, existing.Width, existing.Height, additionalInfo);
            FlowStep newStep = flow.GetStepById(added.EntityId);
            // If no new step shows up, the method stops and the old step stays in place.
            if (newStep == null)
            {
                return;
            }
            // The new step joins the old step's group, if it had one.
            newStep.StepGroupId = existing.StepGroupId;

            foreach (StepConnection link in inbound)
            {
                // Every inbound connection is recreated to the new step, keeping its ports and
                // waypoints.
                flow.AddStepConnection(link.FromStep, link.FromOutcomeName, link.FromPortNumber, newStep, link.ToPortNumber, link.Waypoints ?? new StepConnectionWaypoint[0]);
            }
            string[] newOutcomes = (newStep.OutcomeScenarios ?? new OutcomeScenarioData[0]).Select(o => o.ExitPointName).ToArray();
            // Outbound connections are recreated only for paths the new step has. If the old step
            // linked "Yes" and "No" and the new step has "No" and "Done", only the "No" link is
            // kept.
            foreach (StepConnection link in outbound.Where(l => newOutcomes.Contains(l.FromOutcomeName)))
            {
                flow.AddStepConnection(newStep, link.FromOutcomeName, link.FromPortNumber, link.ToStep, link.ToPortNumber, link.Waypoints ?? new StepConnectionWaypoint[0]);
            }
            // Removing the old step last also removes its original connections.
            RemoveStep(userContext, flowSessionId, existingStepId);
        }

        /// <summary>
        /// Removes the step's connections, then the step. Steps that may not be removed (the
        /// start step) raise a business rule error.
        /// </summary>
        public void RemoveStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                // An unknown step id is ignored, so removing twice is harmless.
                return;
            }
            if (step.WrappedStep is StartStep)
            {
                throw new BusinessRuleException("The start step cannot be removed.");
            }
            // The flow is marked changed before anything is removed.
            flow.SetChanged();
            // Inbound and outbound connections are copied to an array first, so removing them does
            // not change the sequence being walked.
            foreach (StepConnection link in flow.GetInboundConnectionsFromStep(step).Concat(flow.GetOutboundConnectionsFromStep(step)).ToArray())
            {
                flow.RemoveStepConnection(link);
            }
            // The step gets its BeforeRemoveFlowStep call while it is still in the flow.
            step.BeforeRemoveFlowStep();
            flow.RemoveStep(step);
        }

        /// <summary>
        /// Puts a new step in the middle of a connection: from -> new step -> to.
        /// </summary>
        public NewFlowEntityInfo PlaceStepOnConnection(AbstractUserContext userContext, string flowSessionId, string stepConnectionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            StepConnection connection = flow.GetStepConnectionById(stepConnectionId);
            if (connection == null)
            {
                throw new InvalidOperationException("Step connection not found.");
            }
            // The new step is created first, so a failure here leaves the connection untouched.
            NewFlowEntityInfo added = AddStepWithAdditionalInfo(userContext, flowSessionId, stepConfigNodes, stepConfigId, x, y, width, height, additionalInfo);
            FlowStep newStep = flow.GetStepById(added.EntityId);
            if (newStep == null)
            {
                // Without a new step the connection stays as it was.
                return added;
            }
            // The endpoints and the outcome are read before the connection is removed.
            FlowStep from = connection.FromStep;
            string fromOutcome = connection.FromOutcomeName;
            FlowStep to = connection.ToStep;
            flow.RemoveStepConnection(connection);

            // The old source path now leads into the new step on its port 0. ConnectClosestPorts
            // lets the designer choose ports by position.
            StepConnection inbound = flow.AddStepConnection(from, fromOutcome, connection.FromPortNumber, newStep, 0);
            inbound.ConnectClosestPorts = true;
            // The new step leaves through its first outcome. A step with no outcomes leaves the
            // old target unconnected.
            string firstOutcome = (newStep.OutcomeScenarios ?? new OutcomeScenarioData[0]).Select(o => o.ExitPointName).FirstOrDefault();
            if (firstOutcome != null)
            {
                StepConnection outbound = flow.AddStepConnection(newStep, firstOutcome, 0, to, connection.ToPortNumber);
                outbound.ConnectClosestPorts = true;
            }
            // Only the inbound connection is returned to the caller.
            added.ConnectionData = new StepConnectionData(inbound);
            return added;
        }

        #endregion

        #region Connections

        public void SetStepConnectionDisplayData(AbstractUserContext userContext, string flowSessionId, StepConnectionData[] displayData)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Entries whose connection is not found are skipped.
            foreach (StepConnectionData data in displayData ?? new StepConnectionData[0])
            {
                StepConnection connection = flow.GetStepConnectionById(data.Id);
                if (connection == null)
                {
                    continue;
                }
                connection.FromPortNumber = data.FromPortNumber;
                connection.ToPortNumber = data.ToPortNumber;
                connection.ConnectClosestPorts = data.ConnectClosestPorts;
                connection.OverrideWidth = data.OverrideWidth;
                connection.StrokeWidth = data.StrokeWidth;
                connection.StrokeDashArray = data.StrokeDashArray;
                // The waypoints are replaced as a whole; a null list clears them.
                connection.Waypoints = (data.Waypoints ?? new StepConnectionWaypointData[0])
                    .Select(w => new StepConnectionWaypoint() { X = w.X, Y = w.Y })
                    .ToArray();
            }
            // The flow is marked changed even if no entry matched.
            flow.SetChanged();
        }

        public void AddStepConnection(AbstractUserContext userContext, string flowSessionId, string fromStepId, string fromStepPathName, int fromPortNumber, string toStepId, int toPortNumber)
        {
            AddStepConnectionWithAdditionalInfo(userContext, flowSessionId, fromStepId, fromStepPathName, fromPortNumber, toStepId, toPortNumber, null);
        }

        /// <summary>
        /// A path can have only one connection, so an existing connection on the same path is
        /// replaced.
        /// </summary>
        public void AddStepConnectionWithAdditionalInfo(AbstractUserContext userContext, string flowSessionId, string fromStepId, string fromStepPathName, int fromPortNumber, string toStepId, int toPortNumber, StepConnectionCreationInfo additionalInfo)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep from = flow.GetStepById(fromStepId);
            FlowStep to = flow.GetStepById(toStepId);
            if (from == null || to == null)
            {
                // Both ends must exist in this session's flow.
                throw new InvalidOperationException("Flow step not found.");
            }
            // Connections into the start step are refused with a business rule error.
            if (to.WrappedStep is StartStep)
            {
                throw new BusinessRuleException("The start step cannot have inbound connections.");
            }
            flow.SetChanged();
            // A blank path name skips the replacement, so existing connections are kept and a
            // second one is added.
            if (!string.IsNullOrWhiteSpace(fromStepPathName))
            {
                // Connections on the same path are copied to an array and removed before the new
                // one is added.
                foreach (StepConnection existing in flow.GetOutboundConnectionsFromStep(from, fromStepPathName).ToArray())
                {
                    flow.RemoveStepConnection(existing);
                }
            }
            StepConnectionWaypoint[] waypoints = (additionalInfo?.Waypoints ?? new StepConnectionWaypointData[0])
                .Select(w => new StepConnectionWaypoint() { X = w.X, Y = w.Y })
                .ToArray();
            StepConnection connection = flow.AddStepConnection(from, fromStepPathName, fromPortNumber, to, toPortNumber, waypoints);
            if (additionalInfo != null && additionalInfo.ConnectClosestPorts)
            {
                connection.ConnectClosestPorts = true;
            }
            // The flow's behavior, if any, is told about the change at the from step after the
            // connection exists.
            flow.GetFlowBehavior()?.AfterStructureChange(flow, from);
        }

        public void RemoveStepConnection(AbstractUserContext userContext, string flowSessionId, string stepConnectionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            StepConnection connection = flow.GetStepConnectionById(stepConnectionId);
            if (connection == null)
            {
                // An unknown connection id is a no-op and does not mark the flow changed.
                return;
            }
            flow.SetChanged();
            flow.RemoveStepConnection(connection);
        }

        #endregion

        #region Property editing contexts

        public string GetEditContextForAnnotation(AbstractUserContext userContext, string flowSessionId, string annotationId)
        {
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The context id joins a kind tag, the session, the flow name and the entity with "|".
            // Session "s1", flow "Order" and annotation "a7" give "FLOW_ANN|s1|Order|a7".
            return "FLOW_ANN|" + flowSessionId + "|" + flow.Name + "|" + annotationId;
        }

        public string GetEditContextForFlow(AbstractUserContext userContext, string flowSessionId)
        {
            Flow flow = GetFlowFromSession(flowSessionId, true);
            return "FLOW|" + flowSessionId + "|" + flow.Name;
        }

        public string GetEditContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, bool includeMapping)
        {
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The last field is "true" or "false", taken from includeMapping.
            return "FLOW_STEP|" + flowSessionId + "|" + flow.Name + "|" + flowStepId + "|" + (includeMapping ? "true" : "false");
        }

        /// <summary>
        /// Registers the input mapping editor of the step and returns its context id.
        /// </summary>
        public string GetInputMappingContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string outputMappingContextId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The id depends only on the session and the step, so asking again registers a new
            // provider under the same id.
            string id = "FLOW_STEP_INPUTS|" + flowSessionId + "|" + flowStepId;
            IContextProvider provider = flow.GetInputMappingContextProvider(flowStepId);
            if (provider == null)
            {
                // A null provider is reported as a missing step.
                throw new InvalidOperationException("Flow step not found.");
            }
            RegisterSessionContext(flowSessionId, id, new FlowContextProvider(flow, provider));
            return id;
        }

        /// <summary>
        /// Registers the output mapping editor of the step and returns its context id.
        /// </summary>
        public string GetOutputMappingContextForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            string id = "FLOW_STEP_OUTPUTS|" + flowSessionId + "|" + flowStepId;
            // The output mapping editor wraps the step in a MappingConsumerContextProvider created
            // with false.
            RegisterSessionContext(flowSessionId, id, new FlowContextProvider(flow, new MappingConsumerContextProvider(step, false)));
            return id;
        }

        /// <summary>
        /// One entity edits as that entity; several are edited together as a multi-edit of the
        /// steps among them.
        /// </summary>
        public string GetEditContextForEntities(AbstractUserContext userContext, string flowSessionId, string[] entityIds)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            string[] ids = entityIds ?? new string[0];
            // A single id is tried as a step, then an annotation, then a connection.
            if (ids.Length == 1)
            {
                if (flow.GetStepById(ids[0]) != null)
                {
                    return GetEditContextForStep(userContext, flowSessionId, ids[0], false);
                }
                if ((flow.Annotations ?? new FlowAnnotation[0]).Any(a => a.Id == ids[0]))
                {
                    return GetEditContextForAnnotation(userContext, flowSessionId, ids[0]);
                }
                if (flow.GetStepConnectionById(ids[0]) != null)
                {
                    return GetEditContextForConnection(userContext, flowSessionId, ids[0]);
                }
            }
            // Ids that are not steps are ignored, so an id that matched nothing above also ends
            // here.
            FlowStep[] steps = ids.Select(id => flow.GetStepById(id)).Where(s => s != null).ToArray();
            if (steps.Length == 0)
            {
                // With no steps left, the flow's own context is used.
                return GetEditContextForFlow(userContext, flowSessionId);
            }
            // Step ids "s1" and "s2" in session "x" give "FLOW_MULTI|x|s1,s2"; the steps are
            // edited together by reflection.
            string contextId = "FLOW_MULTI|" + flowSessionId + "|" + string.Join(",", steps.Select(s => s.Id));
            RegisterSessionContext(flowSessionId, contextId, new FlowContextProvider(flow, new ReflectionContextProvider(steps)));
            return contextId;
        }

        public string GetEditContextForConnection(AbstractUserContext userContext, string flowSessionId, string connectionId)
        {
            Flow flow = GetFlowFromSession(flowSessionId, true);
            return "FLOW_LINK|" + flowSessionId + "|" + flow.Name + "|" + connectionId;
        }

        public string GetEditContextForFlowInputData(AbstractUserContext userContext, string flowSessionId)
        {
            Flow flow = GetFlowFromSession(flowSessionId, true);
            return "FLOW_INPUTS|" + flowSessionId + "|" + flow.Name;
        }

        /// <summary>
        /// Steps with their own input editor give its context; other steps use the standard input
        /// mapping context.
        /// </summary>
        public string GetCustomInputMappingContextId(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            // Always goes to the standard input mapping context, with no output mapping context
            // id.
            return GetInputMappingContextForStep(userContext, flowSessionId, flowStepId, null);
        }

        public DataDescription[] GetCustomDataDescriptionsForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string path, DataDescriptionType descriptionType)
        {
            // Returns the same data as GetSubDataDescriptionsForStep.
            return GetSubDataDescriptionsForStep(userContext, flowSessionId, flowStepId, path, descriptionType);
        }

        private static void RegisterSessionContext(string flowSessionId, string id, IContextProvider provider)
        {
            // The provider is registered globally under the id, and also stored in the session's
            // Providers so RollbackFlowEdits can drop it.
            ContextProviderRegistration.RegisterContext(id, provider);
            FlowInfo info = GetFlowInfoFromSession(flowSessionId, false);
            if (info != null)
            {
                info.Providers[id] = provider;
            }
            // AutoReset is set after the provider is registered and stored.
            provider.AutoReset = true;
        }

        #endregion

        #region Validation

        public ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The flow-wide issues go through the flow's own ProcessValidationIssues before they
            // are returned.
            return flow.ProcessValidationIssues(flow.GetValidationIssues(false, true));
        }

        public ValidationIssue[] GetValidationIssuesForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // Returns the issues of one step only, unlike GetValidationIssues.
            return step.GetValidationIssues();
        }

        #endregion

        #region Toolbox

        public string[] GetToolboxCategories(AbstractUserContext userContext, string flowSessionId, string[] nodes)
        {
            // The factory is fetched for the session first. ToolboxFlow is thread-static, so only
            // a value set on this thread is read, and when it is null the flow and folder ids
            // passed on are null.
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            Flow flow = ToolboxFlow;
            if (nodes == null || nodes.Length == 0)
            {
                // Null or empty nodes give the top level; otherwise the categories under the node
                // path.
                return factory.GetRootCategories(flow?.Id, flow?.FolderId) ?? new string[0];
            }
            return factory.GetSubCategories(nodes, flow?.Id, flow?.FolderId) ?? new string[0];
        }

        public FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, string flowSessionId, string[] nodes)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            Flow flow = ToolboxFlow;
            return factory.GetStepsInformation(nodes ?? new string[0], flow?.Id, flow?.FolderId) ?? new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// The steps that fit the anchor data of the given step.
        /// </summary>
        public FlowStepToolboxInformation[] GetToolboxInformationForStep(AbstractUserContext userContext, string flowSessionId, string stepId)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            // Anchor-based lookups get the session and step ids instead of the flow and folder
            // ids.
            return factory.FindStepsByAnchorData(flowSessionId, stepId) ?? new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchToolboxForStep(AbstractUserContext userContext, string flowSessionId, string stepId, string searchString)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            return factory.SearchStepsByAnchorData(flowSessionId, stepId, searchString) ?? new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] GetToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, string flowSessionId)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            Flow flow = ToolboxFlow;
            return factory.GetStepsInformationForDataDescription(data, flow?.Id, flow?.FolderId) ?? new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, string flowSessionId, string searchText)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            Flow flow = ToolboxFlow;
            return factory.SearchStepsInformationForDataDescription(data, flow?.Id, flow?.FolderId, searchText) ?? new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, string flowSessionId, string searchString, int maxRecords)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            Flow flow = ToolboxFlow;
            // maxRecords is passed through unchanged to the factory.
            return factory.SearchSteps(flow?.Id, flow?.FolderId, searchString, maxRecords) ?? new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext userContext, string flowSessionId)
        {
            IFlowEntityFactory factory = GetRootToolboxFactory(flowSessionId);
            Flow flow = ToolboxFlow;
            return factory.GetFavoriteSteps(flow?.Id, flow?.FolderId) ?? new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// The steps this user added last, in the recent list of the flow's behavior.
        /// </summary>
        public EntityHeaderData[] GetToolboxRecentSteps(AbstractUserContext userContext, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Uses the flow's behavior key; a flow with no behavior passes null.
            return RecentPickedEntityService.Instance.GetMyRecentPickedEntitiesForList(userContext, null, null, flow.GetFlowBehavior()?.FavoritesAndRecentKey);
        }

        #endregion

        #region Wrapper steps

        /// <summary>
        /// Points a step that wraps a registered element (form, rule, sub flow...) at another
        /// registration.
        /// </summary>
        public void SetWrapperStepTarget(AbstractUserContext userContext, string flowSessionId, string flowStepId, string registrationId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // Only steps whose wrapped step is an ElementRegistrationStepBase can be retargeted;
            // others throw.
            ElementRegistrationStepBase wrapper = step.WrappedStep as ElementRegistrationStepBase;
            if (wrapper == null)
            {
                throw new InvalidOperationException("Flow step does not wrap a registered element.");
            }
            // Only the registration id changes here; the flow is then marked changed.
            wrapper.RegistrationId = registrationId;
            flow.SetChanged();
        }

        /// <summary>
        /// Refreshes every step wrapping the registration, after that element changed.
        /// </summary>
        public void UpdateWrapperSteps(AbstractUserContext userContext, string flowSessionId, string registrationId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The flow is marked changed only when some step wrapped the registration.
            if (UpdateWrappedSteps(flow, registrationId))
            {
                flow.SetChanged();
            }
        }

        /// <summary>
        /// After an element was saved, the steps wrapping it in every open edit session take its
        /// new inputs and outcomes.
        /// </summary>
        public static void UpdateWrappedSteps(string registrationId)
        {
            // An empty registration id changes nothing.
            if (string.IsNullOrEmpty(registrationId))
            {
                return;
            }
            // The session values are copied to an array before the loop.
            foreach (FlowInfo info in flows.Values.ToArray())
            {
                // A session whose own flow is that registration is skipped, so a flow is never
                // refreshed against itself.
                if (info.flow != null && info.flowId != registrationId)
                {
                    UpdateWrappedSteps(info.flow, registrationId);
                }
            }
        }

        private static bool UpdateWrappedSteps(Flow flow, string registrationId)
        {
            bool updated = false;
            foreach (FlowStep step in flow.Steps)
            {
                ElementRegistrationStepBase wrapper = step.WrappedStep as ElementRegistrationStepBase;
                if (wrapper != null && wrapper.RegistrationId == registrationId)
                {
                    // The wrapper reloads its registration. Raising "WrappedStep" afterwards lets
                    // OnFlowPropertyChanged send new display data and validation issues for a step
                    // sender.
                    wrapper.RefreshRegistration(true);
                    step.OnPropertyChanged("WrappedStep");
                    updated = true;
                }
            }
            return updated;
        }

        /// <summary>
        /// Every loaded copy of a flow: the copies open in edit sessions (when
        /// includeEditSessions is set), then the stored flow.
        /// </summary>
        public static List<Flow> GetAllFlows(string flowId, bool includeEditSessions = true)
        {
            // An empty flow id gives an empty list.
            List<Flow> list = new List<Flow>();
            if (string.IsNullOrEmpty(flowId))
            {
                return list;
            }
            if (includeEditSessions)
            {
                // Session copies come first, and only sessions that hold a flow for this id are
                // used.
                list.AddRange(flows.Values.Where(info => info.flowId == flowId && info.flow != null).Select(info => info.flow));
            }
            // The stored flow is added last when it can be loaded.
            Flow stored = FlowEngine.LoadFlowByID(flowId, false, true, false);
            if (stored != null)
            {
                list.Add(stored);
            }
            return list;
        }

        #endregion

        #region Grouping

        public void GroupSteps(AbstractUserContext userContext, string flowSessionId, string[] flowStepIds)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Each call makes a new group id. Steps already in a group move to the new one, and
            // unknown ids are skipped.
            string groupId = Guid.NewGuid().ToString();
            foreach (string id in flowStepIds ?? new string[0])
            {
                FlowStep step = flow.GetStepById(id);
                if (step != null)
                {
                    step.StepGroupId = groupId;
                }
            }
            flow.SetChanged();
        }

        public FlowEditServiceEventsReturn GroupStepsWithEvents(AbstractUserContext userContext, string flowSessionId, string[] flowStepIds)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            // Events sent on this thread while grouping are caught by the sink and returned to the
            // caller.
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                GroupSteps(userContext, flowSessionId, flowStepIds);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }

        public void UnGroupSteps(AbstractUserContext userContext, string flowSessionId, string groupId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // Every step carrying the group id loses it.
            foreach (FlowStep step in flow.Steps.Where(s => s.StepGroupId == groupId))
            {
                step.StepGroupId = null;
            }
            flow.SetChanged();
        }

        public FlowEditServiceEventsReturn UnGroupStepsWithEvents(AbstractUserContext userContext, string flowSessionId, string groupId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            FlowEditServiceEventsReturn ret = new FlowEditServiceEventsReturn();
            // Like GroupStepsWithEvents, this returns the events raised on this thread while
            // ungrouping.
            using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
            {
                UnGroupSteps(userContext, flowSessionId, groupId);
                ret.Events = sink.GetEvents();
            }
            return ret;
        }

        #endregion

        #region Cut / Copy / Paste

        public bool CanPasteFlowStep(AbstractUserContext userContext, string clientId)
        {
            // The paste buffer is kept per client; an empty or missing entry means nothing to
            // paste.
            DisposableCopyPasteData data = copyPasteRepository[clientId];
            return data != null && data.Data != null && data.Data.Length > 0;
        }

        /// <summary>
        /// The step, or its whole group, goes to the client's paste buffer and to the toolbox
        /// clipboard, with the connections between the copied steps.
        /// </summary>
        public void CopyFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // A step in a group is copied with every step of its group.
            FlowStep[] steps = string.IsNullOrEmpty(step.StepGroupId)
                ? new FlowStep[] { step }
                : flow.Steps.Where(s => s.StepGroupId == step.StepGroupId).ToArray();
            // Only connections with both ends among the copied steps are kept; links to other
            // steps are dropped.
            StepConnection[] links = flow.StepConnections.Where(c => steps.Contains(c.FromStep) && steps.Contains(c.ToStep)).ToArray();

            // The snippet is cloned before it is serialized, so the buffer and the toolbox
            // clipboard do not share objects with the live flow.
            StepGraphSnippet snippet = ObjectGraphSerializer.Clone(new StepGraphSnippet() { Steps = steps, Connections = links });
            byte[] data = ObjectGraphSerializer.Serialize(snippet);
            // A new copy replaces the client's earlier buffer.
            copyPasteRepository[clientId] = new DisposableCopyPasteData(clientId, data, null);
            ClipboardStepFactory.AddToClipboard(snippet);
            // The session is told that paste data now exists.
            ClientEventsService.SendEvent(flowSessionId, new FlowServiceCopyPasteDataNotification(flow.Id, FlowServiceNotificationType.Add));
        }

        public void CutFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId)
        {
            // Copying first fills the paste buffer, so the cut steps can be pasted back.
            CopyFlowStep(userContext, clientId, flowSessionId, flowStepId);
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            // The group is worked out again, the same way CopyFlowStep does, and each member is
            // removed with RemoveStep.
            FlowStep[] steps = string.IsNullOrEmpty(step.StepGroupId)
                ? new FlowStep[] { step }
                : flow.Steps.Where(s => s.StepGroupId == step.StepGroupId).ToArray();
            foreach (FlowStep s in steps)
            {
                RemoveStep(userContext, flowSessionId, s.Id);
            }
        }

        /// <summary>
        /// Returns false when the client has nothing to paste.
        /// </summary>
        public bool PasteFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId)
        {
            FlowEditService.flowSessionId = flowSessionId;
            DisposableCopyPasteData data = copyPasteRepository[clientId];
            if (data == null || data.Data == null || data.Data.Length == 0)
            {
                return false;
            }
            StepGraphSnippet snippet;
            try
            {
                // Any failure to read the buffer is reported as nothing to paste.
                snippet = ObjectGraphSerializer.Deserialize<StepGraphSnippet>(data.Data);
            }
            catch
            {
                return false;
            }
            // A snippet without steps is treated the same as an empty buffer.
            if (snippet == null || snippet.Steps.IsEmpty())
            {
                return false;
            }
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The snippet places its steps and connections into this session's flow; the buffer is
            // kept, so pasting again adds another copy.
            snippet.Unpack(flow);
            return true;
        }

        #endregion

        #region Linked elements

        public string CreateLinkedRuleForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string ruleName, string[] dataPaths)
        {
            return CreateLinkedElementForStep(userContext, flowSessionId, flowStepId, ruleName, dataPaths, ElementType.Rule);
        }

        public string CreateLinkedTruthTableForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string truthTableName, string[] dataPaths)
        {
            return CreateLinkedElementForStep(userContext, flowSessionId, flowStepId, truthTableName, dataPaths, ElementType.TruthTable);
        }

        public string CreateLinkedFlowForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string flowName, string[] dataPaths)
        {
            return CreateLinkedElementForStep(userContext, flowSessionId, flowStepId, flowName, dataPaths, ElementType.Flow);
        }

        /// <summary>
        /// Creates a new element in the flow's folder whose inputs are the chosen data of the
        /// step, and points the step at it. Returns the new element's id.
        /// </summary>
        private string CreateLinkedElementForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string name, string[] dataPaths, ElementType elementType)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            // Chosen inputs must be readable at the step. Paths not found there are dropped
            // silently, and a path given twice is added twice.
            DataDescription[] available = flow.GetDataDescriptionsForStep(flowStepId, DataDescriptionType.Read, false) ?? new DataDescription[0];
            DataDescription[] inputs = (dataPaths ?? new string[0])
                .Select(p => available.FirstOrDefault(d => d.Name == p))
                .Where(d => d != null)
                .ToArray();

            List<ElementType> attributes = new List<ElementType>() { elementType };
            // A truth table is registered as both a rule and a truth table, with Rule first.
            if (elementType == ElementType.TruthTable)
            {
                attributes.Insert(0, ElementType.Rule);
            }
            ElementRegistration registration = new ElementRegistration()
            {
                ComponentRegistrationId = Guid.NewGuid().ToString(),
                Name = name,
                EntityFolderID = flow.FolderId,
                ElementAttribute = attributes.ToArray(),
                InputData = inputs
            };
            // The new element is stored in the flow's folder with no configuration data.
            ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, registration, null);

            // The step is pointed at the new element only when it wraps a registered element.
            if (step.WrappedStep is ElementRegistrationStepBase wrapper)
            {
                wrapper.RegistrationId = registration.ComponentRegistrationId;
            }
            foreach (DataDescription input in inputs)
            {
                // Each input is mapped from the flow data of the same name, so the input
                // "Customer" reads the flow path "Customer".
                step.AddInputMapping(new SelectValueInputMapping { InputDataName = input.Name, DataPath = input.Name });
            }
            flow.SetChanged();
            // The id returned is the new registration id.
            return registration.ComponentRegistrationId;
        }

        #endregion

        #region Anchor mode

        /// <summary>
        /// Maps the flow data at the path into the step's anchor input.
        /// </summary>
        public void SetAnchorData(AbstractUserContext userContext, string flowSessionId, string flowStepId, string dataPath)
        {
            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            FlowStep step = flow.GetStepById(flowStepId);
            if (step == null)
            {
                throw new InvalidOperationException("Flow step not found.");
            }
            IStepWithAnchorData anchorStep = step.WrappedStep as IStepWithAnchorData;
            // The wrapped step must offer anchor data with a non-blank name.
            if (anchorStep == null || string.IsNullOrWhiteSpace(anchorStep.AnchorDataName))
            {
                throw new InvalidOperationException("Flow step has no anchor data.");
            }
            // The anchor input reads the given flow data path through a select-value mapping, and
            // the flow is marked changed.
            step.AddInputMapping(new SelectValueInputMapping { InputDataName = anchorStep.AnchorDataName, DataPath = dataPath });
            flow.SetChanged();
        }

        #endregion
    }
}
