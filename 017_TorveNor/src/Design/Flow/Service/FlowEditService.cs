/*
 * Saves a flow edited in the designer and serves an editing session: it reads and changes
 * annotations, returns step, link and validation data, and adds steps, snippets or annotations to
 * the flow held in that session. Most public methods first store their session id in the
 * thread-static flowSessionId and then load the flow from the session by that id. Saving works out
 * element attributes (Sync/Async, FlowParameters, IsInvalid, HasBreakingIssues) from the flow and
 * its validation issues. It then persists the flow, starts before-save and after-save designer
 * behavior flows, regenerates or removes the generated service, and refreshes the engine.
 * Annotation event handlers record a rollback event, notify the session's client and mark the flow
 * changed.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;

using TorveNor.Utilities.Profiler;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Session;

using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.ToolboxFilter;

namespace TorveNor.Design.Flow.Service
{
	public sealed partial class FlowEditService : BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>, IFlowEditService, IAuthenticatedService
	{
		/// <summary>
		/// Session of the flow being edited by the current call; FlowSessionDisposer clears it when
		/// the thread context is reset.
		/// </summary>
		[ThreadStatic]
		internal static string flowSessionId;

		/// <summary>
		/// Asks ServicesHolder for the registered IFlowEditService and passes it a factory that
		/// builds a new FlowEditService.
		/// </summary>
		public static IFlowEditService Instance
		{
			get
			{
				return ServicesHolder.GetService<IFlowEditService>(() => new FlowEditService());
			}
		}

        /// <summary>
        /// The order of steps matters: the stored registration is updated, the flow is persisted,
        /// behavior flows run, the generated service is handled, and the engine is refreshed. Only
        /// after all of that does Store run and the flow's changed flag get cleared.
        /// </summary>
        public static void SaveFlow(AbstractUserContext context, BaseEditService<TorveNor.Design.Flow.Flow, FlowStep>.FlowInfo info, byte[] preview, byte[] thumbnail, ValidationIssue[] validationIssues)
		{
			// Loads the stored ElementRegistration for the flow id. The designer info is applied
			// to it first, and the flow-level values below are copied on top.
			ElementRegistration flowMetadata = ConfigurationStorageService.GetInternal( context, info.flowId, false);
			info.DesignerInfo.UpdateRegistration(flowMetadata);

            // Issues are checked against the unfiltered input and outcome arrays, before invalid
            // entries are dropped below.
            SystemDependencyValidation.CheckIssues(flowMetadata, info.flow.InputData, info.flow.OutcomeScenarios);

			flowMetadata.beginDate = info.flow.beginDate;
			flowMetadata.endDate = info.flow.endDate;
			flowMetadata.Enabled = ! info.flow.disabled;

			// A null array is treated as empty, and entries whose IsValid() fails are dropped. For
			// example, three inputs with one invalid are stored as two.
			flowMetadata.InputData = (info.flow.InputData ?? new DataDescription[0]).Where(d => d.IsValid()).ToArray();
			flowMetadata.OutcomeData = (info.flow.OutcomeScenarios ?? new OutcomeScenarioData[0]).Where(d => d.IsValid()).ToArray();
			flowMetadata.GeneratedServiceName = info.flow.GeneratedServiceName;
			flowMetadata.GeneratedServiceMethod = info.flow.GeneratedServiceMethodName;
			flowMetadata.IntegrationType = info.flow.IntegrationType;
			flowMetadata.ServiceDataFormat = info.flow.ServiceDataFormat;
			flowMetadata.ServiceReferenceType = info.flow.ServiceReferenceType;
			flowMetadata.OverrideServiceUrl = info.flow.OverrideServiceUrl;
			flowMetadata.ServiceUrl = info.flow.ServiceUrl;
			flowMetadata.ConfigureHttpMethods = info.flow.ConfigureHttpMethods;
			flowMetadata.AllowedHttpMethods = info.flow.AllowedHttpMethods;

			// determine if the PostToFlowBehavior has been added and set "AllowRESTApiCalls" accordingly.
			var flowBehavior = info.flow.GetFlowBehavior();
			// REST calls are allowed when the integration type is anything other than None, or
			// when the behavior is PostToFlowBehavior. So None together with PostToFlowBehavior
			// still gives true.
			flowMetadata.AllowRESTAPICalls = info.flow.IntegrationType != IntegrationType.None || flowBehavior is PostToFlowBehavior;

            // getting flow attributes
			List<ElementType> elementAttribute = new List<ElementType>(flowMetadata.ElementAttribute ?? new ElementType[] { } );

			// A null Order leaves the stored ElementOrder unchanged instead of clearing it.
			if(info.flow.Order != null) flowMetadata.ElementOrder = info.flow.Order.Value;
			
			// determine if flow is Async or Sync
			if(info.flow.IsSync(false))
			{
				// Sync and Async are kept mutually exclusive in the list copied from the stored
				// attributes. The Contains check stops a second copy of the flag from being added.
				if(!elementAttribute.Contains(ElementType.Sync)) elementAttribute.Add(ElementType.Sync);

				if(elementAttribute.Contains(ElementType.Async)) elementAttribute.Remove(ElementType.Async);
			}
			else
			{
				if(!elementAttribute.Contains(ElementType.Async)) elementAttribute.Add(ElementType.Async);

				if(elementAttribute.Contains(ElementType.Sync)) elementAttribute.Remove(ElementType.Sync);
			}

			// determine if flow has a parameter step
			FlowStep[] paramSteps = info.flow.GetStepsOfType(typeof(FlowParameterStep));
			// A null result and an empty array both count as having no parameter step, so
			// FlowParameters is removed in either case.
			if(paramSteps != null && paramSteps.Length != 0)
			{
				if(!elementAttribute.Contains(ElementType.FlowParameters)) elementAttribute.Add(ElementType.FlowParameters);
			}
			else
			{
				if(elementAttribute.Contains(ElementType.FlowParameters)) elementAttribute.Remove(ElementType.FlowParameters);
			}

			// determine if flow is invalid			
			bool flowIsValid = validationIssues.IsEmpty() || !validationIssues.Any(i => i.Level == BreakLevel.Fatal);
			// The flow counts as valid when it has no issues or none at Fatal level. For example,
			// two warnings keep it valid, while one Fatal issue adds IsInvalid.
			if (flowIsValid && elementAttribute.Contains(ElementType.IsInvalid)) elementAttribute.Remove(ElementType.IsInvalid);
			else if (!flowIsValid && ! elementAttribute.Contains(ElementType.IsInvalid)) elementAttribute.Add(ElementType.IsInvalid);

            // HasBreakingIssues is only revisited for an invalid flow. A valid save leaves the
            // list as it was before this step.
            if(!flowIsValid)
            {
                ValidationIssue possibleBreak = validationIssues.FirstOrDefault(v => v.IsBreakingIssue);
                if(possibleBreak != null)
                    elementAttribute.Add(ElementType.HasBreakingIssues);
                else
                    elementAttribute.Remove(ElementType.HasBreakingIssues);
            }

            // The edited list replaces the registration's attributes before the registration is
            // saved below.
            flowMetadata.ElementAttribute = elementAttribute.ToArray();
            var flow = info.flow;
            // save the flow
            if (preview != null && thumbnail != null && preview.Length != 0 && thumbnail.Length != 0)
            {
                // History, thumbnail and preview are saved only when both images are non-null and
                // non-empty. In every other case only the serialized flow is stored.
                ConfigurationStorageService.Instance.SaveWithHistory(context, flowMetadata, ObjectGraphSerializer.Serialize(info.flow), thumbnail, preview);
            }
            else
            {
                ConfigurationStorageService.Instance.SaveWithConfigurationData(context, flowMetadata, ObjectGraphSerializer.Serialize(info.flow));
            }

            // Flows whose own behavior is an IBaseFlowEventBehavior skip the designer hook flows
            // entirely.
            if(!(flow.GetFlowBehavior() is IBaseFlowEventBehavior))
            {
                // The hooks are registrations in the designer actions folder whose BehaviorType
                // equals the full type name of FlowDesignerBeforeSaveBehavior.
                var designerFlowBeforeSaveBehaviors = Folder.GetEntitiesInFolder<ElementRegistration>( Constants.DESIGNER_ACTIONS_FOLDER_ID).Where(f => f.BehaviorType == typeof(FlowDesignerBeforeSaveBehavior).FullName);
                if(designerFlowBeforeSaveBehaviors.Count() != 0)
                {
                    foreach(ElementRegistration beforeSaveBehavior in designerFlowBeforeSaveBehaviors)
                    {   

                        // Each hook receives the stored registration, the edit session id, the
                        // flow id, and a FlowDataHolder that points at the flow in this session.
                        DataPair[] contexts = new DataPair[]
                        {
                            new DataPair("FlowStorage",flowMetadata),
                            new DataPair("FlowEditSessionId",info.flowSessionId),
                            new DataPair("FlowId",flow.Id),
                            new DataPair("Flow",new FlowDataHolder(flow.Id, info.flowSessionId))
                        };

                        // Each matching registration is started separately through its
                        // ComponentRegistrationId.
                        FlowEngine.Start(beforeSaveBehavior.ComponentRegistrationId, contexts);
                    }
                }
            }

            // Same hook mechanism as above, this time for registrations of type
            // FlowDesignerAfterSaveBehavior.
            if(!(flow.GetFlowBehavior() is IBaseFlowEventBehavior))
            {
                var designerFlowAfterSaveBehaviors = Folder.GetEntitiesInFolder<ElementRegistration>( Constants.DESIGNER_ACTIONS_FOLDER_ID).Where(f => f.BehaviorType == typeof(FlowDesignerAfterSaveBehavior).FullName);

                if(designerFlowAfterSaveBehaviors.Count() != 0)
                {
                    foreach(ElementRegistration afterSaveBehavior in designerFlowAfterSaveBehaviors)
                    {              
                        DataPair[] contexts = new DataPair[]
                        {
                            new DataPair("FlowStorage",flowMetadata),
                            new DataPair("FlowEditSessionId",info.flowSessionId),
                            new DataPair("FlowId",flow.Id),
                            new DataPair("Flow",new FlowDataHolder(flow.Id, info.flowSessionId))
                        };

                        FlowEngine.Start(afterSaveBehavior.ComponentRegistrationId, contexts);
                    }
                }
            }

            // The service is regenerated only when generation is switched on and the flow reports
            // that it needs it. AfterServiceGeneration then runs on the flow.
            if(info.flow.GenerateService && info.flow.ServiceNeedsGenerating())
            {
                //generate the service
                FlowServiceGenerator serviceGen = new FlowServiceGenerator(info.flowId);
                serviceGen.GenerateService();
                info.flow.AfterServiceGeneration();
            }
			// When generation is switched off, the code bucket with this flow's id under
			// "GeneratedFlowServices" is removed.
			if (!info.flow.GenerateService)
			{
				CodeBucketHelper.RemoveCodeBucketWithId("GeneratedFlowServices", info.flowId);
			}
			// The engine is refreshed with the saved flow, the registration is stored, and the
			// changed flag is cleared last, followed by the prefix data update.
			FlowEngine.RefreshFlow(info.flow);
			flowMetadata.Store();
            flow.ResetChanged();
            flow.UpdateFlowPrefixData();
        }

		/// <summary>
		/// The handlers are unhooked before the flow is unregistered from the session, so events
		/// from this flow no longer reach this service. ResetChanged runs on the local reference
		/// after removal.
		/// </summary>
		public void CancelFlowEdit(AbstractUserContext context, string flowSessionId)
		{
			FlowEditService.flowSessionId = flowSessionId;
			TorveNor.Design.Flow.Flow flowInSession = GetFlowFromSession(flowSessionId, true);
			UnhookAllEvents(flowInSession);
			//This removes the Flow that we put in the session.
			UnregisterFlow(flowSessionId);
			flowInSession.ResetChanged();
		}

		/// <summary>
		/// Removal relies on delegate equality (same target and method), so a freshly built
		/// delegate matches the one this instance added earlier.
		/// </summary>
		public override void UnhookAllEvents(TorveNor.Design.Flow.Flow flow)
        {
			flow.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnFlowPropertyChanged);
			flow.FlowStepAdded -= new FlowStepEventHandler<FlowStep>(this.OnFlowStepAdded);
            flow.FlowStepLinkAdded -= new FlowStepLinkEventHandler<FlowStep>(this.OnFlowStepLinkAdded);
            flow.FlowStepLinkRemoved -= new FlowStepLinkEventHandler<FlowStep>(this.OnFlowStepLinkRemoved);
            flow.FlowStepRemoved -= new FlowStepEventHandler<FlowStep>(this.OnFlowStepRemoved);

			flow.FlowAnnotationAdded -= new FlowAnnotationEventHandler(this.OnFlowAnnotationAdded);
			flow.FlowAnnotationRemoved -= new FlowAnnotationEventHandler(this.OnFlowAnnotationRemoved);
			flow.FlowAnnotationUpdated -= new FlowAnnotationEventHandler(this.OnFlowAnnotationUpdated);

			// Unhooks the flow's own editing events after the service's handlers have been
			// removed.
			flow.UnHookEditingEvents();
		}

		/// <summary>
		/// Returns the flow's annotation array directly. GetAllFlowEntities treats a null result as
		/// empty.
		/// </summary>
		public TorveNor.Design.Flow.Annotations.FlowAnnotation[] GetAnnotations(AbstractUserContext userContext, string flowSessionId)
		{
			FlowEditService.flowSessionId = flowSessionId;
			TorveNor.Design.Flow.Flow flow = GetFlowFromSession( flowSessionId, true);
			return flow.Annotations;
		}

		/// <summary>
		/// Applies the upserts and deletions in one call, then marks the flow changed so a later
		/// save knows it is dirty.
		/// </summary>
		public void UpdateAnnotations(AbstractUserContext userContext, string flowSessionId, TorveNor.Design.Flow.Annotations.FlowAnnotation[] newOrUpdatedAnnotations, string[] annotationsToBeDeleted)
		{
			FlowEditService.flowSessionId = flowSessionId;
			TorveNor.Design.Flow.Flow flow = GetFlowFromSession( flowSessionId, true);
			flow.UpdateAnnotations(newOrUpdatedAnnotations, annotationsToBeDeleted);
			flow.SetChanged();
		}

		/// <summary>
		/// Ignores null args, a missing flow, or a flow with no live session. Otherwise it records
		/// an "Annotation Added" rollback event, sends an Add notification to that session's client
		/// and marks the flow changed.
		/// </summary>
		private void OnFlowAnnotationAdded(object sender, FlowAnnotationEventArgs args)
		{
			TorveNor.Design.Flow.Flow flow = args == null ? null : args.Flow;

			if(flow == null) return;
			
			if (!FlowSessionExists(flow, out string sessionId)) return;

			string socketDescription = "Annotation Added";
			AddRollbackEvent(sessionId, socketDescription);

			FlowServiceAnnotationNotification notification = new FlowServiceAnnotationNotification(flow.Id, args.Annotation, FlowServiceNotificationType.Add);
			ClientEventsService.SendEvent(sessionId, notification);
			flow.SetChanged();
		}

		/// <summary>
		/// Same pattern as the add handler, with an "Annotation Updated" rollback description and
		/// an Update notification.
		/// </summary>
		private void OnFlowAnnotationUpdated(object sender, FlowAnnotationEventArgs args)
		{
			TorveNor.Design.Flow.Flow flow = args == null ? null : args.Flow;
			if(flow == null) return;
            if (!FlowSessionExists(flow, out string sessionId)) return;

            string socketDescription = "Annotation Updated";
			AddRollbackEvent(sessionId, socketDescription);

			FlowServiceAnnotationNotification notification = new FlowServiceAnnotationNotification(flow.Id, args.Annotation, FlowServiceNotificationType.Update);
			ClientEventsService.SendEvent(sessionId, notification);
			flow.SetChanged();
		}

		/// <summary>
		/// Same pattern as the add handler, with an "Annotation Removed" rollback description and a
		/// Delete notification.
		/// </summary>
		private void OnFlowAnnotationRemoved(object sender, FlowAnnotationEventArgs args)
		{
			TorveNor.Design.Flow.Flow flow = args == null ? null : args.Flow;
			if(flow == null) return;

			if (!FlowSessionExists(flow, out string sessionId)) return;
            string socketDescription = "Annotation Removed";
			AddRollbackEvent(sessionId, socketDescription);

			FlowServiceAnnotationNotification notification = new FlowServiceAnnotationNotification(flow.Id, args.Annotation, FlowServiceNotificationType.Delete);
			ClientEventsService.SendEvent(sessionId, notification);
			flow.SetChanged();
		}

		/// <summary>
		/// Returns one StepDisplayData per step, in the order the flow's Steps enumerates them.
		/// </summary>
		public StepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, string flowSessionId)
		{
			FlowEditService.flowSessionId = flowSessionId;
			TorveNor.Design.Flow.Flow flow = GetFlowFromSession(flowSessionId, true);
			List<StepDisplayData> items = new List<StepDisplayData>();
			foreach(FlowStep step in flow.Steps)
			{
				items.Add(new StepDisplayData(step));
			}
			return items.ToArray();
		}

		/// <summary>
		/// Returns one StepConnectionData per connection, in the order of the flow's
		/// StepConnections.
		/// </summary>
		public StepConnectionData[] GetStepConnectionData(AbstractUserContext userContext, string flowSessionId)
		{
			FlowEditService.flowSessionId = flowSessionId;
			TorveNor.Design.Flow.Flow flow = GetFlowFromSession(flowSessionId, true);

			List<StepConnectionData> items = new List<StepConnectionData>();
            foreach(StepConnection connection in flow.StepConnections)
			{
				items.Add(new StepConnectionData(connection));
			}
			return items.ToArray();
		}

		/// <summary>
		/// Builds the whole payload for the client in one call. The nested public calls each set
		/// flowSessionId again and reload the flow from the session. Annotations are wrapped as Add
		/// notifications with an empty flow id, and validations come from GetValidationIssues(true,
		/// true).
		/// </summary>
		public DataPair[] GetAllFlowEntities(AbstractUserContext userContext, string flowSessionId)
		{
			FlowEditService.flowSessionId = flowSessionId;
			Flow flow = GetFlowFromSession(flowSessionId, true);

			return new DataPair[] {
				new DataPair("flowSessionId", flowSessionId),
				new DataPair("steps", GetStepDisplayData(userContext, flowSessionId)),
				new DataPair("links", GetStepConnectionData(userContext, flowSessionId)),
				new DataPair("annotations", (GetAnnotations(userContext, flowSessionId) ?? new FlowAnnotation[0]).Select( a => new FlowServiceAnnotationNotification("", a, FlowServiceNotificationType.Add) ).ToArray() ),
				new DataPair("validations", flow.ProcessValidationIssues(flow.GetValidationIssues(true, true))),
				new DataPair("displayData", new FlowDisplayData(GetFlowFromSession(flowSessionId, true)))
			};
		}

        /// <summary>
        /// Same as AddStepWithAdditionalInfo with no creation info, so no default name, mapping or
        /// link is applied.
        /// </summary>
        public NewFlowEntityInfo AddStep(AbstractUserContext context, string flowSessionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height)
		{
			FlowEditService.flowSessionId = flowSessionId;
			return AddStepWithAdditionalInfo(context, flowSessionId, stepConfigNodes, stepConfigId, x, y, width, height, null);
		}

		/// <summary>
		/// The toolbox factory is picked for this session's flow, builds the entity from the config
		/// nodes and id, and the result is placed on the flow.
		/// </summary>
		public NewFlowEntityInfo AddStepWithAdditionalInfo(AbstractUserContext context, string flowSessionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo)
		{
			FlowEditService.flowSessionId = flowSessionId;
			var step = GetRootToolboxFactory(flowSessionId).CreateStep(stepConfigNodes, stepConfigId, additionalInfo);
			return AddStepInternal(context, flowSessionId, stepConfigId, x, y, width, height, additionalInfo, step);
		}

        /// <summary>
        /// Branches on the created entity: a StepGraphSnippet, an IStep or a FlowAnnotation;
        /// anything else throws. The finally block runs AfterStructureChange even on failure. It
        /// passes flowStep, which is still null for snippets, annotations and errors.
        /// </summary>
        private static NewFlowEntityInfo AddStepInternal(AbstractUserContext context, string flowSessionId, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo, IFlowEntity newEntity)
        {
            // Counts step-add usage per entity type full name. A null entity gives a null name.
            ProfilerService.Increment(ProfilerType.Usage, "Step Add", newEntity?.GetType().FullName);

            FlowEditService.flowSessionId = flowSessionId;
            Flow flow = GetFlowFromSession(flowSessionId, true);
            // The flow is marked changed before the entity is inspected, so it stays marked even
            // if the add throws.
            flow.SetChanged();
            
            FlowStep flowStep = null;
            try
            {
                // A snippet with no steps throws a BusinessRuleException. Otherwise it is unpacked
                // at x, y and the first step's id and display data are returned.
                if(newEntity is StepGraphSnippet)
                {
                    StepGraphSnippet snippet = newEntity as StepGraphSnippet;
                    if(snippet.Steps.IsEmpty())
                    {
                        throw new BusinessRuleException("No Steps In Snippet");
                    }

                    snippet.Unpack(flow, x, y);

                    return new NewFlowEntityInfo()
                    {
                        EntityType = NewFlowEntityType.Step,
                        EntityId = snippet.Steps.FirstOrDefault().Id,
                        StepDisplayData = new StepDisplayData(snippet.Steps.FirstOrDefault())
                    };
                }

                // Any IStep becomes a flow step, either used directly or wrapped.
                if(newEntity is IStep)
                {
                    // The pick is recorded as recent for the caller's account only when a config
                    // id was given. The list key is the behavior's FavoritesAndRecentKey, or null
                    // without a behavior.
                    if(!string.IsNullOrWhiteSpace(stepConfigId))
                    {
                        RecentPickedEntityService.Instance.AddRecentPickedEntityForList(context, stepConfigId, context.GetAccount().AccountID, flow.GetFlowBehavior()?.FavoritesAndRecentKey);
                    }

                    bool hasRegisteredProviders = false;
                    bool needsWrapping = false;

                    // A FlowStep is used as it is and counts as having registered providers. Any
                    // other IStep goes inside a new FlowStep as its WrappedStep.
                    if(newEntity is FlowStep)
                    {
                        flowStep = (FlowStep)newEntity;
                        hasRegisteredProviders = true;
                    }
                    else
                    {
                        flowStep = new FlowStep();
                        needsWrapping = true;
                    }

                    // Each added step gets a new GUID id whatever id the entity had, and the
                    // bounds come from the caller.
                    flowStep.Id = Guid.NewGuid().ToString();
                    flowStep.X = x;
                    flowStep.Y = y;
                    flowStep.Width = width;
                    flowStep.Height = height;

                    if(needsWrapping)
                    {
                        flowStep.WrappedStep = (IStep)newEntity;
                    }

                    // Without a DefaultName, the generated name is set before the step joins the
                    // flow. A given DefaultName is applied only after AddStep.
                    if(additionalInfo == null || string.IsNullOrWhiteSpace(additionalInfo.DefaultName))
                    {
                        SetDefaultStepName(flow, flowStep, hasRegisteredProviders);
                    }

                    flow.AddStep(flowStep);

                    if(additionalInfo != null && !string.IsNullOrWhiteSpace(additionalInfo.DefaultName))
                    {
                        SetDefaultStepName(flow, flowStep, additionalInfo.DefaultName);
                    }

                    // Creation info is passed on only when the wrapped step implements
                    // IHandlesCreationInfo.
                    if(additionalInfo != null && flowStep.WrappedStep is IHandlesCreationInfo)
                    {
                        (flowStep.WrappedStep as IHandlesCreationInfo).Handle(additionalInfo);
                    }

                    // Both AnchorDataName and AnchorDataPath must be non-blank to add the
                    // select-value input mapping.
                    if(additionalInfo != null && !string.IsNullOrWhiteSpace(additionalInfo.AnchorDataName) && !string.IsNullOrWhiteSpace(additionalInfo.AnchorDataPath))
                    {
                        flowStep.AddInputMapping(
                            new SelectValueInputMapping
                            {
                                InputDataName = additionalInfo.AnchorDataName,
                                DataPath = additionalInfo.AnchorDataPath
                            }
                        );
                    }

                    // Prefixes the name with a shortened form of AnchorDataPath and a space.
                    if(additionalInfo != null && additionalInfo.PrependPathToStepName)
                    {
                        flowStep.Name = StringUtils.CreateShortVariableName(additionalInfo.AnchorDataPath, 17, 3) + " " + flowStep.Name;
                    }

                    // Needs a non-blank output path and data path plus a non-empty outcome name.
                    // The single mapping replaces any existing OutputMapping array.
                    if(additionalInfo != null && !string.IsNullOrWhiteSpace(additionalInfo.AnchorDataOutputPath) && !string.IsNullOrWhiteSpace(additionalInfo.AnchorDataPath) && !string.IsNullOrEmpty(additionalInfo.AnchorDataOutcomeName))
                    {
                        flowStep.OutputMapping = new IOutputMapping[] {
                            new ChangeValueOutputMapping() {
                                OutputDataName = additionalInfo.AnchorDataOutputPath,
                                OutputScenarioName = additionalInfo.AnchorDataOutcomeName,
                                DataPath = additionalInfo.AnchorDataPath
                            }
                        };
                    }

                    StepConnectionData connection = null;

                    // Linking needs both a source step id and a path. An existing connection is
                    // checked for replacement first, then the new link joins port 0 to port 0 with
                    // ConnectClosestPorts set.
                    if(additionalInfo != null && !string.IsNullOrWhiteSpace(additionalInfo.LinkFromStepId) && !string.IsNullOrWhiteSpace(additionalInfo.LinkFromStepPath))
                    {
                        TestForExistingConnectionToReplace(additionalInfo, flow, flowStep);

                        StepConnection link = flow.AddStepConnection(flow.GetStepById(additionalInfo.LinkFromStepId), additionalInfo.LinkFromStepPath, 0, flowStep, 0);
                        link.ConnectClosestPorts = true;

                        connection = new StepConnectionData(link);
                    }

                    // For flows that are not event behaviors, step-added hook flows are started.
                    // They receive the stored registration fetched by flow id, not the session
                    // copy.
                    if (!(flow.GetFlowBehavior() is IBaseFlowEventBehavior))
                    {
                        var flowStepAddedBehaviors = Folder.GetEntitiesInFolder<ElementRegistration>(Constants.DESIGNER_ACTIONS_FOLDER_ID).Where(f => f.BehaviorType == typeof(FlowStepAddedBehavior).FullName);

                        if (flowStepAddedBehaviors.Count() != 0)
                        {
                            var flowStorage = new ORM<ElementRegistration>().Fetch(flow.Id, false);

                            foreach (ElementRegistration autoProcessor in flowStepAddedBehaviors)
                            {
                                DataPair[] contexts = new DataPair[]
                                {
                                    new DataPair("FlowStorage",flowStorage),
                                    new DataPair("FlowEditSessionId",flowSessionId),
                                    new DataPair("FlowId",flow.Id),
                                    new DataPair("Flow",new FlowDataHolder(flow.Id, flowSessionId))
                                };

                                FlowEngine.Start(autoProcessor.ComponentRegistrationId, contexts);
                            }
                        }
                    }

                    // ConnectionData stays null when no link was requested.
                    return new NewFlowEntityInfo()
                    {
                        EntityType = NewFlowEntityType.Step,
                        EntityId = flowStep.Id,
                        StepDisplayData = new StepDisplayData(flowStep),
                        ConnectionData = connection
                    };
                }

                // Annotations are given a minimum size of 100 on each side. For example, width 40
                // and height 250 become 100 by 250. They are added through UpdateAnnotations with
                // nothing to delete.
                if(newEntity is FlowAnnotation)
                {
                    FlowAnnotation newAnnotation = (FlowAnnotation)newEntity;
                    newAnnotation.SetBounds(x, y, Math.Max(100, width), Math.Max(100, height));

                    flow.UpdateAnnotations(new FlowAnnotation[] { newAnnotation }, new string[0]);

                    return new NewFlowEntityInfo()
                    {
                        EntityType = NewFlowEntityType.Annotation,
                        EntityId = newAnnotation.Id,
                        StepDisplayData = null,
                        ConnectionData = null
                    };
                }

                // Any other type, including a null entity, ends here with the type name in the
                // message.
                throw new InvalidOperationException("Unknown flow entity type created by factory: " + newEntity?.GetType().FullName + " -- " + newEntity);
            }
			finally
			{
                // Lets the behavior react to every structural change attempt, using the step when
                // one was created.
                flow.GetFlowBehavior()?.AfterStructureChange(flow, flowStep);
			}
		}

		/// <summary>
		/// Loads the flow without the second argument set, so flow can be null here, and
		/// ToolboxFlow is set even then. A toolbox behavior's non-null root toolbox wins; otherwise
		/// rootToolboxFactory is used.
		/// </summary>
		private IFlowEntityFactory GetRootToolboxFactory(string flowSessionId)
		{
			FlowEditService.flowSessionId = flowSessionId;
			Flow flow = GetFlowFromSession(flowSessionId, false);

			ToolboxFlow = flow;
			IFlowBehavior behavior = flow?.GetFlowBehavior();
			if(behavior is IFlowBehaviorWithToolbox)
			{
				IFlowEntityFactory ret = ((IFlowBehaviorWithToolbox)behavior).GetRootToolbox(flow);
				if(ret != null) return ret;
			}
			return rootToolboxFactory;
		}
	}
}
