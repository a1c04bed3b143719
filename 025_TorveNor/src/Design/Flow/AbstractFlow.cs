/*
 * Holds a designed flow or rule: an ordered list of steps, its declared input data, service and
 * integration settings, enablement by flag, dates and an optional rule, and validation. Every
 * change to the step list clears the lazily built id lookup in stepDict, so the next GetStepById
 * rebuilds it. Step PropertyChanged events are passed on through this object's PropertyChanged,
 * but only for steps still in the list. Read restores only the steps and must be followed by
 * ReadComplete, which subscribes to them. Service regeneration is detected by comparing a text
 * description of the API with the one recorded by AfterServiceGeneration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// StepType is the step holder kept in the list; its WrappedStep is the object that
    /// GetStepsOfType, GetExportEntities and LoadComplete inspect.
    /// </summary>
    [Writable]
    public abstract class AbstractFlow<StepType> : IWritable, INotifyPropertyChanged, IReadComplete, IValidationSource, IValidationSourceInfoProvider, IDesignerExtraData, IInputDataProvider, IDesignerTrackChange, TorveNor.Design.Flow.Service.Edit.InputData.IInputDataDesigner where StepType : AbstractFlowStep
    {
        #region Designer change tracking

        /// <summary>
        /// Set by the designer when the flow or rule being edited is changed and cleared when it
        /// is saved; it is not stored with the element.
        /// </summary>
        private bool changedInDesigner;

        /// <summary>
        /// None of the setters in this class touch this flag, so an edit only counts as a change
        /// after the designer calls SetChanged.
        /// </summary>
        public bool IsChanged()
        {
            return changedInDesigner;
        }

        public void ResetChanged()
        {
            changedInDesigner = false;
        }

        public void SetChanged()
        {
            changedInDesigner = true;
        }

        #endregion

        /// <summary>
        /// GetFlowInputs uses this as the name of the entry it puts ahead of the declared inputs.
        /// </summary>
        public const string INPUT_FLOW_CONSTANTS_NAME = "Flow Data";
        public const string INPUT_FLOW_SYSTEM_CONSTANTS_NAME = "System Constants";

        public static string[] INPUT_RESERVED_CONSTANTS = { "Location", "SizeX", "FlowId", "Chrome", "ForceFormat", "Background", "Border", "SessionId", "UserId", "Password", "NamedSession", "AuthID", "InstanceName" , "Parameters" };

        private bool invalidWhenLoaded = false;

        /// <summary>
        /// A new instance gets a fresh GUID string, so two unsaved elements never share an id
        /// unless the Id setter or loaded data replaces it.
        /// </summary>
        [WritableValue]
        string id = Guid.NewGuid().ToString();

        [PropertyHidden]
        public bool HasBreakingIssues { get; set; }

        [WritableValue]
        string name;
        /// <summary>
        /// Backing array for Input, InputDataDefinitions and InputData. It may be null or hold null
        /// entries, which the getters filter out or skip.
        /// </summary>
        [WritableValue]
        Mapping.DataDescription[] input;
        [WritableValue]
        bool allowREST = true;
        [WritableValue]
        bool generateService = false;
        [WritableValue]
        string generatedServiceName;
        [WritableValue]
        string generatedServiceMethodName;
        [WritableValue]
        internal DateTime? beginDate;
        [WritableValue]
        internal DateTime? endDate;
        [WritableValue]
        internal int? order;
        /// <summary>
        /// Stored inverted, so the default false means enabled; the Enabled property flips it back.
        /// </summary>
        [WritableValue]
        internal bool disabled = false;
        /// <summary>
        /// Name/value pairs searched linearly by exact, case-sensitive name. SetExtraData grows the
        /// array by copying it.
        /// </summary>
        [WritableValue]
        private DataPair[] extraDesignerData;
        /// <summary>
        /// Starts out set, but every use goes through EnsureIgnoredValidations, which recreates the
        /// list if the field is ever null.
        /// </summary>
        [WritableValue]
        private IgnoredValidationList ignoredValidations = new IgnoredValidationList();
        [WritableValue]
        bool captureStatistics = false;
        [WritableValue]
        string categoryName;
        [WritableValue]
        string subCategoryName;

        /// <summary>
        /// Only this class, its subclasses and the same assembly can set this.
        /// </summary>
        public string FolderId { get; protected internal set; }

        // Steps
        protected List<StepType> steps = new List<StepType>();
        /// <summary>
        /// Lookup from step id to step, built lazily by GetStepById. Every change to steps sets it
        /// to null so the next lookup rebuilds it.
        /// </summary>
        internal Dictionary<string, StepType> stepDict;

        #region Statistics

        [PropertyClassification(new string[] { "Statistics" }, 0)]
        public virtual bool CaptureStatistics
        {
            get { return this.captureStatistics; }
            // Raises InputData as well as CaptureStatistics, so listeners that show input data
            // refresh when this flag changes.
            set
            {
                captureStatistics = value;
                OnPropertyChanged("CaptureStatistics");
                OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new string[] { "Statistics" }, 1)]
        [BooleanPropertyHidden("CaptureStatistics", false)]
        public virtual string CategoryName
        {
            get { return categoryName; }
            set
            {
                categoryName = value;
                OnPropertyChanged("CategoryName");
            }
        }

        [PropertyClassification(new string[] { "Statistics" }, 2)]
        [BooleanPropertyHidden("CaptureStatistics", false)]
        public virtual string SubCategoryName
        {
            get { return this.subCategoryName; }
            set
            {
                subCategoryName = value;
                OnPropertyChanged("SubCategoryName");
            }
        }
        #endregion

        [PropertyHidden]
        public bool InvalidWhenLoaded
        {
            get { return this.invalidWhenLoaded; }
            set { this.invalidWhenLoaded = value; }
        }

        // Events
        public event FlowStepEventHandler<StepType> FlowStepAdded;

        public event FlowStepEventHandler<StepType> FlowStepRemoved;

        // Methods
        protected AbstractFlow()
        {
        }

        /// <summary>
        /// Returns a new array on each call. Callers can iterate it while steps are added or
        /// removed, and changing the array does not change the flow.
        /// </summary>
        public StepType[] Steps
        {
            get
            {
                return steps.ToArray();
            }
        }

        /// <summary>
        /// Order matters: the step is subscribed to first, then the cache is cleared and the step
        /// appended, then its wrapped step's LoadComplete runs, and only then is FlowStepAdded
        /// raised with the step in place. Adding the same instance twice appends it twice and
        /// subscribes twice.
        /// </summary>
        public virtual StepType AddStep(StepType step)
        {
            if (step == null)
                throw new ArgumentNullException(nameof(step));
            step.PropertyChanged += new PropertyChangedEventHandler(this.OnFlowStepPropertyChanged);
            this.stepDict = null;
            this.steps.Add(step);
            (step.WrappedStep as IFlowLoadComplete)?.LoadComplete();
            this.OnStepAdded(step);
            return step;
        }

        private void OnStepAdded(StepType step)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.FlowStepAdded != null)
                this.FlowStepAdded(this, new FlowStepEventArgs<StepType>(this, step));
        }

        /// <summary>
        /// Adds the step as AddStep does and puts it at the given position of the step list (at
        /// the end when the position is past it).
        /// </summary>
        public StepType AddStep(StepType step, int position)
        {
            // Appends through AddStep and then moves the step. Example with three steps and
            // position 1: the step is appended (count 4), removed (count 3), and inserted at
            // Min(1, 3) = 1. Position -5 becomes 0 and position 10 becomes 3, the end.
            // FlowStepAdded has already fired while the step was still last.
            step = this.AddStep(step);
            // List.Remove takes the first occurrence. If this instance was already in the list
            // earlier, that earlier entry is the one moved.
            this.steps.Remove(step);
            this.steps.Insert(Math.Max(0, Math.Min(position, this.steps.Count)), step);
            this.stepDict = null;
            return step;
        }

        /// <summary>
        /// The handler is removed before anything else, so the step's own changes during removal
        /// are not passed on. OnRemovingStep then runs while the step is still in the list.
        /// FlowStepRemoved is raised even when the step was not in the list.
        /// </summary>
        public virtual void RemoveStep(StepType step)
        {
            if (step == null)
                throw new ArgumentNullException(nameof(step));
            // A new delegate built on the same method and target counts as equal, so this detaches
            // the handler that AddStep or ReadComplete attached.
            step.PropertyChanged -= new PropertyChangedEventHandler(this.OnFlowStepPropertyChanged);
            this.OnRemovingStep(step);
            this.steps.Remove(step);
            this.stepDict = null;
            this.OnStepRemoved(step);
        }

        private void OnStepRemoved(StepType step)
        {
            if (this.FlowStepRemoved != null)
                this.FlowStepRemoved(this, new FlowStepEventArgs<StepType>(this, step));
        }

        /// <summary>
        /// Subclass hook that runs before the step leaves the list and before stepDict is cleared.
        /// </summary>
        protected virtual void OnRemovingStep(StepType step)
        {
        }

        public StepType[] GetStepsOfType(Type wrappedStepType)
        {
            // Matches on the runtime type of the wrapped step with IsAssignableFrom, so base
            // classes and interfaces match too. Null steps and steps without a wrapped step are
            // skipped.
            return Enumerable.ToArray(Enumerable.Where(this.steps, s => s != null && s.WrappedStep != null && wrappedStepType.IsAssignableFrom(s.WrappedStep.GetType())));
        }

        public bool HasStepsOfType(Type wrappedStepType)
        {
            StepType[] stepsOfType = this.GetStepsOfType(wrappedStepType);
            // GetStepsOfType always returns an array, so this is true exactly when at least one
            // step matches.
            return stepsOfType != null && stepsOfType.Length != 0;
        }

        public StepType GetStepById(string stepId)
        {
            // Null, empty or whitespace ids are not looked up at all.
            if (string.IsNullOrWhiteSpace(stepId))
                return default(StepType);
            if (this.stepDict == null)
            {
                Dictionary<string, StepType> stepsById = new Dictionary<string, StepType>();
                // Uses the indexer rather than Add, so with duplicate ids the later step in the
                // list wins instead of throwing. Keys compare ordinally and case-sensitively.
                Array.ForEach<StepType>(this.steps.ToArray(), s => stepsById[s.Id] = s);
                this.stepDict = stepsById;
            }
            StepType stepType;
            stepType = default(StepType);
            if (this.stepDict.TryGetValue(stepId, out stepType))
                return stepType;
            return default(StepType);
        }

        /// <summary>
        /// Returns the value of the first pair whose name matches, or null when there is no data or
        /// no match.
        /// </summary>
        public object GetExtraData(string name)
        {
            if (extraDesignerData == null) return null;
            var pair = extraDesignerData.FirstOrDefault(dp => dp.Name == name);
            if (pair == null) return null;

            return pair.OutputValue;
        }

        /// <summary>
        /// The extra data of the given name as T; default(T) when there is none or it is of
        /// another type.
        /// </summary>
        public T GetExtraData<T>(string name)
        {
            object value = GetExtraData(name);
            // Example: with a boxed int 5 stored, GetExtraData<int> gives 5 and GetExtraData<long>
            // gives 0, because a boxed int is not a long.
            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// The first value creates a one-element array. An existing name has its pair updated in
        /// place without copying the array. A new name is appended by building a new array. A null
        /// value is stored as a pair holding null.
        /// </summary>
        public void SetExtraData(string name, object value)
        {
            if (extraDesignerData == null)
            {
                extraDesignerData = new DataPair[] { new DataPair(name, value) };
                return;
            }
            var pair = extraDesignerData.FirstOrDefault(dp => dp.Name == name);
            if (pair != null)
            {
                pair.OutputValue = value;
            }
            else
            {
                extraDesignerData = extraDesignerData.Concat(new DataPair[] { new DataPair(name, value) }).ToArray();
            }
        }

        /// <summary>
        /// Base flows add no flow-level issues. RunFlowValidation calls this, and subclasses
        /// override it to add their own.
        /// </summary>
        protected virtual ValidationIssue[] ValidateFlow()
        {
            return new ValidationIssue[0];
        }

        // Properties
        [PropertyHidden]
        public string Id
        {
            get
            {
                return this.id;
            }
            set
            {
                // Assigning the current value returns early, so no event is raised.
                if (this.id == value)
                    return;
                this.id = value;
                this.OnPropertyChanged("Id");
            }
        }

        [PropertyHidden]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                if (this.name == value)
                    return;
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// No outcomes by default. GenerateAPIDescriptionHash reads these, so overrides affect when
        /// a service must be regenerated.
        /// </summary>
        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[0];
            }
        }

        /// <summary>
        /// Data type of the "Flow Data" entry that GetFlowInputs adds first.
        /// </summary>
        protected abstract DecisionsType FlowConstantDataType { get; }
        /// <summary>
        /// Fallback returned by GeneratedServiceMethodName when no method name is stored.
        /// </summary>
        protected abstract string DefaultServiceMethodName { get; }


        #region Integration settings

        [WritableValue]
        IntegrationType integrationType = IntegrationType.None;
        [WritableValue]
        ServiceDataFormat serviceDataFormat;
        [WritableValue]
        ServiceReferenceType serviceReferenceType;
        [WritableValue]
        bool overrideServiceUrl;
        [WritableValue]
        string serviceUrl;
        [WritableValue]
        bool configureHttpMethods;
        [WritableValue]
        string[] allowedHttpMethods;

        [PropertyHidden]
        public IntegrationType IntegrationType
        {
            get { return this.integrationType; }
            set { ChangeServiceSetting(ref this.integrationType, value, "IntegrationType"); }
        }

        [PropertyHidden]
        public ServiceDataFormat ServiceDataFormat
        {
            get { return this.serviceDataFormat; }
            set { ChangeServiceSetting(ref this.serviceDataFormat, value, "ServiceDataFormat"); }
        }

        [PropertyHidden]
        public ServiceReferenceType ServiceReferenceType
        {
            get { return this.serviceReferenceType; }
            set { ChangeServiceSetting(ref this.serviceReferenceType, value, "ServiceReferenceType"); }
        }

        [PropertyHidden]
        public bool OverrideServiceUrl
        {
            get { return this.overrideServiceUrl; }
            set { ChangeServiceSetting(ref this.overrideServiceUrl, value, "OverrideServiceUrl"); }
        }

        [PropertyHidden]
        public string ServiceUrl
        {
            get { return this.serviceUrl; }
            set { ChangeServiceSetting(ref this.serviceUrl, value, "ServiceUrl"); }
        }

        [PropertyHidden]
        public bool ConfigureHttpMethods
        {
            get { return this.configureHttpMethods; }
            set { ChangeServiceSetting(ref this.configureHttpMethods, value, "ConfigureHttpMethods"); }
        }

        [PropertyHidden]
        public string[] AllowedHttpMethods
        {
            // A stored null reads as an empty array, but the setter stores null as given. The
            // equality check in ChangeProperty compares arrays by reference, so assigning a new
            // array with the same contents still counts as a change.
            get { return this.allowedHttpMethods ?? new string[0]; }
            set { ChangeServiceSetting(ref this.allowedHttpMethods, value, "AllowedHttpMethods"); }
        }

        /// <summary>
        /// OnServiceSettingsChanged runs after the PropertyChanged event, and only when
        /// ChangeProperty found the value different.
        /// </summary>
        private void ChangeServiceSetting<T>(ref T field, T value, string propertyName)
        {
            if (ChangeProperty(ref field, value, propertyName))
            {
                this.OnServiceSettingsChanged();
            }
        }

        /// <summary>
        /// Called after one of the integration (service) settings changed.
        /// </summary>
        protected virtual void OnServiceSettingsChanged()
        {
        }

        #endregion

        #region Element, behavior and settings

        /// <summary>
        /// The registration this flow or rule was loaded from; set by whoever loads it and not
        /// stored with the element.
        /// </summary>
        [PropertyHidden]
        public virtual TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration Source { get; set; }

        [WritableValue]
        bool hideServiceSettings;

        [PropertyHidden]
        public virtual bool HideServiceSettings
        {
            get
            {
                return this.hideServiceSettings;
            }
            set
            {
                // Unlike the integration settings, this and the other setters below raise
                // PropertyChanged even when the value is unchanged.
                this.hideServiceSettings = value;
                this.OnPropertyChanged("HideServiceSettings");
            }
        }

        [WritableValue]
        bool showEnableDisableSettings = true;

        [PropertyHidden]
        protected virtual bool ShowEnableDisableSettings
        {
            get
            {
                return this.showEnableDisableSettings;
            }
            set
            {
                this.showEnableDisableSettings = value;
                this.OnPropertyChanged("ShowEnableDisableSettings");
            }
        }

        [WritableValue]
        bool showOrderSettings;

        [PropertyHidden]
        public virtual bool ShowOrderSettings
        {
            get
            {
                return this.showOrderSettings;
            }
            set
            {
                this.showOrderSettings = value;
                this.OnPropertyChanged("ShowOrderSettings");
            }
        }

        /// <summary>
        /// The display name of the behavior in use; setting it swaps the behavior through
        /// SetCurrentBehavior.
        /// </summary>
        [PropertyHidden]
        public virtual string BehaviorType
        {
            get
            {
                return this.GetCurrentBehaviorName();
            }
            set
            {
                // BehaviorType is raised only when SetCurrentBehavior reports a change. The base
                // version always returns false, so in this class setting BehaviorType has no
                // effect.
                if (this.SetCurrentBehavior(value))
                {
                    this.OnPropertyChanged("BehaviorType");
                }
            }
        }

        /// <summary>
        /// The display name of the current behavior; none without behaviors.
        /// </summary>
        protected virtual string GetCurrentBehaviorName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Swaps in the behavior of the given display name; returns whether anything changed.
        /// </summary>
        protected virtual bool SetCurrentBehavior(string value)
        {
            return false;
        }

        /// <summary>
        /// The behavior names a user can select from.
        /// </summary>
        [PropertyHidden(true)]
        protected virtual string[] AvailableBehaviors
        {
            get
            {
                return new string[0];
            }
        }

        /// <summary>
        /// How the inputs of this element are edited.
        /// </summary>
        public virtual EditInputsType GetEditInputsType()
        {
            return EditInputsType.Additional;
        }

        /// <summary>
        /// Called before the element is written.
        /// </summary>
        public virtual void BeforeWrite()
        {
        }

        /// <summary>
        /// The entities the steps of this element need exported along with it.
        /// </summary>
        public virtual IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Both the step holder and its wrapped step may export entities, and a null result
            // counts as none. Nothing is de-duplicated, so an entity given by both appears twice.
            // The entities argument is passed on unchanged.
            List<IORMEntity> result = new List<IORMEntity>();
            foreach (StepType step in steps)
            {
                IExportable exportableStep = step as IExportable;
                if (exportableStep != null)
                {
                    result.AddRange(exportableStep.GetExportEntities(entities) ?? new IORMEntity[0]);
                }
                IExportable exportableWrapped = step.WrappedStep as IExportable;
                if (exportableWrapped != null)
                {
                    result.AddRange(exportableWrapped.GetExportEntities(entities) ?? new IORMEntity[0]);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The mapping of an input of the step with the given id.
        /// </summary>
        public virtual IInputMapping GetInputMapping(string inputName, string stepId = null)
        {
            // With the default stepId of null, or an id that matches no step, there is no mapping.
            // A step whose InputMapping is null counts as having none, and null mappings are
            // skipped.
            StepType step = stepId == null ? null : this.GetStepById(stepId);
            if (step == null) return null;
            return (step.InputMapping ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == inputName);
        }

        /// <summary>
        /// Sets the mapping of an input of the step with the given id.
        /// </summary>
        public virtual void SetInputMapping(IInputMapping inputMapping, string stepId = null)
        {
            // When stepId is null or matches no step, the mapping is dropped without an error.
            StepType step = stepId == null ? null : this.GetStepById(stepId);
            if (step != null)
            {
                step.AddInputMapping(inputMapping);
            }
        }

        [WritableValue]
        private TorveNor.Design.Flow.Service.Edit.InputData.DataDesignerSurface inputDataDesign;

        /// <summary>
        /// The designer surface of the declared input data; built from the declared inputs until
        /// one is saved.
        /// </summary>
        public virtual TorveNor.Design.Flow.Service.Edit.InputData.DataDesignerSurface GetInputDataDesign()
        {
            // Built only on the first call. After that the same surface is returned even if Input
            // or InputData change, until SaveInputDataDesign replaces it.
            if (this.inputDataDesign == null)
            {
                this.inputDataDesign = new TorveNor.Design.Flow.Service.Edit.InputData.DataDesignerSurface();
                this.inputDataDesign.Replace(this.GetDeclaredInputData() ?? new DataDescription[0]);
            }
            return this.inputDataDesign;
        }

        /// <summary>
        /// Stores the designer surface and takes its data descriptions as the declared inputs.
        /// </summary>
        public virtual void SaveInputDataDesign(TorveNor.Design.Flow.Service.Edit.InputData.DataDesignerSurface design)
        {
            this.inputDataDesign = design;
            // A null design stores null and declares no inputs, so the next GetInputDataDesign
            // builds a new, empty surface. SetDeclaredInputData may already raise Input and
            // InputDataDefinitions, and InvokeInputChanged raises them again together with
            // InputData.
            this.SetDeclaredInputData(design?.GetDataDescriptions() ?? new DataDescription[0]);
            this.InvokeInputChanged();
        }

        /// <summary>
        /// The title of the input data designer opened on this element: its name.
        /// </summary>
        public virtual string GetInputDataDesignerTitle()
        {
            return this.Name;
        }

        /// <summary>
        /// The folders the element is in, from the top (through its registration).
        /// </summary>
        public virtual string[] GetEntityPath()
        {
            // Prefers the registration in Source. Otherwise it looks up the registration by Id
            // under a system user context, skipping the lookup when Id is empty.
            TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration registration = this.Source ?? (string.IsNullOrEmpty(this.Id) ? null
                : TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(new SystemUserContext(), this.Id, false));
            // Example: "Main/Sub" gives ["Main", "Sub"], and "/Main" gives ["", "Main"]. No
            // registration or no folder path gives an empty array.
            return registration?.FolderFullPath?.Split('/') ?? new string[0];
        }

        /// <summary>
        /// Tells listeners that the declared input data changed.
        /// </summary>
        internal virtual void InvokeInputChanged()
        {
            this.OnPropertyChanged("Input");
            this.OnPropertyChanged("InputDataDefinitions");
            this.OnPropertyChanged("InputData");
        }

        #endregion

        #region Constants

        [PropertyClassification(new string[] { "Default" }, "Flow Input Data", 10)]
        [LinkArrayEditor(ArraySortOrder.None)]
        [PropertyHiddenByValue("IsSilverlightPortal", false, true)]
        [PropertyHiddenByValue("ShowFlowInputs", false, true)]
        public virtual FlowInputDataDescription[] Input
        {
            get
            {
                // Wraps each non-null description in a new FlowInputDataDescription on every read,
                // so two reads never return the same instances.
                var result = (this.input ?? new DataDescription[0])
                    .Where(dd => dd != null).Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
                return result;                
            }
            set
            {
                // A null value clears the inputs to an empty array. Unlike the
                // InputDataDefinitions setter, a change here raises only Input.
                var newData = (value ?? new FlowInputDataDescription[0])
                    .Where(fidd => fidd != null).Select(fidd => fidd.ToDataDescription()).ToArray();

                if (!ArrayUtilities.AreEqual(this.input, newData))
                {
                    this.input = newData;
                    OnPropertyChanged("Input");
                }
                
            }
        }
        [PropertyClassification(new string[] { "Default" }, "Flow Input Data", 0)]
        [DataDefinitionsEditor]
        [PropertyHiddenByValue("IsSilverlightPortal", true, true)]
        [PropertyHiddenByValue("ShowFlowInputs", false, true)]
        public virtual PlaceholderData[] InputDataDefinitions
        {
            get
            {
                return (this.input ?? new DataDescription[0])
                    .Where(dd => dd != null).Select(dd => PlaceholderData.Create(dd)).ToArray();
                
            }
            set
            {
                var newData = (value ?? new PlaceholderData[0])
                    .Where(dd => dd != null).Select(dd => dd.ToDataDescription()).ToArray();

                // Compares with DataDescription.FullEqual, and a change raises both Input and
                // InputDataDefinitions.
                if (!ArrayUtilities.AreEqual(input, newData, DataDescription.FullEqual))
                {
                    this.input = newData;
                    OnPropertyChanged("Input");
                    OnPropertyChanged("InputDataDefinitions");
                }

            }
        }

        [PropertyHidden]
        public virtual bool ShowFlowInputs
        {
            get
            {
                // Always true in this class; subclasses can override it.
                return true;
            }
        }

        [PropertyHidden]
        public virtual DataDescription[] InputData
        {
            get
            {
                // Works on the stored array itself, not a copy: each non-null entry gets SortIndex
                // = position * 10. Example: with entries at positions 0, 1 and 2, where 1 is null,
                // they get 0 and 20, because the skipped null still counts. Callers that change
                // the returned elements change the flow's inputs without any event.
                var dataDescriptions = input ?? new DataDescription[0];
                for (int i = 0; i < dataDescriptions.Length; i++)
                {
                    if (dataDescriptions[i] == null)
                        continue;
                    dataDescriptions[i].SortIndex = i * 10;
                }

                return dataDescriptions;
            }
            set
            {
                // Goes through SetDeclaredInputData, so InputData itself is not raised by this
                // setter.
                this.SetDeclaredInputData(value);
            }
        }

        public virtual DataDescription[] GetFlowInputs()
        {
            List<DataDescription> result = new List<DataDescription>();

            // The "Flow Data" entry always comes first. With two declared inputs the result has
            // three entries.
            result.Add(new DataDescription(this.FlowConstantDataType, AbstractFlow<StepType>.INPUT_FLOW_CONSTANTS_NAME, false, false, true));
            result.AddRange(this.InputData ?? new DataDescription[0]);

            return result.ToArray();
        }

        public DataDescription[] GetAllInputData()
        {
            // Calls the virtual GetFlowInputs, so subclass overrides apply here too.
            return this.GetFlowInputs();
        }

        public virtual DataDescription[] GetProcessedDeclaredInputData()
        {
            return this.GetDeclaredInputData();
        }

        /// <summary>
        /// Not virtual, but it reads the virtual InputData, so overrides of that property still
        /// take effect. It also refreshes SortIndex as a side effect.
        /// </summary>
        public DataDescription[] GetDeclaredInputData()
        {
            return this.InputData;
        }

        public void SetDeclaredInputData(DataDescription[] inputData)
        {
            // Stores the given array without copying it, and null is allowed. Events are raised
            // only when the contents differ under FullEqual.
            if (!ArrayUtilities.AreEqual(this.input, inputData, DataDescription.FullEqual))
            {
                this.input = inputData;
                OnPropertyChanged("Input");
                OnPropertyChanged("InputDataDefinitions");
            }
        }

        #endregion

        // interface
        public event PropertyChangedEventHandler PropertyChanged;

        // methods
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The CallerMemberName attribute supplies the calling member's name when no name is
            // passed. Every call in this class passes one explicitly.
            InvokePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void InvokePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                // The sender passed in is kept, so events passed on from a step carry the step,
                // not the flow, as the sender.
                PropertyChanged(sender, args);
            }
        }

        protected virtual void OnFlowStepPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Ignores events from other sources and from steps already removed from the list. The
            // Contains check is a linear search.
            if (!(sender is StepType))
                return;
            if (!steps.Contains((StepType)sender))
                return;
            this.InvokePropertyChanged(sender, args);
        }

        /// <summary>
        /// Object.Equals compares value types and strings by value and arrays by reference.
        /// Example: setting ServiceUrl from "a" to "a" returns false and raises nothing. On a
        /// change every given name is raised in order and true is returned.
        /// </summary>
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            if (Object.Equals(property, value))
                return false;

            property = value;
            foreach (var p in propertyNames ?? new string[0])
                this.OnPropertyChanged(p);
            return true;
        }
        
        [PropertyHiddenByValue("ShowEnableDisableSettings", true, false)]
        [PropertyClassification(new string[] { "Settings", "Enabled" }, "Begin Date", 15)]
        public DateTime? BeginDate
        {
            get
            {
                return this.beginDate;
            }
            set
            {
                // Raises EndDate as well, so anything that depends on both dates is told when the
                // start moves.
                this.beginDate = value;
                this.OnPropertyChanged("BeginDate");
                this.OnPropertyChanged("EndDate");
            }
        }

        [PropertyHiddenByValue("ShowEnableDisableSettings", true, false)]
        [PropertyClassification(new string[] { "Settings", "Enabled" }, "End Date", 16)]
        public DateTime? EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
                this.OnPropertyChanged("EndDate");
            }
        }

        [PropertyClassification(new string[] { "Settings", "Rule Set" }, "Order", 0)]
        [PropertyHiddenByValue("ShowOrderSettings", true, false)]
        public int? Order
        {
            get
            {
                return this.order;
            }
            set
            {
                this.order = value;
                this.OnPropertyChanged("Order");
            }
        }

        [PropertyHiddenByValue("ShowEnableDisableSettings", true, false)]
        [PropertyClassification(10, "Enabled", new string[] { "Settings", "Enabled" })]
        public bool Enabled
        {
            get
            {
                // Reads the inverted disabled field, so an element that was never set is enabled.
                return !this.disabled;
            }
            set
            {
                this.disabled = !value;
                this.OnPropertyChanged("Enabled");
            }
        }

        public bool IsValidPerDates(DateTime dateToCheck)
        {
            // Both bounds are inclusive: a check at exactly BeginDate or EndDate passes. A missing
            // bound leaves that side open.
            if (BeginDate.HasValue && BeginDate.Value > dateToCheck) return false;
            if (EndDate.HasValue && EndDate.Value < dateToCheck) return false;
            return true;
        }

        /// <summary>
        /// Whether the element runs for the data on the key date (now when none is given): it must
        /// be enabled, valid on the date, and, when it has an enabled rule (its id plus
        /// ".enabledRule"), that rule must return true for the data.
        /// </summary>
        public bool IsEnabledAllRules(FlowStateData data, DateTime? keyDate = null)
        {
            // The cheap flag and date checks run before the storage lookup. With no keyDate the
            // current time from DateUtilities.Now is used.
            if (!Enabled || !IsValidPerDates(keyDate ?? DateUtilities.Now()))
                return false;

            string enabledRuleId = Id + ".enabledRule";
            // Without an enabled-rule element stored under this id the element counts as enabled.
            if (TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), enabledRuleId, false) == null)
                return true;
            // Null data runs the rule with no pairs. Only a boxed true enables the element; false,
            // null or any other result disables it.
            return true.Equals(RuleEngine.RunRule(enabledRuleId, data?.ToDataPairs() ?? new DataPair[0]));
        }

        /// <summary>
        /// Clears the existing steps and the cache, then reads "steps_count" and "steps_0" onward
        /// in order. These keys must match Save. The steps are not subscribed to here; ReadComplete
        /// does that after loading.
        /// </summary>
        public virtual void Read(ReadStream stream)
        {
            this.steps.Clear();
            stepDict = null;
            int stepCount = stream.GetValue<int>("steps_count");
            for (int index = 0; index < stepCount; ++index)
            {
                StepType step = stream.GetValue<StepType>(string.Format("steps_{0}", index));
                // Subclass hook that runs for each step before it joins the list.
                OnFlowStepRead(step);
                steps.Add(step);
            }
        }

        protected virtual void OnFlowStepRead(StepType step)
        {
        }

        /// <summary>
        /// Call once after Read. Each call adds one more subscription per step, and steps added
        /// through AddStep are already subscribed.
        /// </summary>
        public virtual void ReadComplete()
        {
            foreach (StepType step in steps)
            {
                step.PropertyChanged += new PropertyChangedEventHandler(this.OnFlowStepPropertyChanged);
            }
        }

        public virtual void Save(WriteStream stream)
        {
            // Writes the count first and then one entry per index in list order, which is what
            // Read expects.
            stream.Add("steps_count", steps.Count);
            for (int index = 0; index < steps.Count; ++index)
            {
                stream.Add(string.Format("steps_{0}", index), steps[index]);
            }
        }

        [SkipInComparison]
        [PropertyHidden]
        public string EditSessionId { get; set; }

        [PropertyClassification(20, "Create Service", new string[] { "Settings", "Service Settings" })]
        [BooleanPropertyHidden("CanGenerateService", false)]
        public bool GenerateService
        {
            get
            {
                // Reports false whenever CanGenerateService is false, while the stored choice is
                // kept for when it becomes true again.
                return CanGenerateService ? this.generateService : false;
            }
            set
            {
                this.generateService = value;
                OnPropertyChanged("GenerateService");
            }
        }

        [PropertyHidden]
        protected virtual bool CanGenerateService
        {
            get { return true; }
        }

        /// <summary>
        /// Starts null, so ServiceNeedsGenerating reports true until AfterServiceGeneration records
        /// a description.
        /// </summary>
        string lastGenerationHash;

        internal string GenerateAPIDescriptionHash()
        {
            // Builds plain text rather than a digest: "Service.Method", then "name|type|isList"
            // plus a newline for each input, then each outcome's exit point name followed by its
            // outputs in the same form. Example: with service APIService, method Run and one
            // non-list input Id of type T, the text is "APIService.RunId|T|False" plus a newline.
            // Reading GeneratedServiceName can store its default, and reading InputData refreshes
            // SortIndex.
            string result = GeneratedServiceName + "." + GeneratedServiceMethodName;
            if (this.InputData != null)
            {
                foreach (DataDescription input in this.InputData)
                {
                    result += input.Name + "|" + input.Type?.ToString() + "|" + input.IsList.ToString() + Environment.NewLine;
                }
            }
            if (this.OutcomeScenarios != null)
            {
                foreach (OutcomeScenarioData output in this.OutcomeScenarios)
                {
                    result += output.ExitPointName;
                    if (output.OutputData != null)
                        foreach (DataDescription outdata in output.OutputData)
                        {
                            result += outdata.Name + "|" + outdata.Type?.ToString() + "|" + outdata.IsList.ToString() + Environment.NewLine;
                        }
                }
            }
            return result;
        }

        public bool ServiceNeedsGenerating()
        {
            if (lastGenerationHash == null) return true;
            // Any change to the names, the input or output names, types or list flags, or the
            // outcomes gives different text and so asks for regeneration. Other settings such as
            // AllowREST do not.
            return !lastGenerationHash.Equals(GenerateAPIDescriptionHash());
        }

        public void AfterServiceGeneration()
        {
            lastGenerationHash = GenerateAPIDescriptionHash();
        }

        [PropertyClassification(10, "Allow REST API Calls", new string[] { "Settings", "Service Settings" })]
        public bool AllowREST
        {
            get
            {
                return this.allowREST;
            }
            set
            {
                this.allowREST = value;
                OnPropertyChanged("AllowREST");
            }
        }

        [PropertyClassification(30, "Service Name", new string[] { "Settings", "Service Settings" })]
        [PropertyHiddenByValue("GenerateService", true, false)]
        public string GeneratedServiceName
        {
            get
            {
                // Reading has a side effect: an empty name is replaced by "APIService" and stored.
                if (String.IsNullOrEmpty(this.generatedServiceName))
                    this.generatedServiceName = "APIService";
                return this.generatedServiceName;
            }
            set
            {
                this.generatedServiceName = value;
                // Invalid characters are stripped. Null or empty is stored as is and later reads
                // as the default.
                if (!String.IsNullOrEmpty(this.generatedServiceName))
                    this.generatedServiceName = StringUtils.StripInvalidCharactersFromVariableName(this.generatedServiceName);
                OnPropertyChanged("GeneratedServiceName");
            }
        }
        [PropertyClassification(40, "Main Method Name", new string[] { "Settings", "Service Settings" })]
        [PropertyHiddenByValue("GenerateService", true, false)]
        public string GeneratedServiceMethodName
        {
            get
            {
                // An empty stored name reads as DefaultServiceMethodName without storing it, so
                // changing that default changes the name returned.
                if (String.IsNullOrEmpty(this.generatedServiceMethodName))
                    return DefaultServiceMethodName;
                return this.generatedServiceMethodName;
            }
            set
            {
                if (DefaultServiceMethodName == value)
                    generatedServiceMethodName = null;
                this.generatedServiceMethodName = value;
                if (!String.IsNullOrEmpty(this.generatedServiceMethodName))
                    this.generatedServiceMethodName = StringUtils.StripInvalidCharactersFromVariableName(this.generatedServiceMethodName);
                OnPropertyChanged("GeneratedServiceMethodName");
            }
        }

        public string SourceInfo
        {
            // The element's Id is given as its validation source info.
            get => Id;
        }

        public bool IsSync(bool onlyEvaluateSteps = false)
        {
            // All returns true for an empty step list, so a flow without steps counts as
            // synchronous.
            if (onlyEvaluateSteps)
            {
                return steps.All(s => s.IsSync());
            }
            else
            {
                if (this is Flow)
                {
                    // A Flow also counts as synchronous when its behavior is an ISyncFlowBehavior,
                    // even if some steps are not.
                    return steps.All(s => s.IsSync()) || (this as Flow).GetFlowBehavior() is ISyncFlowBehavior;
                }
                else
                {
                    return steps.All(s => s.IsSync());
                }
            }
        }

        public ValidationIssue[] ValidateDates()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // A comparison with a null date is false, so no issue is raised when either date is
            // missing. Equal dates are also accepted.
            if (EndDate < BeginDate)
            {
                issues.Add(new ValidationIssue(this, "End Date should be higher than Begin Date", "", BreakLevel.Fatal, "EndDate"));
            }
            return issues.ToArray();
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            return GetValidationIssues(false);
        }

        /// <summary>
        /// Collects date issues, then each step's rule issues, then flow-level issues, in that
        /// order. A null result from a step's rules counts as none. HasBreakingIssues is set from
        /// the combined list.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues(bool initialLoad)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(ValidateDates());
            // Iterates the Steps copy, so validation rules may change the step list without
            // breaking the loop.
            foreach (StepType step in this.Steps)
            {
                ValidationIssue[] stepIssues = ValidationEngine.RunRulesOnObject(step) ?? new ValidationIssue[0];

                issues.AddRange(stepIssues);
            }
            issues.AddRange(RunFlowValidation(initialLoad) ?? new ValidationIssue[0]);

            HasBreakingIssues = issues.FirstOrDefault(i => i.IsBreakingIssue) != null;

            return issues.ToArray();
        }

        public ValidationIssue[] RunFlowValidation(bool initialLoad = false)
        {
            // The result comes only from ValidateFlow. The step notifications below do not change
            // it.
            ValidationIssue[] result = ValidateFlow();

            using (new ScopedVariableContext())
            {
                // Unless this is the initial load, each step is signalled with the name
                // "__validation" inside a ScopedVariableContext.
                if (!initialLoad)
                {
                    foreach (StepType step in steps)
                    {
                        step.OnPropertyChanged("__validation");
                    }
                }

            }
            
            return result;
        }

        public virtual void LoadComplete()
        {
            // OfType also drops null entries. AddStep already calls this per step, so a step added
            // before LoadComplete runs gets LoadComplete twice.
            foreach (var w in Steps.OfType<StepType>())
            {
                if (w.WrappedStep != null && w.WrappedStep is IFlowLoadComplete) 
                    (w.WrappedStep as IFlowLoadComplete).LoadComplete();
            }
        }

        private IgnoredValidationList EnsureIgnoredValidations()
        {
            // Recreates the list if the field is null and stores it, so later calls share the same
            // instance.
            return ignoredValidations ?? (ignoredValidations = new IgnoredValidationList());
        }

        public IgnoredValidationList GetIgnoredValidations()
        {
            return EnsureIgnoredValidations();
        }

        public void AddIgnoredIssue(ValidationIssue issue)
        {
            EnsureIgnoredValidations().AddIgnoredIssue(issue);
        }

        public void RemoveIgnoredIssue(ValidationIssue issue)
        {
            EnsureIgnoredValidations().RemoveIgnoredIssue(issue);
        }

        public ValidationIssue[] ProcessValidationIssues(IEnumerable<ValidationIssue> issues)
        {
            var ignoredValidationList = EnsureIgnoredValidations();
            
            // Enumerates the input only once, reusing it when it is already an array.
            var enumeratedIssues = issues as ValidationIssue[] ?? issues.ToArray();
            // Issues are grouped by their sourceId, and each group is handed to the ignored list
            // with its key.
            foreach (var group in enumeratedIssues.GroupBy(issue => issue.sourceId))
                ignoredValidationList.ProcessValidationIssues(group.Key, group);

            // Returns a new array of all the given issues in their given order; nothing is
            // filtered out here.
            var result = enumeratedIssues.ToArray();
            return result;
        }
    }
}
