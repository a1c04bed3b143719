using System.Runtime.Serialization;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Individual features of the flow design surface that can be shown or hidden by design.
    /// </summary>
    [DataContract]
    public enum FlowDesignerFeature
    {
        /// <summary>
        /// The data view will be shown, by default, when the flow is open.
        /// </summary>
        DataPanel,
        /// <summary>
        /// The debug panels will be shown.
        /// </summary>
        Debug,
        /// <summary>
        /// The integration area will be shown.
        /// </summary>
        Integration,
        /// <summary>
        /// The ability to perform Cut, Copy, and Paste from the main editing panel will be shown.
        /// </summary>
        ClipboardButtons,
        /// <summary>
        /// The zoom features will be shown (i.e. drop-down zoom, fit to screen, zoom 100%, etc.)
        /// </summary>
        ZoomBar,
        /// <summary>
        /// The plus/minus buttons will be shown.
        /// </summary>
        HideZoomButtons,
        /// <summary>
        /// The actions dropdown will be shown.
        /// </summary>
        FlowActions,
        /// <summary>
        /// The view selector dropdown will be shown.
        /// </summary>
        ViewSelector,
        /// <summary>
        /// The Undo and Redo buttons will be shown.
        /// </summary>
        UndoRedoButtons,
        /// <summary>
        /// Checkpoints will be created so that you can go back in time to before your changes to your flow.
        /// </summary>
        CreateCheckpoints,
        /// <summary>
        /// The Info panel - which shows flow information - will be shown.
        /// </summary>
        InfoPanel,
        /// <summary>
        /// The Sample panel - which shows predefined output values for a flow - will be shown.
        /// </summary>
        SamplePanel,
        /// <summary>
        /// The Steps panel - containing the steps in the flow - will be shown.
        /// </summary>
        StepsPanel,
        /// <summary>
        /// The Steps by Type panel - which groups the steps in the flow by step type - will be shown.
        /// </summary>
        StepsByTypePanel,
        /// <summary>
        /// The Toolbox will be shown.  Note: if the flow behavior returns a generic flow toolbox then this will not apply.
        /// </summary>
        StepsToolbox,
        /// <summary>
        /// The rename, delete, and override menu items will be shown in the right-click menu.
        /// </summary>
        StepEditMenu,
        /// <summary>
        /// The Properties panel will be shown.
        /// </summary>
        StepPropertiesPanel,
        /// <summary>
        /// Steps can be replaced via the Toolbox.
        /// </summary>
        StepReplacementOnDrop,
        /// <summary>
        /// The templates icon and menu in the steps panel will be shown.
        /// </summary>
        StepTemplates,
        /// <summary>
        /// Whether steps can be grouped
        /// </summary>
        StepGrouping,
        /// <summary>
        /// The default rotation type.
        /// </summary>
        RotateOffByDefault,
        /// <summary>
        /// The visibility of the rotate menu item in UI.
        /// </summary>
        ShowRotateAction,
        /// <summary>
        /// The ability to grid or un-grid the flow.
        /// </summary>
        ShowGridAction,
        /// <summary>
        /// The diagram will be shown when you select a step.
        /// </summary>
        DiagramInStepSelection,
        /// <summary>
        /// The flow name area will be shown at the top.
        /// </summary>
        FlowName,
        /// <summary>
        /// The close "X" will be shown in the top-right corner.
        /// </summary>
        CloseCrossSign,
        /// <summary>
        /// Allows for the user to move steps around.  If this is false the steps will be locked in place.
        /// </summary>
        CanMoveSteps,
        /// <summary>
        /// Allows for changing the source and/or target step endpoints for links.
        /// </summary>
        CanRePortLinks,
        /// <summary>
        /// Allows for rewiring your links.
        /// </summary>
        CanReLinkLinks,
        /// <summary>
        /// Allows for reshaping the links between steps.
        /// </summary>
        CanReshapeLinks,
        /// <summary>
        /// Allows for the deletion of links.
        /// </summary>
        CanRemoveLinks,
        /// <summary>
        /// Allows for the addition of links.
        /// </summary>
        CanAddLinks,
        /// <summary>
        /// Allows for the editing of links.
        /// </summary>
        CanEditLinks,
        /// <summary>
        /// New version of property grid.
        /// </summary>
        ProtoPropertyGrid
    }
}
