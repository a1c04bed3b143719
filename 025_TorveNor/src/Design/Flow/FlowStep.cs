using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Design.Flow
{
    
    /// <summary>
    /// Represents a single chunk of executable logic.
    /// </summary>
    [CategoryClassification(-11, "Common Properties")]
    [CategoryClassification(-10, "Step Information")]
    [CategoryClassification(1000, "Business Metrics")]
    [CategoryClassification(1000, "Testing and Simulation")]
    [CategoryClassification(1000, "Outcomes")]
    [CategoryInDialog(new[] { "Step Information" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Outcomes" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Testing and Simulation" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Testing and Simulation", "Triggers" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Business Metrics" }, Collapsed = true, InDialog = false)]
    public sealed class FlowStep : AbstractFlowStep
    {        
        // Parent flow. Assign it through the Flow property rather than directly, because that
        // property also passes the flow and this FlowStep on to a flow-aware wrapped step.
        private Flow flow;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string stepGroupId;

        [WritableValue]
        private int x;

        [WritableValue]
        private int y;

        // Raw output mapping array. It can be null until Read, CheckMapping or the OutputMapping
        // setter fills it. ReadComplete rewrites entries in place, and the OutputMapping getter
        // returns this same array while an engine is running.
        internal Mapping.IOutputMapping[] outputMappings;

        // Nullable flag that is only stored and returned through ShouldStore; nothing in this
        // class reads its value.
        private bool? shouldStore = null;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private FlowStepTriggerBehavior beforeTriggerType;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private FlowStepTriggerBehavior afterTriggerType;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private FlowStepTriggerBehavior errorTriggerType;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string beforeStepTrigger = null;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string afterStepTrigger = null;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string errorStepTrigger = null;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string groupId = null;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private bool outputPathNameAsValue = false;

        // Memo for AllowPathExposeAsRule: null means not yet computed. ClearCaches resets it so
        // that a changed wrapped step is re-examined.
        private bool? allowExposedAsRule;

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private bool outputDataChanges = false;

        // None turns result caching off; Global and PerUser make RunStepInternal build a cache key
        // and consult FlowResultCache.
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private CachingType cacheType = CachingType.None;

        // When true, the cache key is read from a "CacheKey" input instead of being built from all
        // input values, and InputData adds that input.
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private bool customCacheKey = false;

        // Legacy simulation flag. The SimulatedOutputBehavior getter converts it once into the
        // behavior array and then sets it to null.
        [WritableValue]
        private bool? demoMode;

        [WritableValue]
        private string demoSelectedPath = null;

        // Result cache keyed by the computed cache key. Each tuple holds the ResultData and the
        // time it expires. RunStepInternal creates it lazily under a lock on first use.
        [PropertyHidden]
        public TimeBoundCache<string, Tuple<ResultData, DateTime>> FlowResultCache;

        // Key under which an async step receives the computed cache key in its start data, because
        // that step's result is not stored by RunStepInternal itself.
        public const string FLOW_STEP_CACHE_NAME = "flow step cache data key name";

        private static Log log = new Log("FlowStep");

        // Exit point name appended to the scenarios when AddPathForNoData is on and
        // AllowPathNoDataAsOutcome permits it.
        internal static string NO_DATA_PATH_NAME = "No Data Result";

        // Output name added as a string output to every scenario when OutputOutcomeName is set,
        // unless a scenario already has an output with this name.
        public static string OUTCOME_NAME = "OutcomePathName";

        // Shared empty list used as a marker for "no inputs built". Start compares against it by
        // reference and swaps in a fresh list before adding a CacheKey value, so this shared
        // instance never receives items from Start.
        private static List<KeyValuePairDataStructure> EMPTYDATA = new List<KeyValuePairDataStructure>();

        // The cache is built with CacheTimeSpan as both constructor arguments. Each entry also
        // stores its own expiry, taken from CacheTimeSpan at the moment it is written.
        public void CreateCache()
        {
            FlowResultCache = new TimeBoundCache<string, Tuple<ResultData, DateTime>>(CacheTimeSpan, CacheTimeSpan);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FlowStep"/> class.
        /// </summary>
        public FlowStep()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new FlowStep instance with the given Step.
        /// </summary>
        /// <param name="step">The step for this new instance.</param>
        public FlowStep(IStep step)
            : base(step)
        {
            // Rejects a step that implements none of the six listed interfaces, so every FlowStep
            // built through this constructor wraps something runnable, evaluable, a catch step, an
            // exception-evaluated step or an annotation. The parameterless constructor performs no
            // such check.
            if (!typeof(ISyncStep).IsAssignableFrom(step.GetType())
                && !typeof(IAsyncStep).IsAssignableFrom(step.GetType()) 
                && !typeof(IEvaluatedStep).IsAssignableFrom(step.GetType()) 
                && !typeof(TorveNor.Design.Flow.CoreSteps.ICatchOutcomeStep).IsAssignableFrom(step.GetType())
                && !typeof(IExceptionEvaluatedStep).IsAssignableFrom(step.GetType())
                && !typeof(IAnnotationStep).IsAssignableFrom(step.GetType())
                )
            {
                throw new ArgumentException("Step is not runnable.", "step");
            }
        }

        // Default box size of 80 by 40. Width is also used by GetSwimLane to decide which steps
        // fall inside a swimlane's horizontal span.
        [WritableValue]
        private int width = 80;

        [WritableValue]
        private int height = 40;

        [WritableValue]
        private int zorder = 0;

        [WritableValue]
        private double angle = 0;

        [WritableValue]
        private bool onlyShowLinksOnHover = false;

        [WritableValue]
        private int groupOrder = 0;

        [WritableValue]
        private bool addPathForException = false;

        [WritableValue]
        private bool exposeAsRule = false;

        [WritableValue]
        private bool addPathForNoData = false;

        // Five-minute default, used both when the cache is created and as the lifetime added to
        // the current time for each cached result.
        [WritableValue]
        private TimeSpan _cacheTimeSpan = TimeSpan.FromMinutes(5);

        // An empty array means no simulation. ShouldUseSimulatedPath reads this field directly, so
        // it does not go through the legacy demoMode conversion performed by the
        // SimulatedOutputBehavior getter.
        [WritableValue]
        private OutputPathBehavior[] simluatedOutputPaths = new OutputPathBehavior[0];


        // Run Time Caches
        private TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] outcomeScenariosCache = null;
        // Profiler label, built once on the first Start call while profiling is on and reused by
        // later calls, even if the step's name changes later.
        private String profileName = null;
        // Lookup cache for GetOutputMappingByName, keyed as "scenario|dataName". It is filled only
        // while an engine is current and replaced by ClearCaches.
        private ConcurrentDictionary<string, Mapping.IOutputMapping> outputMappingsByName = new ConcurrentDictionary<string, Mapping.IOutputMapping>();


        // The three trigger-type setters and the three trigger-flow setters always raise a change
        // notification, even when the new value equals the old one.
        [PropertyClassification(0, "Before Trigger Type", "Testing and Simulation", "Triggers")]
        public FlowStepTriggerBehavior BeforeTriggerType
        {
            get { return beforeTriggerType; }
            set
            {
                beforeTriggerType = value;
                OnPropertyChanged("BeforeTriggerType");
            }
        }


        [PropertyClassification(2, "After Trigger Type", "Testing and Simulation", "Triggers")]
        public FlowStepTriggerBehavior AfterTriggerType
        {
            get { return afterTriggerType; }
            set
            {
                afterTriggerType = value;
                OnPropertyChanged("AfterTriggerType");
            }
        }

        [PropertyClassification(4, "Error Trigger Type", "Testing and Simulation", "Triggers")]
        public FlowStepTriggerBehavior ErrorTriggerType
        {
            get { return errorTriggerType; }
            set
            {
                errorTriggerType = value;
                OnPropertyChanged("ErrorTriggerType");
            }
        }

        [PropertyHiddenByValue("BeforeTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
        [PropertyClassification(1, "Before Trigger Flow", "Testing and Simulation", "Triggers")]
        [ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.BeforeStepTriggerBehavior")]
        public string BeforeStepTrigger
        {
            get { return beforeStepTrigger; }
            set
            {
                beforeStepTrigger = value;
                OnPropertyChanged("BeforeStepTrigger");
            }
        }

        [PropertyHiddenByValue("AfterTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
        [PropertyClassification(3, "After Trigger Flow", "Testing and Simulation", "Triggers")]
        [ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.AfterStepTriggerBehavior")]
        public string AfterStepTrigger
        {
            get { return afterStepTrigger; }
            set
            {
                afterStepTrigger = value;
                OnPropertyChanged("AfterStepTrigger");
            }
        }

        [PropertyHiddenByValue("ErrorTriggerType", FlowStepTriggerBehavior.RunFlow, false)]
        [PropertyClassification(5, "Error Trigger Flow", "Testing and Simulation", "Triggers")]
        [ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow, "Pick Trigger Flow", BehaviorTypeName = "TorveNor.Design.Flow.ErrorTriggerBehavior")]
        public string ErrorStepTrigger
        {
            get { return errorStepTrigger; }
            set
            {
                errorStepTrigger = value;
                OnPropertyChanged("ErrorStepTrigger");
            }
        }

        [PropertyHidden]
        public string StepGroupId
        {
            get { return stepGroupId; }
            set
            {
                ChangeProperty(ref stepGroupId, value, "StepGroupId");
            }
        }

        /// <summary>
        /// Gets or sets the id of the group that this step belongs to
        /// </summary>
        [PropertyClassification(0, "Group Id", "Step Information", "Grouping")]
        public string GroupId
        {
            get { return groupId; }
            set {
                groupId = value;
                OnPropertyChanged("GroupId");
            }
        }

        /// <summary>
        /// Gets or sets the order of this step within its group
        /// </summary>
        [PropertyClassification(1, "Group Order", "Step Information", "Grouping")]
        public int GroupOrder
        {
            get { return groupOrder; }
            set { 
                groupOrder = value;
                OnPropertyChanged("GroupOrder");
            }
        }

        /// <summary>
        /// Gets or sets the parent flow.
        /// </summary>
        /// <value>The parent flow.</value>
        [SkipInComparison]
        [PropertyHidden]
        public Flow Flow
        {
            get { return flow; }

            // This is to allow setting of flow, but only if necessary
            set {
                // Returns early only when the same non-null flow is assigned again. Assigning null
                // while the flow is already null still runs the body, so an IAddedToFlow wrapped
                // step gets RemovedFromFlow again.
                if (flow != null && flow == value) return;
                 
                flow = value;
                // Flow and FlowStep are set on the wrapped step before AddedToFlow or
                // RemovedFromFlow is called, so those callbacks can already see the new flow.
                // Steps that are IAddedToFlow but not IFlowAwareStep get no callback here.
                if (this.WrappedStep is IFlowAwareStep)
                {
                    ((IFlowAwareStep)this.WrappedStep).Flow = value;
                    ((IFlowAwareStep)this.WrappedStep).FlowStep = this;
                    if (this.WrappedStep is IAddedToFlow)
                    {
                        if (value != null)
                        {
                            ((IAddedToFlow)this.WrappedStep).AddedToFlow();
                        }
                        else
                        {
                            ((IAddedToFlow)this.WrappedStep).RemovedFromFlow();
                        }
                    }
                }
            }
        }


        // Builds this step's input descriptions in a fixed order: the base inputs, then
        // upgrade-preserved inputs, then simulated outputs for the selected path, then the
        // CacheKey input. The result is memoized in the scoped context under "FID: " plus the flow
        // id, a space and the step id. For example, flow "F1" and step "S2" give "FID: F1 S2", and
        // a missing flow gives "FID:  S2" with two spaces.
        public override TorveNor.Design.Flow.Mapping.DataDescription[] InputData
        {
            get
            {
                TorveNor.ServiceLayer.ScopedVariableContext context = TorveNor.ServiceLayer.ScopedVariableContext.GetContext();
                // A memoized value is reused until the context is cleared, for example by
                // CheckMapping. Changes to simulation or cache-key settings in the same context
                // are therefore not reflected before that.
                if (context != null)
                {
                    //** if we have already done the calculation, then just return that **
                    object result = context.GetValue("FID: " + Flow?.Id + " " + this.Id);
                    if (result != null) return (Mapping.DataDescription[])result;
                }

                
                TorveNor.Design.Flow.Mapping.DataDescription[] baseInputs = base.InputData;

                List<Mapping.DataDescription> lstInputs = new List<Mapping.DataDescription>();
                if (baseInputs != null && baseInputs.Length > 0)
                {
                    lstInputs.AddRange(baseInputs);
                }

                // The wrapped step may return extra descriptions computed from the raw input
                // mappings and the base inputs. These are appended after the base inputs, and a
                // null or empty return adds nothing.
                if (WrappedStep is Mapping.IPreserveUpgradedInputs)
                {
                    var mappedInputs = (WrappedStep as Mapping.IPreserveUpgradedInputs).GetPreserveUpgradedDataDescriptionsForInputs(GetInputMappingsWithoutProcessing(), baseInputs);
                    List<Mapping.DataDescription> newInputs = mappedInputs?.ToList();
                    if (newInputs != null && newInputs.Any())
                    {
                        lstInputs.AddRange(newInputs);
                    }
                }


                // This common path returns without storing anything in the scoped context. Only
                // results that include simulation or cache-key inputs are memoized below.
                if ((SimulatedOutputBehavior == null || SimulatedOutputBehavior.Length == 0)
                    && !CustomCacheKey)
                    return lstInputs.ToArray();


                // Otherwise, we are in simulation mode, so we need to report the inputs we will require for the selected path 
                if (SimulatedOutputBehavior != null
                    && SimulatedOutputBehavior.Length != 0
                    && !string.IsNullOrEmpty(DemoSelectedPath))
                {
                    // The DemoSelectedPath getter has already replaced an unknown value with the
                    // first path name. This lookup, which throws when the name is absent,
                    // therefore finds a scenario as long as the scenarios have not changed in
                    // between.
                    Mapping.OutcomeScenarioData scenario = this.GetOutcomeScenarioByName(this.DemoSelectedPath);
                    if (scenario.OutputData != null && scenario.OutputData.Length > 0)
                    {
                        foreach (Mapping.DataDescription outputData in scenario.OutputData)
                        {
                            // Each output of the selected path becomes a cloned input prefixed
                            // "Simulation-", so an output "Total" appears as the input
                            // "Simulation-Total". Start later reads the mapping under that same
                            // prefixed name to fill the simulated result.
                            Mapping.DataDescription simulatedOutput = outputData.CloneData();
                            simulatedOutput.Name = "Simulation-" + simulatedOutput.Name;

                            simulatedOutput.Categories = new string[] { "Testing and Simulation", "Simulation Data" };
                            simulatedOutput.SortIndex = 20;

                            lstInputs.Add(simulatedOutput);
                        }
                    }
                }

                // The extra string input lets the designer map any value as the cache key. Start
                // resolves it through the input mapping named "CacheKey" and passes it on to
                // RunStepInternal.
                if (CustomCacheKey)
                {
                    lstInputs.Add(new DataDescription(typeof(string), "CacheKey") { Categories = new string[] { "Outcomes" } });
                }
                Mapping.DataDescription[] inputs = lstInputs.ToArray();
                if (context != null)
                {
                    context.SetValue("FID: " + Flow?.Id + " " + this.Id, inputs);
                }
                return inputs;
            }
        }



        // Do we need to save this step.
        [PropertyHidden]
        public bool? ShouldStore
        {
            get
            {
                return shouldStore;
            }
            set
            {
                shouldStore = value;
            }
        }
        

        [PropertyClassification(-3, "Flow Step Type", "Step Information")]
        [ReadonlyEditor]
        public string FlowStepType
        {
            // Read-only display value: the method name for an InvokeMethodStep, otherwise the
            // wrapped step's class name. The empty setter lets editors bind to the property
            // without being able to change it.
            get
            {
                if (WrappedStep == null) return "[no step]";
                if (WrappedStep is InvokeMethodStep)
                {
                    return (WrappedStep as InvokeMethodStep).MethodName;
                }
                return WrappedStep.GetType().Name;
            }
            set
            {
            }
        }

        [PropertyClassification(-2, "Flow Step Category", "Step Information")]
        [ReadonlyEditor]
        public string FlowStepCategory
        {
            get
            {
                if (WrappedStep == null) return "[no step]";

                // Category precedence: for an invoked method, the method's own attribute wins,
                // then the declaring class's attribute. For any other step, the attribute on the
                // step class is used. Categories are joined with "/", so {"Data","Text"} becomes
                // "Data/Text", and the result is "" when none is found.
                if (WrappedStep is InvokeMethodStep)
                {
                    System.Reflection.MethodInfo mi = (WrappedStep as InvokeMethodStep).GetMethodInfo();
                    if (mi != null)
                    {
                        AutoRegisterMethodAttribute attributeOnMethod = mi.GetCustomAttribute<AutoRegisterMethodAttribute>(true);
                        if (attributeOnMethod != null && attributeOnMethod.Category.IsNotEmpty())
                        {
                            return string.Join("/", attributeOnMethod.Category);
                        }

                        AutoRegisterMethodsOnClassAttribute attribute = mi.DeclaringType.GetCustomAttribute<AutoRegisterMethodsOnClassAttribute>(true);
                        if (attribute != null && attribute.Categories.IsNotEmpty())
                        {
                            return string.Join("/", attribute.Categories);
                        }
                    }
                }
                else
                {
                    AutoRegisterStepAttribute autoregister = WrappedStep.GetType().GetCustomAttribute<AutoRegisterStepAttribute>(true);
                    if (autoregister != null && autoregister.Category.IsNotEmpty())
                    {
                        return string.Join("/", autoregister.Category);
                    }
                }

                return "";
            }
            set
            {
            }
        }

        [PropertyClassification(-1, "Flow Step Toolbox Name", "Step Information")]
        [ReadonlyEditor]
        public string FlowStepToolboxName
        {
            get
            {
                if (WrappedStep == null) return "[no step]";

                // The name comes from the registering attribute when it has one, otherwise from
                // the method or class name. An empty string results only when an invoked method's
                // MethodInfo cannot be resolved.
                if (WrappedStep is InvokeMethodStep)
                {
                    System.Reflection.MethodInfo mi = (WrappedStep as InvokeMethodStep).GetMethodInfo();
                    if (mi != null)
                    {
                        AutoRegisterMethodAttribute attributeOnMethod = mi.GetCustomAttribute<AutoRegisterMethodAttribute>(true);
                        if (attributeOnMethod != null && attributeOnMethod.Name != null)
                        {
                            return attributeOnMethod.Name;
                        }

                        // Fallback - return the name of the method
                        return mi.Name;
                    }
                }
                else
                {
                    AutoRegisterStepAttribute autoregister = WrappedStep.GetType().GetCustomAttribute<AutoRegisterStepAttribute>(true);
                    if (autoregister != null && autoregister.Name != null)
                    {
                        return autoregister.Name;
                    }

                    // Fallback - return the class name as the toolbox name
                    return WrappedStep.GetType().Name;
                }

                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// Get the id of the flow step.
        /// </summary>
        /// <value>The id of the flow step.</value>
        [PropertyClassification(1, "Flow Step Id", "Step Information")]
        [ReadonlyEditor]
        public string FlowStepId
        {
            get
            {
                // Shows fixed text instead of the id when no step is wrapped.
                if (WrappedStep == null) return "[no wrapped step]";
                return this.Id;
            }
            set
            {
            }
        }

        protected override TorveNor.Design.Flow.Mapping.DataDescription[] FlowInputData
        {
            get
            {
                return this.flow == null ? null : this.flow.InputData;
            }
            set
            {
                // The setter does nothing without a flow or with an empty value. Otherwise each
                // non-null description is converted with FlowInputDataDescription.Create and
                // replaces the flow's whole Input array.
                if (flow == null || value.IsEmpty()) return;
                this.flow.Input = (value ?? new Mapping.DataDescription[0]).Where(dd => dd != null).Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the information in the current instance is valid.
        /// </summary>
        /// <returns>If the information is valid, returns null. If the information is not valid, returns <see cref="T:TorveNor.Design.ValidationIssue"/>.</returns>
        public override ValidationIssue[] GetValidationIssues()
        {
            // Gathers issues in stages: base issues, name, wrapped step, input mappings and
            // inputs, scenario outputs, connections of each exit point, sync-only rules,
            // self-calling subflows, production simulation and output type clashes. An
            // IFlowAwareValidationStep gets the final say over the whole list.
            List<ValidationIssue> errors = new List<ValidationIssue>();

            // The base method is called twice here; the first result is used only for the null
            // check.
            if (base.GetValidationIssues() != null)
            {
                errors.AddRange(base.GetValidationIssues());
            }

            // Annotation steps are exempt from the name check and from the whole mapping and
            // connection section below.
            if (!(this.WrappedStep is IAnnotationStep) && string.IsNullOrEmpty(this.Name))
            {
                errors.Add(new ValidationIssue(this, NAME_VALIDATION_REASON) { ReferenceProperty = "Name" });
            }

            if (this.WrappedStep != null)
            {
                AddValidationIssues(errors, this.WrappedStep);
            }
            else
            {
                // A missing wrapped step is reported as fatal and breaking, with "Step" as the
                // reference property.
                errors.Add(new ValidationIssue(this.Id, "Internal step not set.", String.Empty, BreakLevel.Fatal, "Step") { IsBreakingIssue = true });
            }


            if (!(this.WrappedStep is IAnnotationStep))
            {
                TorveNor.Design.Flow.Mapping.IInputMapping[] inputMapping = this.InputMapping;
                if (inputMapping != null && inputMapping.Length > 0)
                {
                    foreach (TorveNor.Design.Flow.Mapping.IInputMapping mapping in inputMapping)
                    {
                        AddValidationIssues(errors, mapping);
                    }
                }
                else if (inputMapping == null)
                    inputMapping = new TorveNor.Design.Flow.Mapping.IInputMapping[0];

                // There should be input mappings for all the data that this step inputs.
                foreach (TorveNor.Design.Flow.Mapping.DataDescription inputdata in this.InputData ?? new TorveNor.Design.Flow.Mapping.DataDescription[0])
                {
                    // Each input description validates itself; its issues are added unchanged.
                    var problems = inputdata.GetValidationIssues();
                    if (problems.IsNotEmpty())
                    {
                        errors.AddRange(problems);
                    }
                }

                Mapping.OutcomeScenarioData[] allOutcomeScenarios = null;
                // Reading OutcomeScenarios can throw, for example from a wrapped producer.
                // Catching it here turns the exception into a breaking issue so that the remaining
                // checks still run.
                try
                {
                    allOutcomeScenarios = OutcomeScenarios;
                }
                catch (Exception)
                {
                    errors.Add(new ValidationIssue(this, "Could not load outcome scenarios for step") { IsBreakingIssue = true });
                }

                if (allOutcomeScenarios != null)
                {
                    foreach (TorveNor.Design.Flow.Mapping.OutcomeScenarioData scenario in allOutcomeScenarios)
                    {
                        if (scenario.OutputData.IsNotEmpty())
                        {
                            foreach (TorveNor.Design.Flow.Mapping.DataDescription dd in scenario.OutputData)
                            {
                                var problems = dd.GetValidationIssues();
                                if (problems != null)
                                {
                                    errors.AddRange(problems);
                                }
                            }
                        }
                    }
                }

                // Every input needs a mapping. A missing one on an input that can be null is only
                // a warning, otherwise it is fatal. For example, an unmapped non-nullable "Amount"
                // gives a fatal "No mapping set for Amount." that points at the Amount property.
                foreach (DataDescription input in InputData ?? new DataDescription[0])
                {
                    if (FlowUtilities.GetMappingForInput(InputMapping, input.Name) == null)
                    {
                        if (input.CanBeNull)
                            errors.Add(new ValidationIssue("No mapping set for {0}.", input.Name) { Source = this, Level = BreakLevel.Warning, ReferenceProperty = input.Name });
                        else
                            errors.Add(new ValidationIssue("No mapping set for {0}.", input.Name) { Source = this, Level = BreakLevel.Fatal, ReferenceProperty = input.Name });
                    }
                }

                TorveNor.Design.Flow.Mapping.IOutputMapping[] outputMapping = this.OutputMapping;
                if (outputMapping != null && outputMapping.Length > 0)
                {
                    foreach (TorveNor.Design.Flow.Mapping.IOutputMapping mapping in outputMapping)
                    {
                        this.AddValidationIssues(errors, mapping);
                    }
                }
            }

            if (this.flow == null)
            {
                errors.Add(new ValidationIssue(this, "Flow step is not part of a flow.") { Level = BreakLevel.Fatal });
            }
            else if (!(this.WrappedStep is IAnnotationStep))
            {
                // Catch steps are gathered once for the loop below. An empty result becomes null
                // so that the catch check can be skipped cheaply.
                FlowStep[] catchSteps = flow.GetStepsOfType(typeof(Design.Flow.CoreSteps.CatchOutcomeStep));
                if (catchSteps.IsEmpty())
                    catchSteps = null;

                // Despite its name, this holds the connections leaving this step; they are counted
                // below per exit point name.
                StepConnection[] inboundConnectionsFromStep = this.flow.GetOutboundConnectionsFromStep(this);

                Mapping.OutcomeScenarioData[] thisStepScenarios = this.OutcomeScenarios;
                for (int x = 0; x < thisStepScenarios.Length; x++)
                {
                    Mapping.OutcomeScenarioData scenario = thisStepScenarios[x];
                    // Exit points named "Loop Back to Form" or "GO_TO_PRIOR_STEP" need no outgoing
                    // connection and are skipped.
                    if (!string.IsNullOrEmpty(scenario.ExitPointName) && string.Equals(scenario.ExitPointName, "Loop Back to Form") || string.Equals(scenario.ExitPointName, "GO_TO_PRIOR_STEP"))
                    {
                        continue;
                    }

                    // Each exit point needs exactly one outgoing connection. Zero is accepted only
                    // when some catch step reports that it handles the outcome, and that check is
                    // skipped when this step is itself a catch step. Two or more connections are
                    // always fatal; for example, "Done" wired to two targets gives "Outcome
                    // scenario 'Done' has more than one connection."
                    int numberOfInboundFromStep = inboundConnectionsFromStep.Count(sc => sc.FromOutcomeName == scenario.ExitPointName);
                    if (numberOfInboundFromStep == 1)
                    {
                        // Good!
                        continue;
                    }
                    else if (numberOfInboundFromStep == 0)
                    {
                        // is this dealt with in a catch step?
                        bool handledBySomething = false;
                        if (catchSteps != null && !(this.WrappedStep is Design.Flow.CoreSteps.CatchOutcomeStep))
                        {
                            foreach (FlowStep catchFlowStep in catchSteps)
                            {
                                if ((catchFlowStep.WrappedStep as Design.Flow.CoreSteps.CatchOutcomeStep).HandlesOutcome(catchFlowStep, scenario.ExitPointName, scenario.OutputData))
                                {
                                    handledBySomething = true;
                                }
                            }
                        }

                        if (!handledBySomething)
                            errors.Add(new ValidationIssue(this, string.Format("Outcome scenario '{0}' is not connected.", scenario.ExitPointName), string.Empty) { Level = BreakLevel.Fatal });
                    }
                    else
                    {
                        errors.Add(new ValidationIssue(this, string.Format("Outcome scenario '{0}' has more than one connection.", scenario.ExitPointName), string.Empty) { Level = BreakLevel.Fatal });
                    }
                }

                // A non-annotation step with no incoming connection cannot be reached, so this is
                // reported as fatal.
                StepConnection[] inboundConnections = this.flow.GetInboundConnectionsFromStep(this);
                if (inboundConnections == null || inboundConnections.Length == 0)
                {
                    errors.Add(new ValidationIssue(this, NO_INPUT_VALIDATION_REASON) { Level = BreakLevel.Fatal });
                }

                // A flow whose behavior allows only sync steps rejects any wrapped IAsyncStep. The
                // issue uses the constructor's default level.
                if (this.Flow.GetFlowBehavior().OnlySyncSteps && (this.WrappedStep is IAsyncStep))
                {
                    errors.Add(new ValidationIssue(this, "This flow only allows synchronous steps. This type of step is not allowed."));
                }
            }

            if (this.WrappedStep is Design.Flow.CoreSteps.LinkedFlowStep)
            {
                string subflowId = (this.WrappedStep as Design.Flow.CoreSteps.LinkedFlowStep).RegistrationId;
                // A linked flow that points at its own flow id gives only a warning, not an error.
                if (this.Flow != null && this.Flow.Id.Equals(subflowId))
                {
                    errors.Add(new ValidationIssue(this, "Warning: Flow calling itself as a subflow.") { Level = BreakLevel.Warning });
                }
            }

            // InProduction simulation would make ShouldUseSimulatedPath return a canned result
            // outside debugging and unit tests, so it is flagged as fatal.
            if (SimulatedOutputBehavior.Contains(OutputPathBehavior.InProduction))
            {
                errors.Add(new ValidationIssue(this, "'In Production' Simulation Behavior is active", "This step is using In Production simulation behavior so it will NOT be run when this flow is deployed.", BreakLevel.Fatal, "SimulatedOutputBehavior"));
            }


            // The type-clash check first collects every description that the flow inputs and all
            // steps' output mappings (this one included) provide under a name.
            var tempInput = new List<DataDescription>();
            if (this.Flow != null)
            {
                foreach (var ffi in Flow.Input ?? new FlowInputDataDescription[0])
                {
                    tempInput.Add(ffi.ToDataDescription() ?? new DataDescription());
                }
                foreach (var step in Flow.Steps)
                {
                    foreach (var outputMapping in step.OutputMapping ?? new TorveNor.Design.Flow.Mapping.IOutputMapping[0])
                    {
                        tempInput.AddRange(outputMapping.GetDataDescriptionForOutput() ?? new DataDescription[0]);
                    }
                }
            }

            var correctOutputs = new List<string>();
            foreach (var omapping in OutputMapping ?? new TorveNor.Design.Flow.Mapping.IOutputMapping[0])
            {
                foreach (var outputData in omapping.GetDataDescriptionForOutput() ?? new DataDescription[0])
                {
                    if (correctOutputs.Contains(outputData.Name)) continue;
                    correctOutputs.Add(outputData.Name);
                    // Each distinct output name of this step is checked once against that
                    // collection. Any entry with the same name but a different type name or list
                    // flag is flagged. For example, this step's "Count" as a single Int32 and
                    // another step's "Count" as an Int32 list give one issue.
                    if (tempInput.FirstOrDefault(d => d.Name == outputData.Name && (d.Type?.GetTypeName() != outputData.Type?.GetTypeName() || d.IsList != outputData.IsList)) != null)
                    {
                        errors.Add(new ValidationIssue(this, "Another step outputs '" + outputData.Name + "' but has declared it as a different type"));
                    }
                }
            }

            // Allow a validation step to perform additional validations on the flow steps and 
            // even replace them with new flow steps containing additional information.
            ValidationIssue[] stepErrors;
            // The step's result replaces the collected list entirely, so it can drop issues, add
            // issues or rewrite them.
            if (this.WrappedStep != null && this.WrappedStep is Interface.IFlowAwareValidationStep)
            {
                stepErrors = ((Interface.IFlowAwareValidationStep)this.WrappedStep).GetValidationIssues(errors.ToArray());
            }
            else
            {
                stepErrors = errors.ToArray();
            }

            return stepErrors;
        }

        protected override string GetParentFlowId()
        {
            // Returns the empty string rather than null when the step is not in a flow.
            return this.flow != null ? this.flow.Id : string.Empty;
        }

        #region Serialization
        /// <summary>
        /// Called by the XML serialization when the read process is complete.
        /// Placed here to do any work after the graph has been read.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();

            // Without a wrapped step there is nothing to wire up and no scenarios to repair
            // mapping types against.
            if (this.WrappedStep == null) return;

            // Re-links the freshly read wrapped step to the flow and to this FlowStep. Unlike the
            // Flow setter, this does not call AddedToFlow.
            if (this.WrappedStep is Interface.IFlowAwareStep)
            {
                ((Interface.IFlowAwareStep)this.WrappedStep).Flow = this.flow;
                ((Interface.IFlowAwareStep)this.WrappedStep).FlowStep = this;
            }

            if(this.outputMappings != null && this.outputMappings.Length > 0)
            {
                for(int x = 0; x < this.outputMappings.Length; x++)
                {
                    var om = this.outputMappings[x];
                    if (om == null) continue;
                    // An ArrayOutputMapping is converted into an ArrayFirstItemOutputMapping that
                    // keeps only its first sub-mapping. It is replaced in the array, and om is
                    // reassigned so the type repair below applies to the new object.
                    if (om is TorveNor.Design.Flow.Mapping.OutputImpl.ArrayOutputMapping)
                    {
                        var newOMapping = (TorveNor.Design.Flow.Mapping.OutputImpl.ArrayOutputMapping)om;
                        TorveNor.Design.Flow.Mapping.OutputImpl.ArrayFirstItemOutputMapping newMapping = 
                            new TorveNor.Design.Flow.Mapping.OutputImpl.ArrayFirstItemOutputMapping()
                            {
                                OutputDataName = newOMapping.OutputDataName,
                                OutputDataIsList = newOMapping.OutputDataIsList,
                                OutputDataTypeName = newOMapping.OutputDataTypeName,
                                OutputScenarioName = newOMapping.OutputScenarioName,
                                SubMapping = newOMapping.SubMappings?.FirstOrDefault()
                            };
                        this.outputMappings[x] = newMapping;
                        om = newMapping;
                    }
                    // A mapping with a blank type name takes the type name and list flag from the
                    // matching scenario output. The type name is empty when the description has no
                    // type, and the mapping is left alone when no scenario or output matches.
                    if (string.IsNullOrWhiteSpace(om.OutputDataTypeName))
                    {
                        TorveNor.Design.Flow.Mapping.OutcomeScenarioData scenario = (this.OutcomeScenarios ?? new TorveNor.Design.Flow.Mapping.OutcomeScenarioData[0]).FirstOrDefault(os => os.ExitPointName == om.OutputScenarioName);
                        if(scenario != null)
                        {
                            // fix missing types in output data
                            DataDescription dd = (scenario.OutputData ?? new DataDescription[0]).FirstOrDefault(d => d.Name == om.OutputDataName);
                            if(dd != null)
                            {
                                om.OutputDataTypeName = dd.Type != null ? dd.Type.Name : string.Empty;
                                om.OutputDataIsList = dd.IsList;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Outcome Scenarios


        /// <summary>
        /// Gets or sets a value indicating whether to add an additional output path to this step
        /// to indicate when the this step's code throws an exception.
        /// </summary>
        /// <value><c>true</c> if adding an additional output path to this step; otherwise, <c>false</c> (the default).</value>
        [PropertyClassification(1, "Add Outcome for Exception", "Outcomes")]
        public bool AddPathForException
        {
            get
            {
                return this.addPathForException;
            }
            set
            {
                // Setting the same value does nothing. A real change also announces the scenario,
                // output and HasOutcomes properties, because OutcomeScenarios gains or loses the
                // "On Exception" path.
                if (this.addPathForException == value) return;

                this.addPathForException = value;
                this.OnPropertyChanged("AddPathForException");

                this.OnPropertyChanged("OutcomeScenarios");
                this.OnPropertyChanged("OutputData");
                this.OnPropertyChanged("OutputMapping");
                this.OnPropertyChanged("HasOutcomes");
            }
        }


        [PropertyClassification(3, "Output Outcome Name", "Outcomes")]
        [PropertyHiddenByValue("HasOutcomes", false, true)]
        public bool OutputOutcomeName
        {
            // Backed by outputPathNameAsValue. When true, OutcomeScenarios clones the step's own
            // scenarios and adds an OUTCOME_NAME string output to each of them.
            get
            {
                return this.outputPathNameAsValue;
            }
            set
            {
                this.outputPathNameAsValue = value;
                this.OnPropertyChanged("OutputOutcomeName");
                this.OnPropertyChanged("OutputData");
                this.OnPropertyChanged("OutputMapping");

            }
        }

        [PropertyHidden]
        public bool HasOutcomes
        {
            get
            {
                // Computes the full OutcomeScenarios list; this is true whenever at least one
                // scenario exists.
                return !this.OutcomeScenarios.IsEmpty();
            }
        }
        

        public bool HasOutcomeData(string outcomePath)
        {
            Dictionary<string, TorveNor.Design.Flow.Mapping.DataDescription> dataDescriptions = new Dictionary<string, TorveNor.Design.Flow.Mapping.DataDescription>();

            // Uses FlowUtilities.AddDataForStep with mapping creation off, only to count what data
            // this step and outcome pair would provide.
            FlowUtilities.AddDataForStep(false, dataDescriptions, new FlowStepPathData(this, outcomePath));

            return dataDescriptions.Count > 0;
        }

        [PropertyHidden]
        private bool AllowPathExposeAsRule
        {
            get
            {
                try
                {
                    // The memo returns a value only once it has been computed. A thrown exception
                    // is logged and gives false without being memoized, so the next read tries
                    // again.
                    if (allowExposedAsRule.HasValue) return allowExposedAsRule.Value;

                    if (WrappedStep == null) return false;
                    if (!(WrappedStep is Design.Flow.Mapping.IDataProducer)) return false;
                    TorveNor.Design.Flow.Mapping.IDataProducer producer = (TorveNor.Design.Flow.Mapping.IDataProducer)WrappedStep;
                    TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] scenarios = producer.OutcomeScenarios;

                    // Allowed only when the wrapped producer has exactly one scenario with exactly
                    // one non-list output whose type is a QuameVex with a bool or enum native
                    // type. A single scenario with one bool output is allowed; two outputs, or one
                    // list output, are not.
                    if (scenarios != null && scenarios.Length == 1 && scenarios[0].OutputData != null && scenarios[0].OutputData.Length == 1)
                    {
                        if (!scenarios[0].OutputData[0].IsList)
                        {
                            if (scenarios[0].OutputData[0].Type is QuameVex type )
                            {
                                if (type.GetNativeType() == typeof(bool) || type.GetNativeType().IsEnum)
                                {
                                    this.allowExposedAsRule = true;
                                    return true;
                                }
                            }
                        }
                    }

                    this.allowExposedAsRule = false;
                    return false;
                }
                catch (Exception e)
                {
                    log.Error(e);
                    return false;
                }
            }
        }

        [PropertyClassification(2, "Output Data Changes", "Outcomes")]
        public bool OutputDataChanges
        {
            get { return this.outputDataChanges; }
            set { this.outputDataChanges = value; }
        }

        [PropertyHiddenByValue("AllowPathExposeAsRule", false, true)]
        [PropertyClassification(2, "Expose Step as a Rule", "Outcomes")]
        public bool ShowAsRule
        {
            get
            {
                // The stored flag is ignored while exposing is not allowed, so a step that loses
                // eligibility reads as false without clearing exposeAsRule.
                if (!this.AllowPathExposeAsRule) return false;
                
                return exposeAsRule;
            }
            set
            {
                // A real change announces every property derived from the rule mode: the
                // scenarios, the paths, the selected path, the no-data permission and the inputs.
                if (this.exposeAsRule == value) return;

                this.exposeAsRule = value;
                this.OnPropertyChanged("ShowAsRule");
                this.OnPropertyChanged("OutcomeScenarios");
                this.OnPropertyChanged("AllowPathNoDataAsOutcome");
                this.OnPropertyChanged("AllPaths");
                this.OnPropertyChanged("DemoSelectedPath");
                this.OnPropertyChanged("InputData");
                OnPropertyChanged("FlowInputData");
            }
        }

        [PropertyHiddenByValue("AllowPathNoDataAsOutcome", false, true)]
        [PropertyClassification(2, "Show No Data as Path", "Outcomes")]
        public bool AddPathForNoData
        {
            get
            {
                return addPathForNoData;
            }
            set
            {
                this.addPathForNoData = value;
                this.OnPropertyChanged("AddPathForNoData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        public bool AllowPathNoDataAsOutcome
        {
            get
            {
                // Rule mode already supplies fixed paths, so a no-data path is not offered
                // alongside it.
                if (ShowAsRule) return false;

                if (this.WrappedStep == null)
                    return false;

                if (!(this.WrappedStep is Design.Flow.Mapping.IDataProducer))
                    return false;

                TorveNor.Design.Flow.Mapping.IDataProducer producer = (TorveNor.Design.Flow.Mapping.IDataProducer)this.WrappedStep;
                TorveNor.Design.Flow.Mapping.OutcomeScenarioData[] scenarios = producer.OutcomeScenarios;

                // Requires exactly one producer scenario with at least one output, because the
                // no-data path is an alternative to that single data-carrying path.
                if (scenarios != null && scenarios.Length == 1 && scenarios[0].OutputData != null && scenarios[0].OutputData.Length > 0)
                    return true;

                return false;
            }
        }

        [PropertyClassification(5, "Cache Outcomes", "Outcomes")]
        public CachingType CacheType
        {
            get {
                return this.cacheType;
            }
            set {
                this.cacheType = value;
                this.OnPropertyChanged("CacheType");
                this.OnPropertyChanged("ShowCacheTimeSpan");
            }
        }

        [PropertyClassification(6, "Use Custom Cache Key", "Outcomes")]
        [PropertyHiddenByValue("ShowCacheTimeSpan", false, true)]
        public bool CustomCacheKey
        {
            get
            {
                return this.customCacheKey;
            }
            set
            {
                this.customCacheKey = value;
                this.OnPropertyChanged("CustomCacheKey");
                this.OnPropertyChanged("InputData");
            }
        }

        // The cache options are meaningful only when caching is switched on; this drives the
        // PropertyHiddenByValue attributes on CustomCacheKey and CacheTimeSpan.
        public bool ShowCacheTimeSpan { get { return this.CacheType != CachingType.None; } }

        [PropertyClassification(6, "Cache Timespan", "Outcomes")]
        [PropertyHiddenByValue("ShowCacheTimeSpan", false, true)]
        public TimeSpan CacheTimeSpan { get { return this._cacheTimeSpan; } set { this._cacheTimeSpan = value; } }

        [PropertyClassification(200, "Only Show Links On Hover", "Step Information")]
        public bool OnlyShowLinksOnHover
        {
            get
            {
                return this.onlyShowLinksOnHover;
            }
            set 
            {
                this.ChangeProperty(ref onlyShowLinksOnHover, value, "OnlyShowLinksOnHover");
            }
        }


        [EnumList(typeof(OutputPathBehavior))]
        [PropertyClassification(10, "Use Simulation Behavior", "Testing and Simulation")]
        public OutputPathBehavior[] SimulatedOutputBehavior
        {
            get
            {
                // Support Legacy DemoMode
                if (simluatedOutputPaths == null || simluatedOutputPaths.Length == 0)
                {
                    // Legacy conversion performed inside a getter. An empty array with demoMode
                    // true becomes a one-element array holding the enum's default value. demoMode
                    // is then set to null, so this runs only once per instance.
                    if (this.demoMode == true)
                    {
                        simluatedOutputPaths = new OutputPathBehavior[1];
                    }
                    else
                    {
                        simluatedOutputPaths = new OutputPathBehavior[0];
                    }
                    this.demoMode = null;
                }

                return simluatedOutputPaths;
            }
            set { 
                this.simluatedOutputPaths = value;
                this.OnPropertyChanged("SimulatedOutputBehavior");
                // Both "Inputs" and "InputData" are announced, because simulated paths add
                // "Simulation-" inputs.
                this.OnPropertyChanged("Inputs");
                this.OnPropertyChanged("InputData");
                OnPropertyChanged("FlowInputData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        
        [PropertyHidden(true)]
        public string[] AllPaths
        {
            get
            {
                // Lists the exit point names in scenario order; the first name is the default
                // chosen by DemoSelectedPath.
                return this.OutcomeScenarios.Select(oc => oc.ExitPointName).ToArray();
            }
        }

        [SkipInComparison]
        [PropertyClassification(11, "Simulation Selected Path", "Testing and Simulation")]
        [SelectStringEditor("AllPaths", SelectStringEditorType.DropdownList, true)]
        public string DemoSelectedPath
        {
            get
            {
                // Default to the first path

                if (AllPaths != null && AllPaths.Length > 0)
                {
                    // The getter corrects the stored value itself: null or a name no longer in
                    // AllPaths becomes the first path. For example, paths ["Yes","No"] with a
                    // stored "Maybe" make it "Yes", and when there are no paths it becomes null.
                    if (this.demoSelectedPath == null || !AllPaths.Contains(this.demoSelectedPath))
                    {
                        demoSelectedPath = AllPaths[0];
                    }
                }
                else
                {
                    demoSelectedPath = null;
                }

                return this.demoSelectedPath;
            }
            set 
            {
                this.demoSelectedPath = value;
                this.OnPropertyChanged("DemoSelectedPath");
                this.OnPropertyChanged("Inputs");
                this.OnPropertyChanged("InputData");
                OnPropertyChanged("FlowInputData");
            }
        }

        

        #region abstract

        /// <summary>
        /// Gets an array of outcome scenarios associated with the step.
        /// </summary>
        [PropertyHidden]
        public Mapping.OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // outcomeScenariosCache is filled below only while a flow engine is current, so at
                // design time the scenarios are recomputed on every read. ClearCaches empties it.
                if (this.outcomeScenariosCache != null)
                    return this.outcomeScenariosCache;

                List<Design.Flow.Mapping.OutcomeScenarioData> scenarios = new List<Design.Flow.Mapping.OutcomeScenarioData>();

                // Rule mode replaces the step's own scenarios with one path per possible value of
                // its single output.
                if (AllowPathExposeAsRule && ShowAsRule && WrappedStep is Design.Flow.Mapping.IDataProducer)
                {
                    Mapping.IDataProducer produceData = (Mapping.IDataProducer)WrappedStep;
                    Mapping.OutcomeScenarioData[] producersScenarios = produceData.OutcomeScenarios;
                    // The native type of the first output of the first producer scenario; bool is
                    // used when any part of that chain is missing.
                    Type t = producersScenarios?.FirstOrDefault()?.OutputData?[0]?.Type?.GetNativeType();
                    if (t == null) t = typeof(bool);

                    if (t == typeof(bool))
                    {
                        scenarios.Add(new Mapping.OutcomeScenarioData("True"));
                        scenarios.Add(new Mapping.OutcomeScenarioData("False"));
                        // A bool output gives "True" and "False", plus "Not Specified" when the
                        // output can be null.
                        if (producersScenarios != null && producersScenarios.Length > 0 && producersScenarios[0]?.OutputData?[0]?.CanBeNull == true)
                        {
                            scenarios.Add(new Mapping.OutcomeScenarioData("Not Specified"));
                        }
                    }
                    else
                    {
                        // An enum output gives one path per member name in Enum.GetNames order.
                        // For example, members Low and High give "Low", "High" and then "Not
                        // Specified" if the output can be null.
                        foreach (string member in Enum.GetNames(t))
                        {
                            scenarios.Add(new Mapping.OutcomeScenarioData(member));
                        }
                        if (producersScenarios[0].OutputData[0].CanBeNull)
                        {
                            scenarios.Add(new Mapping.OutcomeScenarioData("Not Specified"));
                        }

                    }
                }
                else
                {
                    if (WrappedStep is Mapping.IDataProducer)
                    {
                        // A step that preserves upgraded scenarios supplies them instead of its
                        // plain OutcomeScenarios list.
                        Mapping.IPreserveUpgradedScenarios preserveUpgraded = WrappedStep as Mapping.IPreserveUpgradedScenarios;
                        Mapping.OutcomeScenarioData[] stepOutcomeScenarios = preserveUpgraded == null
                            ? (WrappedStep as Mapping.IDataProducer).OutcomeScenarios
                            : preserveUpgraded.GetPreserveUpgradedScenarios()?.ToArray();
                        if (stepOutcomeScenarios != null && stepOutcomeScenarios.Length > 0)
                        {
                            // The scenarios are cloned when the outcome name will be added below,
                            // so the wrapped step's own scenario objects are never changed by this
                            // getter.
                            if (this.OutputOutcomeName)
                                scenarios.AddRange(
                                    stepOutcomeScenarios.Select(s => (Mapping.OutcomeScenarioData)s.CloneData())
                                    );
                            else
                                scenarios.AddRange(stepOutcomeScenarios);
                        }
                    }
                }
                // The no-data path is appended after the step's paths and before the exception
                // path.
                if (AllowPathNoDataAsOutcome && AddPathForNoData)
                {
                    scenarios.Add(new Mapping.OutcomeScenarioData(NO_DATA_PATH_NAME));
                }

                // The exception path carries four string outputs, named by the CatchExceptionStep
                // constants for the message, stack, type and full trace.
                if (AddPathForException)
                {
                    scenarios.Add(
                        new Design.Flow.Mapping.OutcomeScenarioData("On Exception", 
                            new DataDescription(new QuameVex(typeof(string)), Design.Flow.CoreSteps.CatchExceptionStep.EXCEPTION_MESSAGE_NAME)
                            ,new DataDescription(new QuameVex(typeof(string)), Design.Flow.CoreSteps.CatchExceptionStep.EXCEPTION_STACK_NAME)
                            ,new DataDescription(new QuameVex(typeof(string)), Design.Flow.CoreSteps.CatchExceptionStep.EXCEPTION_TYPE_NAME)
                            ,new DataDescription(new QuameVex(typeof(string)), Design.Flow.CoreSteps.CatchExceptionStep.EXCEPTION_FULL_TRACE)
                            ));
                }

                // Every scenario changed here was created or cloned by this call, so adding the
                // outcome name output does not touch objects owned by the wrapped step.
                if (this.OutputOutcomeName)
                {
                    foreach(var scenario in scenarios)
                    {
                        if (!(scenario.OutputData ?? new DataDescription[0]).Any(d => d.Name == OUTCOME_NAME))
                            scenario.AddOutputData(new DataDescription(new QuameVex(typeof(string)), OUTCOME_NAME));
                    }
                }

                // The cache is stored after the StepDataChanges output is appended below, so
                // cached calls at run time return the same scenarios as the first call.
                if (outputDataChanges)
                {
                    // Each scenario is rebuilt from its exit name and outputs, then a
                    // StepDataChanges output of ValueComparisonResult type is added. This applies
                    // to the exception and no-data paths too.
                    List<Mapping.OutcomeScenarioData> copiedScenarios = new List<Mapping.OutcomeScenarioData>();
                    foreach (Mapping.OutcomeScenarioData scenario in scenarios)
                    {
                        Mapping.OutcomeScenarioData copyScenario = new Mapping.OutcomeScenarioData(scenario.ExitPointName, scenario.OutputData);
                        copyScenario.AddOutputData(new Mapping.DataDescription(typeof(TorveNor.Utilities.Data.ObjectComparison.ValueComparisonResult), "StepDataChanges", true));
                        copiedScenarios.Add(copyScenario);
                    }
                    scenarios = copiedScenarios;
                }
                // Cached only during execution, so designer edits are always seen while no engine
                // is current.
                if (FlowEngine.GetCurrentEngine(false) != null) outcomeScenariosCache = scenarios.ToArray();
                return scenarios.ToArray();
            }
        }

        #endregion
        #endregion

        #region Implementation of IDataDesignProvider

        public void Start(string flowTrackingID, string stepTrackingID, TorveNor.Design.Flow.Mapping.FlowStateData data, AbstractFlowTrackingData trackingData, RunningStepData currentStepData)
        {
            // Order of the run: unit-test hook, execution counter, profiler label, profile scope,
            // BeginRunStep, conditional pre-run, input building, then either a simulated result or
            // a real run. Exceptions from the run are caught below and reported to the engine.
            this.RunStepUnitTests(trackingData);
            var startTime = DateUtilities.Now();
            TorveNor.Utilities.Profiler.Heartbeat.CaptureHeartbeat.CurrentCaptureData.NumberOfFlowStepExecutions += 1;

            // The label is built once, for example step "Calc" wrapping class "AddStep" gives
            // "Calc [AddStep]". An InvokeMethodStep uses its ToString text instead of its class
            // name.
            if (this.profileName == null && TorveNor.Utilities.Profiler.ProfilerService.IsProfilingOn())
            {
                lock (this)
                {
                    this.profileName = Name ?? "";
                    if (WrappedStep != null)
                    {
                        if (WrappedStep.GetType().Name.Contains("InvokeMethodStep"))
                        {
                            profileName += " [" + WrappedStep.ToString() + "]";
                        }
                        else
                        {
                            profileName += " [" + WrappedStep.GetType().Name + "]";
                        }
                    }
                }
            }

            using (TorveNor.Utilities.Profiler.ProfilerService.StartProfile(TorveNor.Utilities.Profiler.ProfilerType.FlowStep, this.profileName ?? "Not Known"))
            {
                this.BeginRunStep(currentStepData, flowTrackingID, stepTrackingID, data);

                // A non-null PreRun result ends the step at once and is reported as Done. No
                // inputs are built, and this happens outside the try block, so exceptions here are
                // not turned into a step error.
                if (this.WrappedStep is IConditionalRunStep)
                {
                    ResultData shortCircuitResultData = (this.WrappedStep as IConditionalRunStep).PreRun(data);
                    if (shortCircuitResultData != null)
                    {
                        FlowEngine currentEngine = FlowEngine.GetCurrentEngine(false) ?? FlowEngine.GetEngine(flowTrackingID);
                        currentEngine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, new ResultData[] { shortCircuitResultData });
                        return; 
                    }
                }

                try
                {
                    // Only an IDataConsumer step gets mapped input values; other steps start with
                    // the shared empty list.
                    List<TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure> dataValues = EMPTYDATA;
                    TorveNor.Design.Flow.Mapping.IInputMapping[] inputMapping = this.InputMapping;
                    if (this.WrappedStep is TorveNor.Design.Flow.Mapping.IDataConsumer)
                    {
                        dataValues = this.BuildMappingData(data);
                    }
                    // The custom key is read through the "CacheKey" input mapping as a string and
                    // added as an input value, so RunStepInternal finds it in the step's start
                    // data.
                    if (CustomCacheKey)
                    {
                        var mapping = FlowUtilities.GetMappingForInput(InputMapping, "CacheKey");
                        if (mapping != null)
                        {
                            if (dataValues == EMPTYDATA)
                            {
                                dataValues = new List<KeyValuePairDataStructure>();
                            }
                            dataValues.Add(new KeyValuePairDataStructure("CacheKey", mapping.GetInputValue(null, data, new QuameVex(typeof(string)), false, "CacheKey")));
                        }
                    }

                    // Simulation returns a result named after the selected path without running
                    // the wrapped step, and reports it to the engine as Done.
                    if (this.ShouldUseSimulatedPath(trackingData.GetTopTrackingData()) && !string.IsNullOrEmpty(this.DemoSelectedPath))
                    {
                        Mapping.OutcomeScenarioData scenario = GetOutcomeScenarioByName(this.DemoSelectedPath);
                        ResultData rd = new ResultData(this.DemoSelectedPath);
                        if (scenario.OutputData != null && scenario.OutputData.Length > 0)
                        {
                            foreach (Mapping.DataDescription outputData in scenario.OutputData)
                            {
                                // Each simulated output is read from its "Simulation-" input
                                // mapping. A missing or IgnoreInputMapping leaves that output
                                // unset in the result.
                                Mapping.IInputMapping mapping = FlowUtilities.GetMappingForInput(InputMapping, "Simulation-" + outputData.Name);
                                if (mapping == null || mapping is IgnoreInputMapping)
                                {
                                    continue;
                                }
                                rd[outputData.Name] = mapping.GetInputValue(null, data, outputData.Type, outputData.IsList, outputData.Name);
                            }
                        }
                        FlowEngine currentEngine = FlowEngine.GetCurrentEngine(false) ?? FlowEngine.GetEngine(flowTrackingID);
                        StepStartData stepsData = new StepStartData(dataValues.ToArray(), flowTrackingID, stepTrackingID);
                        currentEngine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, new ResultData[] { rd });
                    }
                    else
                    {
                        // Real run. Timing is measured from just before profiling started, and the
                        // step is logged as an error when it is slower than GetLogThreshold. With
                        // the threshold at 1000, a 1500 ms run is logged.
                        this.RunStepInternal(flowTrackingID, stepTrackingID, dataValues.ToArray(), trackingData);
                        if (!string.IsNullOrEmpty(flowTrackingID))
                        {
                            var timeTakenForStep = (DateUtilities.Now() - startTime).TotalMilliseconds;
                            if (this.GetLogThreshold() > 0 && timeTakenForStep > this.GetLogThreshold())
                            {
                                log.Error($"Step {this.Name}/{this.WrappedStep?.GetType().Name ?? "No Step"} in Flow {this.Flow.Name}"
                                        + $" took {timeTakenForStep} milliseconds to execute");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Non-catchable flow exceptions are rethrown, so the engine's Error handler
                    // and the flow's catch logic never see them.
                    NonCatchableFlowException nonCatchable = ExceptionUtilities.GetNonCatchableException(ex);
                    if(nonCatchable != null)
                    {
                        throw nonCatchable;
                    }

                    // Reflection wrappers are removed first, so the reported message is the real
                    // cause rather than an invocation wrapper.
                    ex = ExceptionUtilities.GetFirstNonReflectionException(ex);

                    if (log.IsDebugEnabled)
                    {
                        log.Debug("Exception running step " + ex.Message + Environment.NewLine + ex.ToString());
                    }
                    this.StepError(currentStepData, flowTrackingID, stepTrackingID, data, ex);


                    var stepName = this.WrappedStep == null ? "No Step" : this.WrappedStep.GetType().Name;
                    if (this.WrappedStep is Design.Flow.StepImplementations.InvokeMethodStep)
                    {
                        stepName = (this.WrappedStep as Design.Flow.StepImplementations.InvokeMethodStep).MethodName;
                    }
                    FlowEngine engine = (FlowEngine.GetCurrentEngine(false) ?? FlowEngine.GetEngine(flowTrackingID));
                    // Business-rule and API exceptions pass through unchanged; anything else is
                    // wrapped with the step and flow names. For example, Name "Calc", method
                    // "Add", flow "Main" and message "Bad input" give "Error running step
                    // Calc[Add] in flow [Main]: Bad input".
                    engine.Error(flowTrackingID, stepTrackingID, ((ex is BusinessRuleException) || (ex is APIException)
                        ? ex
                        : new ErrorRunningFlowStep(string.Format("Error running step {0}[{3}] in flow [{1}]: {2}", Name, this.Flow.Name, ex.Message, stepName)
                        , ex, stepTrackingID, flowTrackingID, ex.Message)), Name, this.Flow.Name, this.WrappedStep == null ? "No Step" : this.WrappedStep.GetType().Name, this, currentStepData);
                }
            }
        }

        // Produces one name and value pair per mapped consumer input. Inputs with no mapping or an
        // IgnoreInputMapping are left out. Values whose runtime type does not fit the declared
        // native type are converted, and arrays are converted element by element.
        internal List<TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure> BuildMappingData(TorveNor.Design.Flow.Mapping.FlowStateData data)
        {
            List<TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure> dataValues = new List<TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure>();
            TorveNor.Design.Flow.Mapping.IDataConsumer consumer = (TorveNor.Design.Flow.Mapping.IDataConsumer)this.WrappedStep;

            var listOfInputParameters = consumer.InputData?.ToList();
            // Upgrade-preserved inputs are appended to the consumer's declared inputs, in the same
            // way as in the InputData property.
            if (consumer is TorveNor.Design.Flow.Mapping.IPreserveUpgradedInputs)
            {
                var newInputs = (consumer as TorveNor.Design.Flow.Mapping.IPreserveUpgradedInputs).GetPreserveUpgradedDataDescriptionsForInputs(GetInputMappingsWithoutProcessing(), listOfInputParameters.ToArray());
                if (newInputs != null && newInputs.Any())
                {
                    listOfInputParameters.AddRange(newInputs);
                }
            }

            if (listOfInputParameters != null && listOfInputParameters.Any())
            {
                foreach (TorveNor.Design.Flow.Mapping.DataDescription input in listOfInputParameters)
                {
                    TorveNor.Design.Flow.Mapping.IInputMapping mapping = FlowUtilities.GetMappingForInput(InputMapping, input.Name);
                    if (mapping == null || mapping is IgnoreInputMapping)
                    {
                        continue;
                    }

                    // The declared native type is what the wrapped step expects; the mapped value
                    // is checked against it before being passed on.
                    Type underlyingType = TorveNor.Utilities.Data.DataUtilities.GetNativeType(input);
                    object inputValue = mapping.GetInputValue(consumer, data, input.Type, input.IsList, input.Name);

                    // Try to do type conversion if the data value is not type compatible.
                    if (inputValue != null && !underlyingType.IsAssignableFrom(inputValue.GetType()))
                    {
                        // For arrays, Nullable wrappers are stripped from both element types, so
                        // int and int? count as the same and are not converted.
                        if (underlyingType.IsArray)
                        {
                            Type elementType = underlyingType.GetElementType();
                            Type inputValueElementType = inputValue.GetType().GetElementType();

                            if (elementType.IsNullable())
                            {
                                elementType = System.Nullable.GetUnderlyingType(elementType);
                            }

                            if (inputValueElementType.IsNullable())
                            {
                                inputValueElementType = System.Nullable.GetUnderlyingType(inputValueElementType);
                            }

                            // When the element types differ, each element is converted to the
                            // declared element type. For example, a string array {"1","2"} for an
                            // int[] input is converted value by value.
                            if (elementType != inputValueElementType)
                            {
                                System.Collections.ArrayList convertedValues = new System.Collections.ArrayList();
                                foreach (object value in (Array)inputValue)
                                {
                                    convertedValues.Add(this.DoConversion(underlyingType.GetElementType(), value, input.Name));
                                }
                                // ArrayList.ToArray cannot place null in a value-type array, so
                                // any null result turns an int[] target into an int?[] instead.
                                if (elementType.IsValueType && convertedValues.ToArray().Any(v => v == null))
                                {
                                    elementType = typeof(Nullable<>).MakeGenericType(elementType);
                                }
                                inputValue = convertedValues.ToArray(elementType);
                            }
                        }
                        else
                        {
                            // A non-array value is converted as a whole to the declared native
                            // type.
                            inputValue = this.DoConversion(underlyingType, inputValue, input.Name);
                        }
                    }

                    dataValues.Add(new TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure(input.Name, inputValue));
                }
            }
            return dataValues;
        }

        internal void SendDebugEventProxy(string flowTrackingID, AbstractFlowTrackingData trackingData, StepStartData stepStartData)
        {
        }
        // Decides whether a canned simulated result replaces the real run. InProduction applies
        // only when the run is neither debugging nor unit testing, InDebugger only when debugging,
        // and InUnitTests only when unit testing. For example, {InDebugger} during a normal run
        // gives false, so the step really runs.
        private bool ShouldUseSimulatedPath(AbstractFlowTrackingData data)
        {
            if (this.simluatedOutputPaths == null || this.simluatedOutputPaths.Length == 0) return false;

            // The debug flag comes from the given tracking data, while the unit-test flag always
            // comes from its top-level tracking data.
            bool debug = data.DebugFlow;
            bool unitTest = data.GetTopTrackingData().UnitTesting;

            if (this.simluatedOutputPaths.Contains(OutputPathBehavior.InProduction) && !debug && !unitTest) return true;
            if (this.simluatedOutputPaths.Contains(OutputPathBehavior.InDebugger) && debug) return true;
            if (this.simluatedOutputPaths.Contains(OutputPathBehavior.InUnitTests) && unitTest) return true;


            return false;
        }

        /// <summary>
        /// This runs a resultstep while (if so coded) will callback for an async step, only to have it push a reply when done. Must pass stepTrackingID.
        /// </summary>
        /// <param name="flowTrackingID">Flow tracking ID.</param>
        /// <param name="stepTrackingID">Step tracking ID.</param>
        /// <param name="stepRunDataValues">Step run data values.</param>
        /// <param name="trackingData">Tracking data.</param>
        /// <returns></returns>
        internal ResultData RunStepInternal(string flowTrackingID, string stepTrackingID, TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure[] stepRunDataValues, AbstractFlowTrackingData trackingData)
        {
            // Tracking data is looked up by flow tracking id when the caller passed none.
            if (trackingData == null && flowTrackingID != null)
            {
                trackingData = FlowEngine.GetFlowTrackingData(flowTrackingID);
            }

            Design.Flow.StepStartData stepStartData = new StepStartData(stepRunDataValues.ToArray(), flowTrackingID, stepTrackingID);
            // With OutputDataChanges on, the flow state before the step is written into the start
            // data under BEFORE_STATE_DATA.
            if (this.outputDataChanges)
            {
                stepStartData["BEFORE_STATE_DATA"] = Design.ConfigurationStorage.Attributes.WritableHelper.Write(trackingData.LastFlowStateData);
            }

            ResultData rd = null;

            //** Setup Cache key
            string keyFlowStep = null;
            // Only Global and PerUser caching build a key; a null key disables every cache step
            // below.
            if (CacheType == CachingType.Global || CacheType == CachingType.PerUser)
            {
                // A custom key that is not a string reads as null here, so nothing is cached for
                // that run.
                if (CustomCacheKey)
                {
                    keyFlowStep = stepStartData["CacheKey"] as string;
                }
                else
                {
                    // The built key is "flowId|stepId" followed by "name=value" for each input,
                    // with no separator between entries. For example, flow "F", step "S" and
                    // inputs a=5 and b=null give "F|Sa=5b=novalue".
                    var sb = new StringBuilder();
                    sb.Append(Flow.Id).Append("|").Append(this.Id);
                    if (stepRunDataValues.Length != 0)
                    {
                        foreach (TorveNor.Design.Flow.Mapping.KeyValuePairDataStructure kvds in stepRunDataValues)
                        {
                            sb.Append(kvds.Key).Append("=");
                            // Null values are written as "novalue", so a null input and an absent
                            // input give different keys.
                            if (kvds.Value == null)
                            {
                                sb.Append("novalue");
                            }
                            else if (kvds.Value is IFlowEngineCacheKeyObject)
                            {
                                // An IFlowEngineCacheKeyObject contributes its key members, each
                                // followed by "-", with "__" written for a null member. For
                                // example, members (7, null) give "7-__-".
                                try
                                {
                                    foreach (object member in (kvds.Value as IFlowEngineCacheKeyObject).GetFlowCacheKey())
                                    {
                                        if (member == null)
                                        {
                                            sb.Append("__");
                                        }
                                        else
                                        {
                                            sb.Append(member);
                                        }
                                        sb.Append("-");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // On failure, the value's ToString text is appended after any
                                    // members that were already written, and key building
                                    // continues.
                                    log.Exception("Could not compute cache key for {0} in step {1}. {2}", kvds.Value?.GetType(), Name, ex.ToString());
                                    sb.Append(kvds.Value.ToString());
                                }
                            }
                            else
                            {
                                sb.Append(kvds.Value ?? "novalue");
                            }
                        }
                    }
                    // PerUser keys get the GetUserId text appended at the end.
                    if (CacheType == CachingType.PerUser)
                    {
                        sb.Append(GetUserId());
                    }

                    keyFlowStep = sb.ToString();
                }
            }


            if (keyFlowStep != null)
            {
                // Double-checked lock, so that concurrent first runs create only one cache.
                if (this.FlowResultCache == null)
                {
                    lock (this)
                    {
                        if (this.FlowResultCache == null)
                        {
                            this.CreateCache();
                        }
                    }
                }

                // A hit counts only while its stored expiry is later than the current time. The
                // run is then left out of history, reported as Done, and the same cached
                // ResultData instance is returned.
                Tuple<ResultData, DateTime> result = this.FlowResultCache[keyFlowStep];
                if (result != null && result.Item2 > DateUtilities.FastNow())
                {
                    // STEP RESULT IS CACHED
                    RunningStepData stepData = trackingData.GetFlowStepRunData(stepTrackingID, false);
                    if (stepData != null)
                        stepData.excludeFromHistory = true;

                    if (!string.IsNullOrEmpty(flowTrackingID))
                    {
                        FlowEngine currentEngine = FlowEngine.GetCurrentEngine(false) ?? FlowEngine.GetEngine(flowTrackingID);
                        currentEngine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, new ResultData[] { result.Item1 });
                    }

                    rd = result.Item1;
                    return rd;
                }
            }

            // Sync steps run inline, and the result is cached and reported before this method
            // returns.
            if (this.WrappedStep is ISyncStep)
            {
                // An EndStep result is reported through FlowDone on FlowEngine.CurrentEngine
                // instead of through Done, because it finishes the whole flow.
                if (this.WrappedStep is Design.Flow.StepImplementations.EndStep)
                {
                    rd = ((ISyncStep)this.WrappedStep).Run(stepStartData);
                    if (keyFlowStep != null)
                        this.FlowResultCache[keyFlowStep] = new Tuple<ResultData, DateTime>(rd, DateUtilities.FastNow().Add(this.CacheTimeSpan));

                    if (!string.IsNullOrEmpty(flowTrackingID))
                        FlowEngine.CurrentEngine.FlowDone(flowTrackingID, stepTrackingID, rd);
                }
                else
                {
                    rd = ((ISyncStep)this.WrappedStep).Run(stepStartData);

                    if (!string.IsNullOrEmpty(stepStartData.FlowTrackingID))
                    {
                        // The start data is copied onto the running step record only when the step
                        // has ReferenceOutputMapping entries, with values taken without
                        // preprocessing.
                        Mapping.IOutputMapping[] pathMappings = 
                            this.outputMappings != null 
                            ? this.outputMappings.OfType<Design.Flow.Mapping.OutputImpl.ReferenceOutputMapping>().ToArray()
                            : new Design.Flow.Mapping.IOutputMapping[0];
                        if (pathMappings.Length != 0)
                        {
                            RunningStepData stepData = trackingData.GetFlowStepRunData(stepStartData.StepTrackingID, false);
                            stepData.StepStartData = stepStartData.GetDataValues() == null 
                                                    ? new TorveNor.ServiceLayer.Services.ContextData.DataPair[0]
                                                    : stepStartData.GetDataValues().Select(p => new TorveNor.ServiceLayer.Services.ContextData.DataPair(p.Key, p.GetValueWithoutPreprocessing())).ToArray();
                        }
                    }

                    // Save to cache
                    if (keyFlowStep != null)
                        this.FlowResultCache[keyFlowStep] = new Tuple<ResultData, DateTime>(rd, DateUtilities.FastNow().Add(this.CacheTimeSpan));

                    // Without a flow tracking id, nothing is reported to the engine; the caller
                    // just gets the result back.
                    if (!string.IsNullOrEmpty(flowTrackingID))
                    {
                        FlowEngine currentEngine = FlowEngine.GetCurrentEngine(false) ?? FlowEngine.GetEngine(flowTrackingID);
                        currentEngine.Done(flowTrackingID, stepTrackingID, this.Flow, this, trackingData, new ResultData[] { rd });
                    }
                }
            }
            else if (this.WrappedStep is IAsyncStep)
            {
                // Async steps only start here and return no result. The cache key travels inside
                // their start data, so whatever handles their reply can cache it.
                if (keyFlowStep != null)
                {
                    stepStartData.Data[FLOW_STEP_CACHE_NAME] = keyFlowStep;
                }

                // For async steps, the start data is always copied onto the running step record,
                // whatever output mappings exist.
                RunningStepData stepData = trackingData.GetFlowStepRunData(stepStartData.StepTrackingID, false);
                stepData.StepStartData = stepStartData.GetDataValues() == null
                                            ? new TorveNor.ServiceLayer.Services.ContextData.DataPair[0]
                                            : stepStartData.GetDataValues().Select(p => new TorveNor.ServiceLayer.Services.ContextData.DataPair(p.Key, p.GetValueWithoutPreprocessing())).ToArray();

                ((IAsyncStep)this.WrappedStep).Start(stepStartData);
            }
            else
            {
                // A wrapped step that implements neither ISyncStep nor IAsyncStep cannot be run by
                // this method.
                throw new Exception("unknown step type");
            }

            return rd;
        }

        #endregion

        #region Designer positioning

        /// <summary>
        /// Gets or sets the x coordinate of the design pint of the flow step.
        /// </summary>
        /// <value>The left position.</value>
        [SecondaryComparison]
        [PropertyClassification(10, "Left", "Step Information", "Designer Position")]
        public int X
        {
            get
            {
                return this.x;
            }
            set
            {
                // Moving horizontally can change the swimlane the step falls in, so OverrideColor
                // is announced as well.
                if (this.x == value) return;
                this.x = value;
                this.OnPropertyChanged("X");
                this.OnPropertyChanged("OverrideColor");
            }
        }

        /// <summary>
        /// Gets or sets the y coordinate of the design point.
        /// </summary>
        /// <value>The top.</value>
        [SecondaryComparison]
        [PropertyClassification(20, "Top", "Step Information", "Designer Position")]
        public int Y
        {
            get
            {
                return this.y;
            }
            set
            {
                if (this.y == value) return;
                this.y = value;
                this.OnPropertyChanged("Y");
            }
        }

        /// <summary>
        /// Returns the swimlane that this step belongs to.
        /// </summary>
        public Design.Flow.CoreSteps.SwimLaneStep GetSwimLane()
        {
            if (this.Flow != null)
            {
                FlowStep[] swimlanes = this.Flow.GetStepsOfType(typeof(Design.Flow.CoreSteps.SwimLaneStep));
                if (swimlanes == null || swimlanes.Length == 0)
                {
                    return null;
                }
                // The first swimlane whose span from X to X+Width contains this step's X is
                // chosen, with both edges included. For example, a lane at X=100 with Width=300
                // contains X=400 but not X=401.
                FlowStep swimlane = swimlanes.FirstOrDefault(s => this.X >= s.X && !(this.X > s.X + s.Width));
                if (swimlane != null)
                    return swimlane.WrappedStep as Design.Flow.CoreSteps.SwimLaneStep;
            }

            return null;
        }

        [PropertyClassification(2, "Override Color", "Common Properties")]
        [PropertyHiddenByValue("IsHtmlMode", true, true)]
        public override NorbeTix.UI.Utilities.DesignerColor OverrideColor
        {
            get
            {
                // Colour precedence: an explicitly set colour, then the colour of a lane that
                // colours its steps (never for a swimlane step itself), then the step type's
                // default colour, otherwise null.
                NorbeTix.UI.Utilities.DesignerColor color = base.OverrideColor;
                if (color != null) return color;

                // Grab override color from swimlane if appropriate
                Design.Flow.CoreSteps.SwimLaneStep swimlaneStep = GetSwimLane();
                if (swimlaneStep != null && swimlaneStep != this.WrappedStep && !(this.WrappedStep is Design.Flow.CoreSteps.SwimLaneStep) && swimlaneStep.ColorStepsInLane)
                    return swimlaneStep.SwimlaneColor;

                // Otherwise fall back to the default for this type of step (if any)
                if (this.WrappedStep is IStepWithDefaultBackgroundColor)
                    return (this.WrappedStep as IStepWithDefaultBackgroundColor).GetDefaultColor();

                // Otherwise we don't have one.
                return color;
            }
            set
            {
                base.OverrideColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the step's width.
        /// </summary>
        /// <value>The step's width.</value>
        [SecondaryComparison]
        [PropertyClassification(30, "Width", "Step Information", "Designer Position")]
        [PropertyHiddenByValue("IsHtmlMode", true, true)]
        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                if (this.width == value) return;
                this.width = value;
                this.OnPropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the step's height.
        /// </summary>
        /// <value>The step's height.</value>
        [SecondaryComparison]
        [PropertyClassification(40, "Height", "Step Information", "Designer Position")]
        [PropertyHiddenByValue("IsHtmlMode", true, true)]
        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                if (this.height == value) return;
                this.height = value;
                this.OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        /// <value>The angle.</value>
        [SecondaryComparison]
        [PropertyClassification(44, "Angle", "Step Information", "Designer Position")]
        [PropertyHiddenByValue("IsHtmlMode", true, true)]
        public double Angle
        {
            get
            {
                return this.angle;
            }
            set
            {
                ChangeProperty(ref this.angle, value, "Angle");
            }
        }

        [SecondaryComparison]
        [PropertyClassification(45, "Z-Order", "Step Information", "Designer Position")]
        [PropertyHiddenByValue("IsHtmlMode", true, false)]
        public int ZOrder
        {
            get
            {
                return this.zorder;
            }
            set
            {
                if (this.zorder == value) return;
                this.zorder = value;
                this.OnPropertyChanged("ZOrder");
            }
        }
        #endregion

        #region Mapping

        // Returns the stored array when present; otherwise it goes through OutputMapping, which
        // runs CheckMapping.
        public Mapping.IOutputMapping[] GetMappingsWithoutProcessing()
        {
            if (this.outputMappings == null)
                return this.OutputMapping;

            return this.outputMappings;
        }

        /// <summary>
        /// Gets or sets the mapping for outputing data from this step.
        /// </summary>
        [PropertyHidden]
        public TorveNor.Design.Flow.Mapping.IOutputMapping[] OutputMapping
        {
            get
            {
                // This can cost a lot with recomputation
                if (this.outputMappings != null && FlowEngine.GetCurrentEngine(false) != null)
                    return outputMappings;
                // Outside execution, the mappings are memoized in the scoped context under "OUTM "
                // plus the step id. When nothing is memoized, CheckMapping rebuilds them before
                // they are stored.
                if (TorveNor.ServiceLayer.ScopedVariableContext.GetContext() != null)
                {
                    object cached = TorveNor.ServiceLayer.ScopedVariableContext.GetContext().GetValue("OUTM " + this.Id);
                    if (cached != null)
                        return (Mapping.IOutputMapping[])cached;
                }
                this.CheckMapping();
                if (TorveNor.ServiceLayer.ScopedVariableContext.GetContext() != null)
                {
                    TorveNor.ServiceLayer.ScopedVariableContext.GetContext().SetValue("OUTM " + this.Id, outputMappings);
                }

                return this.outputMappings;
            }
            set
            {
                log.Debug("Setting new mappings...");
                foreach(var o in this.outputMappings ?? new TorveNor.Design.Flow.Mapping.IOutputMapping[0])
                {
                    log.Debug("New mapping: {0}:{1} - {2}", o.OutputScenarioName, o.OutputDataName, o.GetType().Name);
                }
                log.Debug(".. new mappings set");
                // Assigning replaces the array as a whole, and FlowUtilities.RefreshCachedLookups
                // updates the derived lookups for this step.
                this.outputMappings = value;
                FlowUtilities.RefreshCachedLookups(this);
                OnPropertyChanged("OutputMapping");
            }
        }

        internal void ClearCachedOutputMapping()
        {
            // This clears the entire scoped context, not just this step's "OUTM" entry, so
            // memoized input and data descriptions are dropped too.
            TorveNor.ServiceLayer.ScopedVariableContext.ClearContext();
        }

        internal TorveNor.Design.Flow.Mapping.IOutputMapping[] GetMappingsWithoutCheck()
        {
            return outputMappings;
        }

        internal void CheckMapping()
        {
            // Reconciles the stored output mappings with the current scenarios. It keeps matching
            // mappings, fills in missing type names, creates defaults for unmapped outputs and
            // removes mappings that no longer match an output. Whatever is removed is kept in
            // oldMappings.
            MappingDataList allMappingData = new MappingDataList(this.outputMappings);
            // Keys have the form "exit.name.typeName.isList"; for example, output Total of type
            // Int32 on path Success gives "Success.Total.Int32.False".
            Dictionary<string, Mapping.DecisionsType> allProducedData = new Dictionary<string, Mapping.DecisionsType>();
            Mapping.OutcomeScenarioData[] thisStepScenarios = this.OutcomeScenarios;
            for (int i = 0; i < thisStepScenarios.Length; i++)
            {
                TorveNor.Design.Flow.Mapping.OutcomeScenarioData scenario = thisStepScenarios[i];
                if (scenario.OutputData == null || scenario.OutputData.Length == 0)
                {
                    continue;
                }
                // A wrapped step may provide its own default mapping for outputs that have no
                // stored or recovered mapping.
                IDefaultOutputMappingStep defaultMappingStep = this.WrappedStep as IDefaultOutputMappingStep;
                foreach (TorveNor.Design.Flow.Mapping.DataDescription data in scenario.OutputData)
                {
                    if (string.IsNullOrEmpty(data.Name))
                    {
                        continue;
                    }
                    // Outputs without a name are skipped, so they never get a mapping and never
                    // keep one alive.
                    allProducedData[scenario.ExitPointName + "." + data.Name + "." + (data.Type == null ? string.Empty : data.Type.Name) + "." + data.IsList] = data.Type;
                    Mapping.IOutputMapping currentMapping = allMappingData.GetMapping(scenario.ExitPointName, data.Name);
                    Mapping.IOutputMapping customMapping = currentMapping;
                    if (currentMapping != null)
                    {
                        // A stored mapping with an empty type name is upgraded in place from the
                        // output description before it is compared.
                        if (string.IsNullOrEmpty(customMapping.OutputDataTypeName))
                        {
                            customMapping.OutputDataTypeName = data.Type == null ? null : data.Type.Name;
                            customMapping.OutputDataIsList = data.IsList;
                        }
                        // A mapping that differs in scenario, name, type name or list flag is
                        // treated as missing, so a default is created for the output.
                        if (customMapping.OutputScenarioName != scenario.ExitPointName || customMapping.OutputDataName != data.Name || customMapping.OutputDataTypeName != (data.Type == null ? string.Empty : data.Type.Name) || customMapping.OutputDataIsList != data.IsList)
                        {
                            currentMapping = null;
                        }
                    }
                    if (currentMapping == null)
                    {
                        TorveNor.Design.Flow.Mapping.IOutputMapping mapping = allMappingData.GetMapping(scenario.ExitPointName, data.Name);
                        if (mapping != null && mapping.OutputDataTypeName == (data.Type == null ? string.Empty : data.Type.Name) && mapping.OutputDataIsList == data.IsList)
                        {
                            currentMapping = mapping;
                            continue;
                        }
                        else if (currentMapping != null && (currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.RenameOutputMapping || currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.PassThroughOutputMapping || currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.ChangeValueOutputMapping))
                        {
                            // need to update the mapping to sync up with the step data
                            if (log.IsDebugEnabled) log.Debug("Syncing mapping type: {0}:{1} from '{2}' to '{3}'", scenario.ExitPointName, data.Name, currentMapping.OutputDataTypeName, data.Type == null ? string.Empty : data.Type.Name);
                            if (currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.RenameOutputMapping)
                            {
                                allMappingData.AddMapping(new TorveNor.Design.Flow.Mapping.OutputImpl.RenameOutputMapping(data)
                                {
                                    OutputScenarioName = scenario.ExitPointName,
                                    OutputDataName = data.Name,
                                    OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name,
                                    OutputDataIsList = data.IsList,
                                    DataName = ((Mapping.OutputImpl.RenameOutputMapping)currentMapping).DataName
                                });
                            }
                            else if (currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.PassThroughOutputMapping)
                            {
                                allMappingData.AddMapping(new TorveNor.Design.Flow.Mapping.OutputImpl.PassThroughOutputMapping(data)
                                {
                                    OutputScenarioName = scenario.ExitPointName,
                                    OutputDataName = data.Name,
                                    OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name,
                                    OutputDataIsList = data.IsList
                                });
                            }
                            else
                            {
                                allMappingData.AddMapping(new TorveNor.Design.Flow.Mapping.OutputImpl.ChangeValueOutputMapping(data)
                                {
                                    OutputScenarioName = scenario.ExitPointName,
                                    OutputDataName = data.Name,
                                    OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name,
                                    OutputDataIsList = data.IsList,
                                    DataPath = ((Mapping.OutputImpl.ChangeValueOutputMapping)currentMapping).DataPath
                                });
                            }
                        }
                        else
                        {
                            if (log.IsDebugEnabled) log.Debug("Creating default mapping: {0}:{1}", scenario.ExitPointName, data.Name);
                            TorveNor.Design.Flow.Mapping.IOutputMapping oldmapping = null;
                            // First choice for a missing mapping: one that was removed earlier and
                            // whose scenario, name, type name and list flag all match again.
                            if (this.oldMappings != null)
                            {
                                oldmapping = this.oldMappings.FirstOrDefault(m => m.OutputScenarioName == scenario.ExitPointName && m.OutputDataIsList == data.IsList && m.OutputDataName == data.Name && m.OutputDataTypeName == (data.Type == null ? string.Empty : data.Type.Name));
                                if (oldmapping != null)
                                {
                                    if (log.IsWarnEnabled) new Log("Flow Engine").Warn("** Output Mapping Recovered ** {0} -- {1}/{2}", data.Name, Name, scenario.ExitPointName);
                                }
                            }

                            // Second choice: the step's own default mapping, with its type name
                            // and list flag filled in if it left them blank.
                            if (oldmapping == null && defaultMappingStep != null)
                            {
                                oldmapping = defaultMappingStep.GetOutputMapping(scenario, data);
                                if (oldmapping != null && string.IsNullOrWhiteSpace(oldmapping.OutputDataTypeName))
                                {
                                    oldmapping.OutputDataIsList = data.IsList;
                                    oldmapping.OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name;
                                }
                            }
                            if (oldmapping == null)
                            {
                                string dataName = Name != null ? GetDefaultOutputName(Name, data.Name) : data.Name ?? "output";
                                // Outputs whose names contain a dot are ignored by default; other
                                // outputs are renamed using GetDefaultOutputName.
                                if (data.Name.Contains(".") /*It's actually going to be StepName.OutputName e.g. SubFlow.Output2*/)
                                {
                                    oldmapping = new Mapping.OutputImpl.IgnoreOutputMapping()
                                    {
                                        OutputScenarioName = scenario.ExitPointName,
                                        OutputDataName = data.Name,
                                        OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name,
                                        OutputDataIsList = data.IsList
                                    };

                                }
                                else
                                {
                                    oldmapping = new Mapping.OutputImpl.RenameOutputMapping(data)
                                    {
                                        OutputScenarioName = scenario.ExitPointName,
                                        OutputDataName = data.Name,
                                        DataName = dataName,
                                        OutputDataTypeName = data.Type == null ? string.Empty : data.Type.Name,
                                        OutputDataIsList = data.IsList
                                    };
                                }
                            }

                            // AddMapping can replace an entry of the same scenario and name. In
                            // dictionary mode the replaced entry is recorded as removed, while in
                            // list mode it stays and is dropped by the key check below.
                            allMappingData.AddMapping(oldmapping);
                            if (log.IsDebugEnabled) log.Debug("Default mapping created: {0}:{1} - {2}", scenario.ExitPointName, data.Name, oldmapping.GetType().Name);
                        }
                    }
                    else if (currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.RenameOutputMapping && string.IsNullOrWhiteSpace(((Mapping.OutputImpl.RenameOutputMapping)currentMapping).DataName))
                    {
                        // An existing rename mapping with a blank target name gets the default
                        // name.
                        string newName = Name != null ? GetDefaultOutputName(Name, data.Name) : data.Name ?? "output";
                        ((Mapping.OutputImpl.RenameOutputMapping)currentMapping).DataName = newName;
                        continue;
                    }
                }
            }
            // Now go through the mapping, remove mappings that cannot be linked.
            foreach (TorveNor.Design.Flow.Mapping.IOutputMapping currentMapping in allMappingData.AllMappings)
            {
                bool remove = false;
                // Every remaining mapping must match a produced output exactly by scenario, name,
                // type name and list flag, or it is removed.
                string pathKey = currentMapping.OutputScenarioName + "." + currentMapping.OutputDataName + "." + currentMapping.OutputDataTypeName + "." + currentMapping.OutputDataIsList;
                if (!allProducedData.ContainsKey(pathKey))
                    remove = true;
                else if ((currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.IgnoreOutputMapping || currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.RenameOutputMapping || currentMapping is TorveNor.Design.Flow.Mapping.OutputImpl.PassThroughOutputMapping))
                {
                    // Ignore, rename and pass-through mappings are also removed when their first
                    // description's type differs from the produced type.
                    TorveNor.Design.Flow.Mapping.DataDescription[] dataDesc = currentMapping.GetDataDescriptionForOutput();
                    if (!dataDesc.IsEmpty())
                        if (!object.Equals(dataDesc[0].Type, allProducedData[pathKey]))
                            remove = true;
                }
                if (remove)
                {
                    if (log.IsDebugEnabled) log.Debug("Removing unlinked mapping: {0}:{1}", currentMapping.OutputScenarioName, currentMapping.OutputDataName);
                    allMappingData.RemoveMapping(currentMapping);
                }
            }
            // keep the removed mappings so they can be recovered later
            Mapping.IOutputMapping[] remainingMapping = allMappingData.GetRemovedMappings();
            if (remainingMapping.Length > 0)
            {
                List<Mapping.IOutputMapping> oldMappingsList = new List<Mapping.IOutputMapping>();
                oldMappingsList.AddRange(remainingMapping);
                oldMappingsList.AddRange((this.oldMappings ?? new TorveNor.Design.Flow.Mapping.IOutputMapping[0]).Where(om => oldMappingsList.FirstOrDefault(nom => nom.OutputDataName == om.OutputDataName && nom.OutputScenarioName == om.OutputScenarioName) == null));
                this.oldMappings = oldMappingsList.ToArray();
            }
            // The reconciled list replaces the array, and the scoped context is cleared because
            // memoized inputs and descriptions may depend on it.
            this.outputMappings = allMappingData.AllMappings;



            TorveNor.ServiceLayer.ScopedVariableContext.ClearContext();
        }


        // Resets the run-time memos so they are rebuilt after the wrapped step changes.
        internal void ClearCaches()
        {
            this.outputMappingsByName = new ConcurrentDictionary<string, Mapping.IOutputMapping>();
            this.outcomeScenariosCache = null;
            this.allowExposedAsRule = null;
        }


        /// <summary>
        /// Gets the Step associated with this FlowStep.
        /// </summary>
        public IStep Step
        {
            get
            {
                return (IStep)this.WrappedStep;
            }
        }

        private string GetDefaultOutputName(string name, string dataName)
        {
            // A data name other than "Output" (in any case) is used as is. "Output" gets the step
            // name in front, so step "Calc" gives "Calc_Output", each part stripped of characters
            // invalid in names.
            if (dataName != null && !dataName.Equals("Output", StringComparison.InvariantCultureIgnoreCase))
            {
                return dataName;
            }
            else
            {
                string defaultOutputName = StringUtils.StripInvalidCharactersFromLanguageName(name) + "_" + StringUtils.StripInvalidCharactersFromLanguageName(dataName);
                return defaultOutputName;
            }
        }

        /// <summary>
        /// Do something when the name is changed
        /// </summary>
        /// <param name="oldName">The old name</param>
        /// <param name="newName">The new name</param>
        protected override void NameChanging(string oldName, string newName)
        {
            // update output mappings if any steps use the old default path names for the success path
            if (OutputMapping != null)
            {
                // A rename mapping still carrying the old default name follows the new step name.
                // For example, renaming "Calc" to "Sum" turns "Calc_Output" into "Sum_Output",
                // while names the user changed stay as they are.
                foreach (var mapping in outputMappings.OfType<Mapping.OutputImpl.RenameOutputMapping>())
                {
                    if (mapping.OutputDataName != null && GetDefaultOutputName(oldName, mapping.OutputDataName) == mapping.DataName)
                    {
                        mapping.DataName = GetDefaultOutputName(newName, mapping.OutputDataName);
                    }
                }
            }
        }

        protected override void WrappedStepChanged(object oldStep, object newStep)
        {
            // The old step is told it was removed before the base class switches steps.
            if (oldStep is Design.Flow.Interface.IAddedToFlow)
            {
                ((Design.Flow.Interface.IAddedToFlow)oldStep).RemovedFromFlow();
            }

            base.WrappedStepChanged(oldStep, newStep);

            // The new step is wired to the flow and told it was added only when this FlowStep
            // already belongs to a flow.
            if (newStep is TorveNor.Design.Flow.Interface.IFlowAwareStep && this.Flow != null)
            {
                ((TorveNor.Design.Flow.Interface.IFlowAwareStep)newStep).Flow = this.Flow;
                ((TorveNor.Design.Flow.Interface.IFlowAwareStep)newStep).FlowStep = this;
                if (newStep is Design.Flow.Interface.IAddedToFlow && this.Flow != null) ((Design.Flow.Interface.IAddedToFlow)newStep).AddedToFlow();
                
            }
            // Clearing the caches before ShowAsRule is set below makes AllowPathExposeAsRule
            // re-examine the new step.
            this.ClearCaches();

            this.OnPropertyChanged("OutcomeScenarios");
            // Swapping steps resets rule mode to on whenever the new step is eligible and is not
            // an INotRuleStep.
            this.ShowAsRule = !(newStep is INotRuleStep) && AllowPathExposeAsRule;
        }

        public override void Read(Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            // For backwards compatibility, flow steps should have at least an empty list of output mappings.

            int count = stream.GetValue<int>("outputs_count", 0);
            // A count of zero or a missing count gives an empty array rather than null; otherwise
            // entries are read from "outputs_0" up to "outputs_{count-1}".
            if (count == 0)
                this.outputMappings = new TorveNor.Design.Flow.Mapping.IOutputMapping[0];
            else
            {
                this.outputMappings = new Mapping.IOutputMapping[count];
                for (int i = 0; i < count; i++)
                {
                    this.outputMappings[i] = (TorveNor.Design.Flow.Mapping.IOutputMapping)stream.GetValue<Mapping.IOutputMapping>("outputs_" + i);
                }
            }
        }

        public override void Save(Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            // Saving goes through the OutputMapping getter, so mappings may be reconciled by
            // CheckMapping first. Three mappings are written as outputs_count=3 and outputs_0 to
            // outputs_2.
            Mapping.IOutputMapping[] mappings = this.OutputMapping;
            if (mappings == null || mappings.Length == 0)
                stream.Add("outputs_count", 0);
            else
            {
                stream.Add("outputs_count", mappings.Length);
                for (int i = 0; i < mappings.Length; i++)
                {
                    Mapping.IOutputMapping mapping = mappings[i];
                    stream.Add("outputs_" + i, mapping);
                }
            }
        }

        /// <summary>
        /// OutComeScenario is ExitPointName
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal TorveNor.Design.Flow.Mapping.OutcomeScenarioData GetOutcomeScenarioByName(string name)
        {
            return this.GetOutcomeScenarioByName(name, true);
        }

        internal TorveNor.Design.Flow.Mapping.OutcomeScenarioData GetOutcomeScenarioByName(string name, bool throwExceptionOnNotFound)
        {
            // Linear search over OutcomeScenarios by exact exit point name; the first match wins.
            foreach (Mapping.OutcomeScenarioData scenario in this.OutcomeScenarios)
            {
                if (scenario.ExitPointName == name) return scenario;
            }

            // The one-argument overload always throws when the name is not found; pass false to
            // get null instead.
            if (throwExceptionOnNotFound)
            {
                throw new Exception("could not find outcome scenario " + name);
            }
            else
                return null;
        }

        private Mapping.IOutputMapping GetOutputMappingByName(string scenarioName, Mapping.DataDescription dd)
        {
            // The memo key leaves out the type name and list flag. Only a full match is memoized,
            // and only while an engine is current, so misses are always searched again.
            string key = scenarioName + "|" + dd.Name;
            Mapping.IOutputMapping result = null;
            if (this.outputMappingsByName.TryGetValue(key, out result)) return result;
            foreach (Mapping.IOutputMapping mapping in this.OutputMapping)
            {
                if (mapping.OutputScenarioName == scenarioName && mapping.OutputDataName == dd.Name
                        && mapping.OutputDataTypeName == (dd.Type == null ? string.Empty : dd.Type.Name)
                        && mapping.OutputDataIsList == dd.IsList)
                {
                    if (FlowEngine.GetCurrentEngine(false) != null) this.outputMappingsByName[key] = mapping;
                    return mapping;
                }
            }

            return null;
        }

        // Converts each declared output of the result's path into a separate ResultData, so the
        // caller's data is not changed, then runs each output mapping. StepDataChanges is mapped
        // last and from the original data. It throws when the result path is not one of the
        // scenarios.
        public void MapResultData(TorveNor.Design.Flow.Mapping.FlowStateData with, ResultData data, string flowId, string stepId, TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepData, RunningStepData runningStepData = null)
        {
            Mapping.OutcomeScenarioData pathToMap = this.GetOutcomeScenarioByName(data.ResultPath);

            Mapping.DataDescription dataChangeMarker = null;

            // We add a bunch of data, so lets create a lookup based on the data.
            // We create a copy of the data passed to us, so callers can call mapdata and not have their original data changed by the mapping.
            ResultData tmpData = new ResultData(data.ResultPath);
            if (pathToMap.OutputData != null)
            {
                foreach (Mapping.DataDescription dd in pathToMap.OutputData)
                {
                    // Each output value is converted to its declared native type before mapping,
                    // which avoids cast failures when a value arrives as a different type.
                    Type underlyingType = TorveNor.Utilities.Data.DataUtilities.GetNativeType(dd);

                    // We found some data for this step that has the same name as an output in the step, but a different native type.  We need to do type conversion to handle this.  Other wise we will run into casting issues.
                    object inputValue = this.DoConversion(underlyingType, data[dd.Name], dd.Name);
                    tmpData[dd.Name] = inputValue;
                }

                // Get Output Mapping for each output data but not for StepDataChanges (which is handled specifically later)
                foreach (Mapping.DataDescription dd in pathToMap.OutputData)
                {
                    // StepDataChanges is held back so that it is mapped after every other output.
                    if (dd.Name == "StepDataChanges")
                    {
                        //StepDataChanges is the result of a ValueComparison on before state and after state of data.  It should be computed last so it doesn't include its own mapping.
                        dataChangeMarker = dd;
                    }
                    else
                    {
                        Mapping.IOutputMapping oapping = this.GetOutputMappingByName(pathToMap.ExitPointName, dd);

                        if (oapping != null)
                        {
                            oapping.DoMapping(dd.Name, with, tmpData, flowId, stepId, stepData);
                        }
                    }
                }
            }

            if (dataChangeMarker != null)
            {
                DataChangeData pack = new DataChangeData() { runningStepData = runningStepData, stepData = stepData, with = with, resultData = data };
                stepData = pack.stepData;
                Design.Flow.Mapping.IOutputMapping oapping = this.GetOutputMappingByName(pathToMap.ExitPointName, dataChangeMarker);

                if (oapping != null)
                {
                    // The change marker is mapped from the unconverted result data, unlike the
                    // other outputs.
                    oapping.DoMapping(dataChangeMarker.Name, with, data, flowId, stepId, stepData);
                }
            }

        }

        // For an output mapping, finds the description that matches its scenario and output name,
        // or null when either is missing. Other mapping objects are handled by the base class.
        internal override DataDescription GetDataDescriptionForMapping(object mappingObject)
        {
            if (mappingObject is Mapping.IOutputMapping)
            {
                Mapping.IOutputMapping mapping = (Mapping.IOutputMapping)mappingObject;

                Mapping.OutcomeScenarioData outputPath = (this.OutcomeScenarios ?? new Mapping.OutcomeScenarioData[0]).FirstOrDefault(s=> s!= null && s.ExitPointName == mapping.OutputScenarioName);
                if (outputPath == null) return null;

                return (outputPath.OutputData ?? new Mapping.DataDescription[0]).FirstOrDefault(m => m != null && m.Name == mapping.OutputDataName);
            }
            else return base.GetDataDescriptionForMapping(mappingObject);
        }

        #endregion
        #region Step Output Data Lookup Methods
        // Working set of output mappings for CheckMapping. A list is always kept; a
        // scenario-to-name dictionary index is added only when more than 15 mappings are given at
        // construction. Entries without a scenario or data name are dropped.
        internal class MappingDataList
        {
            private Dictionary<string, Dictionary<string, Mapping.IOutputMapping>> mappingDict;
            private List<Mapping.IOutputMapping> mappings = new List<Mapping.IOutputMapping>();
            private List<Mapping.IOutputMapping> removedMappings = new List<Mapping.IOutputMapping>();
            /// <summary>
            /// A shared empty array is returned by GetRemovedMappings when nothing was removed.
            /// </summary>
            private static Mapping.IOutputMapping[] removed = new Mapping.IOutputMapping[0];

            internal MappingDataList(Mapping.IOutputMapping[] allMappings)
            {
                if (allMappings != null)
                {
                    // Sixteen or more mappings switch on the dictionary index; smaller sets are
                    // searched linearly.
                    if (allMappings.Length > 15)
                    {
                        this.mappingDict = new Dictionary<string, Dictionary<string, Mapping.IOutputMapping>>();
                    }
                    foreach (Mapping.IOutputMapping mapping in allMappings)
                    {
                        if (mapping.OutputDataName == null || mapping.OutputScenarioName == null)
                        {
                            continue;
                        }
                        this.mappings.Add(mapping);
                        if (this.mappingDict != null)
                        {
                            Dictionary<string, Mapping.IOutputMapping> dataNameDict = null;
                            if (!this.mappingDict.TryGetValue(mapping.OutputScenarioName, out dataNameDict))
                            {
                                dataNameDict = new Dictionary<string, Mapping.IOutputMapping>();
                                this.mappingDict[mapping.OutputScenarioName] = dataNameDict;
                            }
                            dataNameDict[mapping.OutputDataName] = mapping;
                        }
                    }
                }
            }

            internal void AddMapping(Mapping.IOutputMapping mapping)
            {
                this.mappings.Add(mapping);
                if (this.mappingDict != null)
                {
                    Dictionary<string, Mapping.IOutputMapping> newdict = null;
                    if (!this.mappingDict.TryGetValue(mapping.OutputScenarioName, out newdict))
                    {
                        newdict = new Dictionary<string, Mapping.IOutputMapping>();
                        this.mappingDict[mapping.OutputScenarioName] = newdict;
                    }
                    Mapping.IOutputMapping oldmapping = null;
                    newdict.TryGetValue(mapping.OutputDataName, out oldmapping);
                    // With the index, adding a mapping for an existing scenario and name records
                    // the replaced one as removed; the list still holds both.
                    if (oldmapping != null)
                    {
                        if (this.removedMappings == null && mapping != oldmapping) this.removedMappings = new List<Mapping.IOutputMapping>();
                        this.removedMappings.Add(oldmapping);
                    }
                    newdict[mapping.OutputDataName] = mapping;
                }
            }

            /// <summary>
            /// Removed mappings are remembered so that CheckMapping can store them in oldMappings.
            /// </summary>
            internal void RemoveMapping(Mapping.IOutputMapping mapping)
            {
                if (this.removedMappings == null) this.removedMappings = new List<Mapping.IOutputMapping>();
                this.removedMappings.Add(mapping);

                this.mappings.Remove(mapping);
                if (this.mappingDict != null)
                {
                    Dictionary<string, Mapping.IOutputMapping> dataMapping = null;
                    if (this.mappingDict.TryGetValue(mapping.OutputScenarioName, out dataMapping))
                    {
                        dataMapping.Remove(mapping.OutputDataName);
                    }
                }
            }

            /// <summary>
            /// The index and the linear search both look up by scenario and name only. With the
            /// index, the last mapping added for a pair wins; with the list, the first one does.
            /// </summary>
            internal Mapping.IOutputMapping GetMapping(string scenarioName, string dataName)
            {
                if (this.mappingDict != null)
                {
                    Dictionary<string, Mapping.IOutputMapping> innerDict = null;
                    if (this.mappingDict.TryGetValue(scenarioName, out innerDict))
                    {
                        Mapping.IOutputMapping outputData = null;
                        innerDict.TryGetValue(dataName, out outputData);
                        return outputData;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return this.mappings.FirstOrDefault(m => m.OutputScenarioName == scenarioName && m.OutputDataName == dataName);
                }
            }

            internal Mapping.IOutputMapping[] AllMappings { get { return this.mappings.ToArray(); } }

            internal Mapping.IOutputMapping[] GetRemovedMappings()
            {
                return this.removedMappings?.ToArray() ?? removed;
            }
        }


        internal class DataChangeData
        {
            internal Mapping.FlowStateData with;
            internal TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepData;
            internal RunningStepData runningStepData;
            internal ResultData resultData;
        }


        #endregion

        // Pairs a predecessor step with the outcome it leaves through. Equality by step and
        // outcome name lets Distinct remove duplicate paths.
        internal class FlowStepPathData
        {
            private FlowStep step;
            private string _outcomeName;

            public FlowStepPathData(FlowStep step, string path)
            {
                this.step = step;
                this._outcomeName = path;
            }
            public FlowStep Step { get { return this.step; } set { this.step = value; } }
            public string OutcomeName { get { return this._outcomeName; } set { _outcomeName = value; } }
            public bool Equals(FlowStepPathData other)
            {
                if (other == null) return false;
                if (ReferenceEquals(this, other)) return true;
                return object.Equals(other.step, step) && object.Equals(other._outcomeName, _outcomeName);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (obj.GetType() != typeof(FlowStepPathData)) return false;
                return Equals((FlowStepPathData)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // The usual multiply-by-397 combination of the two member hashes, with null
                    // counted as 0.
                    return ((step != null ? step.GetHashCode() : 0) * 397) ^ (_outcomeName != null ? _outcomeName.GetHashCode() : 0);
                }
            }
        }

        // Mappings dropped by CheckMapping, kept so that a later run can restore one when its
        // output reappears with the same type.
        [WritableValue]
        private TorveNor.Design.Flow.Mapping.IOutputMapping[] oldMappings;

        // Returns a fixed string; RunStepInternal appends it to PerUser cache keys.
        public string GetUserId()
        {
            return ".NET User";
        }

        // Threshold in milliseconds above which Start logs a slow step; zero or less turns that
        // logging off.
        public double GetLogThreshold()
        {
            return 1000;
        }

        public void BeginRunStep(RunningStepData stepData, string flowTrackingID, string stepTrackingID, TorveNor.Design.Flow.Mapping.FlowStateData data)
        {
        }

        // this is when a flow step has an error.
        public void StepError(RunningStepData stepData, string flowTrackingID, string stepTrackingID, TorveNor.Design.Flow.Mapping.FlowStateData data, System.Exception ex)
        {
        }

        public void RunStepUnitTests(AbstractFlowTrackingData data)
        {
        }



        [PropertyClassification(10, "Has SVG Image", "Display", "SVG Image")]
        [PropertyHidden]
        [Obsolete("Use Shape Settings")]
        public bool HasOverrideSVGImage
        {
            get
            {
                return this.hasOverrideSVGImage;
            }
            set
            {
                ChangeProperty(ref this.hasOverrideSVGImage, value, "HasOverrideSVGImage");
            }
        }

        [PropertyClassification(20, "SVG Image", "Display", "SVG Image")]
        [PropertyHidden]
        [Obsolete("Use Shape Settings")]
        public string OverrideSVGImage
        {
            get
            {
                return this.overrideSVGImage;
            }
            set
            {
                ChangeProperty(ref this.overrideSVGImage, value, "OverrideSVGImage");
            }
        }

        [WritableValue]
        private bool hasOverrideSVGImage;

        [WritableValue]
        private string overrideSVGImage = string.Empty;

        [WritableValue]
        private int svgImageWidth = 48;
        [WritableValue]
        private int svgImageHeight = 48;


        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        // The hash comes from Id when it is set, so hash sets such as those in GetStepsBeforeStep
        // group steps by id. The base hash is used when Id is null.
        public override int GetHashCode()
        {
            return Id == null ? base.GetHashCode() : this.Id.GetHashCode();
        }

        /// <summary>
        /// Gets all step in the flow that are before the step
        /// </summary>
        /// <returns></returns>
        internal FlowStepPathData[] GetStepsBeforeStep()
        {
            // Walks backwards over inbound connections, breadth first, collecting every (from
            // step, outcome) pair that leads to this step. For example, A-ok->B-done->C gives
            // (B,done) and (A,ok) for C. The result is cached on the flow.
            Flow currentFlow = this.Flow;

            if (currentFlow == null)
                return new FlowStepPathData[0];

            // A cached answer for this step is returned without any walk.
            FlowStepPathData[] cachedValue = currentFlow.GetCachedStepsBefore(this);
            if (cachedValue != null) return cachedValue;

            List<FlowStepPathData> retVal = new List<FlowStepPathData>();

            HashSet<FlowStep> stepsToBeProcessed = new HashSet<FlowStep>();
            HashSet<FlowStep> processedSteps = new HashSet<FlowStep>();

            stepsToBeProcessed.Add(this);

            while (stepsToBeProcessed.Count > 0)
            {
                FlowStep currentStep = stepsToBeProcessed.First();
                stepsToBeProcessed.Remove(currentStep);
                processedSteps.Add(currentStep);

                // When a visited step already has cached predecessors, they are added as a whole
                // and marked processed, so their ancestors are not walked again.
                FlowStepPathData[] cachedStepValues = currentFlow.GetCachedStepsBefore(currentStep);
                if (cachedStepValues != null)
                {
                    retVal.AddRange(cachedStepValues);
                    foreach (FlowStepPathData path in cachedStepValues)
                    {
                        processedSteps.Add(path.Step);
                        if (stepsToBeProcessed.Contains(path.Step))
                        {
                            stepsToBeProcessed.Remove(path.Step);
                        }
                    }
                    continue;
                }

                StepConnection[] inputConnections = currentFlow.GetInboundConnectionsFromStep(currentStep);
                // A step with no inbound connections starts a chain and adds nothing.
                if (inputConnections == null || inputConnections.Length == 0) continue;

                foreach (StepConnection con in inputConnections)
                {
                    FlowStepPathData path = new FlowStepPathData(con.FromStep, con.FromOutcomeName);
                    retVal.Add(path);
                    FlowStep childStep = con.FromStep;
                    // The processed set stops the walk from looping forever around cycles in the
                    // flow.
                    if (childStep != null && !stepsToBeProcessed.Contains(childStep) && !processedSteps.Contains(childStep))
                    {
                        stepsToBeProcessed.Add(childStep);
                    }
                }

            }

            FlowStepPathData[] allStepData = null;

            // An empty result is cached too, so steps with no predecessors are not walked again.
            if (retVal.Count == 0)
                allStepData = new FlowStepPathData[0];
            else
                allStepData = retVal.ToArray().Distinct().ToArray();

            currentFlow.SetCachedStepsBefore(this, allStepData);

            return allStepData;
        }


        /// <summary>
        /// Called when the step property changes. Used to catch flow outcome changing.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">Arguments.</param>
        protected override void OnStepPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A change in the wrapped step's scenarios refreshes this step's cached lookups before
            // the base class handles the event.
            if (e.PropertyName == "OutcomeScenarios")
            {
                FlowUtilities.RefreshCachedLookups(this);
            }

            base.OnStepPropertyChanged(sender, e);
        }

        /// <summary>
        /// Gets the Data Descriptions for all the data available to this flow step.
        /// </summary>
        /// <param name="descriptionType">The description type.</param>
        /// <param name="createMappings">If set to true, mapping will be created for all data being provided if they haven't previous been set.</param>
        /// <param name="enforceReadOnly"></param>
        /// <param name="includeFlowInputs"></param>
        /// <returns>An array of <see cref="DataDescription"/>s.</returns>
        public DataDescription[] GetDataDescriptionsForStep(TorveNor.Utilities.Data.DataDescriptionType descriptionType, bool createMappings = true, bool enforceReadOnly = true, bool includeFlowInputs = true)
        {
            // Memoized per context under "DD", the step id and the description type; the memo key
            // holds only those two values.
            if (TorveNor.ServiceLayer.ScopedVariableContext.GetContext() != null)
            {
                object cached = TorveNor.ServiceLayer.ScopedVariableContext.GetContext().GetValue(string.Format("DD {0} {1}", this.Id, descriptionType));
                if (cached != null) return (Mapping.DataDescription[])cached;
            }

            FlowStepPathData[] allStepData = GetStepsBeforeStep();

            Dictionary<string, DataDescription> allExistingData = new Dictionary<string, DataDescription>();

            // Flow inputs are added first. Predecessor data and merge data added later replace
            // entries of the same name.
            if (includeFlowInputs)
            {
                Mapping.DataDescription[] flowInputs = this.Flow?.GetFlowInputs();
                if (flowInputs != null)
                {
                    foreach (Mapping.DataDescription dd in flowInputs)
                    {
                        if (string.IsNullOrWhiteSpace(dd?.Name))
                        {
                            continue;
                        }
                        allExistingData[dd.Name] = dd;
                    }
                }
            }

            // Each predecessor path contributes its data and may create output mappings when
            // createMappings is true.
            foreach (var stepData in allStepData)
            {
                FlowUtilities.AddDataForStep(createMappings, allExistingData, stepData);
            }

            // A merge-data provider step adds its own descriptions, skipping null entries and
            // entries without a name.
            if (Step is Text.IMergeDataProviderStep mergeStep)
            {
                foreach (var data in mergeStep.GetMergeData() ?? new DataDescription[0])
                {
                    if (data == null || data.Name == null)
                    {
                        continue;
                    }
                    allExistingData[data.Name] = data;
                }
            }

            List<DataDescription> retVal = new List<DataDescription>(allExistingData.Values);
            // For Write descriptions with enforceReadOnly on, read-only entries are filtered out;
            // otherwise every collected entry is returned.
            DataDescription[] result = (enforceReadOnly && descriptionType == TorveNor.Utilities.Data.DataDescriptionType.Write ? retVal.Where(dd => dd?.IsReadOnly == false) : allExistingData.Values).ToArray();

            if (TorveNor.ServiceLayer.ScopedVariableContext.GetContext() != null)
            {
                TorveNor.ServiceLayer.ScopedVariableContext.GetContext().SetValue(string.Format("DD {0} {1}", this.Id, descriptionType), result);
            }
            return result;
        }

        /// <summary>
        /// Whether or not this flow step has a breakpoint.
        /// </summary>
        /// <returns>True if this flow step has one or more breakpoints, otherwise false.</returns>
        public bool HasBreakpoint()
        {
            // Always reports no breakpoint.
            return false;
        }
    }
}
