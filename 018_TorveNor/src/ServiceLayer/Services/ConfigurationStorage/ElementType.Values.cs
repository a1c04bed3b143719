/*
 * Kinds of stored configuration elements, with related kinds listed after their base, as Form,
 * FormElement and FormElementFactory. Thirteen members carry the BasicElementType attribute; the
 * rest, including IsInvalid, Locked and Archive, do not.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public enum ElementType
    {
        /// <summary>
        /// Values are implicit by position, so inserting a member in the middle renumbers every
        /// member after it.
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
        FlowElement,
        FlowElementFactory,
        Template,
        [BasicElementType]
        AgentFlow,
        AgentFlowElement,
        AgentFlowElementFactory,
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

        IsInvalid,

        [BasicElementType]
        Rule,
        RuleStep,
        
        InputData,
        Archive,

        TruthTable,

        Locked,

        [BasicElementType]
        TextMerge,

        [BasicElementType]
        UserControl,
        [BasicElementType]
        UserControlRepeater,
        [BasicElementType]
        JavascriptDataControl,
        [BasicElementType]
        JavaScriptActionControl,

        [BasicElementType]
        JavaScriptControlResource
    }
}
