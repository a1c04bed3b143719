/*
 * Exposes service-flow integration settings and storage-related flags for an element registration
 * as serializable properties. It translates the class's many boolean kind flags to and from an
 * array of ElementType values. From those same flags it derives a display name, a primary element
 * type and a basic element type. ElementAttribute's getter builds the array in a fixed order, and
 * GetEntityShortName, GetPrimaryElementType and GetBasicElementType all read that order, so
 * reordering the getter changes their results. ConfigDataExists is the one member here that
 * reaches the ORM store, looking up configuration data by componentRegistrationDataId.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using TorveNor;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ImportExport;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;
    using TorveNor.Design;


    public partial class ElementRegistration
    {
        #region IIntegrationConfigProvider

        #region Service Flow

        [ExcludeInDescription]
        [DataMember]
        public IntegrationType IntegrationType
        {
            // InternalService is reported as None to readers, while the setter stores the value
            // unchanged. After setting InternalService, the field still holds it, but this getter
            // returns None; any code reading the field directly sees the difference.
            get => this.integrationType == IntegrationType.InternalService
                ? IntegrationType.None
                : this.integrationType;
            set => this.integrationType = value;
        }

        [ExcludeInDescription]
        [DataMember]
        public ServiceDataFormat ServiceDataFormat
        {
            get => this.serviceDataFormat;
            set => this.serviceDataFormat = value;
        }

        [ExcludeInDescription]
        [DataMember]
        public ServiceReferenceType ServiceReferenceType
        {
            get => this.serviceReferenceType;
            set => this.serviceReferenceType = value;
        }

        [ExcludeInDescription]
        [DataMember]
        public bool OverrideServiceUrl
        {
            get => this.overrideServiceUrl;
            set => this.overrideServiceUrl = value;
        }

        [ExcludeInDescription]
        [DataMember]
        public string ServiceUrl
        {
            get => this.serviceUrl;
            set => this.serviceUrl = value;
        }

        [ExcludeInDescription]
        [DataMember]
        public bool ConfigureHttpMethods
        {
            get => this.configureHttpMethods;
            set => this.configureHttpMethods = value;
        }

        [ExcludeInDescription]
        [DataMember]
        public string[] AllowedHttpMethods
        {
            // A comma-joined view over AllowedHttpMethodsString, which is the only storage. For
            // example, setting ["GET", "POST"] stores "GET,POST", and reading splits it back into
            // two entries. A null backing string reads as an empty array.
            get => this.AllowedHttpMethodsString?.Split(",") ?? new string[] { };
            // A null array is treated as empty before joining, so the backing string is set to the
            // join result rather than to null.
            set => this.AllowedHttpMethodsString = String.Join(",", value ?? new string[] { });
        }
        [ExcludeInDescription]
        [DataMember]
        public string AllowedHttpMethodsString
        {
            get => this.allowedHttpMethodsString;
            set => this.allowedHttpMethodsString = value;
        }

        #endregion


        #region ORM

        [ExcludeInDescription]
        [DataMember]
        public bool HasConfiguratonData
        {
            // Derived only from whether componentRegistrationDataId is set. The empty setter
            // discards any assigned value, so a serialized true or false can never override the
            // id-based answer.
            get => this.componentRegistrationDataId != null;
            set { }
        }

        [ExcludeInDescription]
        [DataMember]
        public string BackgroundElementID
        {
            get => this.backgroundElementID;
            set => this.backgroundElementID = value;
        }

        /// <summary>
        /// HasGrouping, HasSubTotals and HasMatrixDefinition carry no DataMember attribute, unlike
        /// the service-flow properties and the properties above them in this region.
        /// </summary>
        [ExcludeInDescription]
        public bool HasGrouping
        {
            get => this.hasGrouping;
            set => this.hasGrouping = value;
        }

        [ExcludeInDescription]
        public bool HasSubTotals
        {
            get => this.hasSubTotals;
            set => this.hasSubTotals = value;
        }

        [ExcludeInDescription]
        public bool HasMatrixDefinition
        {
            get => this.hasMatrixDefinition;
            set => this.hasMatrixDefinition = value;
        }

        /// <summary>
        /// Stronger than HasConfiguratonData: it needs an id, a stored record for it, and a
        /// non-empty Data payload. A null id returns false without touching the ORM. Exists is
        /// checked before Fetch, so Fetch only runs for an id the store reports as present.
        /// </summary>
        public bool ConfigDataExists()
        {
            if (componentRegistrationDataId == null)
                return false;
            ORM<ElementConfigurationData> mgr = new ORM<ElementConfigurationData>();
            if (!mgr.Exists(componentRegistrationDataId, false, false))
                return false;
            ElementConfigurationData config = mgr.Fetch(componentRegistrationDataId, false, false);
            return config.Data != null && config.Data.Length > 0;
        }

        #endregion

        #endregion

        #region Logs

        /// <summary>
        /// Builds a human-readable kind name from the flags, ending with the element-attribute list
        /// when no specific kind matches.
        /// </summary>
        public override string GetEntityShortName()
        {
            // The checks below have no else between them, so a later matching flag overwrites an
            // earlier one. For example, with isRule and isMatrixRule both true the result is
            // "Matrix Rule". With isAgentFlow and isFlow both true, the flow branch replaces
            // "Agent Flow".
            var name = null as string;

            if (this.isEndForm)
                name = "End Form";

            if (this.isForm)
                name = "Form";

            if (this.isRule)
                name = "Rule";

            if (this.isAgentFlow)
                name = "Agent Flow";

            if (this.isFlow)
            {
                // BehaviorType is resolved to a Type only when it is non-empty. If the lookup
                // yields null, the SimpleFlow test below is skipped and the name falls through to
                // the later cases.
                Type flowType = null;
                if (!string.IsNullOrEmpty(this.BehaviorType))
                    flowType = TypeUtilities.FindTypeByFullName(this.BehaviorType, true);

                // Inside the flow branch the order is: rule chain first, then any behavior type
                // assignable to SimpleFlow, then an exact full-name match on
                // DiagramTileFlowBehavior, and otherwise plain "Flow". The SimpleFlow test uses
                // the behavior type, not the isSimpleFlow flag.
                if (this.isRuleChain)
                    name = "Rule Chain";
                else if (flowType != null && typeof(SimpleFlow).IsAssignableFrom(flowType))
                    name = "Simple Flow";
                else if (this.BehaviorType == typeof(TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior).FullName)
                    name = "Diagram Tile";
                else
                    name = "Flow";
            }

            if (this.isPage)
                name = "Page";

            if (this.isReport)
                name = "Report";

            if (this.isFormBackground)
                name = "Form Background";

            if (this.isTruthTable)
                name = "Truth Table";

            if (this.isRuleTable)
                name = "Rule Table";

            if (this.isTextMerge)
                name = "Text Merge";

            if (this.isMatrixRule)
                name = "Matrix Rule";

            // Any specific kind matched above returns here, without the attribute list.
            if (name != null)
                return name;

            // Fallback for elements that are none of the named kinds. Each ElementAttribute entry
            // is appended in getter order. With isFormElement and isLocked set the result is
            // "Designer Element [FormElement, Locked]". With no flags set it is just "Designer
            // Element".
            name = "Designer Element";

            string elementAttributes = name;

            var ea = new List<string>();
            foreach (var elementType in this.ElementAttribute)
                ea.Add(elementType.ToString());

            if (ea.Count() > 0)
            {
                elementAttributes += " [";
                elementAttributes += string.Join(", ", ea.ToArray());
                elementAttributes += "]";
            }

            return elementAttributes;
        }

        #endregion

        #region ElementType Attribute checks

        /// <summary>
        /// Returns the first ElementAttribute entry not found in secondaryElementTypes, so getter
        /// order decides ties. For example, AgentFlow is listed before Flow. If every entry is
        /// secondary or none are set, FirstOrDefault yields the enum's default value.
        /// </summary>
        public ElementType GetPrimaryElementType()
        {
            return this.ElementAttribute.FirstOrDefault(ea => !secondaryElementTypes.Contains(ea));
        }

        /// <summary>
        /// Read-only views of single flags. They carry no DataMember attribute, so they do not
        /// round-trip on their own; the flags travel through ElementAttribute.
        /// </summary>
        public bool IsFlow => this.isFlow;

        public bool IsRule => this.isRule;

        public bool IsMatrixRule => this.isMatrixRule;

        public bool IsTruthTable => this.isTruthTable;
        public bool IsSimpleFlow => this.isSimpleFlow;
        public bool IsForm => this.isForm;
        public bool IsRuleTable => this.isRuleTable;
        public bool IsReport => this.isReport;

        #endregion


        /// <summary>
        /// The serialized form of all kind flags, as one ElementType array. Several flag names
        /// differ from their enum names: isReportFilterFactory maps to ReportElementFactory,
        /// isJavaScriptResource to JavaScriptControlResource, the isCompositeControl flags to the
        /// SimpleForm values, and isInvalid to IsInvalid. The getter and setter must list the same
        /// pairs or a value will not survive a round trip.
        /// </summary>
        [DataMember]
        public ElementType[] ElementAttribute
        {
            get
            {
                // A fresh list is built on every read. Its order is the order used by
                // GetPrimaryElementType, the fallbacks in GetBasicElementType, and the bracketed
                // list in GetEntityShortName.
                var list = new List<ElementType>();
                if (this.isAgentFlow)
                    list.Add(ElementType.AgentFlow);
                if (this.isAgentRule)
                    list.Add(ElementType.AgentRule);
                if (this.isEmbeddedFlow)
                    list.Add(ElementType.EmbeddedFlow);
                if (this.isEmbeddedRule)
                    list.Add(ElementType.EmbeddedRule);
                if (this.isAgentFlowElement)
                    list.Add(ElementType.AgentFlowElement);
                if (this.isAgentFlowElementFactory)
                    list.Add(ElementType.AgentFlowElementFactory);
                if (this.isAsync)
                    list.Add(ElementType.Async);
                if (this.isFlow)
                    list.Add(ElementType.Flow);
                if (this.isSimpleFlow)
                    list.Add(ElementType.SimpleFlow);
                if (this.isDiagramTile)
                    list.Add(ElementType.DiagramTile);
                if (this.hasFlowParameters)
                    list.Add(ElementType.FlowParameters);
                if (this.isFlowElement)
                    list.Add(ElementType.FlowElement);
                if (this.isFlowSnippet)
                    list.Add(ElementType.FlowSnippet);
                if (this.isFlowElementFactory)
                    list.Add(ElementType.FlowElementFactory);
                if (this.isForm)
                    list.Add(ElementType.Form);
                if (this.isFormElement)
                    list.Add(ElementType.FormElement);
                if (this.isFormElementFactory)
                    list.Add(ElementType.FormElementFactory);
                if (this.isFormBackground)
                    list.Add(ElementType.FormBackground);
                if (this.isFormBackgroundElement)
                    list.Add(ElementType.FormBackgroundElement);
                if (this.isFormBackgroundElementFactory)
                    list.Add(ElementType.FormBackgroundElementFactory);
                if (this.isPage)
                    list.Add(ElementType.Page);
                if (this.isPageElement)
                    list.Add(ElementType.PageElement);
                if (this.isPageElementFactory)
                    list.Add(ElementType.PageElementFactory);
                if (this.isPrintPageTemplateElement)
                    list.Add(ElementType.PrintPageTemplateElement);
                if (this.isReport)
                    list.Add(ElementType.Report);
                if (this.isReportElement)
                    list.Add(ElementType.ReportElement);
                if (this.isReportFilterFactory)
                    list.Add(ElementType.ReportElementFactory);
                if (this.isFolderAwareReport)
                    list.Add(ElementType.FolderAwareReport);
                if (this.isSync)
                    list.Add(ElementType.Sync);
                if (this.isTemplate)
                    list.Add(ElementType.Template);
                if (this.isEndForm)
                    list.Add(ElementType.EndForm);
                if (this.isEndFormElement)
                    list.Add(ElementType.EndFormElement);
                if (this.isInvalid)
                    list.Add(ElementType.IsInvalid);
                if (this.hasBreakingIssues)
                    list.Add(ElementType.HasBreakingIssues);
                if (this.isRule)
                    list.Add(ElementType.Rule);
                if (this.isRuleChain)
                    list.Add(ElementType.RuleChain);
                if (this.isRuleStep)
                    list.Add(ElementType.RuleStep);
                // isAgentRuleStep is reported as AgentRuleStep, and the setter reads AgentRuleStep
                // back into isAgentRuleStep.
                if (this.isAgentRuleStep)
                    list.Add(ElementType.AgentRuleStep); 
                if (this.isInputData)
                    list.Add(ElementType.InputData);
                if (this.isArchive)
                    list.Add(ElementType.Archive);
                if (this.isTruthTable)
                    list.Add(ElementType.TruthTable);
                if (this.isRuleTable)
                    list.Add(ElementType.RuleTable);
                if (this.isLocked)
                    list.Add(ElementType.Locked);
                if (this.isTextMerge)
                    list.Add(ElementType.TextMerge);
                if (this.isUserControl)
                    list.Add(ElementType.UserControl);
                if (this.isUserControlRepeater)
                    list.Add(ElementType.UserControlRepeater);
                if (this.isJavaScriptActionControl)
                    list.Add(ElementType.JavaScriptActionControl);
                if (this.isJavaScriptResource)
                    list.Add(ElementType.JavaScriptControlResource);
                if (this.isJavascriptDataControl)
                    list.Add(ElementType.JavaScriptDataControl);
                if (this.isJavaScriptPageControl)
                    list.Add(ElementType.JavaScriptPageControl);
                if (this.isMatrixRule)
                    list.Add(ElementType.MatrixRule);
                if (this.isMatrixRuleStep)
                    list.Add(ElementType.MatrixRuleStep);
                if (this.isCompositeControl)
                    list.Add(ElementType.SimpleForm);
                if (this.isCompositeControlElement)
                    list.Add(ElementType.SimpleFormElement);
                if (this.isCompositeControlRepeater)
                    list.Add(ElementType.SimpleFormRepeater);

                return list.ToArray();
            }
            set
            {
                // A null array throws, whereas an empty array is accepted and clears each flag
                // assigned below.
                if (value == null)
                    throw new LoggedException("ElementAttribute cannot be null");

                // Each flag is recomputed from membership in value, so any flag whose type is
                // absent becomes false rather than keeping its old state. Duplicates in value have
                // no extra effect. Assigning the getter's own result back leaves the flags
                // unchanged.
                this.isAgentRule = value.Contains(ElementType.AgentRule);
                this.isEmbeddedFlow = value.Contains(ElementType.EmbeddedFlow);
                this.isEmbeddedRule = value.Contains(ElementType.EmbeddedRule);
                this.isAgentFlow = value.Contains(ElementType.AgentFlow);
                this.isAgentFlowElement = value.Contains(ElementType.AgentFlowElement);
                this.isAgentFlowElementFactory = value.Contains(ElementType.AgentFlowElementFactory);
                this.isAsync = value.Contains(ElementType.Async);
                this.isFlow = value.Contains(ElementType.Flow);
                this.isSimpleFlow = value.Contains(ElementType.SimpleFlow);
                this.isDiagramTile = value.Contains(ElementType.DiagramTile);
                this.hasFlowParameters = value.Contains(ElementType.FlowParameters);
                this.isFlowElement = value.Contains(ElementType.FlowElement);
                this.isFlowSnippet = value.Contains(ElementType.FlowSnippet);
                this.isFlowElementFactory = value.Contains(ElementType.FlowElementFactory);
                this.isForm = value.Contains(ElementType.Form);
                this.isFormElement = value.Contains(ElementType.FormElement);
                this.isFormElementFactory = value.Contains(ElementType.FormElementFactory);
                this.isFormBackground = value.Contains(ElementType.FormBackground);
                this.isFormBackgroundElement = value.Contains(ElementType.FormBackgroundElement);
                this.isFormBackgroundElementFactory = value.Contains(ElementType.FormBackgroundElementFactory);
                this.isPage = value.Contains(ElementType.Page);
                this.isPageElement = value.Contains(ElementType.PageElement);
                this.isPageElementFactory = value.Contains(ElementType.PageElementFactory);
                this.isPrintPageTemplateElement = value.Contains(ElementType.PrintPageTemplateElement);
                this.isReport = value.Contains(ElementType.Report);
                this.isReportElement = value.Contains(ElementType.ReportElement);
                this.isReportFilterFactory = value.Contains(ElementType.ReportElementFactory);
                this.isFolderAwareReport = value.Contains(ElementType.FolderAwareReport);
                this.isSync = value.Contains(ElementType.Sync);
                this.isTemplate = value.Contains(ElementType.Template);
                this.isEndForm = value.Contains(ElementType.EndForm);
                this.isEndFormElement = value.Contains(ElementType.EndFormElement);
                this.isInvalid = value.Contains(ElementType.IsInvalid);
                this.hasBreakingIssues = value.Contains(ElementType.HasBreakingIssues);
                this.isRule = value.Contains(ElementType.Rule);
                this.isRuleStep = value.Contains(ElementType.RuleStep);
                this.isRuleChain = value.Contains(ElementType.RuleChain);
                this.isAgentRuleStep = value.Contains(ElementType.AgentRuleStep);
                this.isInputData = value.Contains(ElementType.InputData);
                this.isArchive = value.Contains(ElementType.Archive);
                this.isTruthTable = value.Contains(ElementType.TruthTable);
                this.isRuleTable = value.Contains(ElementType.RuleTable);
                this.isLocked = value.Contains(ElementType.Locked);
                this.isTextMerge = value.Contains(ElementType.TextMerge);
                this.isUserControl = value.Contains(ElementType.UserControl);
                this.isUserControlRepeater = value.Contains(ElementType.UserControlRepeater);
                this.isJavaScriptActionControl = value.Contains(ElementType.JavaScriptActionControl);
                this.isJavaScriptResource = value.Contains(ElementType.JavaScriptControlResource);
                this.isJavascriptDataControl = value.Contains(ElementType.JavaScriptDataControl);
                this.isJavaScriptPageControl = value.Contains(ElementType.JavaScriptPageControl);
                this.isMatrixRule = value.Contains(ElementType.MatrixRule);
                this.isMatrixRuleStep = value.Contains(ElementType.MatrixRuleStep);
                this.isCompositeControl = value.Contains(ElementType.SimpleForm);
                this.isCompositeControlElement = value.Contains(ElementType.SimpleFormElement);
                this.isCompositeControlRepeater = value.Contains(ElementType.SimpleFormRepeater);
            }
        }
        #region Secondary element types Methods

        [ExcludeInDescription]
        [DataMember]
        public string SubElementType
        {
            get => this.subElementType;
            set => this.subElementType = value;
        }

        #endregion

        /// <summary>
        /// Picks one representative type using a fixed priority that differs from getter order.
        /// Table types come first, then the composite, user and JavaScript controls, then
        /// DiagramTile, SimpleFlow and RuleChain. Only after these does it scan ElementAttribute.
        /// For example, with isFlow and isSimpleFlow both set, the getter lists Flow first, but the
        /// explicit check returns SimpleFlow.
        /// </summary>
        internal ElementType GetBasicElementType()
        {
            if (this.isRuleTable)
                return ElementType.RuleTable;
            if (this.isTruthTable)
                return ElementType.TruthTable;

            if (this.isCompositeControl)
                return ElementType.SimpleForm;
            if (this.isCompositeControlRepeater)
                return ElementType.SimpleFormRepeater;
            if (this.isUserControl)
                return ElementType.UserControl;
            if (this.isUserControlRepeater)
                return ElementType.UserControlRepeater;
            if (this.isJavaScriptActionControl)
                return ElementType.JavaScriptActionControl;
            if (this.isJavaScriptResource)
                return ElementType.JavaScriptControlResource;
            if (this.isJavascriptDataControl)
                return ElementType.JavaScriptDataControl;
            if (this.isJavaScriptPageControl)
                return ElementType.JavaScriptPageControl;

            if (this.isDiagramTile)
                return ElementType.DiagramTile;

            if (this.isSimpleFlow)
                return ElementType.SimpleFlow;

            // Needed because Rule precedes RuleChain in getter order, so the scan below would
            // otherwise return Rule for a rule chain.
            if (this.isRuleChain)
        		return ElementType.RuleChain;

            // The first entry, in getter order, for which IsBasicElementType holds wins. Flags
            // without an explicit check above, such as isCompositeControlElement, are reached only
            // through this scan.
            foreach (var type in this.ElementAttribute)
                if (type.IsBasicElementType())
                    return type;

            // If nothing is basic, the first entry is returned. With no flags set, the result is
            // the enum's default value.
            return this.ElementAttribute.FirstOrDefault();
        }
    }
}
