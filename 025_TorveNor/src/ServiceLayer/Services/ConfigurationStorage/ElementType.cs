/*
 * Kinds of stored configuration elements. Each main kind is listed before its elements and
 * factories, and the main kinds carry the BasicElementType attribute. Status-like members such as
 * IsInvalid, HasBreakingIssues and Locked share the same numbering.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public enum ElementType
    {
        /// <summary>
        /// Form is first and so has value 0, the default for an unset ElementType.
        /// </summary>
        [BasicElementType]
        Form,
        FormElement,
        FormElementFactory,
        FormBackground,
        FormBackgroundElement,
        FormBackgroundElementFactory,

        [BasicElementType]
        Flow,
        [BasicElementType]
        SimpleFlow,
        FlowParameters,
        FlowElement,
        FlowElementFactory,
        FlowSnippet,

        Template,

        [BasicElementType]
        AgentFlow,
        AgentFlowElement,
        AgentFlowElementFactory,

        [BasicElementType]
        AgentRule,



        [BasicElementType]
        EmbeddedFlow,
        [BasicElementType]
        DiagramTile,

        [BasicElementType]
        EmbeddedRule,

        Sync,
        Async,

        [BasicElementType]
        Page,

        PageElement,

        PageElementFactory,

        PrintPageTemplateElement,

        [BasicElementType]
        Report,

        ReportElement,

        ReportElementFactory,

        FolderAwareReport,

        [BasicElementType]
        EndForm,

        EndFormElement,

        /// <summary>
        /// IsInvalid and HasBreakingIssues are ordinary members whose implicit numbers follow
        /// EndFormElement.
        /// </summary>
        IsInvalid,

        HasBreakingIssues,

        [BasicElementType]
        Rule,

        RuleStep,

        [BasicElementType]
        RuleChain,

        AgentRuleStep,

        InputData,
        Archive,
        TruthTable,
        Locked,

        [BasicElementType]
        TextMerge,

        UserControl,
        UserControlRepeater,

        JavaScriptDataControl,
        JavaScriptActionControl,
        JavaScriptPageControl,
        JavaScriptControlResource,

        [BasicElementType]
        MatrixRule,

        /// <summary>
        /// MatrixRuleStep is last, so appending after it keeps every earlier number unchanged. All
        /// values are implicit, so inserting or reordering members anywhere above renumbers
        /// everything after that point.
        /// </summary>
        MatrixRuleStep
    }
}
