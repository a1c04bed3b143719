/*
 * Declares enums and a delegate for configuration storage: ElementType for stored element kinds,
 * CreateElementBasedOn, FolderSearchType for search scope, and FlowIntent with display
 * descriptions.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Values are implicit, numbered from 0 in declaration order. Inserting or reordering members
    /// shifts the number of every later member wherever those numbers are stored or compared.
    /// </summary>
    public enum ElementType
    {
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
        RuleTable,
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
        MatrixRuleStep,
        SimpleFormElement,
        SimpleForm,
        SimpleFormRepeater,
        /// <summary>
        /// JavascriptDataControl and JavaScriptDataControl are separate members that differ only in
        /// letter case. Only this one carries BasicElementType.
        /// </summary>
        [BasicElementType]
        JavascriptDataControl,
        FormRepeater,
        Permissions,
        CellsMerge
    }

    public enum CreateElementBasedOn
    {
        Behavior,
        Template
    }

    /// <summary>
    /// Takes an ElementContextInfo and returns a String.
    /// </summary>
    public delegate String CreateElementRegistrationDelegate(ElementContextInfo info);

    /// <summary>
    /// FolderOnly, FolderAndSubFolders and SubFoldersOnly are the three scopes. FolderOnly is 0 and
    /// the default for an unset field.
    /// </summary>
    public enum FolderSearchType
    {
        FolderOnly,
        FolderAndSubFolders,
        SubFoldersOnly,
    }

    public enum FlowIntent
    {

        /// <summary>
        /// Description attributes give display text readable through System.ComponentModel. For
        /// example, API shows as Service/API Flow.
        /// </summary>
        [System.ComponentModel.Description("User Forms")]
        UserForm,
        [System.ComponentModel.Description("Service/API Flow")]
        API,
        [System.ComponentModel.Description("Scheduled Flow")]
        Scheduled,
        [System.ComponentModel.Description("Other")]
        Other

    }
}
