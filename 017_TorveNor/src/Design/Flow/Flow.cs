namespace TorveNor.Design.Flow
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Reflection;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.InputImpl;
    using TorveNor.Design.Flow.Mapping.OutputImpl;
    using TorveNor.Design.Flow.CoreSteps;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Flow.StepImplementations;
    using TorveNor.Design.Flow.Annotations;
    using NorbeTix.UI.Utilities;
    using TorveNor.Design.Flow.Service.StepFactories;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Services.Statistics;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.Utilities.Profiler;
    using TorveNor.Utilities.validation;
    using TorveNor.Utilities.validation.Rules;
    using TorveNor.Design.Flow.CoreSteps.StandardSteps;
    using TorveNor.Design.Flow.Interface;
    using TorveNor.ServiceLayer.Services.ClientEvents;
    using TorveNor.Design.Flow.Service;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow.Service.Edit.InputData;
    using TorveNor.Design.DataStructure;
    using TorveNor.Design.Flow.Service.Contexts;
    using TorveNor.Design.ToolboxFilter;
    using TorveNor.Design.Flow.SystemConstants;
    using TorveNor.Design.Flow.QuickAdd;
    using TorveNor.ServiceLayer.Services.PeerCache;
    using TorveNor.Design.DesignPattern;

    /// <summary>
    /// Represents a <see cref="Flow"/>, which is a component that has steps representing
    /// modular actions that can be "flowed" together.
    /// </summary>
    [CategoryClassification(-100, new string[] { "Default" })]
    [CategoryInDialog(new string[] { "Settings", "Flow Execution Messages" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Settings", "Invalid Tracking Behavior" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Settings", "Triggers" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Advanced" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Advanced", "Shape Defaults" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Advanced", "Swimlanes" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Advanced", "Statistics" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Advanced", "Colors" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Settings" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Settings", "Enabled" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new string[] { "Settings", "Service Settings" }, Collapsed = true, InDialog = false)]
    [TorveNor.Utilities.DoNotRegisterNativeType]
    public sealed partial class Flow : AbstractFlow<FlowStep>, IExportAssembly, IElementLinkProvider, 
            ISerializationFaultPolicyBehavior, IBeforeWrite, IDataDefinitionsEditMappingsProvider, 
            IInputMappingsProvider, IInputDataProvider, IDataDescriptionsProvider, IDesignPatternEntity, IIgnorableValidationSource
    {
        #region Properties fields

        // Only read through HasDesiredSize and the DesiredWidth and DesiredHeight getters, which
        // report false or 0 unless the behavior allows a desired size and this flag is set.
        [WritableValue]
        private bool hasDesiredSize = false;

        [WritableValue]
        private int desiredWidth = 0;

        [WritableValue]
        private int desiredHeight = 0;

        // Holds at most 50 entries; AddRecycleItem drops the oldest ones first once the count goes
        // past that.
        [WritableValue]
        private RecycleBinData[] recycledItems;

        #region Flow Settings

        #region Invalid Behavior Bin
        [WritableValue]
        private AbandonedStoragePolicy abandonedStoragePolicy;

        [WritableValue]
        private StoreFlowStats stepStoragePolicy;

        // Kept at least one minute; the AbandonedStoreTime getter puts this back to one day
        // whenever it reads below 60 seconds.
        [WritableValue]
        private TimeSpan abandonedStoreTime = TimeSpan.FromDays(1);

        // Kept at least one minute; the KeepActiveTimeSpan getter puts this back to 30 minutes
        // whenever it reads below 60 seconds.
        [WritableValue]
        private TimeSpan keepActiveTimeSpan = TimeSpan.FromMinutes(30);
        #endregion

        #region Flow Link Visuals

        [WritableValue]
        private FlowLinkLineType flowLinkLineType;

        [WritableValue]
        private FlowBooleanSetting flowLinkJumpLines;

        [WritableValue]
        private FlowBooleanSetting flowLinkAvoidNodes;

        [WritableValue]
        private DesignerColor flowLinkColor;

        [WritableValue]
        private DesignerColor flowDesignerBackground;

        [WritableValue]
        private FlowLabelAttributes flowDesignerNodeLabels;

        [WritableValue]
        private FlowLabelAttributes flowDesignerLinkLabels;
        #endregion

        #region Flow Triggers
        
        [WritableValue]
        private FlowStepTriggerBehavior beforeTriggerType;

        [WritableValue]
        private string beforeStepTrigger;

        [WritableValue]
        private FlowStepTriggerBehavior afterTriggerType;

        [WritableValue]
        private string afterStepTrigger;

        [WritableValue]
        private FlowStepTriggerBehavior errorTriggerType;

        [WritableValue]
        private string errorStepTrigger;

        // Lazily computed cache of whether any step is an IVolunteerToRunStep; AddStep resets it
        // to null so the next read recomputes it.
        private bool? hasVolunteerSteps = null;
        #endregion
        #endregion

        #region Swimlanes
        [WritableValue]
        private FlowSwimlaneInfo[] swimlanes;

        [WritableValue]
        private FlowSwimlanesType swimlanesType;
        #endregion

        #region Advanced

        [WritableValue]
        private bool allowFlowRecursion = false;

        // Lazily computed result of CanClearIfSubFlow. Nothing shown resets it, so after the first
        // call later step changes do not alter the answer.
        private bool? canClear = null;
        #endregion
        #endregion

        #region Private information fields

        private IFlowBehavior behavior = null;

        [WritableValue]
        private FlowStorageType storagePolicy;

        [WritableValue]
        private StartFlowOption startNewFlow;

        [WritableValue]
        private bool showOpenPortalButton = false;

        [WritableValue]
        private FlowRunUIBehavior flowRunUIBehavior;

        [WritableValue]
        private FlowEndedUIBehavior flowEndedUIBehavior;

        [WritableValue]
        private string flowStartedUIMessage = "Flow Started";

        [WritableValue]
        private TimeSpan flowStartedUIBehaviorDelay = TimeSpan.FromSeconds(3);

        [WritableValue]
        private string flowCompletedMessage = "Flow Ended";

        QuickAddTree quickAddTree;
        #endregion

        #region Serialization

        [WritableValue]
        private FlowAnnotation[] annotations;

        [WritableValue]
        private string flowBehaviorType;
        [WritableValue]
        private ClearDataOnException clearPolicy;
        [WritableValue]
        private ClearDataOnException rollbackEnabled;
        #endregion

        #region Meta Information 

        // Prefix last stored for this flow in the prefix table. UpdateFlowPrefixData compares
        // against it, so the table is only rewritten when the prefix step's value actually
        // changes.
        string currentFlowPrefix = null;
        
        List<StepConnection> connections = new List<StepConnection>();

        // Values below 1 are put back to 20000 by the StopRecursionAt getter.
        [WritableValue]
        private int stopRecursionAt = 20000;

        [WritableValue]
        private RecursionCheckType recursionPolicy;

        // Makes the one-time move from Journal to Automatic storage in ReadComplete happen once
        // only. BeforeWrite sets it, so flows saved after that point keep Journal if a user picks
        // it again.
        [WritableValue]
        private bool storageResetDone = false;

        [WritableValue]
        private bool showStartupScreen = true;

        [WritableValue]
        private bool showInputsPrompt = true;

        private ORM<FlowPrefixData> prefixOrm = new ORM<FlowPrefixData>();

        // Null means the cache has not been built. GetNextSteps builds it lazily from the
        // connection list, and ClearCache sets it back to null after every link change.
        private SyncDictionary<FlowStep, Dictionary<string, List<FlowStep>>> cacheOfStepsFollowing;

        // Holds inbound connections per step. ClearCache replaces it with a new dictionary rather
        // than clearing it in place.
        private SyncDictionary<FlowStep, StepConnection[]> cacheOfLinks = new SyncDictionary<FlowStep, StepConnection[]>();

        private SyncDictionary<FlowStep, FlowStep.FlowStepPathData[]> cacheOfSteps = new SyncDictionary<FlowStep, FlowStep.FlowStepPathData[]>();

        // Process-wide list shared by every Flow, set through SetConstantRoots and read by
        // IsConstantName.
        private static string[] constantRoots;

        #endregion // Meta Information

        #region Prompt

        [WritableValue]
        private string promptMessage = "Form Session Not Found, Do You Want To Start A New One";

        [WritableValue]
        private string promptButtonName = "Restart";
        #endregion

        #region Constructors
        static Flow()
        {
            // Maps the old behavior type name onto the current one so that stored flows naming the
            // old type still resolve when the behavior is looked up.
            TypeUtilities.RenameType("TorveNor.Design.Flow.FolderAwareFormBehavior", "TorveNor.Design.Flow.FolderAwareFlowBehavior");
        }
        internal RecycleBinData[] GetRecycleData()
        {
            // Never returns null, so callers can enumerate the result without a check.
            return recycledItems ?? new RecycleBinData[] { };
        }
        internal void AddRecycleItem(RecycleBinData data)
        {
            if (data == null) { return; }
            // Builds a new array instead of changing the stored one, so arrays already handed out
            // by GetRecycleData keep their old contents.
            List<RecycleBinData> items = new List<RecycleBinData>();
            items.AddRange(recycledItems ?? new RecycleBinData[] { });
            items.Add(data);
            // Trims from the front, so the newest 50 items survive. For example, 50 existing items
            // plus one new item leaves items 2 to 51.
            while (items.Count > 50)
            {
                items.RemoveAt(0);
            }
            recycledItems = items.ToArray();
        }

        /// <summary>
        /// Returns the storage-relevant information for the component.
        /// </summary>
        [PropertyHidden]
        public override ElementRegistration Source
        {
            get => base.Source;
            set
            {
                base.Source = value;

                // A registration with no CreatedInVersion is treated as predating link line types
                // and forced to Direct lines. This runs after base.Source has been assigned.
                if (value != null
                    && string.IsNullOrEmpty(value.CreatedInVersion))
                {
                    this.flowLinkLineType = FlowLinkLineType.Direct;
                }
            }
        }

        /// <summary>
        /// The registration the flow was loaded from; fetched by the flow's id when it is not set.
        /// </summary>
        public ElementRegistration GetElementRegistration()
        {
            if (Source == null && !string.IsNullOrEmpty(Id))
            {
                Source = ConfigurationStorageService.GetInternal(new SystemUserContext(), Id, false);
            }
            return Source;
        }

        /// <summary>
        /// Clears the result caches of the flow steps.
        /// </summary>
        public void ClearStepCache()
        {
            if (this.Steps == null)
            {
                return;
            }

            foreach (FlowStep step in this.Steps)
            {
                if (step.FlowResultCache != null)
                {
                    string cacheName = step.FlowResultCache.CacheName;
                    // Queues the clear for other cluster nodes before clearing the local cache, so
                    // peers drop their copies of the same named cache as well.
                    NotifyClusterHelper.AddClearingToList(new ClearPeerCacheData() { CacheName = cacheName }, false);
                    step.FlowResultCache.RemoveAll();
                }
            }
        }

        /// <summary>
        /// Adds a start step to the flow if it does not have one.
        /// </summary>
        public void EnsureStartStep()
        {
            if (!this.HasStepsOfType(typeof(StartStep)))
            {
                // The start step is placed at a fixed spot, (100, 100), in designer coordinates.
                this.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
            }
        }

        /// <summary>
        /// Constructs a new flow component.
        /// </summary>
        public Flow()
            : base()
        {
        }

        /// <summary>
        /// Constructs a new flow component with the given name.
        /// </summary>
        /// <param name="name">
        /// The name of the flow
        /// </param>
        public Flow(string name)
            : base()
        {
            this.Name = name;
        }
        #endregion
        #region Triggers
        /// <summary>
        /// Determines the before-step trigger to run during flow execution.
        /// </summary>
        [PropertyClassification(0, "Before Trigger Type", "Settings", "Triggers")]
        public FlowStepTriggerBehavior BeforeTriggerType
        {
            get => this.beforeTriggerType;
            set
            {
                this.beforeTriggerType = value;
                this.OnPropertyChanged("BeforeTriggerType");
            }
        }

        /// <summary>
        /// Determines the after-step trigger to run during flow execution.
        /// </summary>
        [PropertyClassification(2, "After Trigger Type", "Settings", "Triggers")]
        public FlowStepTriggerBehavior AfterTriggerType
        {
            get => this.afterTriggerType;
            set
            {
                this.afterTriggerType = value;
                this.OnPropertyChanged("AfterTriggerType");
            }
        }

        /// <summary>
        /// Determines the error trigger to run during flow execution.
        /// </summary>
        [PropertyClassification(4, "Error Trigger Type", "Settings", "Triggers")]
        public FlowStepTriggerBehavior ErrorTriggerType
        {
            get => this.errorTriggerType;
            set
            {
                this.errorTriggerType = value;
                this.OnPropertyChanged("ErrorTriggerType");
            }
        }

        /// <summary>
        /// The flow registration ID of the flow to use as the before-step trigger, when the
        /// BeforeTriggerType is set to RunFlow.  The flow is run before each step.
        /// </summary>
        [PropertyHiddenByValue("BeforeTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
        [PropertyClassification(1, "Before Trigger Flow", "Settings", "Triggers")]
		[ElementRegistrationPickerEditor(ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.BeforeStepTriggerBehavior")]
		public string BeforeStepTrigger
        {
            get => this.beforeStepTrigger;
            set
            {
                this.beforeStepTrigger = value;
                this.OnPropertyChanged("BeforeStepTrigger");
            }
        }

        /// <summary>
        /// The flow registration ID of the flow to use as the after-step trigger, when the
        /// AfterTriggerType is set to RunFlow.  The flow is run after each step.
        /// </summary>
        [PropertyHiddenByValue("AfterTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
        [PropertyClassification(3, "After Trigger Flow", "Settings", "Triggers")]
		[ElementRegistrationPickerEditor(ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.AfterStepTriggerBehavior")]
		public string AfterStepTrigger
        {
            get => this.afterStepTrigger;
            set
            {
                this.afterStepTrigger = value;
                this.OnPropertyChanged("AfterStepTrigger");
            }
        }

        /// <summary>
        /// The flow registration ID of the flow to use as the error-step trigger, when the
        /// ErrorTriggerType is set to RunFlow.  The flow is run everytime an exception is
        /// raised in the current flow.  Because the thread is aborted at the time the exception 
        /// is raised, changes to any flow variables in memory will NOT be reflected.
        /// </summary>
        [PropertyHiddenByValue("ErrorTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
        [PropertyClassification(5, "Error Trigger Flow", "Settings", "Triggers")]
		[ElementRegistrationPickerEditor(ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.ErrorTriggerBehavior")]
		public string ErrorStepTrigger
        {
            get => this.errorStepTrigger;
            set
            {
                this.errorStepTrigger = value;
                this.OnPropertyChanged("ErrorStepTrigger");
            }
        }
        #endregion
        public bool HasVolunteerSteps
        {
            get
            {
                // Computed on the first read only. AddStep clears the cached value, but RemoveStep
                // does not.
                if (!this.hasVolunteerSteps.HasValue)
                {
                    this.hasVolunteerSteps = ArrayUtilities.IsNotEmpty(this.GetStepsOfType(typeof(IVolunteerToRunStep)));
                }

                return this.hasVolunteerSteps.Value;
            }
        }

        /// <summary>
        /// Whether or not the run screen should be shown when the flow is run in the web.
        /// </summary>
        [PropertyHidden]
        [TorveNor.Utilities.Data.ObjectComparison.SkipInComparison]
        public bool ShowStartupScreen
        {
            get => this.showStartupScreen;
            set => this.ChangeProperty(ref this.showStartupScreen, value, "ShowStartupScreen");
        }

        /// <summary>
        /// The setting to determine how flows that start other flows are handled
		/// regarding recursion detection.
        /// </summary>
        [PropertyClassification(10, "Recursion Policy", "Settings")]
        public RecursionCheckType RecursionPolicy
        {
            get => this.recursionPolicy;
            set
            {
		        // ChangeProperty is also passed "DoRecursionCheck" because that property is
		        // derived from this one. The main annotation is rebuilt only when the value really
		        // changed.
		        if (this.ChangeProperty(ref this.recursionPolicy, value, 
                        "RecursionPolicy", "DoRecursionCheck"))
                {
                    this.UpdateMainAnnotation();
                }
            }
        }

        /// <summary>
        /// By default all calling flows will be preventing this flow from being
		///  run, checked up the call stack.  However, if this property is set, 
        /// then the very first flow/block/service will be allowed to run.  Since
        /// - when this property is checked - other flows only trigger events,
		/// this will, effectively, always let the first flow runs, but always
		/// prevent sub-flows from running.
        /// </summary>
        [PropertyClassification(16, "Allow Flow Start Recursion", "Settings")]
        public bool AllowFlowRecursion
        {
            get => this.allowFlowRecursion;
            set => this.allowFlowRecursion = value;
        }

        /// <summary>
        /// Returns true if RecursionPolicy is equal to ThisFlow or TopFlow.
        /// </summary>
        [PropertyHidden]
        public bool DoRecursionCheck { get => this.recursionPolicy is RecursionCheckType.ThisFlow or RecursionCheckType.TopFlow; }

        /// <summary>
        /// The number of times that this flow can recurse before an exception is thrown.  By
        /// default this is set to 20000
        /// </summary>
        [PropertyHiddenByValue("DoRecursionCheck", false, true)]
        [BooleanPropertyHidden(nameof(ShowStopRecursionAt), false)]
        [PropertyClassification(15, "Stop Recursion At", "Settings")]
        public int StopRecursionAt
        {
            get
            {
                // Zero or negative values, such as those read from older stored data, fall back to
                // the default of 20000, and the field itself is rewritten.
                if (this.stopRecursionAt < 1)
                    this.stopRecursionAt = 20000;
                return this.stopRecursionAt;
            }
            set
            {
                if (this.ChangeProperty(ref this.stopRecursionAt, value, "StopRecursionAt"))
                {
                    this.UpdateMainAnnotation();
                }
            }
        }

        /// <summary>
        /// Determines whether the the StopRecursionAt property should be used
        /// instead of the engine default stack depth.
        /// </summary>
        [PropertyHidden]
        public bool ShowStopRecursionAt
        {
            get
            {
                // Without a behavior the setting stays visible. It is hidden only when the
                // behavior supplies every runtime parameter.
                IFlowBehavior behavior = this.GetFlowBehavior();
                if (behavior == null)
                    return true;
                return !behavior.AllRuntimeParametersComeFromFlowBehavior;
            }
        }

        /// <summary>
        /// Return true if the execution data for this flow can be cleared even if called
        /// as a sub flow.
        /// CanClear = !(the flow has a non-linked flow step
        ///     AND that is keeping start data
        ///     AND the linked flow canClear is false)
        ///  
        /// </summary>
        /// <returns>Returns true if the execution data for this flow can be cleared.
        /// </returns>
        public bool CanClearIfSubFlow()
        {
            if (!this.canClear.HasValue)
            {
                // Starts out true only when no step other than a linked-flow step keeps start
                // data. Linked-flow steps are then checked by recursing into the flows they load.
                this.canClear = (!this.Steps.Where(s => !(s.WrappedStep is LinkedFlowStep)).Any(s => s.WrappedStep is IKeepStartData));

                //If we are still true, check sub flows.
                if (this.canClear.Value &&  this.Steps.Any(s => s.WrappedStep is LinkedFlowStep))
                {
                    foreach (FlowStep sf in this.Steps.Where(s => s.WrappedStep is LinkedFlowStep))
                    {
                        LinkedFlowStep lfs = (LinkedFlowStep)sf.WrappedStep;
                        if (!String.IsNullOrEmpty(lfs.RegistrationId))
                        {
                            // Loads each linked flow and asks it the same question. A flow that
                            // links back to itself, directly or through others, would recurse here
                            // with no guard, because canClear is only stored after the whole
                            // evaluation finishes.
                            Flow loadedFlow = FlowEngine.GetFlow(lfs.RegistrationId);
                            // A linked flow that cannot be loaded, or that has no registration id,
                            // does not stop this flow from being cleared.
                            if (loadedFlow != null && !loadedFlow.CanClearIfSubFlow())
                            {
                                this.canClear = false;
                                break;
                            }
                        }
                        
                    }
                }
            }
            
            return this.canClear.Value;
        }

        /// <summary>
        /// Whether this is a flow is Agent.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public bool IsAgentFlow { get; set; }

        /// <summary>
        /// The storage policy to use for this flow
        /// </summary>
        [PropertyClassification(20, "Storage Policy", "Settings")]
        [BooleanPropertyHidden(nameof(ShowStoragePolicy), false)]
        public FlowStorageType StoragePolicy
        {
            get => this.storagePolicy;
            set
            {
                this.ChangeProperty(ref this.storagePolicy, value, "StoragePolicy");
            }
        }

        /// <summary>
        /// Determines whether the StoragePolicy should be enabled for the user.
        /// </summary>
        [PropertyHidden]
        public bool ShowStoragePolicy
        {
            get
            {
                IFlowBehavior behavior = this.GetFlowBehavior();
                if (behavior == null)
                    return true;
                return !behavior.AllRuntimeParametersComeFromFlowBehavior && behavior.AllowFlowStorage;
            }
        }

        /// <summary>
        /// Clear Policy determines if a flow should upon an unhandled exception, discard
        /// the data from the flow execution.
        /// </summary>
        [PropertyClassification(30, "Clear Policy On Exception", "Settings")]
        [BooleanPropertyHidden(nameof(ShowClearPolicy), false)]
        public ClearDataOnException ClearPolicy
        {
            get => this.clearPolicy;
            set
            {
                this.ChangeProperty(ref this.clearPolicy, value, "ClearPolicy");
            }
        }

        [PropertyClassification(31, "Rollback Enabled", "Settings")]
        [BooleanPropertyHidden(nameof(ShowClearPolicy), false)]
        public ClearDataOnException RollbackEnabled
        {
            get => this.rollbackEnabled;
            set
            {
                this.ChangeProperty(ref this.rollbackEnabled, value, "RollbackEnabled");
            }
        }

        // Works out the effective rollback setting. Inherited counts as enabled when there is no
        // behavior; otherwise Inherited, or a behavior that owns all runtime parameters, defers to
        // behavior.RollbackEnabled.
        public bool IsRollbackEnabled()
        {
            IFlowBehavior behavior = this.GetFlowBehavior();

            if (behavior == null)
                return this.rollbackEnabled == ClearDataOnException.UseDefault || this.rollbackEnabled == ClearDataOnException.Yes;

            // When the behavior owns all runtime parameters, its value wins even if this flow's
            // own setting is an explicit Yes or No.
            if (behavior.AllRuntimeParametersComeFromFlowBehavior || this.rollbackEnabled == ClearDataOnException.UseDefault)
            {
                return behavior.RollbackEnabled;
            }

            return this.rollbackEnabled == ClearDataOnException.UseDefault || this.rollbackEnabled == ClearDataOnException.Yes;
        }

        /// <summary>
        /// Determines whether the ClearPolicy should be enabled for the user.
        /// </summary>
        [PropertyHidden]
        public bool ShowClearPolicy
        {
            get
            {
                IFlowBehavior behavior = this.GetFlowBehavior();
                if (behavior == null)
                    return true;
                return !behavior.AllRuntimeParametersComeFromFlowBehavior;
            }
        }

        /// <summary>
        /// Determines if a new flow should be started if the tracked flow
        /// cannot be reacquired because it has timed out.
        /// </summary>
        [PropertyClassification(0, "Start New Flow", "Settings", "Invalid Tracking Behavior")]
        public StartFlowOption StartNewFlow
        {
            get => this.startNewFlow;
            set
            {
                this.ChangeProperty(ref this.startNewFlow, value, "StartNewFlow");
            }
        }

        /// <summary>
        /// The message to display when prompting the user to start a
        /// new flow.
        /// </summary>
        [PropertyClassification(1, "Prompt Message", "Settings", "Invalid Tracking Behavior")]
        [BooleanPropertyHidden(nameof(ShowStartFlowOption), false)]
        public string PromptMessage
        {
            get => this.promptMessage;
            set
            {
                this.ChangeProperty(ref this.promptMessage, value, "PromptMessage");
            }
        }

        /// <summary>
        /// The name to display on the prompt button. Only used if the 
        /// StartNewFlow property is set to prompt.
        /// </summary>
        [PropertyClassification(2, "Prompt Button Name", "Settings", "Invalid Tracking Behavior")]
        [BooleanPropertyHidden(nameof(ShowStartFlowOption), false)]
        public string PromptButtonName
        {
            get => this.promptButtonName;
            set
            {
                this.ChangeProperty(ref this.promptButtonName, value, "PromptButtonName");
            }
        }

        /// <summary>
        /// Indicates if the button resulting from the StartTrackedFlow action should 
        /// show the start page or go directly to the portal page.
        /// </summary>
        [PropertyClassification(3, "Show Open Portal Button", "Settings", "Invalid Tracking Behavior")]
        [BooleanPropertyHidden(nameof(ShowStartFlowOption), false)]
        public bool ShowOpenPortalButton
        {
            get => this.showOpenPortalButton;
            set
            {
                this.ChangeProperty(ref this.showOpenPortalButton, value, "ShowOpenPortalButton");
            }
        }

        /// <summary>
        /// Used to determine if the StartNewFlow property should be displayed.
        /// This is not a true property and is only used to determine if the properties
        /// of PromptMessage and PromptButtonName should be enabled.
        /// </summary>
        [PropertyHidden]
        public bool ShowStartFlowOption => this.StartNewFlow == StartFlowOption.Prompt;

        /// <summary>
        /// Determines when the browser will switch to the portal page for a specific
        /// flow.
        /// </summary>
        [PropertyClassification(0, "Flow Started UI Behavior", "Settings", "Flow Execution Messages")]
        public FlowRunUIBehavior FlowRunUIBehavior
        {
            get => this.flowRunUIBehavior;
            set
            {
                this.flowRunUIBehavior = value;
            }
        }

        /// <summary>
        /// The amount of delay between when the flow begins to run and when the "Flow
        /// Started" UI shows.
        /// </summary>
        [PropertyClassification(1, "Flow Started UI Delay", "Settings", "Flow Execution Messages")]
        public TimeSpan FlowStartedUIBehaviorDelay
        {
            get => this.flowStartedUIBehaviorDelay;
            set
            {
                this.flowStartedUIBehaviorDelay = value;
            }
        }

        /// <summary>
        /// The Flow Started UI message that shows up in bold in the center of
        /// the Android/iOS device screen when Flow is started.
        /// </summary>
        [PropertyClassification(2, "Flow Started UI Message", "Settings", "Flow Execution Messages")]
        public string FlowStartedUIMessage
        {
            get => this.flowStartedUIMessage;
            set
            {
                this.flowStartedUIMessage = value;
            }
        }

        /// <summary>
        /// Determines UI behavior to be used once the flow has finished running,
        /// if it is being used in Android/iOS runtime.
        /// </summary>
        [PropertyClassification(3, "Flow Ended UI Behavior", "Settings", "Flow Execution Messages")]
        public FlowEndedUIBehavior FlowEndedUIBehavior
        {
            get => this.flowEndedUIBehavior;
            set
            {
                this.flowEndedUIBehavior = value;
            }
        }

        /// <summary>
        /// The Flow completion process message that shows up in bold in the center of
        /// the Android/iOS device screen when Flow is ended.
        /// </summary>
        [PropertyClassification(4, "Flow Ended UI Message", "Settings", "Flow Execution Messages")]
        public string FlowCompletedMessage
        {
            get => this.flowCompletedMessage;
            set
            {
                this.flowCompletedMessage = value;
            }
        }

        /// <summary>
        /// Gets the input parameters that were defined explicitly by the user and
        /// then modifies them by the behavior.
        /// </summary>
        /// <returns>
        /// The array of DataDescription items that represent the inputs for this flow.
        /// </returns>
        public override DataDescription[] GetFlowInputs()
        {
            List<DataDescription> descriptions = new List<DataDescription>();

            // The behavior first transforms the user-declared inputs; it may return null, which
            // gives an empty list.
            DataDescription[] definedInputs = this.GetFlowBehavior().ProcessInputDeclaration(this, base.GetFlowInputs());
            if (definedInputs != null)
            {
                descriptions.AddRange(definedInputs);
            }

            // Adds the flow constants input only when the behavior did not already include one
            // under that name, so the name never appears twice.
            if (descriptions.FirstOrDefault((o) => o.Name == AbstractFlow<FlowStep>.INPUT_FLOW_CONSTANTS_NAME) == null)
            {
                descriptions.Add(new DataDescription(this.FlowConstantDataType, AbstractFlow<FlowStep>.INPUT_FLOW_CONSTANTS_NAME, false, false, true));
            }

            // GetAdditionalDataDescriptions builds a new array on each call. This method calls it
            // twice, and it never returns null.
            if (this.GetAdditionalDataDescriptions() != null)
            {
                descriptions.AddRange(this.GetAdditionalDataDescriptions());
            }

            return descriptions.ToArray();
        }

        /// <summary>
        /// Adds a step to the end of the flow step list.  This method should be utilized
        /// instead of the Steps property or the FlowStep list.
        /// </summary>
        /// <param name="step">
        /// The step to be added to the Flow
        /// </param>
        /// <returns>
        /// The same step passed as a parameter, but now associated with this flow.
        /// </returns>
        public override FlowStep AddStep(FlowStep step)
        {
            if (step == null)
            {
                throw new ArgumentNullException(nameof(step));
            }

            // Clears the volunteer-step cache so that an added IVolunteerToRunStep is picked up on
            // the next read.
            this.hasVolunteerSteps = null;
            // The Flow back-reference is set before the base add runs, so base logic and the
            // behavior's AfterStepAdded already see the step as belonging to this flow.
            step.Flow = this;
            step = base.AddStep(step);
            this.GetFlowBehavior()?.AfterStepAdded(this, step);
            return step;
        }

        /// <summary>
        /// Removes the given step from the flow and notifies the wrapped step
        /// when it needs to know that it was removed.
        /// </summary>
        /// <param name="step">
        /// The step to remove from this flow.
        /// </param>
        public override void RemoveStep(FlowStep step)
        {
            if (step == null)
            {
                throw new ArgumentNullException(nameof(step));
            }

            // The base removal goes first; OnRemovingStep re-links connections around the step
            // while it is still attached. The step is detached and the caches are reset only
            // afterwards.
            base.RemoveStep(step);

			//the flowstep might be wrapping a IAddedToFlow step so lets send this event
    		if(step.WrappedStep is IAddedToFlow)
    		{
    			((IAddedToFlow)step.WrappedStep).RemovedFromFlow();
    		}

    		step.Flow = null;
            this.ClearCache();
        }

        /// <summary>
        /// This method is invoked within the Flow, whenever a future instance
        /// will be read into the Flow step collection.
        /// </summary>
        /// <param name="step">
        /// The step that was read
        /// </param>
        protected override void OnFlowStepRead(FlowStep step)
        {
            // Only fills in a missing owner, so a step that already points at a flow keeps that
            // reference.
            if (step != null && step.Flow == null)
            {
                step.Flow = this;
            }
        }

        /// <summary>
        /// This method removes the connections of the given step when it is being
        /// removed, and reconnects the inbound connections to the single outbound target.
        /// </summary>
        /// <param name="step">
        /// The flow step that is being removed
        /// </param>
        protected override void OnRemovingStep(FlowStep step)
        {
            if (step == null)
                throw new ArgumentNullException(nameof(step));

            // Both lists are captured before any connection is removed, because
            // RemoveStepConnection changes the connection list they are taken from.
            StepConnection[] inboundConnections = this.GetInboundConnectionsFromStep(step) ?? new StepConnection[0];
            StepConnection[] outboundConnections = this.GetOutboundConnectionsFromStep(step) ?? new StepConnection[0];

            IEnumerable<StepConnection> allConnections = inboundConnections.Concat(outboundConnections);
            foreach (StepConnection connection in allConnections)
            {
                this.RemoveStepConnection(connection);
            }

            // Bridges around the removed step only when it had exactly one way out. For example,
            // with A→X and B→X and a single X→C, removing X gives A→C and B→C, each keeping its
            // own outcome name and port.
            if (inboundConnections.Length > 0 && outboundConnections.Length == 1)
            {
                // here we can reconnect the parts where they were disconnected in
                // precedence to the outbound connection.
                FlowStep connectToStep = outboundConnections.FirstOrDefault()?.ToStep;
                if (connectToStep != null)
                {
                    int portTo = outboundConnections.FirstOrDefault().ToPortNumber;
                    foreach (StepConnection inbound in inboundConnections)
                    {
                        // Skips an inbound link that comes from the target step itself, so that
                        // bridging does not create a self-loop on that step.
                        if (!object.Equals(inbound.FromStep, connectToStep))
                        {
                            this.AddStepConnection(inbound.FromStep, inbound.FromOutcomeName,
                                inbound.FromPortNumber,
                                connectToStep, portTo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method allows the main annotation to reset when the settings change.
        /// </summary>
        public void UpdateMainAnnotation()
        {
            // Looks up the annotation by the fixed id "MainAnnotation". If none is found, a new
            // one is built, but it is never added to the annotations array, so the text set here
            // is then thrown away.
            RichTextAnnotation mainAnnotation = 
                    (this.annotations == null ? null : this.annotations.FirstOrDefault((a) => a.Id == "MainAnnotation")) as RichTextAnnotation;

            if (mainAnnotation == null)
                mainAnnotation = new RichTextAnnotation();

            // Sets a fixed position and size on every call, which overwrites any layout the user
            // gave the annotation.
            mainAnnotation.DisplayX = 50;
            mainAnnotation.DisplayY = 550;
            mainAnnotation.DisplayHeight = 150;
            mainAnnotation.DisplayWidth = 300;

            mainAnnotation.Id = "MainAnnotation";
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<html>");
            builder.AppendLine("<p>");
            // The flow name goes into the HTML as it stands, with no escaping.
            builder.AppendLine("<b><u>Flow Name: " + this.Name + "<u></b><br></br>");
            builder.AppendLine("<b>Recursion Policy:</b> " + this.RecursionPolicy.ToString() + "<br></br>");
            // The maximum recursion count is only listed when recursion checking is on.
            if (this.RecursionPolicy != RecursionCheckType.Off)
            {
                builder.AppendLine("<b>Max Recursions:</b> " + this.StopRecursionAt.ToString());
            }
            builder.AppendLine("</p>");
            builder.AppendLine("</html>");
            mainAnnotation.RichText = builder.ToString();
        }

        /// <summary>
        /// Sets the type to use for determining the run-time behavior of flow.
        /// </summary>
        /// <param name="behaviorType">
        /// The type of IFlowBehavior.
        /// </param>
        public void SetFlowBehaviorType(Type behaviorType)
        {
            if (behaviorType == null)
            {
                throw new ArgumentNullException(nameof(behaviorType));
            }

            this.flowBehaviorType = behaviorType.FullName;
            // Keeps the cached behavior instance only when it is already of the new type.
            // Otherwise the next GetFlowBehavior call creates a fresh instance of that type.
            if (this.behavior != null && this.behavior.GetType().FullName != this.flowBehaviorType)
            {
                this.behavior = null;
            }

            this.GetFlowBehavior()?.OnBehaviorAssigned(this);

            // Runs after OnBehaviorAssigned, so the engine refreshes its copy of the flow with the
            // behavior already set up.
            FlowEngine.RefreshFlow(this);
            this.OnPropertyChanged("ShowFlowInputs");
        }

        /// <summary>
        /// Returns an instance of the flow behavior associated with this flow component.
        /// </summary>
        /// <returns>
        /// An IFlowBehavior.
        /// </returns>
        public IFlowBehavior GetFlowBehavior()
        {
            if (this.behavior != null)
            {
                return this.behavior;
            }

            // A flow with no stored behavior type gets the default behavior, so this method does
            // not return null on that path.
            if (string.IsNullOrEmpty(this.flowBehaviorType))
            {
                this.behavior = new DefaultFlowBehavior();
            }
            else
            {
                Type behaviorType = TypeUtilities.FindTypeByFullName(this.flowBehaviorType);
                if (behaviorType == null)
                {
                    // If the stored type name cannot be resolved, this throws instead of falling
                    // back to the default behavior. Every property that reads the behavior will
                    // then throw as well.
                    throw new LoggedException($"Cannot find flow behavior type '{this.flowBehaviorType}'.");
                }

                this.behavior = (IFlowBehavior)Activator.CreateInstance(behaviorType);
            }
            return this.behavior;
        }

        /// <summary>
        /// Whether the given flow component allows the user to interact with the input
        /// parameters that are associated with it.
        /// </summary>
        [PropertyHidden]
        public override bool ShowFlowInputs
        {
            get
            {
                var behavior = this.GetFlowBehavior();

                return behavior.ShowFlowInputData(this);
            }
        }

        /// <summary>
        /// The input parameters of the flow that will be presented at run-time if
        /// a request to run the flow gets made.
        /// </summary>
        [PropertyHidden]
        public override DataDescription[] InputData
        {
            get
            {
                return GetFlowBehavior().GetDeclaredFlowInputs(this, base.InputData);
            }
            set
            {
                base.InputData = value;
                this.FlowSettingsChanged(false);
            }
        }

        /// <summary>
        /// Whether or not the service settings for the flow are hidden.
        /// </summary>
        [PropertyHidden]
        public override bool HideServiceSettings
        {
            get
            {
                return this.GetFlowBehavior().HideServiceSettings;
            }
            set
            {
                base.HideServiceSettings = value;
                this.FlowSettingsChanged(false);
            }
        }

        /// <summary>
        /// Gets the type of swimlanes for this flow.
        /// </summary>
        [PropertyClassification(5, "Swimlanes Type", "Advanced", "Swimlanes")]
        public FlowSwimlanesType SwimlanesType
        {
            get => this.swimlanesType;
            set
            {
                // "HasSwimlanes" is raised too because it is derived from this value. Any change
                // of type throws the existing lanes away; the Swimlanes getter rebuilds a default
                // lane later if lanes are turned on.
                if (this.ChangeProperty(ref this.swimlanesType, value, "SwimlanesType", "HasSwimlanes"))
                {
                    this.Swimlanes = new FlowSwimlaneInfo[0];
                }
            }
        }

        /// <summary>
        /// Whether the flow behavior allows a desired size to be set up.
        /// </summary>
        [PropertyHidden]
        public bool CanHaveDesiredSize => this.GetFlowBehavior() is DiagramTile.DiagramTileFlowBehavior;

        /// <summary>
        /// Whether a desired size is set up for this flow.
        /// </summary>
        [PropertyClassification(10, "Setup Desired Size", "Settings", "Desired Size")]
        [PropertyHiddenByValue("CanHaveDesiredSize", false, true)]
        public bool HasDesiredSize
        {
            // Reports false whenever the current behavior does not allow a desired size, even if
            // the stored flag is true.
            get => this.CanHaveDesiredSize && this.hasDesiredSize;
            set
            {
                this.ChangeProperty(ref this.hasDesiredSize, value, "HasDesiredSize")
                    .Then(() => this.FlowSettingsChanged(false));
            }
        }

        /// <summary>
        /// The desired width; 0 when no desired size is set up.
        /// </summary>
        [PropertyClassification(20, "Desired Width", "Settings", "Desired Size")]
        [PropertyHiddenByValue("HasDesiredSize", false, true)]
        [PropertyHiddenByValue("CanHaveDesiredSize", false, true)]
        public int DesiredWidth
        {
            get
            {
                // Returns 0 when the flag is off, even if a stored width is still there; the
                // stored value itself is kept.
                if (!this.hasDesiredSize)
                {
                    return 0;
                }
                return this.desiredWidth;
            }
            set
            {
                this.ChangeProperty(ref this.desiredWidth, value, "DesiredWidth")
                    .Then(() => this.FlowSettingsChanged(false));
            }
        }

        /// <summary>
        /// The desired height; 0 when no desired size is set up.
        /// </summary>
        [PropertyClassification(30, "Desired Height", "Settings", "Desired Size")]
        [PropertyHiddenByValue("HasDesiredSize", false, true)]
        [PropertyHiddenByValue("CanHaveDesiredSize", false, true)]
        public int DesiredHeight
        {
            get
            {
                if (!this.hasDesiredSize)
                {
                    return 0;
                }
                return this.desiredHeight;
            }
            set
            {
                this.ChangeProperty(ref this.desiredHeight, value, "DesiredHeight")
                    .Then(() => this.FlowSettingsChanged(false));
            }
        }

        #region Flow link visual settings

        /// <summary>
        /// Gets or sets the line type for this Flow component.
        /// </summary>
        [PropertyClassification(20, "Link Line Type", new[] {"Advanced", "Shape Defaults"})]
        public FlowLinkLineType FlowLinkLineType
        {
            get => this.flowLinkLineType;
            set
            {
                // Change is detected before ChangeProperty runs, because ChangeProperty updates
                // the field and comparing afterwards would always say unchanged.
                var changed = this.flowLinkLineType != value;
                if (this.ChangeProperty(ref this.flowLinkLineType, value, "FlowLinkLineType"))
                {
                    this.FlowSettingsChanged();
                }
                
                // Waypoints drawn for one line type do not carry over to another, so all of them
                // are cleared. The designer is notified a second time once the links have been
                // reset.
                if (changed)
                {
                    //clear points for new link line type.
                    Array.ForEach(this.StepConnections, 
                        c =>
                        {
                            c.HWaypoints = new StepConnectionWaypoint[0];
                        });

                    this.FlowSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether shapes are going to be jumped or not.
        /// </summary>
        [PropertyClassification(30, "Jump Lines", new[] { "Advanced", "Shape Defaults" })]
        [PropertyHiddenByValue("FlowLinkLineType", FlowLinkLineType.Direct, true)]
        public FlowBooleanSetting FlowLinkJumpLines
        {
            get => this.flowLinkJumpLines;
            set
            {
                if (this.ChangeProperty(ref this.flowLinkJumpLines, value, "FlowLinkJumpLines"))
                {
                    this.FlowSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether shapes are going to be avoided or not.
        /// </summary>
        [PropertyClassification(40, "Avoid Nodes", new[] { "Advanced", "Shape Defaults" })]
        [PropertyHiddenByValue("FlowLinkLineType", FlowLinkLineType.Direct, true)]
        public FlowBooleanSetting FlowLinkAvoidNodes
        {
            get => this.flowLinkAvoidNodes;
            set
            {
                if(this.ChangeProperty(ref this.flowLinkAvoidNodes, value, "FlowLinkAvoidNodes"))
                {
                    this.FlowSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the background of the flow designer.
        /// </summary>
        [ColorPickerEditor(false, false)]
        [PropertyClassification(10, "Designer Background", new[] { "Advanced", "Colors" })]
        public DesignerColor FlowDesignerBackground
        {
            get => this.flowDesignerBackground;
            set
            {
                if (this.ChangeProperty(ref this.flowDesignerBackground, value, "FlowDesignerBackground"))
                {
                    this.FlowSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color for the links.
        /// </summary>
        [PropertyClassification(15, "Links Color", new[] { "Advanced", "Colors" })]
        public DesignerColor FlowLinkColor
        {
            get => this.flowLinkColor;
            set
            {
                if (this.ChangeProperty(ref this.flowLinkColor, value, "FlowLinkColor"))
                {
                    this.FlowSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the label node style.
        /// </summary>
        [PropertyClassification(30, "Node Labels", new[] { "Advanced", "Colors" })]
        public FlowLabelAttributes FlowDesignerNodeLabels
        {
            get
            {
                // Hands out a copy, so a caller changing the result does not change the stored
                // style without going through the setter.
                if (this.flowDesignerNodeLabels != null)
                {
                    return new FlowLabelAttributes(this.flowDesignerNodeLabels);
                }

                return null;
            }
            set
            {
                if (this.ChangeProperty(ref this.flowDesignerNodeLabels, value, "FlowDesignerNodeLabels"))
                {
                    this.FlowSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the label link style.
        /// </summary>
        [PropertyClassification(35, "Link Labels", new[] { "Advanced", "Colors" })]
        public FlowLabelAttributes FlowDesignerLinkLabels
        {
            get
            {
                if (this.flowDesignerLinkLabels != null)
                {
                    return new FlowLabelAttributes(this.flowDesignerLinkLabels);
                }

                return null;
            }

            set
            {
                if (this.ChangeProperty(ref this.flowDesignerLinkLabels, value, "FlowDesignerLinkLabels"))
                {
                    this.FlowSettingsChanged();
                }
            }
        }

        #endregion

        #region Swimlanes

		/// <summary>
        /// Gets the Swimlanes for this flow.
        /// </summary>
		[PropertyHiddenByValue("HasSwimlanes", false, true)]
        [PropertyClassification(10, "Swimlanes", new[] { "Layout" })]
        public FlowSwimlaneInfo[] Swimlanes
        {
            get
            {
                // Reads as empty while swimlanes are off, even if lane data is still stored.
                if (!this.HasSwimlanes)
                {
                    return new FlowSwimlaneInfo[0];
                }
				else if(this.swimlanes == null || this.swimlanes.Length == 0)
                {
                    // With swimlanes on but no lanes stored, this builds one default lane. That
                    // also moves every step and waypoint and assigns every step to the new lane.
                    EnsureDefaultSwimlane(this);
                }

                return this.swimlanes;
            }

            set
            {
                this.swimlanes = value;
                this.OnPropertyChanged("Swimlanes");
                // Sends the extra notification first so the editor can pick up the flow's current
                // id.
                this.FlowSettingsChanged(true);
            }
        }

        /// <summary>
        /// Gets the value that is used for the Designer to be able to remove swimlanes.
        /// </summary>
        public bool HasSwimlanes => this.SwimlanesType != FlowSwimlanesType.None;

        /// <summary>
        /// Raises the same notifications as setting Swimlanes, so the designer redraws lanes that
        /// were rearranged in place.
        /// </summary>
        public void OnSwimlanesChanged()
        {
            this.OnPropertyChanged("Swimlanes");
            this.FlowSettingsChanged(true);
        }

        /// <summary>
        /// Updates swimlane information.
        /// </summary>
        public void UpdateSwimlanes(FlowSwimlaneInfo[] lanes)
        {
            List<FlowSwimlaneInfo> toAdd = new List<FlowSwimlaneInfo>(this.Swimlanes ?? new FlowSwimlaneInfo[0]);
            // Incoming lanes without an id are dropped. ToDictionary throws if two incoming lanes
            // share the same id.
            Dictionary<string, FlowSwimlaneInfo> toUpdate =
                (lanes ?? new FlowSwimlaneInfo[0])
                        .Where(lane => lane != null && !string.IsNullOrWhiteSpace(lane.SwimlaneId))
                        .ToDictionary(lane => lane.SwimlaneId);

            //goes through the toAdd list, checking which lanes are already present
            //and updating them or removing them as needed
            //and removes the lane from the dictionary of lanes to update, so that we know
            //which need to be updated.
            foreach (var swimlane in toAdd.ToArray())
            {
                // Goes over a copy so that deleted lanes can be taken out of toAdd while looping.
                if (toUpdate.ContainsKey(swimlane.SwimlaneId))
                {
                    var update = toUpdate[swimlane.SwimlaneId];
                    if (update.Deleted)
                    {
                        toAdd.Remove(swimlane);

						FlowSwimlaneInfo prevLane = null;
                        FlowSwimlaneInfo shiftToLane = null;
                        bool shifted = false;
                        // Gives a deleted lane's size to a neighbour by index. For example, with
                        // lanes at index 0 (size 100), 1 (deleted, size 80) and 2, lane 0 grows to
                        // 180. If the deleted lane was the first one, the next lane takes the size
                        // instead.
                        foreach (var otherLane in toAdd.OrderBy(l => l.Index).ToArray())
                        {
                            //when we find the lane that's after this one, we have
                            //3 options to determine which lane to add to
							if(otherLane.Index > swimlane.Index)
                            {
                                //if the lane before it is null, we add the deleted one
                                //size to the lane after it.
								if(prevLane == null)
                                {
                                    otherLane.Size += swimlane.Size;
                                    shiftToLane = otherLane;
                                }
                                //otherwise we add it to the lane before
								else
                                {
                                    prevLane.Size += swimlane.Size;
                                    shiftToLane = prevLane;
                                }

								//either way, we finished our scan
								shifted = true;
                                break;
                            }
                            prevLane = otherLane;
                        }
                        //if we didn't find a before or after, we add the size to the last lane in the list
                        if(shifted == false && prevLane != null)
                        {
                            prevLane.Size += swimlane.Size;
                            shiftToLane = prevLane;
                        }
                        //places all steps that were in the deleted lane into shiftToLane
                        if(shiftToLane != null)
                        {
                            foreach(var s in this.steps)
                            {
                                if(s.SwimlaneId == swimlane.SwimlaneId)
                                {
                                    s.SwimlaneId = shiftToLane.SwimlaneId;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only these fields are copied from the update; anything else on the
                        // existing lane object stays as it was.
                        swimlane.Length = update.Length;
                        swimlane.Size = update.Size;
                        swimlane.Index = update.Index;
                        swimlane.BackgroundColor = update.BackgroundColor;
                        swimlane.HeaderLabel = update.HeaderLabel;
                    }
                    //removing it from Flow values to be updated
                    toUpdate.Remove(swimlane.SwimlaneId);
                }
            }
            //handles new lanes by going over the list of non-deleted lanes added from Flow values,
            //and adding it to the list of swimlanes
            foreach (var newLane in toUpdate.Values.Where(lane => lane != null && !string.IsNullOrWhiteSpace(lane.SwimlaneId)))
            {
                toAdd.Add(newLane);
            }

            // Assigning through the setter notifies the editor.
            this.Swimlanes = toAdd.ToArray();
        }

        /// <summary>
        /// Ensures the default swimlanes if it needs to run.
        /// </summary>
        public static void EnsureDefaultSwimlane(Flow flow)
        {
            if (flow.SwimlanesType == FlowSwimlanesType.None)
            {
                return;
            }

            // Finds the bounding box of every step and waypoint. If there are no steps and no
            // waypoints, the minimums stay at int.MaxValue, and the delta and size calculations
            // below overflow.
            int minX, minY, maxX, maxY;

            minX = minY = int.MaxValue;
            maxX = maxY = int.MinValue;

            foreach (var step in flow.Steps)
            {
                minX = Math.Min(minX, step.X);
                minY = Math.Min(minY, step.Y);

                maxX = Math.Max(maxX, step.X + step.WidthProxy);

                maxY = Math.Max(maxY, step.Y + step.HeightProxy);
            }

            foreach (var conn in flow.StepConnections)
            {
                foreach (var point in conn.HWaypoints ?? new StepConnectionWaypoint[0])
                {
                    minX = Math.Min(minX, point.X);
                    minY = Math.Min(minY, point.Y);
                    maxX = Math.Max(maxX, point.X);
                    maxY = Math.Max(maxY, point.Y);
                }
                
            }

            int PADDING_X, PADDING_Y;

            // Horizontal lanes get more padding along X, their length, and vertical lanes get more
            // along Y.
            if (flow.SwimlanesType == FlowSwimlanesType.Horizontal)
            {
                PADDING_X = 75;
                PADDING_Y = 50;
            }
            else
            {
                PADDING_X = 50;
                PADDING_Y = 75;
            }

            // Shifts the whole diagram so that its top-left corner sits at the padding. For
            // example, minX 200 with padding 75 moves everything by -125.
            int deltaX = PADDING_X - minX;
            int deltaY = PADDING_Y - minY;
            
            if(deltaX != 0 || deltaY != 0)
            {
                foreach (var step in flow.Steps)
                {
                    step.X = step.X + deltaX;
                    step.Y = step.Y + deltaY;
                }

                foreach (var conn in flow.StepConnections)
                {
                    foreach (var point in conn.HWaypoints ?? new StepConnectionWaypoint[0])
                    {
                        point.X = point.X + deltaX;
                        point.Y = point.Y + deltaY;
                    }
                    // Assigns the waypoints back to the same property so the connection sees a
                    // change to the points that were moved in place.
                    conn.HWaypoints = conn.HWaypoints;
                }

                // The bounds are shifted along with the diagram, and the lane sizes below are
                // worked out from max minus min.
                minX += deltaX;
                minY += deltaY;
                maxX += deltaX;
                maxY += deltaY;
            }

            var id = Guid.NewGuid().ToString();

            flow.Swimlanes = new FlowSwimlaneInfo[]
            {
                new FlowSwimlaneInfo()
                {
                    SwimlaneId = id,
                    Index = 0,
                    HeaderLabel = "Lane 1",
                    Length = flow.SwimlanesType == FlowSwimlanesType.Horizontal
                        ? (maxX - minX) + PADDING_X * 2
                        : (maxY - minY) + PADDING_Y * 2,
                    Size = flow.SwimlanesType == FlowSwimlanesType.Horizontal
                        ? (maxY - minY) + PADDING_Y * 2
                        : (maxX - minX) + PADDING_X * 2
                }
            };

            // Every step, including any that lay outside the box, is put in the single new lane.
            foreach (var step in flow.Steps)
            {
                step.SwimlaneId = id;
            }
        }
        #endregion

        [WritableValue]
        private IgnoredValidationList ignoredValidations;

        /// <summary>
        /// The validation issues the designer chose to ignore on this flow.
        /// </summary>
        public IgnoredValidationList GetIgnoredValidations()
        {
            return ignoredValidations ?? (ignoredValidations = new IgnoredValidationList());
        }

        public void AddIgnoredIssue(ValidationIssue issue)
        {
            GetIgnoredValidations().AddIgnoredIssue(issue);
        }

        public void RemoveIgnoredIssue(ValidationIssue issue)
        {
            GetIgnoredValidations().RemoveIgnoredIssue(issue);
        }

        /// <summary>
        /// Validates the object property data that is unique to this flow type. Then calls the
        /// base.ValidateObjectProperty to get the base class validation.
        /// </summary>
        /// <returns>
        /// A ValiationIssue[] array containing any objects detailing an issue with a property of this instance.
        /// </returns>
        public override ValidationIssue[] GetValidationIssues()
        {
            return this.GetValidationIssues(false);
        }

        /// <summary>
        /// Validates the object from a pallet or flow designer load perspective.
        /// </summary>
        /// <param name="initialLoad">
        /// True if the flow is being loaded into a flow designer.
        /// False if it is loaded into the work area.
        /// </param>
        /// <returns>
        /// An array of validation issues.
        /// </returns>
        public ValidationIssue[] GetValidationIssues(bool initialLoad, bool runStepsValidations = true)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(this.ValidateDates() ?? new ValidationIssue[0]);
            issues.AddRange(this.RunFlowValidation(initialLoad) ?? new ValidationIssue[0]);
            if (runStepsValidations)
            {
                foreach (FlowStep step in this.Steps)
                {
                    ValidationIssue[] stepValidation = ValidationEngine.RunRulesOnObject(step) ?? new ValidationIssue[0];
                    issues.AddRange(stepValidation);
                }
            }
            // A breaking issue from the steps also marks the flow, but only when step validation
            // was requested.
            this.HasBreakingIssues = issues.FirstOrDefault(i => i.IsBreakingIssue) != null;
            return issues.ToArray();
        }

        /// <summary>
        /// Performs the functionality of the ValidationIssue array portion of the OPV. Used as a central
        /// location for adding others as needed.
        /// </summary>
        /// <param name="initialLoad">
        /// True if the flow is being loaded into a flow designer.
        /// False if it is loaded into the work area.
        /// </param>
        /// <returns>
        /// A ValidationIssue[] array containing any objects detailing an issue with a property of this instance.
        /// </returns>
        public ValidationIssue[] RunFlowValidation(bool initialLoad = false)
        {
            var ret = this.ValidateFlow();
            // The step revalidation is triggered inside a scoped variable context.
            using (var scope = new ScopedVariableContext())
            {
                // On a designer first load, steps are not marked for revalidation.
                if (!initialLoad)
                {
                    this.TriggerFlowStepsValidation();
                }
            }

            return ret;
        }

        /// <summary>
        /// Marks every flow step in a way that makes the validation system to
        /// recheck the generation of validation issues.
        /// </summary>
        internal void TriggerFlowStepsValidation()
        {
            foreach (var step in this.Steps)
            {
                step.OnPropertyChanged("__validation");
            }
        }

        /// <summary>
        /// Whether this flow expects inputs that were defined elsewhere,
        /// so they can be edited here, or if they are subconstrained
        /// to be edited somewhere else like a form element or the service
        /// run.
        /// </summary>
        public override EditInputsType GetEditInputsType() => EditInputsType.Centralized;

        /// <summary>
        /// Gets the basic element type of this flow, depending on its behavior.
        /// </summary>
        private ElementType GetBasicElementType()
        {
            // Any behavior deriving from SimpleFlow makes this a SimpleFlow element. Used to
            // choose which behavior to swap in when a design pattern is applied or removed.
            if (!typeof(SimpleFlow).IsAssignableFrom(this.GetFlowBehavior().GetType()))
            {
                return ElementType.Flow;
            }

            return ElementType.SimpleFlow;
        }

        #region Export
        /// <summary>
        /// Processes the list of FlowStep objects, checking for ComplexOutputMappings being used and whether
        /// they point to SubFlows, which should then be included in the list of Entities to be exported.
        /// </summary>
        /// <param name="entities">
        /// Entities requested for export
        /// </param>
        /// <returns>
        /// A list of IORMEntity objects that should be exported.
        /// </returns>
        public override IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> additionalEntities = new List<IORMEntity>(base.GetExportEntities(entities));
            foreach (FlowStep step in Steps)
            {
                if (step.OutputMapping != null)
                {
                    foreach (IOutputMapping outputMapping in step.OutputMapping)
                    {
                        ProcessOutputMappingForExport(additionalEntities, outputMapping);
                    }
                }
            }

            foreach (FlowStep step in this.Steps)
            {
                if (step.OutcomeScenarios != null)
                {
                    foreach (OutcomeScenarioData outcome in step.OutcomeScenarios)
                    {
                        if (outcome.OutputData != null)
                        {
                            foreach (DataDescription desc in outcome.OutputData)
                            {
                                if (desc.Type is DecisionsDefinedType)
                                {
                                    string definedDataStructureId = ((DecisionsDefinedType)desc.Type).DefinitionId;
                                    // Defined data structures used in outcome outputs are added
                                    // through the helper, which is given the entities the caller
                                    // asked for along with the growing list.
                                    DefinedDataStructure.ProcessDataStructureNameForExport(entities, definedDataStructureId, additionalEntities);
                                }
                            }
                        }
                    }
                }
                if (step.MetricMetricDefinition != null)
                {
                    // The step's metric definition is fetched again by primary key so that the
                    // stored entity is exported; it is skipped if no longer present.
                    MetricDefinition metricDefinition = FlowStep.metricStatORM.Fetch(step.MetricMetricDefinition.GetPrimaryKeyValue());
                    if (metricDefinition != null)
                    {
                        additionalEntities.Add(metricDefinition);
                    }
                }

            }
            // Removes duplicates, since several steps may point at the same sub flow or
            // definition.
            return additionalEntities.Distinct().ToArray();
        }

        /// <summary>
        /// Processes the output mapping, by checking to see if it is a RunStepOrFlowOutputMapping and
        /// adds it to the export list if the target is a sub flow.  If it is a ComplexOutputMapping,
        /// then all nested booth and single submappings are processed in the same manner.
        /// </summary>
        /// <param name="list">
        /// List to which additional entities should be added.
        /// </param>
        /// <param name="outputMapping">
        /// The output mapping to add
        /// </param>
        private void ProcessOutputMappingForExport(List<IORMEntity> list, IOutputMapping outputMapping)
        {
            if (outputMapping is RunStepOrFlowOutputMapping)
            {
                RunStepOrFlowOutputMapping mapping = (RunStepOrFlowOutputMapping)outputMapping;
                // Looks the target up under the current user's context; a target that no longer
                // exists is skipped.
                ElementRegistration subFlowRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), mapping.TargetId);
                if (subFlowRegistration != null)
                {
                    if (!list.Contains(subFlowRegistration))
                    {
                        list.Add(subFlowRegistration);
                    }
                }
            }
            else if (outputMapping is IComplexOutputMapping)
            {
                // Walks nested complex mappings recursively so that sub flows at any depth are
                // included.
                foreach (IOutputMapping subMapping in ((IComplexOutputMapping)outputMapping).SubMappings)
                {
                    this.ProcessOutputMappingForExport(list, subMapping);
                }
            }
        }
        #endregion
        #region IElementLinkProvider
        /// <summary>
        /// This method checks to see if any of the flow steps, when serialized as XML contains
        /// the given search text.
        /// </summary>
        /// <param name="componentRegistrationId">
        /// The search text that we want to look for.
        /// </param>
        /// <param name="getEntityShortName">
        /// The Short Name for the type of element that is asking
        /// </param>
        /// <param name="entityName">
        /// The Name for the element to determine leaf usages of the component registration
        /// </param>
        /// <returns>
        /// A list of usages for a particular component within a flow.
        /// </returns>
        [Obsolete("This method has redundant arguments and not handled by any interface. Please, use IElementLinkProvider.GetElementUsages method instead.")]
        public ElementUsageData[] GetElementRegistrationUsages(
            string componentRegistrationId,
            string getEntityShortName,
            string entityName
        )
        {
            return this.GetElementUsages();
        }

        /// <summary>
        /// This method checks to see if any of the flow steps, when serialized as XML contains
        /// the given search text.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return ElementUsageDataHelper.GetUsageDataForFlow(this);
        }
        #endregion

        /// <summary>
        /// Allows the enable/disable settings to be exposed on demand for the design time.
        /// </summary>
        protected override bool ShowEnableDisableSettings
        {
            get
            {
                return true;
            }
            set
            {
                // Intentional, has to exist because of generic inheritance
            }
        }

        /// <summary>
        /// Gets the array of additional data descriptions that exist in the standard library,
        /// but are being made available to this flow.
        /// </summary>
        /// <returns>
        /// An array of data descriptions that are available to this flow.
        /// </returns>
        public DataDescription[] GetAdditionalDataDescriptions()
        {
            List<DataDescription> descriptions = new List<DataDescription>();
            foreach (DataDescription systemLibraryConstants in FlowConstant.GetConstantDefinition(true))
            {
                descriptions.Add(systemLibraryConstants);
            }

            // A lookup-list flow does not get the lookup-list constants as extra inputs.
            if (!(this.GetFlowBehavior() is LookupListFlowBehavior))
            {
                foreach (DataDescription lookupListConstant in LookupListFlowBehavior.GetConstantDefinitions())
                {
                    descriptions.Add(lookupListConstant);
                }
            }
            return descriptions.ToArray();
        }

        /// <summary>
        /// When editing properties, this broolean determines if the Behavior Type property
        /// should show up.  It will be hidden when the user is not permitted to change the
        /// type of the flow behavior being used.
        /// </summary>
        [PropertyHidden]
        public bool ShowBehaviorType
        {
            get
            {
                var behavior = this.GetFlowBehavior();

                return behavior.IsUserSettable && behavior.CanChangeBehavior;
            }
        }

        /// <summary>
        /// Gets or sets the behavior type when behaviors are used to define the type of flow
        /// being used.  These include Class Flow, Block Flow, Form Flow, and Folder Flow.  This
        /// value is returned as a string array that is used as a dropdown list.
        /// 
        /// Setting provides the implementation behind the Behavior Type property.
        /// </summary>
		[BooleanPropertyHidden(nameof(ShowBehaviorType), false)]
        [PropertyClassification(5, "Behavior Type", "Settings")]
        [SelectStringEditor("AvailableBehaviors", SelectStringEditorType.DropdownList, true)]
        public override string BehaviorType
        {
            get => base.BehaviorType;
            set => base.BehaviorType = value;
        }

        /// <summary>
        /// Gets or sets the read only behavior type name when behaviors are used to
        /// define the type of flow being used.  These include Class Flow, Block Flow,
        /// Form Flow, and Folder Flow.  This value is uneditable but contains the value
        /// of the behavior as a string.
        /// 
        /// Setting provides the implementation behind the Behavior Type property.
        /// </summary>
		[BooleanPropertyHidden(nameof(ShowBehaviorType), true)]
        [PropertyClassification(5, "Behavior Type", "Settings")]
        [ReadonlyEditor]
        public string BehaviorTypeReadOnly
        {
            get
            {
                if(this.GetFlowBehavior() != null)
                {
                    return this.GetFlowBehavior().Name;
                }
                return "Flow";
            }
            set
            {
                
            }
        }

        /// <summary>
        /// Determines whether the ShowOrderSettings should return the result from the underlying
        /// behavior, or always return false - leaving order settings unusable in the designer.
        /// </summary>
        [TorveNor.Utilities.Data.ObjectComparison.SkipInComparison]
        [PropertyHidden]
        public override bool ShowOrderSettings
        {
            get => this.GetFlowBehavior().ShowOrder;
            set
            {
                // Intentionally left empty
            }
        }

        /// <summary>
        /// Gets the display name of the current behavior type.
        /// </summary>
        /// <returns></returns>
		protected override string GetCurrentBehaviorName()
        {
            TypeDisplayItem[] typeDisplayItems = FlowBehaviorHelper.MakeUserSettableFlowBehaviorsList();
            IFlowBehavior behaviour = this.GetFlowBehavior();
            TypeDisplayItem item = behaviour == null
                ? null 
                : typeDisplayItems.FirstOrDefault(b => b != null && b.Type == behaviour.GetType());
            if (item != null)
            {
                return item.DisplayName;
            }

            return string.Empty;
        }

        protected override bool SetCurrentBehavior(string value)
        {
            // Returns false when nothing changed, or when the name does not match any
            // user-settable behavior.
            if(this.GetCurrentBehaviorName() == value)
            {
                return false;
            }

            TypeDisplayItem selectedBehaviorTypeItem = FlowBehaviorHelper.MakeUserSettableFlowBehaviorsList().FirstOrDefault(b => b != null && b.DisplayName == value);
            if(selectedBehaviorTypeItem == null)
            {
                return false;
            }

            this.SetFlowBehaviorType(selectedBehaviorTypeItem.Type);
            var behavior = this.GetFlowBehavior();
            if (behavior == null)
            {
                return false;
            }

            // End steps are brought in line with the new behavior's outputs before its default
            // clear and storage policies are copied over.
            this.CheckEndSteps();

            // Changing behavior overwrites any clear or storage policy the user set on this flow.
            this.ClearPolicy = behavior.ClearPolicy;
            this.StoragePolicy = behavior.StorageType;
            // The visibility of these properties depends on the behavior, so the property grid is
            // told to re-check them.
            this.OnPropertyChanged(nameof(this.ShowClearPolicy));
            this.OnPropertyChanged(nameof(this.ShowStoragePolicy));
            this.OnPropertyChanged(nameof(this.ShowStopRecursionAt));
            this.OnPropertyChanged(nameof(this.ShowFlowInputs));
            this.OnPropertyChanged(nameof(this.CanGenerateService));
            this.OnPropertyChanged(nameof(this.GenerateService));
            this.OnPropertyChanged(nameof(this.HasSwimlanes));
            return true;
        }

        /// <summary>
        /// Provides a collection of behavior names that a user can select from within
        /// the Properties window of the IDE.
        /// </summary>
        [PropertyHidden(true)]
        protected override string[] AvailableBehaviors
            => (FlowBehaviorHelper.MakeUserSettableFlowBehaviorsList() ?? new TypeDisplayItem[0])
                .Select(b => b.DisplayName)
                .OrderBy(b => b)
                .ToArray();

        /// <summary>
        /// Returns True if the flow has a behavior that allows service calls to be used with GenerateService,
        /// or when the behavior is null.  Returns False if the behavior has disabled asynchronous direct
        /// service calls.
        /// </summary>
        [PropertyHidden]
        protected override bool CanGenerateService
        {
            get
            {
                IFlowBehavior behavior = this.GetFlowBehavior();
                // A null behavior allows the service call. GetFlowBehavior never returns null on
                // its own paths, so the null case only guards against a future change there.
                return   behavior == null || behavior.AllowDirectServiceCall;
            }
        }
	}

}
