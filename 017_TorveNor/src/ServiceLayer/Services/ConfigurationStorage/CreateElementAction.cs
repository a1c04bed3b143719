/*
 * Creates element registrations in configuration storage and defines the create and copy actions
 * offered for each element kind. CreateElementRegistrationHelper.Create takes an
 * ElementContextInfo and runs either a caller-supplied delegate or a default switch on
 * ElementType. Each per-type method then chooses a template, behavior or plain
 * ConfigurationStorageService call from BasedOn, TemplateId and BehaviorType, passing the current
 * user context every time. The resulting registration id must be non-empty, the designer can be
 * opened for it, and any failure leaves Create as a LoggedException. The action classes are data
 * contracts built on CreateElementAction: its constructor sets the refresh scope and handlers, and
 * each subclass constructor then sets its own SilverLight handler name, preselected template,
 * display type and filtering.
 */
using System;
using System.CodeDom;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ComponentData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Agent;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Stateless helper that turns an ElementContextInfo into a new element registration id; apart
    /// from Create, only CreateMatrixRule is reachable from outside, as internal, so that tree-rule
    /// creation can reuse it.
    /// </summary>
    public static class CreateElementRegistrationHelper
    {
        /// <summary>
        /// Returns the id of the created registration; a non-null createHandler replaces the
        /// built-in per-type dispatch entirely, so a custom delegate must do all of the creation
        /// itself and return a non-empty id.
        /// </summary>
        public static string Create(ElementContextInfo createInfo, CreateElementRegistrationDelegate createHandler = null, bool openDesigner = false)
        {
            try
            {
                // When no delegate is given, CreateDefault picks the creation routine from
                // info.ElementType and throws for any type it does not handle.
                var ret = createHandler != null ? createHandler(createInfo) : CreateDefault(createInfo);
                // A null or empty id counts as failure; this exception is raised inside the try,
                // so the catch below wraps it again and it ends up as the inner exception of
                // "Failed to create Element Registration".
                if (string.IsNullOrEmpty(ret))
                {
                    throw new LoggedException("Element Registration is not created by provided creation delegate");
                }

                // The designer is opened only after a non-empty id exists; if opening it throws,
                // the caller gets the wrapped exception even though the element has already been
                // created.
                if (openDesigner)
                {
                    NavigateCurrentSession.OpenDesigner(createInfo.ElementType, ret);
                }

                return ret;

            } catch (Exception ex) {
                // Catches every exception, including those from the storage service, the delegate
                // and the checks above, so callers only ever see a LoggedException whose inner
                // exception holds the original cause.
                throw new LoggedException("Failed to create Element Registration", ex);
            }
            

        }

        /// <summary>
        /// Maps each supported ElementType to one creation routine; the three form-like types share
        /// CreateForm, and any other value falls through to the "Unknown element type" exception.
        /// </summary>
        private static string CreateDefault(ElementContextInfo info)
        {
            switch (info.ElementType)
            {
                case ElementType.Flow:
                    return CreateFlow(info);
                case ElementType.Rule:
                    return CreateRule(info);
                case ElementType.TruthTable:
                    return CreateTruthTable(info);
                case ElementType.RuleTable:
                    return CreateRuleTable(info);
                case ElementType.MatrixRule:
                    return CreateMatrixRule(info);
                // Form, UserControl and UserControlRepeater all end up in the same CreateForm
                // call, so the element type alone does not reach the storage service here.
                case ElementType.Form:
                case ElementType.UserControl:
                case ElementType.UserControlRepeater:
                    return CreateForm(info);
                case ElementType.EndForm:
                    return CreateEndForm(info);
                case ElementType.FormBackground:
                    return CreateFormBackground(info);
                case ElementType.AgentFlow:
                    return CreateAgentFlow(info);
                case ElementType.Report:
                    return CreateReport(info);
                case ElementType.Page:
                    return CreatePage(info);
                case ElementType.TextMerge:
                    return CreateTextMerge(info);
            }

            // Reached only for element types without a case above; Create then wraps this as
            // "Failed to create Element Registration".
            throw new LoggedException("Unknown element type");
        }

        /// <summary>
        /// Tries up to one special creation path and falls back to a plain flow whenever that path
        /// is not taken or returns null or empty, so a flow is always requested at least once.
        /// </summary>
        private static string CreateFlow(ElementContextInfo info)
        {
            string cdrId = null;
            // When ShowIntent is true, this branch is taken regardless of BasedOn, so template and
            // behavior settings are ignored for that request.
            if (info.ShowIntent)
            {
                // Flow inputs are sent only when ShowData is true; otherwise null is passed even
                // if FlowInputs holds entries.
                FlowInputDataDescription[] inputs = info.ShowData ? info.FlowInputs : null;
                // The storage folder and the prefix are both sent only when ShowTracking and
                // SetupReportingOnFlowExecution are both true; for example ShowTracking true with
                // SetupReportingOnFlowExecution false sends null for both.
                string folderId = info.ShowTracking && info.SetupReportingOnFlowExecution
                    ? info.StoreFlowExecutionsInFolderId
                    : null;
                string prefix= info.ShowTracking && info.SetupReportingOnFlowExecution
                    ? info.Prefix
                    : null;
                cdrId = ConfigurationStorageService.Instance.CreateFlowWithExtraSettings(UserContextHolder.GetCurrent(), info.FolderId, info.Name, inputs, folderId, prefix);
            } else if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                cdrId = ConfigurationStorageService.Instance.CreateFlowFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            } else if (info.BasedOn == CreateElementBasedOn.Behavior && !string.IsNullOrWhiteSpace(info.BehaviorType))
            {
                // The template argument is null here, so behavior-based creation uses only
                // BehaviorType.
                cdrId = ConfigurationStorageService.Instance.CreateFlowFromTemplateAndBehaviorType(UserContextHolder.GetCurrent(), info.FolderId, info.Name, null, info.BehaviorType);
            }

            // Covers every path that produced nothing: no intent, no usable template or behavior,
            // or a service call that returned null or empty.
            if (string.IsNullOrEmpty(cdrId))
            {
                cdrId = ConfigurationStorageService.Instance.CreateFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
            }
            return cdrId;
        }

        /// <summary>
        /// Unlike truth and rule tables, there is no fallback: an empty id from the template or
        /// behavior call is returned as is, and Create then rejects it.
        /// </summary>
        private static string CreateRule(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateRuleFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }
            
            if (info.BasedOn == CreateElementBasedOn.Behavior && !string.IsNullOrWhiteSpace(info.BehaviorType))
            {
                return ConfigurationStorageService.Instance.CreateRuleFromTemplateAndBehavior(UserContextHolder.GetCurrent(), info.FolderId, info.Name, null, info.BehaviorType);
            }
            
            return ConfigurationStorageService.Instance.CreateRule(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }

        /// <summary>
        /// Same selection as rules, but an empty result from the template or behavior call is
        /// replaced by a plain truth table instead of failing.
        /// </summary>
        private static string CreateTruthTable(ElementContextInfo info)
        {
            string cdrId = null;
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId)) {
                cdrId = ConfigurationStorageService.Instance.CreateTruthTableFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            } else if (info.BasedOn == CreateElementBasedOn.Behavior && !string.IsNullOrWhiteSpace(info.BehaviorType)) {
                cdrId = ConfigurationStorageService.Instance.CreateTruthTableFromTemplateAndBehavior(UserContextHolder.GetCurrent(), info.FolderId, info.Name, null, info.BehaviorType);
            }
            
            if (string.IsNullOrEmpty(cdrId)) {
                cdrId = ConfigurationStorageService.Instance.CreateTruthTable(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
            }
            
            return cdrId;
        }

        /// <summary>
        /// Mirrors CreateTruthTable for rule tables: template, then behavior, then a plain rule
        /// table if the chosen call returned null or empty.
        /// </summary>
        private static string CreateRuleTable(ElementContextInfo info)
        {
            string cdrId = null;
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId)) {
                cdrId = ConfigurationStorageService.Instance.CreateRuleTableFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            } else if (info.BasedOn == CreateElementBasedOn.Behavior && !string.IsNullOrWhiteSpace(info.BehaviorType)) {
                cdrId = ConfigurationStorageService.Instance.CreateRuleTableFromTemplateAndBehavior(UserContextHolder.GetCurrent(), info.FolderId, info.Name, null, info.BehaviorType);
            }

            if (string.IsNullOrEmpty(cdrId)) {
                cdrId = ConfigurationStorageService.Instance.CreateRuleTable(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
            }

            return cdrId;
        }

        /// <summary>
        /// Only the template path exists, so BehaviorType is ignored for matrix rules; it is
        /// internal so that the tree-rule action can create the matrix rule first and then adjust
        /// it.
        /// </summary>
        internal static string CreateMatrixRule(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateMatrixRuleFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }

            return ConfigurationStorageService.Instance.CreateMatrixRule(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }

        /// <summary>
        /// A non-empty SubElementType takes priority over everything else, and BasedOn only decides
        /// between template and plain within that choice; behavior settings are never used for
        /// pages.
        /// </summary>
        private static string CreatePage(ElementContextInfo info)
        {
            string cdrId;
            // For example, SubElementType set with BasedOn Template and a TemplateId uses the
            // subtype-and-template call, and SubElementType set without a template uses the plain
            // subtype call.
            if (!string.IsNullOrEmpty(info.SubElementType))
            {
                if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
                {
                    cdrId = ConfigurationStorageService.Instance.CreatePageWithSubTypeFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.SubElementType, info.TemplateId);
                }
                else
                {
                    cdrId = ConfigurationStorageService.Instance.CreatePageWithSubType(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.SubElementType);
                }
            }
            else if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                cdrId = ConfigurationStorageService.Instance.CreatePageFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }
            else
            {
                cdrId = ConfigurationStorageService.Instance.CreatePage(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
            }

            return cdrId;
        }

        /// <summary>
        /// Reports support only template or plain creation; behavior settings are ignored.
        /// </summary>
        private static string CreateReport(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateReportFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }

            return ConfigurationStorageService.Instance.CreateReport(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }

        /// <summary>
        /// Form backgrounds support only template or plain creation; BehaviorType from the request
        /// is not read here.
        /// </summary>
        private static string CreateFormBackground(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateFormBackgroundFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }

            return ConfigurationStorageService.Instance.CreateFormBackground(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }

        /// <summary>
        /// End forms support only template or plain creation; BehaviorType from the request is not
        /// read here.
        /// </summary>
        private static string CreateEndForm(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateEndFormFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }

            return ConfigurationStorageService.Instance.CreateEndForm(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }

        /// <summary>
        /// All three paths go through the subtype-aware calls and pass SubElementType unchanged,
        /// which may be null.
        /// </summary>
        private static string CreateTextMerge(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                // For a template, the same method as the plain path is used, with TemplateId in
                // the last argument instead of null.
                return ConfigurationStorageService.Instance.CreateTextMergeWithSubType(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.SubElementType, info.TemplateId);
            }

            if (info.BasedOn == CreateElementBasedOn.Behavior && !string.IsNullOrWhiteSpace(info.BehaviorType))
            {
                return ConfigurationStorageService.Instance.CreateTextMergeWithSubTypeFromBehavior(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.SubElementType, info.BehaviorType);
            }

            // Plain text merge: the template argument is null.
            return ConfigurationStorageService.Instance.CreateTextMergeWithSubType(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.SubElementType, null);
        }

        /// <summary>
        /// Agent flows support only template or plain creation.
        /// </summary>
        private static string CreateAgentFlow(ElementContextInfo info)
        {
            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateAgentFlowFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }

            return ConfigurationStorageService.Instance.CreateAgentFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }

        /// <summary>
        /// Handles Form, UserControl and UserControlRepeater alike; behavior is checked first, and
        /// only the behavior path forwards both TemplateId and BehaviorType.
        /// </summary>
        private static string CreateForm(ElementContextInfo info)
        {
            // Uses IsNullOrEmpty rather than the IsNullOrWhiteSpace test used for flows, rules and
            // tables, so a whitespace BehaviorType still takes the behavior path for forms.
            if (info.BasedOn == CreateElementBasedOn.Behavior && !string.IsNullOrEmpty(info.BehaviorType))
            {
                return ConfigurationStorageService.Instance.CreateFormFromBehavior(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId, info.BehaviorType);
            }

            if (info.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(info.TemplateId))
            {
                return ConfigurationStorageService.Instance.CreateFormFromTemplate(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId);
            }

            return ConfigurationStorageService.Instance.CreateForm(UserContextHolder.GetCurrent(), info.FolderId, info.Name);
        }
    }

    /// <summary>
    /// Serializable base for all create and copy actions; it holds the dialog title, target folder,
    /// preselected template and suggested base name that the client uses when it builds the create
    /// dialog.
    /// </summary>
    [DataContract]
    public abstract class CreateElementAction : BaseActionType
    {
        /// <summary>
        /// Refresh scope defaults to the owning folder, and of the four handler slots only the MVC
        /// handler is filled; subclass constructors run after this and replace the null SilverLight
        /// handler where they need one.
        /// </summary>
        public CreateElementAction(string name, string description, string category, string createDialogTitle)
            : base(name, description, category)
        {
            this.RefreshScope = ActionRefreshScope.OwningFolder;
            this.CreateDialogTitle = createDialogTitle;

            // CLI, SilverLight and WebForm handlers start out null; a subclass that does not set
            // SilverLightActionHandler, such as CreateUserControl, keeps it null.
            this.CLIActionHandler = null;
            this.SilverLightActionHandler = null;
            this.WebFormActionHandler = null;
            // Every create action shares the same MVC handler, named "CreateElementActionHandler".
            this.MvcActionHandler = new MvcActionHandler("CreateElementActionHandler", true);
        }

        /// <summary>
        /// Gets or sets a string that is the title of the dialog presented to the user on the client side.
        /// </summary>
        [DataMember]
        public String CreateDialogTitle { get; set; }

        /// <summary>
        /// Gets or sets the id of the folder that the created element should be contained in.
        /// </summary>
        [DataMember]
        public String FolderId { get; set; }

        /// <summary>
        /// Gets or sets the id of the preselected template that should be performing the create.
        /// If set to null the client will will not have any templates preselected, and will have to select the
        /// the type, and template (and if it exists, the group of the template) that should be used when creating the element.
        /// If set to a valid templateId that element will be created with that template as the 
        /// basis for creating (only if the user selects CreateElementSelectedTypes.Template during the creation of the element)
        /// </summary>
        [DataMember]
        public String PreselectedTemplateId { get; set; }

        /// <summary>
        /// Gets or sets what the BaseName of the element will be that is created.
        /// If set to null, the UI will show no default name in the edit box.
        /// If set to some name other then null the UI will show that as the
        /// default for the user to override.
        /// </summary>
        [DataMember]
        public String BaseName { get; set; }

        /// <summary>
        /// Gets whether or not the action should be hidden in the User Portal.
        /// </summary>
        public override bool HideInUserPortal
        {
            // Fixed at true for all derived actions shown, since none of them override it again.
            get => true;
        }
    }

    /// <summary>
    /// Adds a BehaviorType data member; subclasses either expose it under their own data member
    /// name or override it with a fixed behavior.
    /// </summary>
    [DataContract]
    public abstract class CreateElementWithBehaviorAction : CreateElementAction
    {
        /// <summary>
        /// Adds no setup of its own and forwards all four values to CreateElementAction.
        /// </summary>
        public CreateElementWithBehaviorAction(string name, string description, string category, string createDialogTitle) : base(name, description, category, createDialogTitle)
        {
        }

        /// <summary>
        /// Gets or sets the behavior type that should be set on the created element
        /// </summary>
        [DataMember]
        public virtual string BehaviorType { get; set; }
    }

    /// <summary>
    /// The parameterless constructor is the filtered "Create Form" action, and the template
    /// constructor is a "Copy Form" action in the "Edit" category that is not marked as filtered.
    /// </summary>
    [DataContract]
    public sealed class CreateFormAction : CreateElementAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateFormAction()
            : base("Create Form", "Creates a new form", Constants.ACTION_CATEGORY_CREATE_FORM, "Create Form")
        {
            this.DisplayType = ActionDisplayType.Primary;
            CreateHandlers(); 
            // Set only on the create constructor; the copy constructor leaves Filtered at its
            // inherited value.
            this.Filtered = true;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreateFormAction(String preselectedTemplateId)
            : base("Copy Form", "Creates a copy of the selected form", "Edit", "Copy Form")
        {
            // Both constructors end in CreateHandlers, so create and copy use the same SilverLight
            // handler.
            this.DisplayType = ActionDisplayType.Primary;
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();

        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateFormActionHandler");
        }
    }

    /// <summary>
    /// Create and copy actions for form backgrounds, with the behavior fixed to
    /// FormBackgroundBehavior.
    /// </summary>
    [DataContract]
    public sealed class CreateFormBackgroundAction : CreateElementWithBehaviorAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateFormBackgroundAction()
            : base("Create Form Background", "Creates a new form background", Constants.ACTION_CATEGORY_CREATE_FORM, "Create Form Background")
        {
            this.DisplayType = ActionDisplayType.Primary;
            CreateHandlers();
            this.Filtered = true;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreateFormBackgroundAction(String preselectedTemplateId)
            : base("Copy Form Background", "Creates a copy of the selected form background", "Edit", "Copy Form Background")
        {
            this.DisplayType = ActionDisplayType.Primary;
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        /// <summary>
        /// Overrides only the getter: reads always return the full name of FormBackgroundBehavior,
        /// and a value assigned through the inherited setter is never returned.
        /// </summary>
        public override string BehaviorType => typeof(FormBackgroundBehavior).FullName;

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateFormBackgroundActionHandler");
        }
    }

    /// <summary>
    /// Create and copy actions for end forms; the SilverLight handler is assigned directly in each
    /// constructor instead of through a helper method.
    /// </summary>
    [DataContract]
    public sealed class CreateEndFormAction : CreateElementWithBehaviorAction
    {
        public CreateEndFormAction()
            : base("Create End Form", "Creates a new end form", Constants.ACTION_CATEGORY_CREATE_FORM, "Create End Form")
        {
            this.DisplayType = ActionDisplayType.Primary;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateEndFormActionHandler");
            this.Filtered = true;
        }

        /// <summary>
        /// The copy variant takes the "Edit" category and does not set Filtered.
        /// </summary>
        public CreateEndFormAction(String preselectedTemplateId)
            : base("Copy End Form", "Creates a copy of the selected end form", "Edit", "Copy End Form")
        {
            this.DisplayType = ActionDisplayType.Primary;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateEndFormActionHandler");
            this.PreselectedTemplateId = preselectedTemplateId;
        }

        /// <summary>
        /// Fixed behavior type, read-only in the same way as for form backgrounds.
        /// </summary>
        public override string BehaviorType => typeof(EndFormBehavior).FullName;
    }

    /// <summary>
    /// User control action shown as "Single" in the "Create User Control" subcategory; no
    /// SilverLight handler is assigned, so it stays null from the base constructor.
    /// </summary>
    [DataContract]
    public sealed class CreateUserControl : CreateElementWithBehaviorAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateUserControl()
            : base("Single", "Creates a new user control", Constants.ACTION_CATEGORY_CREATE_FORM, "Create User Control")
        {
            this.DisplayType = ActionDisplayType.Primary;
            this.BaseName = "User Control";
            this.SubCategory = "Create User Control";
            this.Filtered = true;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreateUserControl(String preselectedTemplateId) : this()
        {
            // Chains to the default constructor, so unlike most copy constructors the name,
            // category, filtering and base name stay those of the create action and only the
            // template is added.
            this.PreselectedTemplateId = preselectedTemplateId;
        }
    }

    /// <summary>
    /// Data repeater counterpart of CreateUserControl, shown as "Repeater" in the same subcategory
    /// with "Data Repeater" as the suggested name.
    /// </summary>
    [DataContract]
    public sealed class CreateDataRepeaterControl : CreateElementWithBehaviorAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateDataRepeaterControl()
            : base("Repeater", "Creates a new data repeater control", Constants.ACTION_CATEGORY_CREATE_FORM, "Create Data Repeater")
        {
            this.DisplayType = ActionDisplayType.Primary;
            this.BaseName = "Data Repeater";
            this.SubCategory = "Create User Control";
            this.Filtered = true;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreateDataRepeaterControl(String preselectedTemplateId)
            : this()
        {
            // As with CreateUserControl, the copy form keeps all create-action settings and adds
            // only the preselected template.
            this.PreselectedTemplateId = preselectedTemplateId;
        }
    }

    /// <summary>
    /// Page and dashboard create or copy action; the copy constructor sets neither DisplayType nor
    /// Filtered.
    /// </summary>
    [DataContract]
    public sealed class CreatePageAction : CreateElementAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreatePageAction()
            : base("Create Page/Dashboard", "Creates a new page", Constants.ACTION_CATEGORY_CREATE_REPORT, "Create Page/Dashboard")
        {
            CreateHandlers();
            this.Filtered = true;
            this.DisplayType = ActionDisplayType.Primary;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreatePageAction(String preselectedTemplateId)
            : base("Copy Page/Dashboard", "Creates a copy of the selected page", "Edit", "Copy Page")
        {
            // The copy dialog title is "Copy Page", shorter than the action name "Copy
            // Page/Dashboard".
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreatePageActionHandler");
        }
    }

    /// <summary>
    /// Print page template action; neither constructor sets DisplayType or Filtered, and its
    /// category is the literal "Create Report" rather than a Constants value.
    /// </summary>
    [DataContract]
    public sealed class CreatePrintPageTemplateAction : CreateElementAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreatePrintPageTemplateAction()
            : base("Create Print Page Template", "Creates a new print page template", "Create Report", "New Print Page Template")
        {
            // Only the SilverLight handler is set, so the other properties keep their inherited
            // values.
            CreateHandlers();
        }
        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreatePrintPageTemplateAction(String preselectedTemplateId)
            : base("Copy Print Page Template", "Creates a copy of the selected print page template", "Edit", "Copy Print Page Template")
        {
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }
        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreatePrintPageTemplateActionHandler");
        }
    }

    /// <summary>
    /// Report create or copy action; only the create constructor marks it primary and filtered.
    /// </summary>
    [DataContract]
    public sealed class CreateReportAction : CreateElementAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateReportAction()
            : base("Create Report", "Creates a new report", Constants.ACTION_CATEGORY_CREATE_REPORT, "Create Report")
        {
            this.DisplayType = ActionDisplayType.Primary;
            CreateHandlers();
            this.Filtered = true;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreateReportAction(String preselectedTemplateId)
            : base("Copy Report", "Creates a copy of the selected report", "Edit", "Copy Report")
        {
            // Copy variant: template id plus the shared report handler; display type and filtering
            // are left unset.
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateReportActionHandler");
        }
    }

    /// <summary>
    /// Only a create constructor exists here, so a copy action cannot be built from this class.
    /// </summary>
    [DataContract]
    public sealed class CreateReportPageAction : CreateElementAction
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateReportPageAction()
            : base("Create Report Page", "Creates a new report page", "Create Report", "New Report Page")
        {
            this.DisplayType = ActionDisplayType.Primary;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateReportPageActionHandler");
        }
    }

    /// <summary>
    /// Flow create or copy action; both constructors pass a null category.
    /// </summary>
    [DataContract]
    public sealed class CreateFlowAction : CreateElementWithBehaviorAction
    {
        /// <summary>
        /// Second data member name for BehaviorType, reading and writing the same base value under
        /// the name FlowBehaviourType.
        /// </summary>
        [DataMember]
        public string FlowBehaviourType {
            get => base.BehaviorType;
            set => base.BehaviorType = value;
        }
        /// <summary>
        /// A flow created through this action gets its SilverLight handler from CreateHandlers, as
        /// the copy constructor does.
        /// </summary>
        public CreateFlowAction() : base("Create Flow", "Creates a new flow", null, "New Flow")
        {
            CreateHandlers();
        }
        public CreateFlowAction(String preselectedTemplateId)
            : base("Copy Flow", "Creates a copy of the selected flow", null, "Copy Flow")
        {
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateFlowActionHandler");
        }
    }

    /// <summary>
    /// Passes ElementType.AgentFlow, the target folder and the full type name of AgentFlowBehavior
    /// to SimpleCreateElementAction.
    /// </summary>
    [DataContract]
    public sealed class CreateAgentFlowAction : SimpleCreateElementAction
    {
        public CreateAgentFlowAction(string folderId) 
            : base("Create Agent Flow", "Creates a new agent flow", "Other", "New Agent Flow", ElementType.AgentFlow, folderId, typeof(AgentFlowBehavior).FullName)
        {
        }
    }

    /// <summary>
    /// Matrix rule action tied to a folder; BehaviorType is not overridden here, and
    /// CreateMatrixRule would ignore it anyway.
    /// </summary>
    [DataContract]
    public sealed class CreateMatrixRuleAction : CreateElementWithBehaviorAction
    {
        public CreateMatrixRuleAction(string folderId)
            : base("Create Matrix Rule", "Creates a new matrix rule", Constants.ACTION_CATEGORY_CREATE_RULE, "New Matrix Rule")
        {
            // The create variant is filtered and has DisplayType None.
            this.FolderId = folderId;
            this.DisplayType = ActionDisplayType.None;
            this.Filtered = true;
        }

        /// <summary>
        /// The template id comes first and the folder second; this variant sets neither DisplayType
        /// nor Filtered.
        /// </summary>
        public CreateMatrixRuleAction(String preselectedTemplateId, string folderId)
            : base("Copy Matrix Rule", "Creates a copy of the selected matrix rule", "Edit", "Copy Matrix Rule")
        {
            this.FolderId = folderId;
            this.PreselectedTemplateId = preselectedTemplateId;
        }
    }

    /// <summary>
    /// Creates a matrix rule and then marks it as a tree rule; the ElementType passed is
    /// MatrixRule, so tree rules are stored as matrix rules.
    /// </summary>
    [DataContract]
    public sealed class CreateTreeRuleAction : SimpleCreateElementAction
    {
        public CreateTreeRuleAction(string folderId)
            : base("Create Tree Rule", "Creates a new tree rule", Constants.ACTION_CATEGORY_CREATE_RULE, "New Tree Rule", ElementType.MatrixRule, folderId,
                info =>
                {
                    // Reuses the helper's template-or-plain matrix rule creation, so any template
                    // choice in info is honoured before the type is changed.
                    string createdRuleId = CreateElementRegistrationHelper.CreateMatrixRule(info);
                    if (!string.IsNullOrWhiteSpace(createdRuleId))
                    {
                        // Reloads the new registration for the current user; if it is not found,
                        // the id is still returned and the rule keeps whatever type it was created
                        // with.
                        ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), createdRuleId, false);
                        if (registration != null)
                        {
                            // Deserializes the stored rule only when configuration data exists;
                            // otherwise, or if deserialization yields null, a new MatrixRule for
                            // the same id is used instead.
                            MatrixRule matrixRule = registration.HasConfiguratonData ? registration.CreateObject<MatrixRule>() : null;
                            if (matrixRule == null)
                            {
                                matrixRule = new MatrixRule(createdRuleId);
                            }
                            // This is the only change made to the rule; everything else from
                            // creation or the template is kept.
                            matrixRule.MatrixRuleType = MatrixRuleType.Tree;
                            // The whole rule object is serialized again and written back,
                            // replacing the registration's data.
                            registration.SetData(TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(matrixRule));
                        }
                    }

                    // A null or whitespace id skips the conversion and is returned unchanged;
                    // Create then rejects an empty id.
                    return createdRuleId;
                }, "Tree Rule")
        {
            this.DisplayType = ActionDisplayType.None;
            this.Filtered = true;
        }
    }

    /// <summary>
    /// Rule create or copy action; not sealed, and a third constructor allows a preset name,
    /// category, template and behavior in one call.
    /// </summary>
    [DataContract]
    public class CreateRuleAction : CreateElementWithBehaviorAction
    {
        [DataMember]
        public string RuleBehaviourType {
            get => base.BehaviorType;
            set => base.BehaviorType = value;
        }

        /// <summary>
        /// Serialized along with the action; nothing in this class reads it.
        /// </summary>
        [DataMember]
        public string SampleId { get; set; }
        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateRuleAction()
            : base("Statement Rule", "Creates a new rule", Constants.ACTION_CATEGORY_CREATE_RULE, "New Rule")
        {
            CreateHandlers();
            this.Filtered = true;
        }

        /// <summary>
        /// Preselected template constructor
        /// </summary>
        /// <param name="preselectedTemplateId">The preselected template ID</param>
        public CreateRuleAction(String preselectedTemplateId)
            : base("Copy Rule", "Creates a copy of the selected rule", "Edit", "Copy Rule")
        {
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        /// <summary>
        /// Every value comes from the caller; Filtered is not set, so it keeps its inherited value.
        /// </summary>
        public CreateRuleAction(string name, string description, string category, string createDialogTitle, string templateId, string behaviorType) : base(name, description, category, createDialogTitle)
        {
            this.PreselectedTemplateId = templateId;
            this.BehaviorType = behaviorType;
            this.CreateHandlers();
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateRuleActionHandler");
        }
    }

    /// <summary>
    /// Truth table action whose copy form can also represent rule tables through IsRuleTable.
    /// </summary>
    [DataContract]
    public sealed class CreateTableAction : CreateElementWithBehaviorAction
    {
        public CreateTableAction() : base("Truth Table", "Creates a new truth table", Constants.ACTION_CATEGORY_CREATE_RULE, "New Truth Table")
        {
            this.CreateHandlers();
            this.Filtered = true;
        }

        /// <summary>
        /// Builds copy labels from the behavior name; for example "Rule Table" gives "Copy Rule
        /// Table" and "Creates a copy of the selected rule table". A null name throws at ToLower.
        /// </summary>
        private CreateTableAction(string name) : base("Copy " + name, "Creates a copy of the selected " + name.ToLower(), "Edit", "Copy " + name)
        {
            
        }

        /// <summary>
        /// The copied registration's id becomes the preselected template; a null registration
        /// throws before any property is set.
        /// </summary>
        public CreateTableAction(ElementRegistration er) : this(er.BehaviorName)
        {
            this.PreselectedTemplateId = er.ComponentRegistrationId;
            this.CreateHandlers();
            // Only this constructor sets IsRuleTable, since the setter is private; the create
            // constructor leaves it false, while both forms use the same truth table SilverLight
            // handler.
            this.IsRuleTable = er.IsRuleTable;
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateTruthTableActionHandler");
        }
        
        [DataMember]
        public bool IsRuleTable { get; private set; }
    }


    /// <summary>
    /// Creates a subfolder for each new flow and then creates the flow inside it.
    /// </summary>
    [DataContract]
    public sealed class CreateFolderFlowAction : SimpleCreateFlowAction
    {
        public CreateFolderFlowAction(string folderId) : base("Create Flow", "Creates a flow", null, "New Flow", folderId,
            elementInfo => {
                // The subfolder call gets a fresh GUID string and the text "[Flow]" followed by
                // the element name, for example "[Flow]Invoice", under the requested parent
                // folder.
                var newFolderId = FolderService.Instance.CreateSubFolder(UserContextHolder.GetCurrent(), Guid.NewGuid().ToString(), $"[Flow]{elementInfo.Name}", null, elementInfo.FolderId);
                // Only template or plain creation is offered here; behavior settings in
                // elementInfo are not used.
                if (elementInfo.BasedOn == CreateElementBasedOn.Template && !string.IsNullOrEmpty(elementInfo.TemplateId))
                {
                    return ConfigurationStorageService.Instance.CreateFlowFromTemplate(UserContextHolder.GetCurrent(), newFolderId, elementInfo.Name, elementInfo.TemplateId);
                }

                // Both flow calls use the new subfolder's id, not elementInfo.FolderId.
                return ConfigurationStorageService.Instance.CreateFlow(UserContextHolder.GetCurrent(), newFolderId, elementInfo.Name);
            }, null)
        {
            // The tree is refreshed as well as the owning folder, since creating the flow also
            // adds a folder.
            this.RefreshScope = ActionRefreshScope.TreeAndOwningFolder;
        }
    }

    /// <summary>
    /// Text merge create or copy action, exposing BehaviorType again under its own data member
    /// name.
    /// </summary>
    [DataContract]
    public sealed class CreateTextMergeAction : CreateElementWithBehaviorAction
    {
        /// <summary>
        /// Assigning to BehaviorType and to base.BehaviorType reaches the same property here,
        /// because this class does not override it.
        /// </summary>
        [DataMember]
        public string TextMergeBehaviourType {
            get => base.BehaviorType;
            set => BehaviorType = value;
        }
        /// <summary>
        /// Only this constructor sets DisplayType Secondary and the tree-and-folder refresh scope;
        /// the other two keep the owning-folder scope from the base.
        /// </summary>
        public CreateTextMergeAction() : base("Create Text", "Creates a text", "Other", "New TextMerge: Text")
        {
            this.DisplayType = ActionDisplayType.Secondary;
            this.RefreshScope = ActionRefreshScope.TreeAndOwningFolder;
            CreateHandlers();
        }

        private void CreateHandlers()
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateTextMergeActionHandler");
        }

        /// <summary>
        /// Copy variant: the preselected template plus the shared text merge handler.
        /// </summary>
        public CreateTextMergeAction(String preselectedTemplateId)
            : base("Copy TextMerge", "Creates a copy of the selected textmerge", "Edit", "Copy TextMerge")
        {
            this.PreselectedTemplateId = preselectedTemplateId;
            CreateHandlers();
        }

        /// <summary>
        /// Lets the caller supply every label together with a template and behavior; display type
        /// and refresh scope stay as the base constructor left them.
        /// </summary>
        public CreateTextMergeAction(string name, string description, string category, string createDialogTitle, string templateId, string behaviorType) : base(name, description, category, createDialogTitle)
        {
            this.PreselectedTemplateId = templateId;
            this.BehaviorType = behaviorType;
            this.CreateHandlers();
        }
    }
}
