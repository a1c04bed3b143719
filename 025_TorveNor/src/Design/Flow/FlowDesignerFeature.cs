namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Represents the various features of the flow designer, which should be
    /// controlled by flag.
    /// </summary>
    public enum FlowDesignerFeature
    {
        /// <summary>
        /// Each member names one designer feature that can be turned on or off by flag.
        /// </summary>
        DataPanel,
        Debug,
        Integration,
        ClipboardButtons,
        ZoomBar,
        FlowActions,
        ViewSelector,
        UndoRedoButtons,
        CreateCheckpoints,
        InfoPanel,
        SamplePanel,
        StepsPanel,
        StepsByTypePanel,
        StepsToolbox,
        StepEditMenu,
        StepPropertiesPanel,
        StepReplacementOnDrop,
        StepTemplates,
        StepGrouping,
        /// <summary>
        /// Unlike most members, this switches a default behaviour instead of showing a panel.
        /// </summary>
        RotateOffByDefault,
        ShowRotateAction,
        ShowGridAction,
        DiagramInStepSelection,
    }
}
