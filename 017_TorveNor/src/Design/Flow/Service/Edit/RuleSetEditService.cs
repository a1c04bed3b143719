/*
 * Serves the rule set designer. It builds RuleSetDto trees for a rule set folder, its flow set
 * subfolders and its runnable elements; it runs the run flow or a sample set against sampling
 * data; and it ties editing of the folder's FlowSetTemplateFolderData to a registered context
 * provider. While an edit context exists, changes to input data or integration type are pushed to
 * clients as notifications through RuleSet_PropertyChanged. A folder counts as a rule set when its
 * extension data is FlowSetTemplateFolderData, or as an instance when RuleSetUtility finds such a
 * template folder for it.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using Decisions.FlowSets;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit
{
	[AutoRegisterService("RuleSetEditService", typeof(IRuleSetEditService)), RegisterUser]
	public class RuleSetEditService : IRuleSetEditService
	{
		static Log log = new Log(typeof(RuleSetEditService));

        /// <summary>
        /// Accessor for the cached RuleSetEditService instance registered with the ServicesHolder.
        /// </summary>
        public static IRuleSetEditService Instance
        {
            get { return ServicesHolder.GetService<IRuleSetEditService>(() => new RuleSetEditService()); }
        }

		/// <summary>
		/// Builds the DTO for resultFolderId and recurses into each flow set subfolder to fill
		/// RuleSetsInSet. currentFolderId is passed down unchanged and decides which level receives
		/// tile data.
		/// </summary>
		private RuleSetDto GetRuleSetDto(string resultFolderId, string currentFolderId)
		{
			var rsEntityInfo = AbstractEntity.GetEntityById(resultFolderId);
			var rsDto = new RuleSetDto(resultFolderId, rsEntityInfo.EntityName, "");

			// Ordering by creation date fixes the order of both the Instances dropdown and the
			// nested DTOs.
			var flowSetFolders = Folder.GetEntitiesInFolder<Folder>(resultFolderId).Where(sub => sub.GetFolderBehavior() is FlowSetFolderBehavior).OrderBy(f => f.CreatedOnDate);
			rsDto.Instances = flowSetFolders.Select(x => new DropDownItem { label = x.EntityName, value = x.FolderID, isSelected = false }).ToArray();

			foreach (var folder in flowSetFolders)
				rsDto.RuleSetsInSet.Add(this.GetRuleSetDto(folder.FolderID, currentFolderId));

			// getting the desired info from the run flow
			var runFlow = RuleSetUtility.GetRunFlow(resultFolderId);
			// Run flow values are written first; template data further down overwrites
			// ServiceDataFormat and ServiceReferenceType when it is present.
			if (runFlow != null)
			{
				rsDto.RunFlowId = runFlow.Id;
				rsDto.IntegrationType = runFlow.IntegrationType;
				rsDto.ServiceDataFormat = runFlow.ServiceDataFormat;
				rsDto.ServiceReferenceType = runFlow.ServiceReferenceType;
			}

			rsDto.CreatedBy = rsEntityInfo.CreatedBy;
			rsDto.ModifiedBy = rsEntityInfo.ModifiedBy;
			rsDto.ModifiedDate = rsEntityInfo.ModifiedDate;

			// getting the PromptDisplayData
			if (rsEntityInfo.ExtensionData is FlowSetTemplateFolderData)
			{
				var folderData = rsEntityInfo.ExtensionData as FlowSetTemplateFolderData;
                var conf = folderData.ToRuleSetConfigData();
				rsDto.PromptDisplayData = CreatePromptDisplayData(folderData);
				rsDto.FlowSetType = folderData.FlowSetType;
				rsDto.DefaultCategory = folderData.GetDefaultSampleCategory();
				// These replace the run flow values set above, so the template configuration wins
				// when both exist.
				rsDto.ServiceDataFormat = conf.ServiceDataFormat;
				rsDto.ServiceReferenceType = conf.ServiceReferenceType;
			}

			//Tiles data (ExcutableTiles)
			if (resultFolderId == currentFolderId)
			{
				// Only the level whose folder equals currentFolderId gets tiles. For example,
				// GetRuleSet on a template folder passes the same id twice, so the top-level DTO
				// receives them.
				var registrations = Folder.GetEntitiesInFolder<ElementRegistration>(resultFolderId).OrderBy(e => e.CreatedOnDate).ToArray();
				// Excludes hidden registrations, non rule set elements, entries with no behavior
				// type, and the run flow set flow itself.
				var elementsToRun = registrations.Where(e => !e.Hidden && RuleSetUtility.IsRuleSetElement(e) &&
					e.BehaviorType != null && !e.BehaviorType.Equals(typeof(RunFlowSetFlowBehavior).FullName)).Select(er => new RuleSetElementToRun(er.ComponentRegistrationId, RuleSetUtility.GetExecutionType(er), TaggingService.GetTagsForEntity(er.ComponentRegistrationId, typeof(ElementRegistration).FullName),RuleSetUtility.GetPathToFlowSetTemplateFolder(er.GetFolder()), null)).ToList();
				elementsToRun.Sort(new RuleSetEngine.FlowSetFlowRuleComparer()); //nullchecked above.
				// Tiles are added in the comparer's order by finding each element's registration
				// through its ComponentRegistrationId.
				elementsToRun.ForEach(e => rsDto.AddTileData(registrations.FirstOrDefault(d => d.ComponentRegistrationId == e.ExecutionItemId)));
			}

			return rsDto;
		}

		/// <summary>
		/// Accepts a template folder, or an instance folder whose template is then used with the
		/// instance id as the current folder. Anything else, including an id that is not a Folder,
		/// throws BusinessRuleException, or returns null when throwErrorWhenRuleSetNotFound is
		/// false.
		/// </summary>
		public RuleSetDto GetRuleSet(AbstractUserContext userContext, string rulesetFolderId, bool throwErrorWhenRuleSetNotFound = true)
		{
			// Determine if the given folder is a rule set or the rule set instance
			Folder rulesetFolder = AbstractEntity.GetEntityById(rulesetFolderId) as Folder;
			if (rulesetFolder != null)
			{
				if (rulesetFolder.ExtensionData != null && rulesetFolder.ExtensionData is FlowSetTemplateFolderData) return this.GetRuleSetDto(rulesetFolderId, rulesetFolderId);
				else
				{
					Folder templateFolder = RuleSetUtility.GetFlowSetFolder(rulesetFolder);
					if (templateFolder != null) return this.GetRuleSetDto(templateFolder.FolderID, rulesetFolderId);
				}
			}

			if (throwErrorWhenRuleSetNotFound) throw new BusinessRuleException("Rule Set not found!");
			else return null;
		}

		public FolderViewData GetRuleSetInfo(AbstractUserContext userContext, string rulesetFolderId)
		{
			return FolderService.Instance.GetFolderViewData(userContext,rulesetFolderId, new[] { default(TorveNor.ServiceLayer.Actions.EntityActionType) });
		}

		/// <summary>
		/// Overwrites parameters.FlowOrRuleId with the run flow id, loads the sample data for
		/// parameters.SampleId, and generates new GUIDs for any debugging or tracking id left
		/// blank.
		/// </summary>
		public Debugging.DebugData.DebugDataInfo RunWithSamplingData(AbstractUserContext userContext,
			string rulesetFolderId, string instanceId, Service.Debugging.DebugParameters parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			Folder folder = (Folder)(AbstractEntity.GetEntityById(rulesetFolderId));

			if (!(folder.ExtensionData is FlowSetTemplateFolderData))
				throw new LoggedException($"Rule set with Id: {rulesetFolderId} not found.");

			var runFlow = RuleSetUtility.GetRunFlow(rulesetFolderId);

			if (runFlow == null)
				throw new LoggedException($"Run flow not found for Rule set with Id: {rulesetFolderId}");

			parameters.FlowOrRuleId = runFlow.Id;
			
			var folderData = folder.ExtensionData as FlowSetTemplateFolderData;
			var dataPairs = SamplingDataHelper.GetSamplingData(parameters.SampleId, folderData, true);

			// Only parameterized rule sets receive the instance id, as an extra RuleFlowSetId
			// input; for other types instanceId is ignored.
			if (folderData.FlowSetType == FlowSetTemplateType.Parameterized)
			{
				var pairs = dataPairs.ToList();
				pairs.Add(new DataPair("RuleFlowSetId", instanceId));
				dataPairs = pairs.ToArray();
			}

			var info = new Debugging.DebugData.DebugDataInfo()
			{
				DebugDataId = String.IsNullOrWhiteSpace(parameters.DebuggingId) ? Guid.NewGuid().ToString() : parameters.DebuggingId,
				EntityType = Service.Debugging.DebugData.DebugDataRootType.Flow,
				TrackingId = String.IsNullOrWhiteSpace(parameters.TopTrackingId) ? Guid.NewGuid().ToString() : parameters.TopTrackingId,
				EntityId = parameters.FlowOrRuleId,
			};

			// Uses the current context from UserContextHolder, not the userContext argument.
			return FlowDebugService.Instance.StartFlowSampling(UserContextHolder.GetCurrent(), parameters.FlowOrRuleId, dataPairs, info);
		}

		void UnhookAllEvents(FlowSetTemplateFolderData extensionData)
		{
			extensionData.PropertyChanged -= this.RuleSet_PropertyChanged;
		}

		/// <summary>
		/// Returns quietly when the folder is missing or has no template data; otherwise it
		/// detaches this service's change handler and unregisters the input data context when one
		/// is registered.
		/// </summary>
		public void UnregisterEditContext(AbstractUserContext userContext, string rulesetFolderId)
		{
			var folder = (Folder) AbstractEntity.GetEntityById(rulesetFolderId);
			if (folder == null || !(folder.ExtensionData is FlowSetTemplateFolderData)) return;

			var extensionData = folder.ExtensionData as FlowSetTemplateFolderData;
			this.UnhookAllEvents(extensionData);

			string contextId = $"{rulesetFolderId}.input.data";
			if (ContextProviderRegistration.IsRegistered(contextId)) ContextProviderRegistration.UnregisterProvider(contextId);
		}

		public string GetEditContextForFolderData(AbstractUserContext userContext, string rulesetFolderId)
		{
			var folder = (Folder)AbstractEntity.GetEntityById(rulesetFolderId);
			if (!(folder.ExtensionData is FlowSetTemplateFolderData)) return null;

			var extensionData = folder.ExtensionData as FlowSetTemplateFolderData;
			// Removing the handler before adding it keeps a single subscription per service
			// instance, even when the edit context is requested repeatedly.
			extensionData.PropertyChanged -= this.RuleSet_PropertyChanged;
			extensionData.PropertyChanged += this.RuleSet_PropertyChanged;

			string contextId = $"{rulesetFolderId}.folder.data";
			// Any earlier provider under this id is dropped, so the new provider is bound to the
			// current extension data.
			if (ContextProviderRegistration.IsRegistered(contextId)) ContextProviderRegistration.UnregisterProvider(contextId);
			var provider = new ReflectionContextProvider(extensionData);
			// The data is stored and all flows are synced only when the edit completes as Saved;
			// other completion types do nothing here.
			provider.AfterEditComplete += (sender, args) =>
			{
				if (sender.CompletedType == EditCompleteType.Saved)
				{
					extensionData.Store();
					extensionData.SyncAllFlows();
				}
			};
			
			return ContextProviderRegistration.RegisterContext(contextId, provider);
		}

		/// <summary>
		/// Reacts only to InputDataDefinitions and IntegrationType. Each sends a notification to
		/// the rule set's entity id with freshly built prompt data, and input data changes are also
		/// flagged IsInputDataRelated.
		/// </summary>
		void RuleSet_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var templateFolderData = sender is FlowSetTemplateFolderData ? (FlowSetTemplateFolderData) sender : null;

			if (e.PropertyName == "InputDataDefinitions")
			{
				ClientEventsService.SendEvent(templateFolderData.EntityId, new RulePropertyChangedNotification(templateFolderData.EntityId)
				{
					ChangedPropertyName = e.PropertyName,
					PromptDisplayData = this.CreatePromptDisplayData(templateFolderData),
					IsInputDataRelated = true
				});
			}
			else if (e.PropertyName == "IntegrationType")
			{
				ClientEventsService.SendEvent(templateFolderData.EntityId, new RulePropertyChangedNotification(templateFolderData.EntityId)
				{ 
					ChangedPropertyName = e.PropertyName,
					PromptDisplayData = this.CreatePromptDisplayData(templateFolderData)
				});
			}
		}

		/// <summary>
		/// Input data editing and the integration display are always enabled; the other values are
		/// read from the folder data at call time.
		/// </summary>
		private DesignerPromptDisplayData CreatePromptDisplayData(FlowSetTemplateFolderData folderData)
		{
			return new DesignerPromptDisplayData
			{
				CanEditInputData = true,
				HasInputData = folderData.HasInputData(),
				PromptMessage = folderData.GetInputsForPrompt(),
				ShowIntegration = true,
				IntegrationType = folderData.IntegrationType
			};
		}

		#region Sampling

		/// <summary>
		/// Both ids must be non-empty, or ArgumentNullException is thrown; instanceId is not
		/// checked here.
		/// </summary>
		public RuleSetSampleSetEvaluation StartSamplingSet(AbstractUserContext userContext, string rulesetFolderId, string sampleSetId, string instanceId)
		{
			if (String.IsNullOrEmpty(rulesetFolderId))
				throw new ArgumentNullException("rulesetFolderId");

			if (String.IsNullOrEmpty(sampleSetId))
				throw new ArgumentNullException("sampleSetId");

			return RuleSetSamplingEngine.RunSampleSet(rulesetFolderId, sampleSetId, instanceId);
		}

		#endregion

		/// <summary>
		/// Uses the same folder test as GetRuleSet but returns a bool instead of throwing. The
		/// instance case also requires the template found to carry FlowSetTemplateFolderData.
		/// </summary>
		public bool IsRuleSet(AbstractUserContext userContext, string folderId)
		{
			// Determine if the given folder is a rule set
			Folder rulesetFolder = AbstractEntity.GetEntityById(folderId) as Folder;

			if (rulesetFolder != null)
			{
				// Given folder is a rule set.
				if (rulesetFolder.ExtensionData != null && rulesetFolder.ExtensionData is FlowSetTemplateFolderData) return true;

				// Given folder is an instance of the rule set.
				Folder templateFolder = RuleSetUtility.GetFlowSetFolder(rulesetFolder); //this is called on the results folder in the properties window
				if (templateFolder != null && templateFolder.ExtensionData != null && templateFolder.ExtensionData is FlowSetTemplateFolderData) return true;
			}

			return false;
		}

	}
}
