using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.Behaviour;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace TorveNor.ComponentData
{
    /// <summary>
    /// A designed form or page: its root container and components, input data, outcome paths,
    /// rules and style settings. It is stored through configuration storage; the root container
    /// and the designer size are written by Save, the other settings as writable values.
    /// </summary>
    [Writable]
    public class FormSurface : IFormSurface, ISilverForm, IWritable, IReadComplete, INotifyPropertyChanged, IDesignerExtraData, IDesignPatternEntity, IInputDataProvider, IExportable
    {
        private const string RULE_FLOW_SUFFIX = ".ruleflow";
        private const string FORM_DATA_NAME = "Form Data";

        [WritableValue]
        private string formBehaviorType;

        [WritableValue]
        private FormSurfaceType formSurfaceType;

        [WritableValue]
        private RootContainerType rootContainerType;

        [WritableValue]
        private KeyTriggerDefinition[] keyTriggers;

        [WritableValue]
        private DataPair[] extraDesignerData;

        [WritableValue]
        private string[] cssClassList;

        [WritableValue]
        private string formBackgroundId;

        [WritableValue]
        private FormInputDataDescription[] inputData;

        private IFormContainer rootContainer;
        // NaN marks a size that was never set; it is then not copied to the root container.
        private double designerWidth = double.NaN;
        private double designerHeight = double.NaN;
        private LabelAttributes formFont = new LabelAttributes();

        private IFormBehavior behavior;
        private FormSurface backgroundSurface;
        private string name;
        private string folderId;
        private bool changed;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Identity

        [PropertyHidden]
        public string RegistrationId { get; set; }

        /// <summary>
        /// Taken from the element registration the first time it is read while unset.
        /// </summary>
        [PropertyHidden]
        public string Name
        {
            get
            {
                if (name == null)
                {
                    name = GetRegistration()?.EntityName;
                }
                return name;
            }
            set { name = value; }
        }

        /// <summary>
        /// Taken from the element registration the first time it is read while unset.
        /// </summary>
        [PropertyHidden]
        public string FolderId
        {
            get
            {
                if (folderId == null)
                {
                    folderId = GetRegistration()?.EntityFolderID;
                }
                return folderId;
            }
            set { folderId = value; }
        }

        [PropertyHidden]
        public bool IsDesignTime { get; set; }

        /// <summary>
        /// What the designer session edits about the form besides its design (name, description,
        /// tags); kept for the session only, not stored with the surface.
        /// </summary>
        [PropertyHidden]
        public TorveNor.Design.Flow.Service.Edit.DesignerInfo DesignerInfo { get; set; }

        [PropertyHidden]
        public FormSurfaceType FormSurfaceType
        {
            get { return formSurfaceType; }
            set { formSurfaceType = value; }
        }

        [PropertyHidden]
        public bool IsPage => this.FormSurfaceType == FormSurfaceType.Page;

        [PropertyHidden]
        public bool IsForm => !this.IsPage;

        [PropertyHidden]
        public CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

        private ElementRegistration GetRegistration()
        {
            if (string.IsNullOrEmpty(this.RegistrationId))
            {
                return null;
            }
            return ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RegistrationId, false);
        }

        #endregion

        #region Layout

        [PropertyHidden]
        public IFormContainer RootContainer
        {
            get { return rootContainer; }
            set
            {
                rootContainer = value;
                if (rootContainer != null)
                {
                    rootContainer.Surface = this;
                }
                this.OnPropertyChanged(nameof(RootContainer));
            }
        }

        /// <summary>
        /// Setting the type replaces the root container with a new, empty container of that
        /// layout, sized to the designer size when one is set.
        /// </summary>
        [PropertyHidden]
        public RootContainerType RootContainerType
        {
            get { return rootContainerType; }
            set
            {
                rootContainerType = value;
                IFormContainer container = CreateRootContainer(value);
                if (container == null)
                {
                    return;
                }
                if (!double.IsNaN(this.DesignerWidth) && !double.IsInfinity(this.DesignerWidth))
                {
                    container.RequestedWidth = this.DesignerWidth;
                }
                if (!double.IsNaN(this.DesignerHeight) && !double.IsInfinity(this.DesignerHeight))
                {
                    container.RequestedHeight = this.DesignerHeight;
                }
                this.RootContainer = container;
            }
        }

        private static IFormContainer CreateRootContainer(RootContainerType type)
        {
            switch (type)
            {
                case RootContainerType.Canvas:
                    return new SilverCanvas();
                case RootContainerType.Grid:
                    return new SilverGrid();
                case RootContainerType.VerticalStack:
                    return new SilverVerticalStack();
                case RootContainerType.HorizontalStack:
                    return new SilverHorizontalStack();
                case RootContainerType.Tabs:
                    return new SilverTabContainer();
                case RootContainerType.Responsive:
                    return new ResponsiveContainer();
                case RootContainerType.GridLayout:
                    return new GridLayout();
            }
            return null;
        }

        /// <summary>
        /// Replaces a SilverGrid root with an equivalent GridLayout.
        /// </summary>
        public void ChangeRootToGridLayout(bool recursive)
        {
            SilverGrid grid = this.RootContainer as SilverGrid;
            if (grid == null)
            {
                return;
            }
            rootContainerType = RootContainerType.GridLayout;
            this.RootContainer = GridLayout.CreateFromSilverGrid(grid, recursive);
        }

        [PropertyHidden]
        public double DesignerWidth
        {
            get { return designerWidth; }
            set { designerWidth = value; }
        }

        [PropertyHidden]
        public double DesignerHeight
        {
            get { return designerHeight; }
            set { designerHeight = value; }
        }

        /// <summary>
        /// Components of the surface below the root container that match the predicate.
        /// </summary>
        public IEnumerable<IFormComponent> FilterChildren(Predicate<IFormComponent> verb)
        {
            return this.RootContainer.EnumerateChildren().Where(child => verb(child));
        }

        [PropertyHidden]
        public string FormBackgroundId
        {
            get { return formBackgroundId; }
            set
            {
                if (formBackgroundId == value)
                {
                    return;
                }
                formBackgroundId = value;
                backgroundSurface = null;
                this.OnPropertyChanged(nameof(FormBackgroundId));
            }
        }

        /// <summary>
        /// The surface stored under FormBackgroundId, loaded on first use.
        /// </summary>
        [PropertyHidden]
        public FormSurface BackgroundSurface
        {
            get
            {
                if (backgroundSurface == null && !string.IsNullOrEmpty(this.FormBackgroundId))
                {
                    backgroundSurface = FormSurfaceHelpers.GetFormSurfaceById(this.FormBackgroundId);
                }
                return backgroundSurface;
            }
        }

        #endregion

        #region Style

        [PropertyHidden]
        public string[] CssClassList
        {
            get { return cssClassList; }
            set
            {
                cssClassList = value;
                this.OnPropertyChanged(nameof(CssClassList));
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string[] CssDocumentIds { get; set; }

        /// <summary>
        /// When true, the style documents are named at run time by the form data entry
        /// CssDocumentDataName instead of CssDocumentIds.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public bool AllowRuntimeCSSFileName { get; set; }

        [WritableValue]
        [PropertyHidden]
        public string CssDocumentDataName { get; set; }

        [WritableValue]
        [PropertyHidden]
        public LabelAttributes FormFont
        {
            get { return formFont; }
            set { formFont = value ?? new LabelAttributes(); }
        }

        [WritableValue]
        [PropertyHidden]
        public FormValidationSetting FormValidationSetting { get; set; }

        [PropertyHidden]
        public KeyTriggerDefinition[] KeyTriggers
        {
            get { return keyTriggers; }
            set { keyTriggers = value; }
        }

        #endregion

        #region Rules

        [WritableValue]
        [PropertyHidden]
        public FormDataFlow[] DataFlows { get; set; }

        [WritableValue]
        [PropertyHidden]
        public FormCustomRule[] CustomRules { get; set; }

        [WritableValue]
        [PropertyHidden]
        public FormVisibilityRule[] VisibilityRules { get; set; }

        [WritableValue]
        [PropertyHidden]
        public FormOutcomeRuleGroup[] OutcomeRuleGroups { get; set; }

        [WritableValue]
        [PropertyHidden]
        public FormFlowData[] FormFlowData { get; set; }

        /// <summary>
        /// Outcome paths whose rules run when the form opens.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string[] RunOutcomeRulesAtStartup { get; set; }

        #endregion

        #region Behavior

        [PropertyHidden]
        public string BehaviorType => string.IsNullOrEmpty(formBehaviorType) ? this.GetBehavior()?.GetType().FullName : formBehaviorType;

        /// <summary>
        /// A surface without a stored behavior type gets the default form behavior; null when the
        /// stored type cannot be found.
        /// </summary>
        public IFormBehavior GetBehavior()
        {
            if (behavior != null)
            {
                return behavior;
            }

            if (string.IsNullOrEmpty(formBehaviorType))
            {
                behavior = new DefaultFormBehavior();
            }
            else
            {
                Type type = TypeUtilities.FindTypeByFullName(formBehaviorType, false);
                if (type == null)
                {
                    LOG.Warn("Cannot find form behavior type '{0}'.", formBehaviorType);
                    return null;
                }
                behavior = (IFormBehavior)Activator.CreateInstance(type);
            }
            return behavior;
        }

        public void SetFormBehaviorType(Type behaviorType)
        {
            if (behaviorType == null)
            {
                throw new ArgumentNullException(nameof(behaviorType));
            }

            formBehaviorType = behaviorType.FullName;
            if (behavior != null && behavior.GetType().FullName != formBehaviorType)
            {
                behavior = null;
            }

            this.GetBehavior()?.OnBehaviorAssigned(this);
            this.OnPropertyChanged(nameof(ShowMultipleInputData));
        }

        [PropertyHidden]
        public bool UseCompositeControls => this.GetBehavior() is CompositeControlsFormBehavior;

        public ValidationIssue[] RunComponentValidation(IFormComponent component)
        {
            return this.GetBehavior()?.RunComponentValidation(component) ?? new ValidationIssue[0];
        }

        public ValidationIssue[] FilterValidationIssues(ValidationIssue[] issues)
        {
            IFormBehavior formBehavior = this.GetBehavior();
            return formBehavior == null ? issues : formBehavior.FilterValidationIssues(issues);
        }

        /// <summary>
        /// Lets the behavior prepare the surface before it is written.
        /// </summary>
        public void OnBeforeSave()
        {
            this.GetBehavior()?.OnFormSave(this);
        }

        public string GetBeforeSaveNotes()
        {
            return this.GetBehavior()?.GetUserMessage(this);
        }

        public void SetChanged()
        {
            changed = true;
        }

        public bool IsChanged()
        {
            return changed;
        }

        #endregion

        #region Input data

        [PropertyHidden]
        public FormInputDataDescription[] InputData
        {
            get { return inputData; }
            set
            {
                inputData = value;
                foreach (FormInputDataDescription input in inputData ?? new FormInputDataDescription[0])
                {
                    if (input != null)
                    {
                        input.Form = this;
                    }
                }
                this.OnPropertyChanged(nameof(InputData));
                this.OnPropertyChanged(nameof(InputDataDefinitions));
            }
        }

        /// <summary>
        /// The input data as the designer edits it; hidden when the behavior does not let inputs
        /// be defined.
        /// </summary>
        [BooleanPropertyHidden(nameof(CanDefineInputData), false)]
        [PropertyClassification(10, "Input Data", "Data")]
        public FormInputDataDescription[] InputDataDefinitions
        {
            get { return this.InputData; }
            set { this.InputData = value; }
        }

        [PropertyHidden]
        public bool CanDefineInputData => this.GetBehavior()?.CanDefineInputData(this) ?? true;

        /// <summary>
        /// Full name of the type of the single input, for behaviors that take one input.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string SingleInputTypeId { get; set; }

        [PropertyHidden]
        public bool ShowMultipleInputData => (this.GetBehavior()?.ShowFormInputData(this) ?? FormBehaviorInputType.Multiple) == FormBehaviorInputType.Multiple;

        /// <summary>
        /// Data that the flow manages on this form, added from the toolbox.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public DataDescription[] FlowManagedData { get; set; }

        /// <summary>
        /// Inputs as the designer sees them; reading it binds every input to this surface.
        /// </summary>
        [PropertyHidden]
        public DataDescription[] DesignTimeInputData
        {
            get
            {
                foreach (FormInputDataDescription input in this.InputData ?? new FormInputDataDescription[0])
                {
                    if (input != null)
                    {
                        input.Form = this;
                    }
                }
                return this.GetSurfaceInputData();
            }
        }

        /// <summary>
        /// A single-input behavior declares one "Form Data" input of SingleInputTypeId; otherwise
        /// the defined inputs whose type can be found.
        /// </summary>
        public DataDescription[] GetDeclaredInputData()
        {
            if (this.GetBehavior()?.ShowFormInputData(this) == FormBehaviorInputType.Single)
            {
                Type type = TypeUtilities.FindTypeByFullName(this.SingleInputTypeId, false);
                if (type == null)
                {
                    return new DataDescription[0];
                }
                return new DataDescription[] { new DataDescription((DecisionsType)new QuameVex(type), FORM_DATA_NAME, false, true, false) };
            }

            return (this.InputData ?? new FormInputDataDescription[0])
                .Where(input => input != null && !string.IsNullOrWhiteSpace(input.TypeId))
                .Select(input => input.GetDataDescription())
                .Where(description => description != null)
                .ToArray();
        }

        public void SetDeclaredInputData(DataDescription[] inputData)
        {
            this.InputData = (inputData ?? new DataDescription[0]).Select(FormInputDataDescription.Create).ToArray();
        }

        public DataDescription[] GetProcessedDeclaredInputData()
        {
            DataDescription[] declared = this.GetDeclaredInputData();
            return this.GetBehavior()?.ProcessInputDeclaration(this, declared) ?? declared;
        }

        public DataDescription[] GetAllInputData()
        {
            return this.GetProcessedDeclaredInputData();
        }

        /// <summary>
        /// The inputs the form's registration exposes, as the behavior declares them.
        /// </summary>
        public DataDescription[] GetSurfaceInputData()
        {
            DataDescription[] declared = this.GetDeclaredInputData();
            return (this.GetBehavior() as IDeclaredDataBehavior<FormSurface>)?.GetDeclaredInputs(this, declared) ?? declared;
        }

        /// <summary>
        /// Data a component of the form can read: the form inputs, flow managed data and every
        /// data name the components and rules of the form produce.
        /// </summary>
        public DataDescription[] GetDataDescriptionsForStep(string componentId, DataDescriptionType ddType)
        {
            Dictionary<string, DataDescription> result = new Dictionary<string, DataDescription>();
            foreach (DataDescription description in this.GetSurfaceInputData().Concat(this.FlowManagedData ?? new DataDescription[0]))
            {
                if (description != null && !string.IsNullOrWhiteSpace(description.Name))
                {
                    result[description.Name] = description;
                }
            }
            foreach (KeyValuePair<string, DataDescription> pair in FormSurfaceHelpers.GetAllDataNames(this))
            {
                result[pair.Key] = pair.Value;
            }
            return result.Values.ToArray();
        }

        #endregion

        #region Outcomes

        /// <summary>
        /// Outcome paths offered by the components of the form (its buttons' outcome names among
        /// them), and the behavior's own outcome path, each once.
        /// </summary>
        [PropertyHidden]
        public string[] OutboundScenarioNames
        {
            get
            {
                List<string> names = new List<string>(this.GetOutcomes());
                foreach (string buttonPath in this.FilterChildren<Welnotec.Components.IContentButton>().Select(button => button.OutcomePathName))
                {
                    if (!string.IsNullOrEmpty(buttonPath) && !names.Contains(buttonPath))
                    {
                        names.Add(buttonPath);
                    }
                }
                string behaviorPath = this.GetBehavior()?.OutcomePath;
                if (!string.IsNullOrEmpty(behaviorPath) && !names.Contains(behaviorPath))
                {
                    names.Add(behaviorPath);
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// One scenario per outcome path with the data the components produce on it, the inputs
        /// passed through to it and the form flow outputs sent to the form output; then the
        /// behavior's scenarios.
        /// </summary>
        [PropertyHidden]
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                ISilverFormDataProducer[] producers = this.FilterChildren<ISilverFormDataProducer>().ToArray();
                DataDescription[] flowOutputs = (this.FormFlowData ?? new FormFlowData[0])
                    .Where(flow => flow != null && flow.OutputDataToFormOutput)
                    .SelectMany(flow => (flow.FlowOutputs ?? new FormDataFlowOutput[0]).Where(output => output != null && !output.Ignore && !string.IsNullOrWhiteSpace(output.FormDataName)))
                    .Select(output => output.GetDataDescription())
                    .Where(description => description != null)
                    .ToArray();

                List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
                foreach (string outcomeName in this.OutboundScenarioNames)
                {
                    List<DataDescription> outputs = new List<DataDescription>();
                    outputs.AddRange(producers
                        .SelectMany(producer => producer.OutcomeScenarios ?? new OutcomeScenarioData[0])
                        .Where(scenario => scenario != null && scenario.ExitPointName == outcomeName)
                        .SelectMany(scenario => scenario.OutputData ?? new DataDescription[0]));
                    outputs.AddRange((this.InputData ?? new FormInputDataDescription[0])
                        .Where(input => input != null && (input.OutputScenarios ?? new string[0]).Contains(outcomeName))
                        .Select(input => input.GetDataDescription()));
                    outputs.AddRange(flowOutputs);

                    DataDescription[] distinct = outputs
                        .Where(description => description != null && !string.IsNullOrWhiteSpace(description.Name))
                        .GroupBy(description => description.Name)
                        .Select(group => group.First())
                        .ToArray();
                    scenarios.Add(new OutcomeScenarioData(outcomeName, distinct));
                }

                IFormBehavior formBehavior = this.GetBehavior();
                if (formBehavior != null)
                {
                    scenarios.AddRange(formBehavior.GetOutcomeScenarios(this) ?? new OutcomeScenarioData[0]);
                }
                OutcomeScenarioData[] result = scenarios.ToArray();
                return (formBehavior as IDeclaredDataBehavior<FormSurface>)?.GetDeclaredOutputs(this, result) ?? result;
            }
        }

        public OutcomeScenarioData[] GetOutcomeScenarios()
        {
            return this.OutcomeScenarios;
        }

        /// <summary>
        /// Follows a renamed outcome in the startup rules, the inputs passed to outcomes and the
        /// outputs of the components.
        /// </summary>
        public void OutcomeNameChanged(string oldName, string newName)
        {
            this.RunOutcomeRulesAtStartup = RenameIn(this.RunOutcomeRulesAtStartup, oldName, newName);
            foreach (FormInputDataDescription input in this.InputData ?? new FormInputDataDescription[0])
            {
                if (input != null)
                {
                    input.OutputScenarios = RenameIn(input.OutputScenarios, oldName, newName);
                }
            }
            foreach (ISilverFormDataProducer producer in this.FilterChildren<ISilverFormDataProducer>())
            {
                producer.RequiredOnOutputs = RenameIn(producer.RequiredOnOutputs, oldName, newName);
                producer.OptionalOnOutputs = RenameIn(producer.OptionalOnOutputs, oldName, newName);
            }
            this.SetChanged();
        }

        private static string[] RenameIn(string[] names, string oldName, string newName)
        {
            return names?.Select(name => name == oldName ? newName : name).ToArray();
        }

        FormInputDataDescription[] ISilverForm.CustomInputData => this.InputData;

        DataDescription[] ISilverForm.InputData => this.GetSurfaceInputData();

        OutcomeScenarioData[] ISilverForm.OutputData => this.OutcomeScenarios;

        #endregion

        #region Copy, export and cleanup

        /// <summary>
        /// A deep copy through storage, with the same registration id and design-time flag.
        /// </summary>
        public FormSurface Clone()
        {
            return this.WriteSurface().ReadSurface(this.RegistrationId, true, this.IsDesignTime);
        }

        /// <summary>
        /// The registrations the form uses (background, rules and flows) and what its components
        /// export.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>();
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            foreach (ElementUsageData usage in ElementUsageDataHelper.GetUsageDataForFormSurface(this))
            {
                if (string.IsNullOrEmpty(usage.ToEntityId) || (entities ?? new IORMEntity[0]).Concat(result).OfType<ElementRegistration>().Any(r => r.ComponentRegistrationId == usage.ToEntityId))
                {
                    continue;
                }
                ElementRegistration registration = orm.Fetch(usage.ToEntityId, false, false);
                if (registration != null)
                {
                    result.Add(registration);
                }
            }
            foreach (IExportable exportable in this.FilterChildren<IExportable>())
            {
                result.AddRange(exportable.GetExportEntities(entities) ?? new IORMEntity[0]);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Deletes the hidden rule flows created for form flow data ("[form id].[rule id].ruleflow")
        /// that no form flow data of this surface uses any more.
        /// </summary>
        public void ClearUnusedFormDatas()
        {
            if (string.IsNullOrEmpty(this.RegistrationId))
            {
                return;
            }

            string[] usedFlowIds = (this.FormFlowData ?? new FormFlowData[0])
                .Where(data => data != null)
                .Select(data => data.FlowId)
                .ToArray();

            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration[] ruleFlows = orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("component_registration_id", QueryMatchType.StartsWith, this.RegistrationId + ".")
            });
            foreach (ElementRegistration ruleFlow in ruleFlows ?? new ElementRegistration[0])
            {
                if (ruleFlow.ComponentRegistrationId.EndsWith(RULE_FLOW_SUFFIX) && !usedFlowIds.Contains(ruleFlow.ComponentRegistrationId))
                {
                    orm.Delete(ruleFlow.ComponentRegistrationId);
                }
            }
        }

        #endregion

        #region IDesignerExtraData

        public object GetExtraData(string name)
        {
            return DesignerExtraDataUtils.GetExtraData(extraDesignerData, name);
        }

        public void SetExtraData(string name, object value)
        {
            extraDesignerData = DesignerExtraDataUtils.SetExtraDataItem(extraDesignerData, name, value);
        }

        #endregion

        #region IDesignPatternEntity

        public string GetDesignPatternId()
        {
            return DesignerExtraDataUtils.GetDeclaredInterface(this)?.Id;
        }

        public bool CanApplyDesignPattern()
        {
            return this.GetBehavior() is IAllowDesignPatternBehavior allow && allow.AllowDesignPattern;
        }

        public void ApplyDesignPattern(string patternId)
        {
            this.CanApplyDesignPattern().Assert("Design Pattern is not allowed by current behavior");

            this.SetFormBehaviorType(DesignPatternUtils.ApplyBehaviors[ElementType.Form]);
            this.SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, patternId);
            this.OnDesignPatternChanged();
        }

        /// <summary>
        /// The pattern's inputs are copied into the form, so it keeps the same inputs.
        /// </summary>
        public void UnApplyDesignPattern()
        {
            (this.GetBehavior() is IAppliedDesignPatternBehavior).Assert("Design Pattern cannot be unapplied");

            this.SetFormBehaviorType(DesignPatternUtils.UnApplyBehaviors[ElementType.Form]);
            DeclaredInterface declaredInterface = DesignerExtraDataUtils.GetDeclaredInterface(this);
            if (declaredInterface == null)
            {
                throw new NotAppliedDesignPatternException(this.RegistrationId);
            }

            this.SetDeclaredInputData(declaredInterface.InputData);
            this.SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, null);
            this.OnDesignPatternChanged();
        }

        public void OnDesignPatternChanged()
        {
            this.SetChanged();
            this.OnPropertyChanged(nameof(InputDataDefinitions));
            this.OnPropertyChanged(nameof(CanDefineInputData));
            this.OnPropertyChanged(nameof(ShowMultipleInputData));
        }

        #endregion

        #region Read/Write

        /// <summary>
        /// Reads the root container (as its stored concrete type) and the designer size; a
        /// missing size reads as NaN.
        /// </summary>
        public virtual void Read(ReadStream stream)
        {
            this.DesignerWidth = stream.GetValue<double>("designerWidth", double.NaN);
            this.DesignerHeight = stream.GetValue<double>("designerHeight", double.NaN);
            if (stream.ContainsValue("rootType"))
            {
                Type rootType = TypeUtilities.FindTypeByFullName(stream.GetValue<string>("rootType"), true);
                rootContainer = stream.GetValue("root", rootType) as IFormContainer;
            }
        }

        /// <summary>
        /// Links the root container and the rules back to this surface once everything is read.
        /// </summary>
        public virtual void ReadComplete()
        {
            if (rootContainer != null)
            {
                rootContainer.Surface = this;
            }
            foreach (FormInputDataDescription input in inputData ?? new FormInputDataDescription[0])
            {
                if (input != null)
                {
                    input.Form = this;
                }
            }
            foreach (FormFlowData flowData in this.FormFlowData ?? new FormFlowData[0])
            {
                flowData?.SetParent(this);
            }
            foreach (FormOutcomeRuleGroup ruleGroup in this.OutcomeRuleGroups ?? new FormOutcomeRuleGroup[0])
            {
                ruleGroup?.SetParent(this);
            }
        }

        /// <summary>
        /// Writes the full type name beside the root so that Read can resolve it again.
        /// </summary>
        public virtual void Save(WriteStream stream)
        {
            stream.Add("designerWidth", this.DesignerWidth);
            stream.Add("designerHeight", this.DesignerHeight);
            if (rootContainer != null)
            {
                stream.Add("rootType", rootContainer.GetType().FullName);
                stream.Add("root", rootContainer);
            }
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static Log LOG = new Log("FormSurface");
    }
}
