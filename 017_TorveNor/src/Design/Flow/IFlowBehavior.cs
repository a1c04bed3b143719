using System;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines a set of behaviors for Flow Entities
    /// </summary>
    public interface IFlowBehavior : IDesignerBehavior<Flow>, IAllowDesignPatternBehavior
    {
        /// <summary>
        /// Optional.
        /// 
        /// Holds the key to sharedMenu settings in Favorites and Recents services. Null value means that Favorites and Recents feature is disabled for an stand alone flow.
        /// It is useful if the flow outputs some URL or Context flow and can be used in flow context to run the in the stand-alone way. 
        /// The {TypeOfEntity}ID key is reserved and used in GetUserMessage. Please set another string for additional customization.
        /// </summary>
        string FavoritesAndRecentKey { get; }

        /// <summary>
        /// This method is called when a flow needs to do some processing on its inputs which are the PublicData entries on a step
        /// </summary>
        /// <param name="flow">This is the flow that the inputs are belonging to</param>
        /// <param name="data">This is the container for the inputs</param>
        void ProcessInputValues(Flow flow, FlowStateData data);

        /// <summary>
        /// Overrides the Debug UI Class Name
        /// </summary>
        string OverrideDebugUIClassName { get; }

        /// <summary>
        /// This method will return a flag telling the Flow Tracking UI to ignore the published output states
        /// </summary>
        bool ShowFlowInputData(Flow f);

        /// <summary>
        /// This method returns whether the toolbox steps should be numbered when they are shown
        /// </summary>
        bool ShowOrder { get; }

        /// <summary>
        /// This method returns whether the flow outputs are constrained
        /// </summary>
        bool ConstrainFlowOutputs { get; }

        /// <summary>
        /// This method returns the default outputs for a flow
        /// </summary>
        /// <returns></returns>
        OutcomeScenarioData[] GetDefaultOutputs(Flow f);

        /// <summary>
        /// This method returns whether the flow only contains syncronous steps
        /// </summary>
        bool OnlySyncSteps { get; }

        /// <summary>
        /// Validations to perform on run
        /// </summary>
        ValidationIssue[] RunFlowValidation(Flow flow);

        /// <summary>
        /// Does flow use run time data in any way other than through the flow behavior data?  Other examples would be via toolbox, step type, public data, or getting referenced in quick add tree or by other steps via the integration service.
        /// Only set to TRUE if you are 100% sure...
        /// </summary>
        bool AllRuntimeParametersComeFromFlowBehavior { get; }

        /// <summary>
        /// The maximum recursion level of the flow
        /// </summary>
        int MaxRecursionLevel { get; }

        /// <summary>
        /// Whether flow execution will be stored in memory or on disk
        /// </summary>
        bool AllowFlowStorage { get; }

        /// <summary>
        /// Whether flow can be executed end-to-end, without UI, via the Integration Service
        /// </summary>
        bool AllowDirectServiceCall { get; }

        /// <summary>
        /// This defines the ClearDataOnException setting for the flow
        /// </summary>
        ClearDataOnException ClearPolicy { get; }

        /// <summary>
        /// This defines whether the abandoned branch is rolled back
        /// </summary>
        bool RollbackEnabled { get; }

        /// <summary>
        /// This defines the type of storage to use for the flow execution
        /// </summary>
        FlowStorageType StorageType { get; }

        /// <summary>
        /// This function is called when a flow entity is saved.
        /// 
        /// The use case for this is if the flow behavior has some other stuff that it does that needs to be tracked and typically happens only when version ID's are updated - such as flow's behaviors - the mapping setup for the shared flow.
        /// </summary>
        /// <param name="f">the flow entity</param>
        void OnFlowSave(Flow f);

        /// <summary>
        /// This defines a path to look for unit tests.  In general, this is a Folder ID in the Resource Manager.
        /// </summary>
        string GetUnitTestFolderId(Flow f);

        /// <summary>
        /// This method will return a user friendly message when a flow gets finished.
        /// </summary>
        string GetUserMessage(Flow f);

        /// <summary>
        /// This method will determine based upon the flow behavior whether the toolbox should filter out Entities.
        /// Note that if the item is a category, the name will be null so it is important to account for these two cases
        /// </summary>
        bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory);

        /// <summary>
        /// This method is called to define the behavior of the start up screen should be behave when the flow is being executed
        /// </summary>
        /// <returns></returns>
        bool ShowStartupScreen();

        /// <summary>
        /// This method is called when a flow starts execution
        /// </summary>
        void OnFlowStarted(Flow f, AbstractFlowTrackingData data);

        /// <summary>
        /// This method is called when a flow ends execution
        /// </summary>
        void OnFlowEnded(Flow f, PrimaryFlowTrackingData data, AbstractResultState result);

        /// <summary>
        /// This property defines whether the flow should be included in the recent results list
        /// </summary>
        bool IncludeInRecentResults { get; }

        /// <summary>
        /// This property defines whether the flow should not have a shared service generated for it
        /// </summary>
        bool DoNotGenerateSharedService { get; }

        /// <summary>
        /// Returns the visible flow designer features for the flow.
        /// </summary>
        FlowDesignerFeature[] GetVisibleDesignerFeatures(Flow f);

        /// <summary>
        /// Returns the visible flow designer features for the flow.
        /// </summary>
        FlowDesignerFeature[] VisibleDesignerFeatures { get; }

        /// <summary>
        /// This property defines when the tracking data should be stored based on the flow behavior
        /// </summary>
        void OnFlowStore(PrimaryFlowTrackingData data);

        /// <summary>
        /// This method is called about the flow behavior when a step link has been added to a flow
        /// </summary>
        /// <param name="flow"></param>
        /// <param name="connection"></param>
        void OnLinkAdded(Flow flow, StepConnection connection);

        /// <summary>
        /// This method defines the style of flow design (core or flexible)
        /// </summary>
        FlowDesignStyle GetFlowDesignStyle(Flow f);

        /// <summary>
        /// Defines the style of the flow toolbox.
        /// </summary>
        FlowToolboxStyle GetFlowToolboxStyle(Flow f);

        /// <summary>
        /// This method is called just before steps are removed from a flow so that steps are allowed to return the "last second" flow inputs back to the flow behavior to the data can be used in removed step validation
        /// </summary>
        void BeforeRemoveStep(Flow f, FlowStep fs);

        /// <summary>
        /// This method is called just after steps are added to a flow so that steps are allowed to return the "last second" flow outputs back to the flow behavior to the data can be used in added step validation
        /// </summary>
        void AfterStepAdded(Flow flow, FlowStep step);

        /// <summary>
        /// This method is called just after flow replacements, etc. /// </summary>
        void AfterStructureChange(Flow f, FlowStep step);

        /// <summary>
        /// This method is called just after steps are removed from a flow so that steps are allowed to return the "last second" flow inputs back to the flow behavior to the data can be used in removed step validation
        /// </summary>
        void AfterLinkRemoved(FlowStep from, string fromPath, FlowStep to);

        /// <summary>
        /// Any extra data the flow might declare. This becomes available to ALL steps as the parent data with the specified name.
        /// </summary>
        DataDescription[] GetDeclaredFlowInputs(Flow f, DataDescription[] definedInputs);

        /// <summary>
        /// Any extra data the flow might declare. This becomes available to ALL steps as the parent data with the specified name.
        /// </summary>
        OutcomeScenarioData[] GetDeclaredFlowOutputs(Flow f, OutcomeScenarioData[] definedOutputs);

        /// <summary>
        /// This method is called just after the exit point style sheet has ran and the flow is about to finish.
        /// </summary>
        ResultData ProcessFlowEnd(Flow f, ResultData proposedResult);

        /// <summary>
        /// A set of CSS classes to apply to the flow designer in all environments - so that you can tune how the UI looks in a customized manner
        /// for your installation.  This can also be used for theming and other purposes.
        /// </summary>
        string FlowDesignerCustomCss { get; }

        /// <summary>
        /// The step catalog title of the flow - for flexible (new) flows to show instead of the steps by type.  If used, should show the steps in the flow.
        /// 
        /// If blank, steps will be displayed by type.
        /// </summary>
        String GetStepCatalogTitle(Flow f);

        /// <summary>
        /// The step catalog title search watermark of the flow - for flexible (new) flows to show instead of the steps by type.  If used, should show the steps in the flow.
        /// 
        /// If blank, "search steps..."
        /// </summary>
        String GetStepCatalogSearchWatermark(Flow f);

        /// <summary>
        /// Callback function to do any work you need when a flow is about to be loaded
        /// </summary>
        void FlowLoaded(Flow flow);

        /// <summary>
        /// Describes whether the designer behavior can be COMPLETELY changed after the flow is saved - when this is called any required data is cleared and only the new designer behavior is available.
        /// 
        /// If this is true, it usually means you can get your flow in an incorrect state.  Most of the base behaviors have this as false.
        /// </summary>
        bool CanChangeBehavior { get; }

        /// <summary>
        /// Whether the "Service Settings" form heading should be shown in step mapping.  It will still show, empty, in the flow designer.
        /// </summary>
        bool HideServiceSettings { get; }

        /// <summary>
        /// Whether the "Flow Output" form heading should be shown in step mapping.
        /// </summary>
        bool HideFlowOutput { get; }

        void OnBehaviorAssigned(Flow f);

        /// <summary>
        /// Given the declared inputs, returns the input declaration to use instead.
        /// </summary>
        DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData);

        string Category { get; }

        string CreateGalleryColor { get; }

        string CreateGalleryImage { get; }

        bool IsUserSettable { get; }

        string Name { get; }
    }
}
