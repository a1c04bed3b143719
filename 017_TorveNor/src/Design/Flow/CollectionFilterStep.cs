/*
 * Implements a flow step that filters an input collection by running a separate sub-flow once per
 * item and keeping the items for which that sub-flow ends in "Include In Collection". When the
 * step is added to a flow, AddedToFlow creates and saves that sub-flow, identified by
 * AssociatedFlowId. Run, validation, the editor and the export, delete, undelete and clone hooks
 * all locate the sub-flow through that same id. The configured Type drives both the declared input
 * and the single output, and input mappings can overwrite it. A sort-comparison flow behavior with
 * three outcomes is also defined here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using ElementRegistration = TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration;
using ElementType = TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType;
using System.Linq.Expressions;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Step shown in the designer under Data and List; it owns the sub-flow named by
	/// AssociatedFlowId, so that id links design time and run time.
	/// </summary>
	[TorveNor.Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|filter.svg")]
	[Writable]
	[AutoRegisterStep("Collection Filter Step", "InputCollection", typeof (object), true, "Data", "List")]
	public class CollectionFilterStep :
		BaseFlowAwareStep,
		IDataConsumer,
		IExposeAllFlowData,
		ISyncStep,
		IFlowEntity,
		IAddedToFlow,
		IFlowAwareStep,
		IObjectEditorSource,
		IFlowAwareValidationStep,
		IFlowAwareInputMappingChanged,
		ICascadeDeleteEntity,
		IExportable,
		ICloneEntitiesOnCopy
	{
		/// <summary>
		/// Sole outcome path of the step; Run always returns it, whatever the sub-flow outcomes
		/// were.
		/// </summary>
		public const string OUTPUT_PATH = "Filteration complete";
		public const string DUPLICATE_INPUT_NAME_PREFIX = "Parent_";
		/// <summary>
		/// Element type of both InputCollection and FilteredArray; it starts as string until set or
		/// inferred from a mapping.
		/// </summary>
		[WritableValue]
		private DecisionsType type = new QuameVex(typeof(string));

		[NullRule]
		[PropertyClassification(new[] { "Inputs" }, "Type", 0)]
		public DecisionsType Type
		{
			get { return this.type; }

			set
			{
				// A new type makes the existing input mapping stale, so it is dropped, but only
				// when the value actually differs.
				if (!Equals(this.type, value))
					FlowStep.InputMapping = null;

				// InputData and OutcomeScenarios both read this.type, so their names are passed
				// along with Type.
				ChangeProperty(ref this.type, value, nameof(Type), nameof(InputData), nameof(OutcomeScenarios));
			}
		}

		[WritableValue]
		private bool exposeAllFlowData;

		[PropertyClassification(new[] { "Inputs" }, "Expose Flow Data", 0)]
		public bool ExposeAllFlowData
		{
			get { return exposeAllFlowData; }

			set { exposeAllFlowData = value; }
		}

		[WritableValue]
		private string associatedFlowId;
		public const string ENTITY_NAME = "Entity";

		[PropertyClassification(new[] { "Inputs" }, "Filter Flow", 2)]
		[ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(CollectionFilterFlowBehavior), PickerActions.Edit)]
		public string AssociatedFlowId
		{
			get { return associatedFlowId; }

			set { associatedFlowId = value; }
		}

		/// <summary>
		/// Declares the one outcome carrying FilteredArray with the current type; if type is null,
		/// the outcome is declared with no data.
		/// </summary>
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] {
					new OutcomeScenarioData(OUTPUT_PATH,
						this.type != null
							? new DataDescription[]
							{
								new DataDescription(this.type, "FilteredArray", true)
							}
							: new DataDescription[0])
				};
			}
		}

		/// <summary>
		/// Runs the sub-flow synchronously for each item, in collection order, and gathers the kept
		/// items into FilteredArray.
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			List<object> returnData = new List<object>();
			IEnumerable collectionToFilter = data.Data["InputCollection"] as IEnumerable;
			ElementRegistration associatedRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), associatedFlowId);

			// The step cannot run without its sub-flow, so a missing registration is an error
			// rather than an empty result.
			if (associatedRegistration == null)
			{
				throw new LoggedException("ElementRegistration not found for CollectionFilterStep");
			}

			var registrationId = associatedRegistration.ComponentRegistrationId;

			var additionalParameters = new List<DataPair>();

			// Passes every value from the parent flow's last state into each sub-flow call,
			// alongside the item.
			if (ExposeAllFlowData)
			{
				var flowData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);

				var globalData = flowData.LastFlowStateData.ToDataPairs();

				// The parent's own Entity would clash with the per-item Entity parameter, so it is
				// renamed to "Parent_Entity" ("Parent_" plus ENTITY_NAME).
				var entityData = globalData.FirstOrDefault(dp => dp.Name == ENTITY_NAME);
				if (entityData != null)
				{
					entityData.Name = "Parent_Entity";
				}

				additionalParameters.AddRange(globalData);
			}

			// Ties the sub-flow runs to the parent's tracking id for debugging.
			using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
			{
				foreach (var item in collectionToFilter)
				{
					// Entity comes first in the parameter array, followed by any parent data.
					var subFlowResult = FlowEngine.StartSyncFlow(registrationId, new[] { new DataPair(ENTITY_NAME, item) }.Concat(additionalParameters).ToArray());

					// These outcome names must match the end steps created in AddedToFlow; any
					// other outcome drops the item, just as Exclude does.
					switch (subFlowResult.ResultName)
					{
						case "Include In Collection":
							returnData.Add(item);
							break;

						case "Exclude From Collection":
							// ignore
							break;
					}
				}
			}
			var result = new Dictionary<string, object>();
			// Example: items a, b and c, where only b's sub-flow ends in Include, gives
			// FilteredArray = [b].
			var arrayOutput = returnData.OfType<object>().ToArray();
			result.Add("FilteredArray", arrayOutput);
			return new ResultData(OUTPUT_PATH, result);
		}

		/// <summary>
		/// Falls back to a string type when Type is null, so the input is always declared.
		/// </summary>
		public DataDescription[] InputData
		{
			get
			{
				if (this.Type == null)
				{
					return new[] { new DataDescription(new QuameVex(typeof(string)), "InputCollection", true) };
				}
				return new[] { new DataDescription(this.Type, "InputCollection", true) };
			}
		}

		public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
		{
			List<ValidationIssue> validationIssues = new List<ValidationIssue>(flowStepValidationIssues);

			// Counts every collection filter step in the parent flow, not just this one.
			var enabledFilterSteps = this.Flow.Steps.Where(s => s.Step is CollectionFilterStep);
			if (enabledFilterSteps.Count() > 1)
			{
				// Example: three filter steps named A, A and B give 3 against 2 distinct names, so
				// the uniqueness issue is added.
				if (enabledFilterSteps.Count() !=
					enabledFilterSteps
						.GroupBy(s => s.Name)
						.Select(grp => grp.First()).Count())
				{
					validationIssues.Add(new ValidationIssue("Filter Step Name Should be Unique"));
				}
			}

			var associatedRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.AssociatedFlowId);

			if (associatedRegistration != null)
			{
				var flow = associatedRegistration.CreateObject<Flow>();
				var steps = flow.Steps;

				// The issue below is added only when some step of the sub-flow has unhandled
				// outcomes; a sub-flow with no steps adds none.
				bool invalidOutcomeFound = true;

				if (steps != null && steps.Any())
				{
					foreach (var step in steps)
					{
						var unhandledOutcomes = flow.GetUnhandledOutcomesFromStep(step);
						if (unhandledOutcomes != null && unhandledOutcomes.Any())
						{
							invalidOutcomeFound = false;
							break;
						}
					}
				}

				if (invalidOutcomeFound == false)
				{
					validationIssues.Add(new ValidationIssue("Associated flow is invalid", "Associated flow for the Collection Filter Step contains validation issues", BreakLevel.Fatal));
				}
			}
			else
			{
				// A missing sub-flow is reported as fatal, just as an invalid one is.
				validationIssues.Add(new ValidationIssue("Associated flow is missing", "Associated flow for the Collection Filter Step has been deleted or is missing", BreakLevel.Fatal));
			}

			return validationIssues.ToArray();
		}

		/// <summary>
		/// Creates and saves the sub-flow unless the stored id already names an existing
		/// registration, in which case that one is kept.
		/// </summary>
		public void AddedToFlow()
		{
			if (string.IsNullOrEmpty(associatedFlowId) == false && ElementRegistrationUtils.Exists(associatedFlowId))
			{
				return;
			}

			string flowName;

			// Example: flow "Orders" and step "Filter1" give the name "Orders_Filter1", and ids F
			// and S give the id "F.S".
			flowName = this.Flow.Name + "_" + this.FlowStep.Name;

			associatedFlowId = this.Flow.Id + "." + this.FlowStep.Id;

			var flowFolderId = this.FlowStep.Flow.FolderId;

			var flowElementRegistration = ElementRegistrationUtils.Create(UserContextHolder.GetCurrent(), flowFolderId, flowName, null, ElementType.Flow, null, associatedFlowId, true);

			var newFlow = flowElementRegistration.CreateObject<Flow>();
			newFlow.SetFlowBehaviorType(typeof(CollectionFilterFlowBehavior));
			// The default end step, if there is one, becomes the Include outcome that Run looks
			// for.
			if (newFlow.Steps.Where(f => f.Step is TorveNor.Design.Flow.StepImplementations.EndStep).Any())
			{
				var endStep = newFlow.Steps.Where(f => f.Step is TorveNor.Design.Flow.StepImplementations.EndStep).FirstOrDefault();
				if (endStep != null)
				{
					var endStepImpl = endStep.Step as TorveNor.Design.Flow.StepImplementations.EndStep;
					if (endStepImpl != null)
					{
						endStepImpl.OutcomeName = "Include In Collection";
						endStep.Name = "Include In Collection";
						endStep.Width = 170;
						endStep.Height = 50;
					}
				}
			}

			// Adds the second outcome, Exclude, so the new sub-flow exposes both names that Run
			// handles.
			newFlow.AddStep(new FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep("Exclude From Collection")) { Name = "Exclude From Collection", X = 200, Y = 430, Width = 200, Height = 50 });

			// The sub-flow is serialized and stored under the registration created above; until
			// then the registration holds no flow data.
			var data = ObjectGraphSerializer.Serialize(newFlow);

			ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), flowElementRegistration, data);
		}

		/// <summary>
		/// Deletes the owned sub-flow, but only while the step is still attached to a flow and
		/// step.
		/// </summary>
		public void RemovedFromFlow()
		{
			if (this.Flow != null && this.FlowStep != null)
			{
				var associatedRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.associatedFlowId);

				if (associatedRegistration != null)
				{
					ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), associatedRegistration.ComponentRegistrationId);
				}
			}
		}

		/// <summary>
		/// Returns a single primary "Open Flow" editor for the sub-flow; RegistrationId stays empty
		/// when the registration cannot be found.
		/// </summary>
		public EditorInformation[] GetEditors()
		{
			IFlowAwareStep fas = this as IFlowAwareStep;
			var flow = (fas == null ? this.Flow : fas.Flow);
			var flowStep = (fas == null ? this.FlowStep : fas.FlowStep);
			string id = string.Empty;
			var registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), associatedFlowId);
			if (registration != null)
			{
				id = registration.ComponentRegistrationId;
			}
			return new EditorInformation[]
			{
				new ElementRegistrationEditorInformation
				{
					Name = "Open Flow",
					RegistrationType = ElementType.Flow.ToString(),
					EditorType = ObjectEditorType.AsPrimaryAction,
					EditorClassName = "Silverdark.Designers.Flows.Editors.ShowElementRegistrationDesignerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
					RegistrationId = id,
					FlowSessionId = flow != null ? flow.EditSessionId : String.Empty,
					FlowId = flow != null ? flow.Id : String.Empty,
					FlowStepId = flowStep != null ? flowStep.Id : String.Empty
				}
			};
		}

		public string GetEntityShortName()
		{
			return GetType().Name;
		}

		public string GetEntityDescription()
		{
			return GetType().Name;
		}

		/// <summary>
		/// Offers editing the sub-flow as the step's primary action.
		/// </summary>
		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			return new BaseActionType[]
			{
				new EditFlowAction(this.AssociatedFlowId)
				{
					DisplayType = ActionDisplayType.Primary
				}
			};
		}

		/// <summary>
		/// Infers the type now, and again whenever a select-value mapping changes, through the
		/// captured mapping.
		/// </summary>
		public void MappingAdded(IInputMapping mapping)
		{
			UpdateListType(mapping);

			if (mapping is TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping)
			{
				(mapping as TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping).PropertyChanged += (sender, args) =>
				{
					this.UpdateListType(mapping);
				};
			}
		}

		public void MappingRemoved(IInputMapping mapping)
		{
			// Do nothing
		}

		/// <summary>
		/// Only a select-value mapping that feeds InputCollection and holds a value can change the
		/// type.
		/// </summary>
		public void UpdateListType(IInputMapping mapping)
		{
			if (mapping is TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping &&
				((mapping as TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping).InputDataName == "InputCollection"))
			{
				if (!(mapping as TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping).HasValue())
				{
					return;
				}

				var inputData = base.FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true);
				if (inputData != null)
				{
					var inputItem = (mapping as TorveNor.Design.Flow.Mapping.InputImpl.SelectValueInputMapping).GetDataDescription(inputData);
					if (inputItem != null)
					{
						// Writes the field instead of going through Type, since the setter would
						// clear the input mapping that caused this call; change notification is
						// raised by hand.
						this.type = inputItem.Type;
						mapping.InputDataTypeName = null;
						OnPropertyChanged("Type");
					}
				}
			}
		}

		/// <summary>
		/// An empty id yields no entities; otherwise the single sub-flow registration is returned,
		/// including deleted ones when undeleting.
		/// </summary>
		private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
		{
			if (string.IsNullOrEmpty(AssociatedFlowId))
			{
				return new ElementRegistration[0];
			}
			return new ElementRegistration[] { ElementRegistrationUtils.Fetch(AssociatedFlowId, includeDeleted) };
		}
		/// <summary>
		/// Export, delete, undelete and copy all act on the same owned sub-flow, so it travels with
		/// the step.
		/// </summary>
		public IORMEntity[] GetExportEntities(IORMEntity[] entities)
		{
			IORMEntity[] returnEntities = GetOwnedRegistrations();
			return returnEntities;
		}

		public IORMEntity[] GetEntitiesToDelete()
		{
			IORMEntity[] returnEntities = GetOwnedRegistrations();
			return returnEntities;
		}

		public ILogicalDeleteEntity[] GetEntitiesToUndelete()
		{
			ILogicalDeleteEntity[] returnEntities = GetOwnedRegistrations(true);
			return returnEntities;
		}

		public IORMEntity[] GetEntitiesToCloneOnCopy()
		{
			IORMEntity[] returnEntities = GetOwnedRegistrations();
			return returnEntities;
		}
	}

	/// <summary>
	/// Behavior for a comparison sub-flow: it receives two entities and must end in one of three
	/// ordering outcomes.
	/// </summary>
	internal class CollectionSortFlowBehavior : SortFilterFlowBehavior
	{
		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				return new OutcomeScenarioData[]
				 {
					new OutcomeScenarioData("Entity First Sorts First"),
					new OutcomeScenarioData("Entity Second Sorts First"),
					new OutcomeScenarioData("Entity First and Second Sorted the Same")
				 };
			}
		}

		/// <summary>
		/// Adds FirstEntity and SecondEntity to the inputs declared by the base behavior.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return SortFilterFlowBehavior.GetFlowInputDeclaration(
				flow: flow,
				baseFlowBehaviorInputDeclaration: inputData,
				"FirstEntity", "SecondEntity");
		}

		/// <summary>
		/// Validates the flow against the three outcomes declared in DefaultOutputs.
		/// </summary>
		public override ValidationIssue[] RunFlowValidation(Flow flow)
		{
			return SortFilterFlowBehavior.GetFlowValidationIssues(flow, this.DefaultOutputs);
		}
	}
}
