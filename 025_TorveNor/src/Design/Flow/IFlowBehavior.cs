/*
 * Defines a pluggable behavior that a Flow consults. It covers designer and toolbox settings,
 * input and output declarations, validation, and storage and rollback policy. It also provides
 * hooks around saving, linking, step removal, and the start, end and storage of tracked runs.
 * Members that take a Flow let one behavior instance answer differently for each flow, while the
 * properties give one answer for every flow.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow
{
	public interface IFlowBehavior
	{
		string Name { get; }
		string GetUserMessage(Flow f);
		bool ShowStartupScreen();
		string FavoritesAndRecentKey { get; }
		string CreateGalleryImage { get; }
		string CreateGalleryColor { get; }
		bool IsUserSettable { get; }
		void OnBehaviorAssigned(Flow f);
		/// <summary>
		/// Returns a DataDescription array in place of the one given, so an implementation can add,
		/// drop or pass through declared inputs.
		/// </summary>
		DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData);
		void ProcessInputValues(Flow flow, FlowStateData data);
		string OverrideDebugUIClassName { get; }
		bool ShowFlowInputData(Flow f);
		bool ShowOrder { get; }
		bool ConstrainFlowOutputs { get; }
		OutcomeScenarioData[] GetDefaultOutputs(Flow f);
		bool OnlySyncSteps { get; }
		ValidationIssue[] RunFlowValidation(Flow flow);
		bool AllRuntimeParametersComeFromFlowBehavior { get; }
		int MaxRecursionLevel { get; }
		bool AllowFlowStorage { get; }
		bool AllowDirectServiceCall { get; }
		ClearDataOnException ClearPolicy { get; }
		bool RollbackEnabled { get; }
		FlowStorageType StorageType { get; }
		void OnFlowSave(Flow f);
		string GetUnitTestFolderId(Flow f);
		bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory);
		/// <summary>
		/// OnFlowStarted receives the general tracking data type, while OnFlowEnded receives the
		/// primary tracking data plus the result state.
		/// </summary>
		void OnFlowStarted(Flow f, AbstractFlowTrackingData data);
		void OnFlowEnded(Flow f, PrimaryFlowTrackingData data, AbstractResultState result);
		bool IncludeInRecentResults { get; }
		bool DoNotGenerateSharedService { get; }
		/// <summary>
		/// This method takes the flow and so can vary per flow, whereas the VisibleDesignerFeatures
		/// property below takes no flow.
		/// </summary>
		FlowDesignerFeature[] GetVisibleDesignerFeatures(Flow f);
		FlowDesignerFeature[] VisibleDesignerFeatures { get; }
		void OnFlowStore(PrimaryFlowTrackingData data);
		void OnLinkAdded(Flow flow, StepConnection connection);
		FlowDesignStyle GetFlowDesignStyle(Flow f);
		FlowToolboxStyle GetFlowToolboxStyle(Flow f);
		string Category { get; }
		void BeforeRemoveStep(Flow f, FlowStep fs);
		void AfterStructureChange(Flow f, FlowStep step);
		DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs);
		OutcomeScenarioData[] GetDeclaredFlowOutputs(Flow f, OutcomeScenarioData[] definedOutputs);
	}
}
