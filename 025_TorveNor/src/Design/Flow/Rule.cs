/*
 * Models a decision rule as a tree of RuleStep elements held by the base flow. A hidden data
 * override step (DummyDataStep) sits beside that tree, and its input mappings hold the rule's
 * default inputs, statistics parameters and the values the rule outputs on each outcome path.
 * Those mappings are keyed by names built from masks such as "{0} [True]", "{0} [False]", "{0}
 * [Default]" and "{0} [Missing Data]", so setters, text builders and evaluation helpers only agree
 * while they use the same mask for the same rule type. RuleType and IsTruthTable together choose
 * the result: a plain bool, one "Outcome Data" value, name/value pairs, or an instance of a
 * generated "FlowOutcomes." type. An IRuleBehavior, built lazily from a stored type name, gates
 * editing, actions and validation. After a read, ReadComplete must run to bind the steps, the
 * override step and the table headers back to this rule and to rewire the change events that
 * refresh the designer's DisplayData.
 */
namespace TorveNor.Design.Flow
{
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow.Mapping;
    using TorveNor.Design.Flow.Mapping.InputImpl;
    using TorveNor.ServiceLayer.Services.ContextData;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using TorveNor.Design.Flow.Service;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.Flow.CoreRuleSteps;
    using TorveNor.Design.Properties;
    using TorveNor.Utilities;
    using TorveNor.Design.Flow.CoreSteps;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Design.DesignPattern;
    using TorveNor.Design.Flow.RuleAction;
    using TorveNor.Design.Flow.RuleExternalData;
    using TorveNor.Design.Flow.RuleTable;
    using TorveNor.Design.Flow.Service.Debugging.Samples;
    using TorveNor.Design.Flow.Service.Edit;
    using TorveNor.Design.Flow.Service.TruthTable;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.Utilities.Data;

    /// <summary>
    /// The Rule class contains all the data that describes a Decisions Rule.  This includes a list of rule elements.
    /// Rule elements can either be groups or steps.  A group is a way to group steps in an and/or sub tree starting at the 
    /// root node of the tree.
    /// 
    /// If the RuleType is Single Outcome, the rule always returns a boolean value as its output.  In this scenario, the actions
    /// executed are based off of whether the outcome is true or false, and allows for a single action list to execute given an outcome.
    /// 
    /// If the RuleType is Return Data, the rule will return data when it is run.  Additionally, there
    /// is no longer specialized true/false paths for actions to follow.  Instead, every action is executed regardless of outcome.
    /// </summary>
    [CategoryClassification(10, new[] { "Output" })]
    [CategoryClassification(20, new[] { "Settings" })]
    [CategoryClassification(40, new[] { "Statistics" })]
    [CategoryClassification(50, new[] { "Default Inputs" })]
    [CategoryInDialog(new[] { "Statistics" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Settings" }, Collapsed = true, InDialog = false)]
    [CategoryInDialog(new[] { "Default Inputs" }, Collapsed = true, InDialog = false)]
    [DoNotRegisterNativeType]
    public sealed class Rule : AbstractFlow<RuleStep>, ISerializationFaultPolicyBehavior, IBeforeRead, IRule, ISampleSetConsumer, IDesignPatternEntity, IIgnorableValidationSource, IElementLinkProvider
    {
        // Output definitions for the two multiple outcome rule types. Each name is formatted into
        // a mask to find its mapping on the override step, and for MultipleDataRule each one also
        // becomes a member of the generated outcome type.
        [WritableValue]
        private DataDescription[] multipleOutputs = default;

        // Cached behavior instance. It is not stored: GetRuleBehavior rebuilds it from
        // ruleBehaviorType, and it is cleared after a read and whenever a behavior of a different
        // type is assigned.
        private IRuleBehavior behavior;

        // Hidden step that is not part of Steps. It carries the mappings for default inputs,
        // statistics parameters and outcome values, and its property changes are forwarded as a
        // DisplayData change on the root step.
        [WritableValue]
        private RuleStep dummyStep;

        // Backing value for RunActionsInUnitTests. The editor offers it only while the rule type
        // is ActionRule, through ShowRunActionsProperty.
        [WritableValue]
        private bool runActionsInUnitTests;

        // Shown in truth table summaries in place of an IgnoreInputMapping's own text; see
        // GetMappingAlias.
        internal const string IGNORE_ALIAS = "--------------------";

        // LOG records why RemoveStep keeps an all-group in place. outputlog traces changes to the
        // multiple output definitions, with a stack trace, when its debug level is on.
        private static Log LOG = new Log("Rule");
        private static Log outputlog = new Log("MultipleRuleOutputs");

        /* Data Description - Start */

        public DataDescription[] GetAdditionalDataDescriptions()
        {
            // Always empty, so this hook adds nothing to GetFlowInputs.
            return new DataDescription[] { };
        }

        // Stored flag with an internal setter. It changes the default step tree, replaces the
        // false path with the default row in output names, removes LogicalRule from the allowed
        // types, and changes which outputs the override step lists.
        [WritableValue]
        public bool IsTruthTable
        {
            get;
            internal set;
        }

        // Stored output type. OverrideOutputType ignores it while the rule is simple and falls
        // back to bool when it is null.
        [WritableValue]
        private DecisionsType overrideOutputType = null;

        // Stored list flag for the single output. It reads as false while the rule is simple, even
        // when the stored value is true.
        [WritableValue]
        private bool isList = false;

        // Stored with the rule and exposed only through the hidden PrefixesToRemove property.
        [WritableValue]
        private string[] prefixesToRemove = null;

        [PropertyHidden]
        public string[] PrefixesToRemove
        {
            get { return this.prefixesToRemove; }
            set { this.prefixesToRemove = value; }
        }

        // Full type name of the behavior; null or empty selects DefaultRuleBehavior. Set it
        // through SetRuleBehaviorType so the cached instance and the editor flags follow.
        [WritableValue]
        private string ruleBehaviorType = null;

        // A new rule starts as LogicalRule, which returns only true or false and has no mapped
        // output data.
        [WritableValue]
        private RuleType ruleType = RuleType.LogicalRule;

        [WritableValue]
        private bool useCustomEditor = false;

        [WritableValue]
        private string customEditorType = string.Empty;

        // Null until OutputVisibility is first read. The getter then copies the behavior's value
        // in here, and from then on that copy is what gets stored and returned.
        [WritableValue]
        private RuleOutputVisibility? outputVisibility = null;

        // Not marked for writing. It is read only from the legacy stored value in Read, and
        // ReadComplete turns a false value into DataReturnRule.
        private bool isSimpleRule = true;     // gets set if the file is an older format with a boolean isSimpleRule field.

        // While true, the rule inputs are listed on the override step under "Default Inputs", and
        // GetResolvedStateData uses their mappings.
        [WritableValue]
        private bool specifyDefaultInputs = true;

        [WritableValue]
        private string multipleDataTypeId = String.Empty;

        /* Constructor - Start */

        public Rule()
        {
            // The default step tree is built before the override step exists. The handler added
            // two lines below is what turns any later override step change into a root DisplayData
            // refresh.
            this.CreateDefaultSteps();
            // Constructing the DummyDataStep with this rule subscribes it to the rule's
            // PropertyChanged and makes it raise its InputData change once.
            this.dummyStep = new RuleStep(new DummyDataStep(this));
            this.dummyStep.PropertyChanged += OnDummyDataStepPropertyChanged;
            this.dummyStep.Rule = this;
        }

        private void OnDummyDataStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change on the override step, such as its input data or mappings, changes what
            // the root shows, so the root refreshes DisplayData. Nothing happens while the rule
            // has no root.
            RuleStep rootStep = this.GetRoot();
            if (rootStep != null)
            {
                this.InvokePropertyChanged(rootStep, new PropertyChangedEventArgs("DisplayData"));
            }
        }

        private RuleStep GetRoot()
        {
            // The root is the first non-null step without a parent group. A null Steps array gives
            // null instead of throwing.
            return (
                from step in this.Steps ?? new RuleStep[] { }
                where step != null && string.IsNullOrEmpty(step.ParentGroupId)
                select step).FirstOrDefault();
        }

        // Returns the override step mapping named "Outcome Data [True]", which is the true value
        // of a data return rule; null when none is set.
        public IInputMapping GetTrueMappingForSinleOutput()
        {
            string mappingName = String.Format(@"{0} [True]", "Outcome Data");
            IInputMapping mapping = FlowUtilities.GetMappingForInput(this.dummyStep.InputMapping ?? new IInputMapping[0], mappingName);
            return mapping;
        }

        // Counterpart for "Outcome Data [False]". The truth table "[Default]" name is not used
        // here.
        public IInputMapping GetFalseMappingForSingleOutput()
        {
            string mappingName = String.Format(@"{0} [False]", "Outcome Data");
            IInputMapping mapping = FlowUtilities.GetMappingForInput(this.dummyStep.InputMapping ?? new IInputMapping[0], mappingName);
            return mapping;
        }

        // Formats the output name into the true mask, e.g. "Total" gives "Total [True]", and
        // returns the override step's mapping under that name.
        public IInputMapping GetTrueMappingForMultipleOutput(string dataDescriptionName)
        {
            return FlowUtilities.GetMappingForInput(this.GetDataOverrideStep().InputMapping, String.Format(@"{0} [True]", dataDescriptionName));
        }

        public IInputMapping GetFalseMappingForMultipleOutput(string dataDescriptionName)
        {
            return FlowUtilities.GetMappingForInput(this.GetDataOverrideStep().InputMapping, String.Format(@"{0} [False]", dataDescriptionName));
        }

        public override void Read(ReadStream stream)
        {
            // The base read runs first, so the legacy value below is applied on top of the freshly
            // read fields.
            base.Read(stream);
            // Older stored rules carry a boolean isSimpleRule. When it is present it is kept so
            // that ReadComplete can map it onto RuleType.
            if (stream.ContainsValue("isSimpleRule"))
                this.isSimpleRule = stream.GetValue<bool>("isSimpleRule");
        }

        public void BeforeRead()
        {
            // Detaches the handler from the current override step before storage replaces it, so
            // the old step stops raising root refreshes. ReadComplete attaches the handler to
            // whichever step is current afterwards.
            if (this.dummyStep != null)
                this.dummyStep.PropertyChanged -= OnDummyDataStepPropertyChanged;
        }

        public override void ReadComplete()
        {
            // The base completes its own read before the rule rebinds anything to itself.
            base.ReadComplete();
            if (!this.isSimpleRule)
            {
                // This rule was written pre-RuleType, which means it was a Data Return Rule
                this.RuleType = RuleType.DataReturnRule;
            }

            // Clears the cached behavior so the next GetRuleBehavior builds it from the type name
            // just read.
            this.behavior = null;
            // A stored rule with no steps gets the default tree, whose shape depends on the
            // IsTruthTable value that has already been read.
            if (this.Steps == null || this.Steps.Length == 0)
                this.CreateDefaultSteps();

            // A stored rule without an override step gets a new one, bound to this rule by its
            // constructor.
            if (this.dummyStep == null)
                this.dummyStep = new RuleStep(new DummyDataStep(this));

            // Stored steps don't keep their rule, so the override step is bound again and its
            // handler re-added. The cast on the wrapped step assumes a DummyDataStep; its Rule
            // setter returns early when this rule is already set and throws when a different rule
            // is.
            this.dummyStep.Rule = this;
            this.dummyStep.PropertyChanged += OnDummyDataStepPropertyChanged;
            ((DummyDataStep)this.dummyStep.WrappedStep).Rule = this;

            // Headers do not store their rule, so it is given back after reading.
            foreach (RuleTableHeader header in this.RuleTableHeaders)
            {
                // Null entries in the stored header array are skipped.
                if (header != null)
                    header.Rule = this;
            }
        }

        public override RuleStep AddStep(RuleStep step)
        {
            if (step == null)
                throw new ArgumentNullException("step");

            // Collects the steps that are currently last among the new step's siblings, before the
            // add, because the new step may take that place from them. After the add they are told
            // to refresh DisplayData.
            RuleStep[] oldLastSteps = Steps.Where(s => s != null && s.StepType == RuleStepType.Step && s.ParentGroupId == step.ParentGroupId && s.IsLast).ToArray();

            // The step is bound to this rule before the base add runs.
            step.Rule = this;
            step = base.AddStep(step);

            foreach (RuleStep s in oldLastSteps)
            {
                InvokePropertyChanged(s, new PropertyChangedEventArgs("DisplayData"));
            }

            return step;
        }

        private void UpdateSiblings(RuleStep step)
        {
            // Refreshes the steps that are last in the given step's parent group, e.g. the step
            // that became last after a removal.
            foreach (RuleStep siblingStep in Steps.Where(s => s != null && s.StepType == RuleStepType.Step && s.ParentGroupId == step.ParentGroupId && s.IsLast))
            {
                InvokePropertyChanged(siblingStep, new PropertyChangedEventArgs("DisplayData"));
            }
        }

        protected override void OnFlowStepRead(RuleStep step)
        {
            if (step == null)
                throw new ArgumentNullException("step");

            // Steps read from storage don't hold their rule, so each one is bound here as it is
            // read.
            step.Rule = this;
            base.OnFlowStepRead(step);
        }

        protected override void OnRemovingStep(RuleStep step)
        {
            // Unbinds the step only when it belongs to this rule, so a step already bound to
            // another rule keeps that owner.
            if (step != null && object.ReferenceEquals(step.Rule, this))
                step.Rule = null;
            base.OnRemovingStep(step);
        }

        public void SetRuleBehaviorType(Type behaviorType)
        {
            if (behaviorType == null)
                throw new ArgumentNullException("behaviorType");
            // Only the full name is stored; GetRuleBehavior builds the instance from it.
            this.ruleBehaviorType = behaviorType.FullName;
            // A cached instance of a different type is dropped. One of the same type is kept, so
            // assigning the same type again reuses that instance but still calls
            // OnBehaviorAssigned.
            if (this.behavior != null && this.behavior.GetType().FullName != this.ruleBehaviorType)
                this.behavior = null;
            var behavior = this.GetRuleBehavior();
            if (behavior != null)
                behavior.OnBehaviorAssigned(this);
            // Both editor flags are answered by the behavior, so the designer is told to check
            // them again.
            this.OnPropertyChanged("CanEditInputData");
            this.OnPropertyChanged("CanChangeRuleType");
        }

        public IRuleBehavior GetRuleBehavior()
        {
            // Builds the behavior once and caches it until ReadComplete or SetRuleBehaviorType
            // clears it.
            if (this.behavior != null)
                return this.behavior;
            else if (string.IsNullOrEmpty(this.ruleBehaviorType))
            {
                // With no type name the default behavior is used, and it is cached like any other.
                this.behavior = new DefaultRuleBehavior();
                return this.behavior;
            }
            else
            {
                // Looks the type up by the stored full name. A name that no longer resolves throws
                // rather than falling back to the default behavior.
                Type type = TypeUtilities.FindTypeByFullName(this.ruleBehaviorType, true);
                if (type == null)
                    throw new Exception(string.Format("Cannot find rule behavior type '{0}'.", this.ruleBehaviorType));
                // Activator.CreateInstance needs a parameterless constructor, and the cast fails
                // for a type that does not implement IRuleBehavior.
                this.behavior = (IRuleBehavior)Activator.CreateInstance(type);
                return this.behavior;
            }
        }

        // Overridden only to attach designer attributes. Get and set pass straight through to the
        // base.
        [PropertyClassification(new[] { "Default" }, "Rule Input Data", 100)]
        [PropertyHiddenByValue("CanEditInputData", true, false)]
        [LinkArrayEditor(ArraySortOrder.None)]
        [PropertyHiddenByValue("IsSilverlightPortal", false, true)]
        public override FlowInputDataDescription[] Input
        {
            get
            {
                return base.Input;
            }
            set
            {
                base.Input = value;
            }
        }

        // Same pass-through as Input, with the data definitions editor attached.
        [PropertyClassification(new[] { "Default" }, "Rule Input Data", 100)]
        [DataDefinitionsEditor]
        [PropertyHiddenByValue("IsSilverlightPortal", true, true)]
        [PropertyHiddenByValue("CanEditInputData", true, false)]
        public override PlaceholderData[] InputDataDefinitions
        {
            get
            {
                return base.InputDataDefinitions;
            }
            set
            {
                base.InputDataDefinitions = value;
            }
        }

        [PropertyHidden]
        public bool CanEditInputData
        {
            get
            {
                // A null behavior allows editing. Otherwise the behavior decides, given this rule.
                var behavior = this.GetRuleBehavior();
                if (behavior == null)
                    return true;
                else
                    return behavior.AllowUserToEditRuleInputs(this);
            }
        }

        public override DataDescription[] GetFlowInputs()
        {
            List<DataDescription> inputs = new List<DataDescription>();

            // The behavior may reshape the base inputs. A null answer means the list starts empty.
            var behaviorInputs = this.GetRuleBehavior().ProcessInputDeclaration(this, base.GetFlowInputs());
            if (behaviorInputs != null)
                inputs.AddRange(behaviorInputs);

            // The rule constants input is added only when the behavior did not supply one under
            // that name, so it appears exactly once.
            if (inputs.FirstOrDefault(o => o.Name == INPUT_FLOW_CONSTANTS_NAME) == null)
                inputs.Add(new DataDescription(this.FlowConstantDataType, INPUT_FLOW_CONSTANTS_NAME, false, false, true));

            // Additional descriptions come last; this class supplies none.
            DataDescription[] additionalDataDescriptions = this.GetAdditionalDataDescriptions();
            if (additionalDataDescriptions != null)
                inputs.AddRange(additionalDataDescriptions);

            return inputs.ToArray();
        }

        private void CreateDefaultSteps()
        {
            // Removes the existing steps through the base RemoveStep, not this class's override
            // with its child cascade and parent pruning. A copy is iterated because each removal
            // changes Steps.
            if (this.Steps != null && this.Steps.Length > 0)
            {
                foreach (RuleStep s in this.Steps.ToArray())
                {
                    base.RemoveStep(s);
                }
            }

            // A statement rule starts with a single root all-group.
            if (!this.IsTruthTable)
            {
                RuleStep step1 = new RuleStep(new AllGroupStep());
                this.AddStep(step1);
            }
            else
            {
                // A truth table starts with a root all-group, one any-group under it, one
                // all-group row under that, and one step with no wrapped step in the row.
                // EnsureTruthTableStructure checks for the first three levels.
                RuleStep step1 = new RuleStep(new AllGroupStep());
                this.AddStep(step1);

                RuleStep step2 = new RuleStep(new AnyGroupStep());
                step2.ParentGroupId = step1.Id;
                this.AddStep(step2);

                RuleStep step3 = new RuleStep(new AllGroupStep());
                step3.ParentGroupId = step2.Id;
                this.AddStep(step3);

                RuleStep defaultStep = new RuleStep();
                defaultStep.ParentGroupId = step3.Id;

                this.AddStep(defaultStep);
            }
        }

        private void CreateDefaultOutputData()
        {
            // Only truth tables get a default output: a single bool named "DefaultOutputData",
            // replacing any outputs defined before. It is written to the field directly, so no
            // MultipleOutputData change is raised.
            if (this.IsTruthTable)
            {
                this.multipleOutputs =
                    new DataDescription[]
                    {
                        new DataDescription(typeof(bool),"DefaultOutputData")
                    };
            }
        }

        [PropertyClassification("Default Inputs")]
        public bool SpecifyDefaultInputs
        {
            get { return specifyDefaultInputs; }
            set
            {
                // The override step lists the rule inputs only while this is true, so the rule and
                // the override step both announce an InputData change. The override step's change
                // also reaches the root through the handler.
                specifyDefaultInputs = value;
                this.OnPropertyChanged("SpecifyDefaultInputs");
                this.OnPropertyChanged("InputData");
                this.dummyStep.OnPropertyChanged("InputData");
            }
        }

        [PropertyClassification(new[] { "Statistics" }, 0)]
        public override bool CaptureStatistics
        {
            get { return base.CaptureStatistics; }
            set
            {
                base.CaptureStatistics = value;

                // Changing the statistics signature should fire a change event on the RuleStep so that
                //  the step's displayData is recalculated.
                this.dummyStep.OnPropertyChanged("InputData");
            }
        }

        // Returns the hidden override step through which callers reach its mappings. The instance
        // changes only when a read replaces it.
        public RuleStep GetDataOverrideStep()
        {
            return this.dummyStep;
        }

        internal void UpdateStepsAnchorData()
        {
            // Each non-null step recomputes its anchor data by path. The override step is not in
            // Steps, so it is not included.
            foreach (RuleStep step in this.Steps ?? new RuleStep[0])
            {
                if (step != null)
                    step.UpdateAnchorDataByPath();
            }
        }

        internal string GetTrueResultInfo()
        {
            // A logical rule has no mapped data, so the summary is just the literal "[True]".
            if (RuleType == RuleType.LogicalRule)
                return "[True]";
            else
            {
                // Without an override step, every non-logical type gives an empty string.
                if (dummyStep != null)
                {
                    // A data return rule reads one mapping by its full name. Multiple output rules
                    // format the mask per output in GetResultInfo, e.g. "Total [True]".
                    string trueMask = "Outcome Data [True]";
                    string resultname = "{0} [True]";

                    // The true mask is different if this is a truthtable
                    if (this.IsTruthTable)
                    {
                        trueMask = @"Outcome Data [Default]";
                        resultname = @"{0} [Default]";
                    }

                    // Only the two data-carrying kinds produce text here.
                    if (RuleType == RuleType.DataReturnRule)
                    {
                        IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], trueMask);
                        return GetMappingAlias(mapping);
                    }
                    else if (RuleType == RuleType.MultipleDataRule || RuleType == RuleType.MultipleDataRuleValueOutput)
                    {
                        // Produces a joined summary such as "[Total] <alias>, [Name] [no mapping
                        // set]", with each alias taken from GetMappingAlias.
                        return this.GetResultInfo(resultname);
                    }
                }

                // ActionRule also ends up here, since it matches neither branch.
                return string.Empty;
            }
        }

        internal string GetFalseResultInfo()
        {
            // Same pattern as the true summary, for the false path.
            if (RuleType == RuleType.LogicalRule)
                return "[False]";
            else
            {
                if (dummyStep != null)
                {
                    if (RuleType == RuleType.DataReturnRule)
                    {
                        // The data return summary for the false path is the alias of the "Outcome
                        // Data [False]" mapping.
                        IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], @"Outcome Data [False]");
                        return GetMappingAlias(mapping);
                    }
                    else
                        if (RuleType == RuleType.MultipleDataRule || RuleType == RuleType.MultipleDataRuleValueOutput)
                    {
                        // Each output's false mapping alias, joined as in the true summary.
                        return this.GetResultInfo(@"{0} [False]");
                    }
                }

                return string.Empty;
            }
        }


        internal RuleResult[] GetResult(string mask)
        {
            // A data return rule gives one entry, named by formatting the mask with "Outcome Data"
            // and typed by OverrideOutputType. Value is the mapping's editor string, or null when
            // nothing is mapped.
            if (RuleType == RuleType.DataReturnRule)
            {
                string mappingName = String.Format(mask, "Outcome Data");
                IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], mappingName);
                return new RuleResult[]
                {
                    new RuleResult
                    {
                        Index = 0,
                        Name = mappingName,
                        DataType = OverrideOutputType.ToString(),
                        MappingType = mapping?.GetType().Name,
                        Value = mapping != null ? mapping.GetStringValueForIntersectionEditor(OverrideOutputType, isList) : null,
                        IsList = IsList,
                    }
                };
            }
            else if (IsMultiOutcomes)
            {
                // Multiple outcome rules give one entry per stored output, with Index as its
                // position. For example, outputs A and B with mask "{0} [True]" look up "A [True]"
                // and "B [True]". No outputs gives an empty array.
                if (MultipleOutputDataDescriptions == null)
                    return new RuleResult[0];

                return MultipleOutputDataDescriptions.Select((item, index) =>
                {
                    string mappingName = $"{String.Format(mask, item.Name)}";
                    IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], mappingName);
                    return new RuleResult
                    {
                        Index = index,
                        Name = item.Name,
                        DataType = item.Type.ToString(),
                        MappingType = mapping?.GetType().Name,
                        Value = mapping != null ? mapping.GetStringValueForIntersectionEditor(item.Type, item.IsList) : null,
                        IsList = item.IsList,
                    };
                }).ToArray();
            }

            // Logical and action rules get null, not an empty array.
            return null;
        }

        public Rule AddMultipleOutputItem(FlowInputDataDescription item)
        {
            // Goes through the MultipleOutputData setter, which converts to DataDescription, drops
            // nulls and raises change events only when the array differs. Also runs the add on the
            // copied list, and the rule is returned for chaining.
            MultipleOutputData =
                MultipleOutputData.ToList().Also(r => r.Add(item)).ToArray();
            return this;
        }

        public Rule DeleteMultipleOutputItem(string itemName)
        {
            // Removes every output with that exact name, duplicates included. A name that is not
            // present leaves the outputs as they were.
            MultipleOutputData =
                MultipleOutputData.ToList().Also(item => item.RemoveAll(i => i.Name == itemName)).ToArray();
            return this;
        }

        public FlowInputDataDescription GetMultipleOutputItem(string itemName)
        {
            // First output whose name matches exactly; null when there is none.
            return MultipleOutputData.FirstOrDefault(item => item.Name == itemName);
        }

        public void UnsetFalseMultipleOutputItem(string name)
        {
            UnsetMultipleOutputItem(@"{0} [False]", name);
        }

        public void UnsetTrueMultipleOutputItem(string name)
        {
            UnsetMultipleOutputItem(@"{0} [True]", name);
        }

        private void UnsetMultipleOutputItem(string mask, string name)
        {
            // A null mapping array is replaced by an empty one before any mapping is added to it.
            if (dummyStep.InputMapping == null)
                dummyStep.InputMapping = new IInputMapping[0];

            // In multiple outcome mode the name is formatted into the mask, so "Total" with "{0}
            // [False]" gives "Total [False]". Otherwise the name is used as given, so a data
            // return caller passes the full mapping name, e.g. "Outcome Data [True]".
            string mappingName = IsMultiOutcomes ? String.Format(mask, name) : name;
            IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], mappingName);

            // Unsetting stores an IgnoreInputMapping under the name, typed like the output, rather
            // than removing the mapping.
            if (this.RuleType == RuleType.DataReturnRule)
            {
                dummyStep.AddInputMapping(
                    new IgnoreInputMapping
                    {
                        InputDataName = mappingName,
                        InputDataIsList = this.IsList,
                        InputDataTypeName = this.OverrideOutputType.Name
                    });
            }
            else if (IsMultiOutcomes)
            {
                // A name that matches no defined output adds nothing.
                DataDescription item = multipleOutputs.FirstOrDefault(i => i.Name == name);

                if (item != null)
                {
                    dummyStep.AddInputMapping(
                        new IgnoreInputMapping
                        {
                            InputDataName = mappingName,
                            InputDataIsList = item.IsList,
                            InputDataTypeName = item.Type.Name
                        });
                }
            }

            // The root refreshes DisplayData so the outcome summary shows the change.
            RuleStep rootStep = this.GetRoot();
            rootStep.OnPropertyChanged("DisplayData");

        }

        public void SetTrueMultipleOutputItem(string name, string value)
        {
            SetMultipleOutputItem(@"{0} [True]", name, value);
        }

        public void SetFalseMultipleOutputItem(string name, string value)
        {
            SetMultipleOutputItem(@"{0} [False]", name, value);
        }

        private void SetMultipleOutputItem(string mask, string name, string value)
        {
            // A null mapping array becomes empty so the lookup below has something to search.
            if (dummyStep.InputMapping == null)
            {
                dummyStep.InputMapping = new IInputMapping[0];
            }

            // In multiple outcome mode the item is looked up by name and may be missing; the name
            // and type are then null and nothing is set below.
            DataDescription item = IsMultiOutcomes ?
                multipleOutputs.FirstOrDefault(i => i.Name == name) :
                this.SingleOutput;

            // A data return rule uses the name exactly as given, and there the single output
            // always supplies an item.
            string mappingName = IsMultiOutcomes ? String.Format(mask, item?.Name) : name;

            string typeName = IsMultiOutcomes ? item?.Type.Name : this.OverrideOutputType.Name;
            // The list flag comes from the matching output in multiple outcome mode, and from
            // IsList otherwise.
            bool isList = IsMultiOutcomes ? (item?.IsList ?? false) : IsList;

            if (item != null)
            {
                // there isn't the kind of distinction we are working with in the basic rules, FALSE and TRUE can't be mapped separatly, so we need to just overwrite what we have. 
                IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping, mappingName);

                // A missing, ignored or null mapping is replaced by a new constant mapping seeded
                // with the type's default value. The passed string is applied, through
                // SetInputMappingValueFromString, only to a mapping that already exists.
                if (mapping == null || mapping is IgnoreInputMapping || mapping is NullInputMapping)
                {
                    // Default constant for the type name and list flag; it may be null.
                    object defaultValue = ConstantInputMapping.GetDefaultConstantValue(isList, typeName);

                    mapping = new ConstantInputMapping
                    {
                        InputDataName = mappingName,
                        InputDataIsList = isList,
                        InputDataTypeName = typeName
                    };

                    // When there is no default, Value is left as the new mapping sets it.
                    if (defaultValue != null)
                    {
                        (mapping as ConstantInputMapping).Value = defaultValue;
                    }
                    dummyStep.AddInputMapping(mapping);
                }
                else
                {
                    // The item's description tells the mapping how to read the string.
                    mapping.SetInputMappingValueFromString(
                        value,
                        item);
                }
            }

            // The root refreshes DisplayData so the summary shows the new value.
            RuleStep rootStep = this.GetRoot();
            rootStep.OnPropertyChanged("DisplayData");
        }

        private string GetResultInfo(string mask)
        {
            StringBuilder buffer = new StringBuilder();

            // A null output array is treated as empty. Both cases end as "[no mappings found]".
            foreach (DataDescription item in multipleOutputs ?? new DataDescription[0])
            {
                string mappingName = String.Format(mask, item.Name);
                IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], mappingName);

                // Entries are separated by ", ", with no separator before the first.
                if (buffer.Length > 0)
                    buffer.Append(", ");
                buffer.AppendFormat("[{0}] {1}", item.Name, GetMappingAlias(mapping));
            }

            if (buffer.Length == 0)
                buffer.Append("[no mappings found]");

            return buffer.ToString();
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Every rule type exposes a single "Done" outcome; only its data differs.
                List<DataDescription> outcomeData = new List<DataDescription>();

                // Value output rules expose each stored output as its own outcome value.
                if (RuleType == RuleType.MultipleDataRuleValueOutput)
                {
                    outcomeData.AddRange(this.MultipleOutputDataDescriptions ?? new DataDescription[0]);
                }
                else if (RuleType == RuleType.MultipleDataRule)
                {
                    // A multiple data rule returns one "Result" of the generated type
                    // "FlowOutcomes." plus GetMultipleDataTypeId(). For example, a rule named
                    // "Price Check" builds its id from "Price CheckOutcome" with invalid
                    // characters stripped.
                    outcomeData.Add(new DataDescription(
                            new DecisionsDefinedType { DefinitionId = "FlowOutcomes." + this.GetMultipleDataTypeId(), Name = "FlowOutcomes." + this.GetMultipleDataTypeId() },
                            "Result", false, false, false));
                }
                else
                {
                    // All other types return one "Result" of OverrideOutputType, which is bool for
                    // simple rules.
                    outcomeData.Add(new DataDescription(OverrideOutputType, "Result", IsList, false, false));
                }

                return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", outcomeData.ToArray()) };
            }
        }

        protected override ValidationIssue[] ValidateFlow()
        {
            List<ValidationIssue> allIssues = new List<ValidationIssue>();
            // Only the behavior's validation is reported; a null result adds nothing.
            if (GetRuleBehavior() != null)
            {
                ValidationIssue[] resultIssues = GetRuleBehavior().RunRuleValidation(this);
                if (resultIssues != null)
                    allIssues.AddRange(resultIssues);
            }
            return allIssues.ToArray();
        }

        public override void RemoveStep(RuleStep step)
        {
            // The step leaves the flow first. Its whole subtree is then removed through the base
            // RemoveStep, so descendants don't trigger parent pruning.
            base.RemoveStep(step);
            // if the parent is that kind of group and has no other children then remove it as long as the 
            // RuleStepType is not AllGroup.
            this.RemoveChildSteps(step);
            // Only removing an all-group can cascade upward. When no all-group is left under the
            // same parent, that parent is removed through this override.
            if (step.StepType == RuleStepType.AllGroup)
            {
                // the root group can't  delete an parent.
                if (this.IsTruthTable && this.Steps.Count() < 3)
                    LOG.Debug("Not removing last ANY group from Truth Table because this corrupts a truth table.");
                else if (step.IsEnumeratorChild)
                    LOG.Debug("Not removing last ANY group for enumerator child.");
                else
                {
                    // All-group siblings of the removed group; the removed group itself is no
                    // longer in Steps.
                    RuleStep[] siblingsAndSelfSteps = this.GetStepsByParentId(step.ParentGroupId, RuleStepType.AllGroup).ToArray();
                    if (siblingsAndSelfSteps == null || siblingsAndSelfSteps.Length == 0)
                    {
                        // For example, removing the last row all-group of a truth table's
                        // any-group removes that any-group too. Removing the any-group stops
                        // there, because only all-groups cascade.
                        RuleStep parent = this.GetStepById(step.ParentGroupId);
                        if (parent != null)
                        {
                            this.RemoveStep(parent);
                        }
                    }
                }
            }
            // Steps that are now last among the removed step's former siblings refresh their
            // display.
            this.UpdateSiblings(step);
        }

        private void RemoveChildSteps(RuleStep step)
        {
            // Children are copied before removal because removal changes Steps. Each child is
            // removed before its own children, depth first.
            foreach (RuleStep s in (Steps ?? new RuleStep[0]).Where(s => s != null && s.ParentGroupId == step.Id).ToArray())
            {
                base.RemoveStep(s);
                this.RemoveChildSteps(s);
            }
        }

        [PropertyHidden]
        public bool CanChangeOutputData
        {
            get
            {
                // Answered by the behavior and used to hide the output type editor.
                return this.GetRuleBehavior().CanChangeOutputData;
            }
        }

        [PropertyClassification(20, "Output Type", new[] { "Output" })]
        [PropertyHiddenByValue("RuleType", RuleType.DataReturnRule, false)]
        [BooleanPropertyHidden("CanChangeOutputData", false)]
        public DecisionsType OverrideOutputType
        {
            get
            {
                // Simple rules always report bool, whatever is stored. Other types use the stored
                // type and also fall back to a QuameVex of typeof(bool) when none is set.
                var result = this.IsSimpleRule ? null : this.overrideOutputType;
                if (result == null)
                    result = new QuameVex(typeof(bool));
                return result;
            }
            set
            {
                // Compares by reference, so assigning an equal but different instance still stores
                // it and raises the events.
                if (object.ReferenceEquals(this.overrideOutputType, value))
                    return;
                this.overrideOutputType = value;

                this.OnPropertyChanged("OverrideOutputType");
                // The override step listens for SetOutputValueForEndSteps and refreshes its
                // InputData, which lists outputs of this type.
                this.OnPropertyChanged("SetOutputValueForEndSteps");
            }
        }
        [PropertyClassification(30, "Is List", new[] { "Output" })]
        [PropertyHiddenByValue("RuleType", RuleType.DataReturnRule, false)]
        public bool IsList
        {
            get
            {
                // Simple rules never report a list output, whatever is stored.
                if (this.IsSimpleRule)
                    return false;
                return this.isList;
            }
            set
            {
                if (isList == value)
                    return;

                isList = value;
                // OverrideOutputType is announced too, since the editor shows type and list
                // together.
                this.OnPropertyChanged("OverrideOutputType");
                this.OnPropertyChanged("SetOutputValueForEndSteps");
                this.OnPropertyChanged("IsList");
            }
        }

        [PropertyHidden]
        public bool IsMultiOutcomes
        {
            // True only for MultipleDataRule and MultipleDataRuleValueOutput.
            get { return (this.RuleType == RuleType.MultipleDataRuleValueOutput || this.RuleType == RuleType.MultipleDataRule); }
        }

        [LinkArrayEditor(ArraySortOrder.None)]
        [BooleanPropertyHidden("IsMultiOutcomes", false)]
        [BooleanPropertyHidden("IsTruthTable", false)]
        [PropertyClassification(20, "Output Data", new[] { "Output" })]
        public FlowInputDataDescription[] MultipleOutputData
        {
            get
            {
                // Nulls are dropped and each stored description is wrapped for the editor on every
                // read.
                return (multipleOutputs ?? new DataDescription[0])
                    .Where(dd => dd != null)
                    .Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
            }
            set
            {
                // A null value is treated as empty, and null entries are dropped before
                // conversion.
                var dataDescriptions = (value ?? new FlowInputDataDescription[0])
                    .Where(fidd => fidd != null)
                    .Select(fidd => fidd.ToDataDescription()).ToArray();

                // Nothing is stored or raised when ArrayUtilities.AreEqual reports the converted
                // array equal to the current one.
                if (!ArrayUtilities.AreEqual(this.multipleOutputs, dataDescriptions))
                {
                    if (outputlog.IsDebugEnabled)
                    {
                        outputlog.Debug("Data Structure Being Changed by : " + this.Name + "[" + this.Id + "]");
                        outputlog.Debug("Existing: " + string.Join(" ,", (multipleOutputs ?? new DataDescription[0]).Select(c => c.Name).ToArray()));
                        outputlog.Debug("New: " + string.Join(" ,", (dataDescriptions ?? new DataDescription[0]).Select(c => c.Name).ToArray()));
                        // The stack trace shows which caller changed the outputs.
                        outputlog.Debug(Environment.StackTrace);
                    }

                    this.multipleOutputs = dataDescriptions;
                    this.OnPropertyChanged("MultipleOutputData");
                    // The override step rebuilds its listed outputs on this event.
                    this.OnPropertyChanged("SetOutputValueForEndSteps");
                }
            }
        }

        // A new description on each call, named "Outcome Data", which is the prefix of the data
        // return mapping names such as "Outcome Data [True]".
        public DataDescription SingleOutput => new DataDescription(OverrideOutputType, "Outcome Data", IsList, false, false);

        public bool CanAddAction => this.CanRunAction;

        // A truth table can run actions only as an ActionRule; any other rule also can as either
        // multiple outcome type. For example, MultipleDataRule gives false for a truth table and
        // true for a statement rule.
        public bool CanRunAction => (IsTruthTable && RuleType == RuleType.ActionRule)
            || (!IsTruthTable && (RuleType == RuleType.ActionRule || IsMultiOutcomes));

        [PropertyHidden]
        internal DataDescription[] MultipleOutputDataDescriptions
        {
            get
            {
                // The raw stored array, which may be null or hold null and invalid entries, unlike
                // DefinedOutputDataDescriptions.
                return this.multipleOutputs;
            }
        }

        private string[] ExcludeRuleTypes
        {
            // Truth tables hide LogicalRule from the rule type editor, which matches the setter
            // refusing that value.
            get { return this.IsTruthTable ? new[] {RuleType.LogicalRule.ToString()} : new string[0]; }
        }

        [PropertyClassification(10, "Rule Type", new[] { "Output" })]
        [BooleanPropertyHidden("CanChangeRuleType", false)]
        [EnumEditor(SelectStringEditorType.RadioList, "ExcludeRuleTypes", true)]
        public RuleType RuleType
        {
            get { return this.ruleType; }
            set
            {
                // Setting the current value again does nothing.
                if (ruleType == value)
                    return;

                // A truth table can't be a logical rule, so LogicalRule becomes DataReturnRule.
                // When the rule is already DataReturnRule, the same value is stored again and the
                // events still fire.
                if (IsTruthTable && value == RuleType.LogicalRule)
                    value = RuleType.DataReturnRule;

                this.ruleType = value;
                // Many editor visibility properties derive from the type, so each one is
                // announced.
                this.OnPropertyChanged("RuleType");
                this.OnPropertyChanged("IsSimpleRule");
                this.OnPropertyChanged("TruthTableType");
                this.OnPropertyChanged("SetOutputValueForEndSteps");
                this.OnPropertyChanged("ShowRunActionsProperty");
                this.OnPropertyChanged("RunActionsInUnitTests");
                this.OnPropertyChanged("IsMultiOutcomes");

                // Finds the root the same way GetRoot does.
                RuleStep root = (from step in this.Steps ?? new RuleStep[0]
                      where step != null && string.IsNullOrEmpty(step.ParentGroupId)
                      select step).FirstOrDefault();

                if (root != null)
                {
                    InvokePropertyChanged(root, new PropertyChangedEventArgs("DisplayData"));

                    // In a truth table the root's direct children, such as the any-group, refresh
                    // too.
                    if (IsTruthTable)
                    {
                        var steps = (from step in this.Steps ?? new RuleStep[0]
                             where step != null && step.ParentGroupId == root.Id
                             select step).ToArray();

                        foreach (RuleStep step in steps ?? new RuleStep[0])
                        {
                            InvokePropertyChanged(step, new PropertyChangedEventArgs("DisplayData"));
                        }
                    }
                }
            }
        }

        [PropertyHidden]
        public bool CanChangeRuleType
        {
            get
            {
                // A null behavior allows the change.
                var behavior = this.GetRuleBehavior();
                return behavior == null ? true : behavior.CanChangeRuleType;
            }
        }

        [BooleanPropertyHidden("CanChangeOutputData", false)]
        [PropertyClassification(40, "Output Visibility", new[] { "Output" })]
        [BooleanPropertyHidden("CanChangeOutputVisibility", false)]
        [EnumEditor(SelectStringEditorType.RadioList, true)]
        public RuleOutputVisibility OutputVisibility
        {
            get
            {
                // Lazy default: the first read stores the behavior's value, or the enum default
                // when there is no behavior, and that stored value is kept from then on.
                if (!this.outputVisibility.HasValue)
                    this.outputVisibility = this.GetRuleBehavior()?.OutputVisibility ?? default(RuleOutputVisibility);

                return this.outputVisibility.Value;
            }
            set
            {
                // Raises the change only when the value actually differs.
                if (this.outputVisibility != value)
                {
                    this.outputVisibility = value;
                    this.OnPropertyChanged("OutputVisibility");
                }
            }
        }

        [PropertyHidden]
        public bool CanChangeOutputVisibility
        {
            get
            {
                // Truth tables never allow changing output visibility, whatever the behavior says.
                if (this.IsTruthTable)
                {
                    return false;
                }
                var behavior = this.GetRuleBehavior();
                return behavior == null ? true : behavior.CanChangeOutputVisibility;
            }
        }

        [PropertyHidden]
        public bool IsSimpleRule
        {
            // True for every type other than the three data-returning ones, e.g. LogicalRule and
            // ActionRule.
            get { return (RuleType != RuleType.DataReturnRule && RuleType != RuleType.MultipleDataRule && RuleType != RuleType.MultipleDataRuleValueOutput); }
            set
            {
                // Setting false does nothing. Setting true forces LogicalRule, which a truth table
                // turns into DataReturnRule.
                if (value)
                    this.RuleType = RuleType.LogicalRule;
            }
        }

        [PropertyHiddenByValue("RuleType", RuleType.DataReturnRule, false)]
        [PropertyClassification(40, "Use Custom Editor", new[] { "Output" })]
        public bool UseCustomEditor
        {
            get
            {
                return this.useCustomEditor;
            }
            set
            {
                // Unchanged values raise nothing.
                if (useCustomEditor == value)
                    return;

                this.useCustomEditor = value;
                this.OnPropertyChanged("UseCustomEditor");
            }
        }

        [SelectPropertyEditor]
        [PropertyHiddenByValue("UseCustomEditor", false, true)]
        [PropertyHiddenByValue("RuleType", RuleType.DataReturnRule, false)]
        [PropertyClassification(50, "Custom Editor Type", new[] { "Output" })]
        public String CustomEditorType
        {
            get
            {
                return this.customEditorType;
            }
            set
            {
                if (customEditorType == value)
                    return;

                this.customEditorType = value;
                this.OnPropertyChanged("CustomEditorType");
            }
        }

        [PropertyHidden]
        public bool ShowRunActionsProperty
        {
            get
            {
                // Only action rules offer the RunActionsInUnitTests setting.
                return this.RuleType == RuleType.ActionRule;
            }
        }

        [BooleanPropertyHidden("ShowRunActionsProperty", false)]
        [PropertyClassification(22, "Run Actions", new[] { "UnitTests" })]
        public bool RunActionsInUnitTests
        {
            get
            {
                return this.runActionsInUnitTests;
            }
            set
            {
                this.runActionsInUnitTests = value;
                this.OnPropertyChanged("RunActionsInUnitTests");
            }
        }

        // Combined with the behavior's CanAllowActions in CanRunActions, and with the behavior's
        // output permission in HasActionsOutput.
        [WritableValue]
        private bool allowActions;

        /// <summary>
        /// Whether rows of the rule may run actions; behaviors that cannot have actions turn it
        /// off.
        /// </summary>
        [PropertyHidden]
        public bool AllowActions
        {
            get { return this.allowActions; }
            set { ChangeProperty(ref this.allowActions, value, nameof(AllowActions)); }
        }

        // While editing events are hooked, changing this clears CachedExternalData.
        [WritableValue]
        private string externalDataSourceId;

        /// <summary>
        /// The report the rows of an external data truth table are read from.
        /// </summary>
        [PropertyHidden]
        public string ExternalDataSourceId
        {
            get { return this.externalDataSourceId; }
            set { ChangeProperty(ref this.externalDataSourceId, value, nameof(ExternalDataSourceId)); }
        }

        // In a truth table, this flag alone decides HasElseOutput.
        [WritableValue]
        private bool hasNoMatchOutcome;

        /// <summary>
        /// Whether the rule has its own outcome for data that matches no row.
        /// </summary>
        [PropertyHidden]
        public bool HasNoMatchOutcome
        {
            get { return this.hasNoMatchOutcome; }
            set { ChangeProperty(ref this.hasNoMatchOutcome, value, nameof(HasNoMatchOutcome)); }
        }

        // When set, the override step lists a "[Missing Data]" entry for the single output or for
        // each valid output.
        [WritableValue]
        private bool hasMissingOutput;

        /// <summary>
        /// Whether the rule has its own output for input data that is missing.
        /// </summary>
        [PropertyHidden]
        public bool HasMissingOutput
        {
            get { return this.hasMissingOutput; }
            set { ChangeProperty(ref this.hasMissingOutput, value, nameof(HasMissingOutput)); }
        }

        [PropertyHidden]
        internal bool SetOutputValueForEndSteps
        {
            get
            {
                // True exactly when the rule has output values to map: it is the inverse of
                // IsSimpleRule. The name also serves as the event the override step listens for.
                return !this.IsSimpleRule;
            }
        }

        public object GetOutputTrueValue(FlowStateData data)
        {
            // Simple rules return the literal true.
            if (this.IsSimpleRule)
                return true;

            // Truth tables have no true path here and throw.
            if (this.IsTruthTable)
                throw new NotSupportedException();

            // Data return rule: evaluates the single "Outcome Data [True]" mapping against the
            // flow data. The result is null when nothing is mapped.
            if (dummyStep != null && ruleType == RuleType.DataReturnRule)
            {
                IInputMapping mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], name: String.Format(@"Outcome Data [True]"));
                if (mapping != null)
                {
                    return dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep, dummyStep.GetDataDescriptionForMapping(mapping), mapping);
                }
            }
            else if (dummyStep != null && ruleType == RuleType.MultipleDataRule)
            {
                // The result is typed as the generated outcome type, the same type
                // OutcomeScenarios reports.
                DataDescription resultDescription = new DataDescription(
                    new DecisionsDefinedType
                    {
                        DefinitionId = "FlowOutcomes." + this.GetMultipleDataTypeId(),
                        Name = "FlowOutcomes." + this.GetMultipleDataTypeId()
                    },
                    "Result",
                    false,
                    false,
                    false
                );

                // The true mappings are renamed to the output names with invalid characters
                // stripped, so one BuildDataInputMapping can fill the outcome type's members by
                // those names.
                return dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep,
                    resultDescription,
                    new BuildDataInputMapping()
                    {
                        SubMappings = DummyDataStep.FilterTrueMappings(this.MultipleOutputDataDescriptions, dummyStep.InputMapping, true)
                    }
                );
            }
            else if (dummyStep != null && ruleType == RuleType.MultipleDataRuleValueOutput)
            {
                // Value output: one DataPair per output that has a true mapping, named by the
                // unstripped output name. Its description is looked up under both the plain and
                // the stripped masked name.
                List<DataPair> pairs = new List<DataPair>();
                IInputMapping[] mappings = DummyDataStep.FilterTrueMappings(this.MultipleOutputDataDescriptions, dummyStep.InputMapping, false);
                foreach (IInputMapping mapping in mappings)
                {
                    pairs.Add(new DataPair(
                        mapping.InputDataName,
                        dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep, dummyStep.InputData.FirstOrDefault(m => m.Name == String.Format(@"{0} [True]", mapping.InputDataName) || m.Name == String.Format(@"{0} [True]", mapping.InputDataName.StripInvalidCharactersFromVariableName())), mapping)));
                }

                return pairs.ToArray();
            }

            // Reached without an override step, or for a data return rule with no true mapping.
            return null;
        }

        public object GetOutputFalseValue(FlowStateData data)
        {
            // Simple rules return the literal false.
            if (this.IsSimpleRule)
                return false;

            if (dummyStep != null && ruleType == RuleType.DataReturnRule)
            {
                IInputMapping mapping = null;

                // A truth table's else value is its default row output, "Outcome Data [Default]".
                if (this.IsTruthTable)
                    mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], name: String.Format(@"Outcome Data [Default]"));
                else
                    mapping = FlowUtilities.GetMappingForInput(dummyStep.InputMapping ?? new IInputMapping[0], name: String.Format(@"Outcome Data [False]"));

                if (mapping != null)
                {
                    // Evaluated against the flow data with the description the override step keeps
                    // for that mapping.
                    return dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep, dummyStep.GetDataDescriptionForMapping(mapping), mapping);
                }
            }
            else if (dummyStep != null && ruleType == RuleType.MultipleDataRule)
            {
                DataDescription resultDescription = new DataDescription(
                    new DecisionsDefinedType
                    {
                        DefinitionId = "FlowOutcomes." + this.GetMultipleDataTypeId(),
                        Name = "FlowOutcomes." + this.GetMultipleDataTypeId()
                    },
                    "Result",
                    false,
                    false,
                    false
                );

                // FilterFalseMappings picks the default mask for truth tables, so the built result
                // holds the default row values.
                return dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep,
                    resultDescription,
                    new BuildDataInputMapping()
                    {
                        SubMappings = DummyDataStep.FilterFalseMappings(this.MultipleOutputDataDescriptions, dummyStep.InputMapping, IsTruthTable, true)
                    }
                );
            }
            else if (dummyStep != null && ruleType == RuleType.MultipleDataRuleValueOutput)
            {
                List<DataPair> pairs = new List<DataPair>();

                // Both branches filter with the same call, which already picks the mask. They
                // differ only in the masked name used to look up each description.
                if (IsTruthTable)
                {
                    IInputMapping[] mappings = DummyDataStep.FilterFalseMappings(this.MultipleOutputDataDescriptions, dummyStep.InputMapping, IsTruthTable, false);
                    foreach (IInputMapping mapping in mappings)
                    {
                        pairs.Add(new DataPair(
                            mapping.InputDataName,
                            dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep, dummyStep.InputData.FirstOrDefault(m => m.Name == String.Format(@"{0} [Default]", mapping.InputDataName) || m.Name == String.Format(@"{0} [Default]", mapping.InputDataName.StripInvalidCharactersFromVariableName())), mapping)));
                    }
                }
                else
                {
                    IInputMapping[] mappings = DummyDataStep.FilterFalseMappings(this.MultipleOutputDataDescriptions, dummyStep.InputMapping, IsTruthTable, false);
                    foreach (IInputMapping mapping in mappings)
                    {
                        pairs.Add(new DataPair(
                            mapping.InputDataName,
                            dummyStep.GetInputMappingValue(data, (IDataConsumer)dummyStep.WrappedStep, dummyStep.InputData.FirstOrDefault(m => m.Name == String.Format(@"{0} [False]", mapping.InputDataName) || m.Name == String.Format(@"{0} [False]", mapping.InputDataName.StripInvalidCharactersFromVariableName())), mapping)));
                    }
                }

                return pairs.ToArray();
            }

            return null;
        }

        protected override DecisionsType FlowConstantDataType
        {
            // The constants input is of RuleConstantData, the same type GetResolvedStateData seeds
            // it with.
            get { return new QuameVex(typeof(RuleConstantData)); }
        }

        #region - Index Stuff -

        public string GetIndexText(Dictionary<string, string> executionResults)
        {
            StringBuilder buffer = new StringBuilder();

            // Display data is built for every step, groups included, so the renderer can walk the
            // tree by parent id.
            RuleStepDisplayData[] steps = this.Steps
                .Select(step => step.GetDisplayData(true))
                .ToArray();
            RuleStepDisplayData root = steps.GetRootStepDisplayData();

            // forIndexing drops the square brackets around each phrase.
            if (root != null)
                this.GetRuleStepText(buffer, false, root, 0, steps, true, executionResults);
            else
                buffer.Append("{error: no root node found}");

            return buffer.ToString();
        }

        public string[] GetAllIndexPhrases(Dictionary<string, string> executionResults = null)
        {
            List<string> indexPhrases = new List<string>();

            // One phrase per condition step, in Steps order. Groups are skipped, and a step's
            // execution result is appended when present.
            foreach (RuleStep step in Steps)
            {
                if (step.StepType != RuleStepType.Step)
                    continue;

                string stepText = GetSimpleRuleStepText(step.GetDisplayData(true), false, true, executionResults);
                indexPhrases.Add(stepText);
            }

            return indexPhrases.ToArray();
        }
        #endregion

        #region - Rule to Text Generation -

        public string GetRuleText(string titleText, bool html = false, Dictionary<string, string> executionResults = null)
        {
            // VerboseOutput is a static flag on ConstantInputMapping. It is switched on while the
            // text is built and reset in finally, even if rendering throws.
            ConstantInputMapping.VerboseOutput = true;
            try
            {
                StringBuilder buffer = new StringBuilder();
                // The HTML form wraps the whole text in html and body tags and the title in a
                // paragraph.
                if (html)
                    buffer.AppendLine("<html><body>");
                if (titleText != null)
                {
                    if (html)
                        buffer.Append("<p>");
                    buffer.AppendLine(titleText);
                    if (html)
                        buffer.Append("</p>");
                    buffer.AppendLine();
                }

                RuleStepDisplayData[] steps = this.Steps
                    .Select(step => step.GetDisplayData(true))
                    .ToArray();
                RuleStepDisplayData root = steps.GetRootStepDisplayData();

                // Rendering starts at level 0, where the root all-group opens with "if".
                if (root != null)
                {
                    this.GetRuleStepText(buffer, html, root, 0, steps, false, executionResults);
                }
                else if (!html)
                    buffer.Append("{error: no root node found}");
                else
                    buffer.Append("<p>{error: no root node found}</p>");

                if (html)
                    buffer.Append("</body></html>");

                return buffer.ToString();
            }
            finally
            {
                ConstantInputMapping.VerboseOutput = false;
            }
        }

        private string GetSimpleRuleStepText(RuleStepDisplayData step, bool html, bool forIndexing, Dictionary<string, string> executionResults)
        {
            string stepText;
            // Three formats of anchor, verb and value: bold HTML, bare for indexing, and bracketed
            // otherwise. For example, anchor "Age", verb "is greater than" and value "18" give
            // "[Age is greater than 18]".
            if (html)
            {
                stepText = @"<span style=""font-weight:bold"">{0} {1}{2}</span>";
            }
            else if (forIndexing)
            {
                stepText = @"{0} {1}{2}";
            }
            else
            {
                stepText = @"[{0} {1}{2}]";
            }

            string first = step.AnchorInfo;
            string second = step.VerbInfo;
            // The leading space is added only when there is a value, so a phrase without one ends
            // right after the verb.
            string third = step.HasValue ? string.Format(" {0}", step.ValueInfo) : string.Empty;

            string result = string.Format(stepText, first, second, third);

            // Execution results are keyed by step id. HTML appends them on the same line, plain
            // text on a new line.
            if (executionResults != null && executionResults.ContainsKey(step.Id))
            {
                if (html)
                {
                    result += " " + executionResults[step.Id];
                }
                else
                {
                    result += Environment.NewLine + executionResults[step.Id];
                }

            }
            return result;
        }

        private void GetRuleStepText(StringBuilder buffer, bool html, RuleStepDisplayData step, int level, RuleStepDisplayData[] steps, bool forIndexing, Dictionary<string, string> executionResults)
        {
            // Dispatches by step type: all-groups and any-groups recurse, anything else is a
            // phrase.
            if (step.StepType == RuleStepType.AllGroup)
            {
                this.GetAllGroupText(buffer, html, step, level, steps, forIndexing, executionResults);
            }
            else if (step.StepType == RuleStepType.AnyGroup)
            {
                this.GetAnyGroupText(buffer, html, step, level, steps, forIndexing, executionResults);
            }
            else
            {
                buffer.Append(this.GetSimpleRuleStepText(step, html, forIndexing, executionResults));
            }
        }

        private bool GetAllGroupText(StringBuilder buffer, bool html, RuleStepDisplayData step, int level, RuleStepDisplayData[] steps, bool forIndexing, Dictionary<string, string> executionResults)
        {
            // Only level 0 writes "if". Nested all-groups, the rows of an any-group, write their
            // phrases after the "either" or "or" prefix.
            if (level == 0)
                buffer.Append(html ? "<p>if" : "if");

            bool first = true;
            List<RuleStepDisplayData> anyGroups = new List<RuleStepDisplayData>();

            // Direct condition children are joined with " and " on the current line; any-group
            // children are collected for later.
            foreach (RuleStepDisplayData subStep in steps.GetSubStepsDisplayData(step.Id))
            {
                if (subStep.StepType == RuleStepType.AnyGroup)
                    anyGroups.Add(subStep);
                else if (subStep.StepType == RuleStepType.Step)
                {
                    if (!first)
                        buffer.Append(" and ");
                    else
                    {
                        buffer.Append(" ");
                        first = false;
                    }

                    this.GetRuleStepText(buffer, html, subStep, level, steps, forIndexing, executionResults);
                }
            }

            // When conditions and a nested block both exist, the line ends with " and" before the
            // block. With no conditions, the line ends right after "if".
            if (anyGroups.Count > 0)
            {
                if (!first)
                    buffer.AppendLine(html ? " and</p>" : " and");
                else
                    buffer.AppendLine(html ? "</p>" : "");
                // Only the first collected any-group is rendered, one level deeper.
                RuleStepDisplayData anyGroup = anyGroups.FirstOrDefault();
                this.GetAnyGroupText(buffer, html, anyGroup, level + 1, steps, forIndexing, executionResults);
            }
            else if (level == 0)
                buffer.AppendLine(html ? "</p>" : "");

            // Tells GetAnyGroupText whether a nested block was written and so already ended the
            // line.
            return anyGroups.Count > 0;
        }

        private void GetAnyGroupText(StringBuilder buffer, bool html, RuleStepDisplayData step, int level, RuleStepDisplayData[] steps, bool forIndexing, Dictionary<string, string> executionResults)
        {
            bool first = true;

            // Only all-group children, the alternatives, are rendered; other children of an
            // any-group are passed over.
            foreach (RuleStepDisplayData subStep in steps.GetSubStepsDisplayData(step.Id))
            {
                if (subStep.StepType == RuleStepType.AllGroup)
                {
                    if (first)
                    {
                        // After a bare "if" line, "either" follows on its own. Otherwise "if
                        // either" opens the clause, e.g. "if [A] and" then "   if either [B]" then
                        // "     or [C]".
                        string either = @"if either";

                        // Comparing with "\r\n" matches only when AppendLine wrote that line end.
                        string buffered = buffer.ToString();

                        if (html && buffered.EndsWith("if</p>\r\n"))
                        {
                            either = @"either";
                        }
                        else if (buffered.EndsWith("if\r\n"))
                        {
                            either = @"either";
                        }

                        // Indent is three spaces per level; "or" lines get two more spaces after
                        // the indent.
                        buffer.AppendFormat("{1}{0}{2}",
                            new string(' ', level * 3),
                            (html ? "<p>" : ""),
                            either
                            );
                        first = false;
                    }
                    else
                        buffer.AppendFormat("{1}{0}  or",
                            new string(' ', level * 3),
                            (html ? "<p>" : ""));
                    // A row without a nested block has not ended its line, so it is ended here.
                    if (!this.GetAllGroupText(buffer, html, subStep, level, steps, forIndexing, executionResults))
                        buffer.AppendLine(html ? "</p>" : "");
                }
            }
        }

        #endregion

        protected override string DefaultServiceMethodName
        {
            get
            {
                // An unnamed rule gives "EvaluateRule". A named one gives "Evaluate" plus its name
                // with characters invalid in language names stripped.
                return this.Name == null ? "EvaluateRule" : "Evaluate" + StringUtils.StripInvalidCharactersFromLanguageName(this.Name, null, null);
            }
        }

        #region - RuleModel/SecuredSql Helper Methods -

        public RuleStep GetRootStep()
        {
            // Unlike GetRoot, this also treats a whitespace parent id as the root.
            return this.Steps.FirstOrDefault(s => string.IsNullOrWhiteSpace(s.ParentGroupId));
        }

        internal RuleStep FindActionStep(string actionId, out RuleStep parentStep)
        {
            // A statement rule keeps actions only on its root, so the root is returned as the
            // parent even when no action matches.
            if (!this.IsTruthTable)
            {
                var rootStep = this.GetRootStep();
                parentStep = rootStep;
                return rootStep == null ? null :
                    (rootStep.FalseActions ?? new RuleStep[0])
                        .Concat(rootStep.TrueActions ?? new RuleStep[0])
                        .FirstOrDefault(r => r != null && r.Id == actionId);
            }
            else
            {
                // In a truth table every all-group is searched, the root and the rows alike, false
                // actions before true ones. The first match sets the parent.
                foreach (RuleStep root in this.Steps)
                {
                    if (root == null || root.StepType != RuleStepType.AllGroup)
                        continue;

                    RuleStep ruleStep = root == null ? null :
                        (root.FalseActions ?? new RuleStep[0])
                        .Concat(root.TrueActions ?? new RuleStep[0])
                        .FirstOrDefault(r => r != null && r.Id == actionId);
                    if (ruleStep != null)
                    {
                        parentStep = root;
                        return ruleStep;
                    }
                }

                // No match leaves the parent null as well.
                parentStep = null;
                return null;
            }
        }

        public IEnumerable<RuleStep> GetStepsByParentId(string parentStepId, RuleStepType? stepType = null)
        {
            // Lazy: Steps is read only when enumeration starts. A null parent id matches steps
            // whose ParentGroupId is null, not empty.
            foreach (var step in this.Steps)
            {
                if (step.ParentGroupId != parentStepId)
                    continue;
                if (stepType.HasValue && step.StepType != stepType.Value)
                    continue;
                yield return step;
            }
        }

        #endregion

        #region - TruthTable -

        internal void EnsureTruthTableStructure()
        {
            // Statement rules are left untouched.
            if (IsTruthTable == false)
                return;

            // The valid shape is a root all-group, an any-group under it, and at least one
            // all-group under the first any-group. Anything else is rebuilt from scratch, which
            // removes all existing steps and resets the outputs to the single default.
            RuleStep rootStep = this.GetRootStep();

            if (rootStep != null && rootStep.StepType == RuleStepType.AllGroup)
            {
                RuleStep anyChildrenStep = this.GetStepsByParentId(rootStep.Id, RuleStepType.AnyGroup).FirstOrDefault();

                if (anyChildrenStep != null)
                {
                    IEnumerable<RuleStep> allChildrenSteps = this.GetStepsByParentId(anyChildrenStep.Id, RuleStepType.AllGroup);

                    // The lazy sequence is enumerated afresh for the count.
                    if (allChildrenSteps != null && allChildrenSteps.Count() > 0)
                        return;
                }
            }

            this.CreateDefaultSteps();
            this.CreateDefaultOutputData();
        }

        #endregion TruthTable

        #region - Rule Table -

        // Stored columns of a rule table. Their rule is not stored, and ReadComplete gives it
        // back.
        [WritableValue]
        private RuleTableHeader[] ruleTableHeaders;

        /// <summary>
        /// The columns of a rule table. The stored array itself is returned, so callers may swap
        /// its items in place.
        /// </summary>
        [PropertyHidden]
        public RuleTableHeader[] RuleTableHeaders
        {
            // Stores an empty array on first read, so this never returns null.
            get { return this.ruleTableHeaders ?? (this.ruleTableHeaders = new RuleTableHeader[0]); }
            set
            {
                // Null is stored as given; the next read turns it into an empty array.
                this.ruleTableHeaders = value;
                this.OnPropertyChanged(nameof(RuleTableHeaders));
            }
        }

        public bool IsRuleTable()
        {
            // Decided by the behavior's type, not by a stored flag.
            return this.GetRuleBehavior() is IRuleTableBehavior;
        }

        /// <summary>
        /// Rule tables take a column for each rule input.
        /// </summary>
        [PropertyHidden]
        public bool UseInputDataAsHeaders
        {
            get { return this.IsRuleTable(); }
        }

        public RuleStep[] GetRows()
        {
            return TruthTableHelper.GetRows(this);
        }

        public RuleStep GetRowsParentStep()
        {
            return TruthTableHelper.GetRowsParentStep(this);
        }

        public DataDescription[] GetAllDataDescriptions(DataDescriptionType dataDescriptionType)
        {
            // The requested description type doesn't change the answer: all input data is
            // returned.
            return this.GetAllInputData();
        }

        #endregion

        #region - Statement Rule -

        public bool IsStatementRule()
        {
            // Neither flagged as a truth table nor run by a truth table behavior.
            return !this.IsTruthTable && !(this.GetRuleBehavior() is ITruthTableBehavior);
        }

        // A statement rule always has its root all-group; a rule without a root gets the default
        // steps again.
        public void EnsureStatementRuleStructure()
        {
            // GetRoot skips null steps, so a Steps array holding only nulls also triggers the
            // rebuild.
            if (this.GetRoot() == null)
                this.CreateDefaultSteps();
        }

        public bool ContainsPhrase()
        {
            // True when at least one condition step wraps an actual step; groups and empty cells
            // don't count.
            return (this.Steps ?? new RuleStep[0]).Any(s => s != null && s.StepType == RuleStepType.Step && s.WrappedStep != null);
        }

        #endregion

        #region - External Data -

        // Page size and starting count for the rows the designer shows. The count is not stored,
        // so a reloaded rule starts at 50 rows again.
        private const int DISPLAY_ROWS_PAGE_SIZE = 50;

        private int displayRowsCount = DISPLAY_ROWS_PAGE_SIZE;

        // The three ignore settings are shown only for truth tables.
        [WritableValue]
        private bool ignoreRulesWithNullValues;

        [WritableValue]
        private bool ignoreRulesWithEmptyValues;

        [WritableValue]
        private string[] ignoreRulesWithValuesMatching;

        public bool IsExternalDataRule()
        {
            // Decided by the behavior's type.
            return this.GetRuleBehavior() is IExternalDataRuleBehavior;
        }

        /// <summary>
        /// The rows last read from the external data source; not stored, and dropped whenever the
        /// table or its source changes.
        /// </summary>
        [PropertyHidden]
        public ExternalDataRuleDataSet CachedExternalData { get; set; }

        [PropertyClassification(new[] { "Settings" }, "Ignore Rules With Null Values", 10)]
        [BooleanPropertyHidden("IsTruthTable", false)]
        public bool IgnoreRulesWithNullValues
        {
            get { return this.ignoreRulesWithNullValues; }
            set { ChangeProperty(ref this.ignoreRulesWithNullValues, value, nameof(IgnoreRulesWithNullValues)); }
        }

        [PropertyClassification(new[] { "Settings" }, "Ignore Rules With Empty Values", 20)]
        [BooleanPropertyHidden("IsTruthTable", false)]
        public bool IgnoreRulesWithEmptyValues
        {
            get { return this.ignoreRulesWithEmptyValues; }
            set { ChangeProperty(ref this.ignoreRulesWithEmptyValues, value, nameof(IgnoreRulesWithEmptyValues)); }
        }

        [PropertyClassification(new[] { "Settings" }, "Ignore Rules With Values Matching", 30)]
        [BooleanPropertyHidden("IsTruthTable", false)]
        public string[] IgnoreRulesWithValuesMatching
        {
            get { return this.ignoreRulesWithValuesMatching; }
            set
            {
                this.ignoreRulesWithValuesMatching = value;
                this.OnPropertyChanged(nameof(IgnoreRulesWithValuesMatching));
            }
        }

        /// <summary>
        /// The search and sorting the designer applies to the rows it shows.
        /// </summary>
        [PropertyHidden]
        public DisplayFilter DisplayFilter { get; set; }

        /// <summary>
        /// How many external rows the designer shows; grows a page at a time.
        /// </summary>
        [PropertyHidden]
        public int DisplayRowsCount
        {
            get { return this.displayRowsCount; }
        }

        public void IncreaseDisplayRowsCount(int count)
        {
            // Grows by the given count, e.g. two calls with 50 after the start give 150.
            this.displayRowsCount += count;
        }

        // A live evaluation reads the external rows again instead of the designer's cached copy.
        public void BeforeLiveEvaluate()
        {
            this.CachedExternalData = null;
        }

        #endregion

        #region - Outputs -

        /// <summary>
        /// The name under which an output's mapping of the given path is kept on the data override
        /// step, e.g. "{0} [True]"; in a truth table the else path is the default row.
        /// </summary>
        public static string GetOutputDataMask(RuleOutputPath outputPath, bool isTruthTable)
        {
            // For example, False in a truth table gives "{0} [Default]", so "Total" becomes "Total
            // [Default]". Any value other than the three paths throws.
            switch (outputPath)
            {
                case RuleOutputPath.True:
                    return DummyDataStep.TRUE_MASK;
                case RuleOutputPath.False:
                    return isTruthTable ? DummyDataStep.TRUTHTABLE_DEFAULT_MASK : DummyDataStep.FALSE_MASK;
                case RuleOutputPath.MissingData:
                    return DummyDataStep.MISSING_MASK;
                default:
                    throw new ArgumentOutOfRangeException(nameof(outputPath));
            }
        }

        /// <summary>
        /// What the designer shows for the rule's own outputs of a path: one entry for a data
        /// return rule, one per defined output for a multiple outcome rule, none otherwise.
        /// </summary>
        public RuleOutputDisplayData[] GetOutputDisplayData(RuleOutputPath outputPath)
        {
            // The mask for the path is resolved once and used for every entry.
            string mask = GetOutputDataMask(outputPath, this.IsTruthTable);
            // A missing override step or mapping array is treated as having no mappings, so every
            // entry shows "[no mapping set]".
            IInputMapping[] inputMappings = this.dummyStep?.InputMapping ?? new IInputMapping[0];

            if (this.RuleType == RuleType.DataReturnRule)
            {
                // The single output's mapping name, e.g. "Outcome Data [Missing Data]" for the
                // missing path.
                string mappingName = String.Format(mask, "Outcome Data");
                IInputMapping mapping = FlowUtilities.GetMappingForInput(inputMappings, mappingName);
                return new[]
                {
                    new RuleOutputDisplayData
                    {
                        Index = 0,
                        DataDescriptionName = mappingName,
                        DisplayName = "Result",
                        DataType = this.OverrideOutputType?.GetNameForIntersectionEditor(this.IsList),
                        Value = mapping?.GetStringValueForIntersectionEditor(this.OverrideOutputType, this.IsList),
                        MappingType = mapping?.GetType().Name,
                        MappingText = this.GetMappingAlias(mapping),
                        IsList = this.IsList,
                    }
                };
            }

            if (this.IsMultiOutcomes)
            {
                // Only valid outputs are listed, so Index counts valid outputs and can differ from
                // the position in the stored array.
                return this.DefinedOutputDataDescriptions.Select((data, index) =>
                {
                    IInputMapping mapping = FlowUtilities.GetMappingForInput(inputMappings, String.Format(mask, data.Name));
                    return new RuleOutputDisplayData
                    {
                        Index = index,
                        DataDescriptionName = data.Name,
                        DisplayName = data.DisplayName,
                        DataType = data.Type?.GetNameForIntersectionEditor(data.IsList),
                        Value = mapping?.GetStringValueForIntersectionEditor(data.Type, data.IsList),
                        MappingType = mapping?.GetType().Name,
                        MappingText = this.GetMappingAlias(mapping),
                        IsList = data.IsList,
                    };
                }).ToArray();
            }

            // Logical and action rules show no outputs of their own.
            return new RuleOutputDisplayData[0];
        }

        /// <summary>
        /// The valid outputs the user defined for a multiple outcome rule.
        /// </summary>
        [PropertyHidden]
        public DataDescription[] DefinedOutputDataDescriptions
        {
            get
            {
                // Drops nulls and outputs that fail IsValid.
                return (this.multipleOutputs ?? new DataDescription[0])
                    .Where(dd => dd != null && dd.IsValid())
                    .ToArray();
            }
        }

        [PropertyHidden]
        public bool HasMultipleOutputData
        {
            // True only with two or more stored outputs.
            get { return (this.MultipleOutputDataDescriptions?.Length ?? 0) > 1; }
        }

        /// <summary>
        /// Multiple data rules with a behavior that allows it get a generated composite type as
        /// their result.
        /// </summary>
        [PropertyHidden]
        public bool CompileCompositeType
        {
            // Needs both the rule type and the behavior's permission.
            get { return this.RuleType == RuleType.MultipleDataRule && this.GetRuleBehavior().CanCreateCompositeType; }
        }

        /// <summary>
        /// A value output rule with a single output returns that value alone.
        /// </summary>
        public bool CanExtractSingleOutputValue()
        {
            // For example, a value output rule with exactly one output gives true; zero or two
            // outputs give false.
            return this.RuleType == RuleType.MultipleDataRuleValueOutput && this.MultipleOutputDataDescriptions?.Length == 1;
        }

        [PropertyHidden]
        public bool CanShowElse
        {
            // Answered by the behavior; truth tables use HasNoMatchOutcome instead.
            get { return this.GetRuleBehavior().ShowElse; }
        }

        /// <summary>
        /// A truth table has an else result only with a no-match outcome.
        /// </summary>
        [PropertyHidden]
        public bool HasElseOutput
        {
            get { return this.IsTruthTable ? this.HasNoMatchOutcome : this.CanShowElse; }
        }

        // Truth table cells without inputs of their own take a true/false value; rule tables fold
        // that value into the step's negation instead.
        public bool AllowEvaluatesTrueMapping()
        {
            // True only for a truth table that is not run by a rule table behavior.
            return this.IsTruthTable && !this.IsRuleTable();
        }

        public string GetMultipleDataTypeName()
        {
            // Full name of the generated outcome type, built the same way in OutcomeScenarios,
            // GetOutputTrueValue and BuildResultOutputData.
            return "FlowOutcomes." + this.GetMultipleDataTypeId();
        }

        public IEnumerable<(DataDescription result, IInputMapping mapping)> GetDefaultOutputs()
        {
            return TruthTableHelper.GetDefaultOutputs(this);
        }

        /// <summary>
        /// Stores the generated outcome type of a multiple data rule ("FlowOutcomes." and the rule
        /// name): one member per defined output plus the bool "Result" the run sets. compile
        /// rebuilds the data structure code right away.
        /// </summary>
        public void GenerateRuleDataStructures(bool compile)
        {
            // Other rule types have no generated outcome type.
            if (this.RuleType != RuleType.MultipleDataRule)
                return;

            // Member names are the valid output names with invalid characters stripped, and every
            // such member may be null.
            List<TorveNor.Design.DataStructure.DefinedDataTypeDataMember> members = this.DefinedOutputDataDescriptions
                .Select(dd => new TorveNor.Design.DataStructure.DefinedDataTypeDataMember
                {
                    RelationshipName = dd.Name.StripInvalidCharactersFromVariableName(),
                    RelatedToDataType = dd.Type.GetTypeName(),
                    IsList = dd.IsList,
                    AllowNull = true
                })
                .ToList();
            // A non-null bool "Result" is added unless an output already produces that member
            // name, in which case the output's member stands in its place.
            if (!members.Any(m => m.RelationshipName == "Result"))
            {
                members.Add(new TorveNor.Design.DataStructure.DefinedDataTypeDataMember
                {
                    RelationshipName = "Result",
                    RelatedToDataType = typeof(bool).FullName,
                    AllowNull = false
                });
            }

            // An existing defined structure of that name is updated in place; otherwise a new one
            // is created in the FlowOutcomes namespace.
            TorveNor.Design.DataStructure.DefinedDataStructure structure = TorveNor.Design.DataStructure.DataStructureService.GetDataStructureByName(this.GetMultipleDataTypeName()) as TorveNor.Design.DataStructure.DefinedDataStructure
                ?? new TorveNor.Design.DataStructure.SimpleFlowStructure { DataTypeNameSpace = "FlowOutcomes", DataTypeName = this.GetMultipleDataTypeId() };
            // The member list is replaced as a whole, so members of outputs removed since the last
            // run disappear.
            structure.Children = members.ToArray();
            structure.Store();

            // Without compile, the stored structure changes but the code built from it is only
            // rebuilt later.
            if (compile)
                TorveNor.Design.DataStructure.DataStructureService.UpdateDataStructureCodeBuckets();
        }

        public void RemoveRuleDataStructures()
        {
            // When no defined structure exists, nothing happens.
            TorveNor.Design.DataStructure.DefinedDataStructure structure = TorveNor.Design.DataStructure.DataStructureService.GetDataStructureByName(this.GetMultipleDataTypeName()) as TorveNor.Design.DataStructure.DefinedDataStructure;
            if (structure == null)
                return;

            // Deleting also rebuilds the data structure code.
            structure.Delete();
            TorveNor.Design.DataStructure.DataStructureService.UpdateDataStructureCodeBuckets();
        }

        public void SetMultipleOutputData(RuleOutputPath outputPath, string name, string value)
        {
            // Chooses the mask by path, including the missing data path, then sets as
            // SetMultipleOutputItem does.
            this.SetMultipleOutputItem(GetOutputDataMask(outputPath, this.IsTruthTable), name, value);
        }

        public void UnsetMultipleOutputData(RuleOutputPath outputPath, string name)
        {
            // Chooses the mask by path, then stores an ignore mapping as UnsetMultipleOutputItem
            // does.
            this.UnsetMultipleOutputItem(GetOutputDataMask(outputPath, this.IsTruthTable), name);
        }

        /// <summary>
        /// The values the rule's own mappings give for an outcome path: "RuleResult" for simple
        /// rules, "Outcome Data" for data return rules, else one pair per mapped output.
        /// </summary>
        public DataPair[] GetResultsForOutcomePath(FlowStateData data, RuleOutputPath outputPath)
        {
            if (this.IsSimpleRule)
                return new[] { new DataPair("RuleResult", outputPath == RuleOutputPath.True) };

            string mask = GetOutputDataMask(outputPath, this.IsTruthTable);
            IInputMapping[] inputMappings = this.dummyStep.InputMapping ?? new IInputMapping[0];

            if (this.RuleType == RuleType.DataReturnRule)
            {
                // Uses the mask for the requested path, e.g. "Outcome Data [Missing Data]".
                IInputMapping mapping = FlowUtilities.GetMappingForInput(inputMappings, String.Format(mask, "Outcome Data"));
                object value = mapping == null ? null
                    : this.dummyStep.GetInputMappingValue(data, (IDataConsumer)this.dummyStep.WrappedStep, this.dummyStep.GetDataDescriptionForMapping(mapping), mapping);
                return new[] { new DataPair("Outcome Data", value) };
            }

            List<DataPair> pairs = new List<DataPair>();
            // Pairs are named by the unstripped output names. Only outputs with a mapping under
            // this path's mask appear, so unmapped outputs are absent rather than null.
            foreach (IInputMapping mapping in DummyDataStep.FilterMappings(this.MultipleOutputDataDescriptions, inputMappings, mask, false))
            {
                // Here the description is looked up only under the plain masked name.
                DataDescription description = this.dummyStep.InputData.FirstOrDefault(m => m.Name == String.Format(mask, mapping.InputDataName));
                pairs.Add(new DataPair(mapping.InputDataName, this.dummyStep.GetInputMappingValue(data, (IDataConsumer)this.dummyStep.WrappedStep, description, mapping)));
            }
            return pairs.ToArray();
        }

        /// <summary>
        /// Builds the rule's result from output values: a bool for simple rules, the value for
        /// data return rules and single value outputs, name/value pairs for value output rules and
        /// an instance of the generated outcome type for multiple data rules. Action outputs join
        /// the outputs when the behavior allows it; the additional values only fill members the
        /// outcome type has.
        /// </summary>
        public object BuildResultOutputData(DataPair[] outputValues, DataPair[] actionValues, DataPair[] additionalValues, RuleOutputPath outputPath)
        {
            if (this.IsSimpleRule)
                return outputPath == RuleOutputPath.True;

            // Action values are appended after the outputs, so for single value results the
            // outputs' first value wins.
            List<DataPair> values = new List<DataPair>(outputValues ?? new DataPair[0]);
            if (this.AllowActionsToOutputData && actionValues != null)
                values.AddRange(actionValues);

            // A data return rule returns just the first value, or null when there are none.
            if (this.RuleType == RuleType.DataReturnRule)
                return values.FirstOrDefault()?.OutputValue;

            if (this.RuleType == RuleType.MultipleDataRuleValueOutput)
            {
                // A single value output is returned alone; otherwise all pairs, action values
                // included.
                if (this.CanExtractSingleOutputValue())
                    return values.FirstOrDefault()?.OutputValue;
                return values.ToArray();
            }

            // Multiple data rule: an instance of the generated type is created and filled by
            // member name. The result is null when the type can't be instantiated.
            DecisionsType outcomeType = new DecisionsDefinedType { DefinitionId = this.GetMultipleDataTypeName(), Name = this.GetMultipleDataTypeName() };
            object result = DataUtilities.CreateInstance(outcomeType, false);
            if (result == null)
                return null;

            Type resultType = result.GetType();
            foreach (DataPair pair in values.Concat(additionalValues ?? new DataPair[0]))
            {
                if (pair == null || string.IsNullOrEmpty(pair.Name))
                    continue;

                // The pair name is tried as given, then stripped; e.g. "Unit Price" matches a
                // stripped member when no member has the spaced name. Pairs that match no member
                // are dropped.
                string memberName = resultType.GetDataMemberAccessor(pair.Name) != null ? pair.Name : pair.Name.StripInvalidCharactersFromVariableName();
                if (resultType.GetDataMemberAccessor(memberName) != null)
                    DataUtilities.SetValue(result, memberName, pair.OutputValue);
            }
            return result;
        }

        public object GetSingleValueIfAllowed(DataPair[] outputValues)
        {
            // A single value output returns the first value alone; otherwise a full True path
            // result is built with no action or additional values.
            if (this.CanExtractSingleOutputValue())
                return outputValues?.FirstOrDefault()?.OutputValue;
            return this.BuildResultOutputData(outputValues, null, null, RuleOutputPath.True);
        }

        /// <summary>
        /// A rule result as name/value pairs: pairs stay as they are, a single value becomes
        /// "Result" and an object gives one pair per data member.
        /// </summary>
        public static DataPair[] EnsureResultAsDataPairs(object result)
        {
            // Null gives an empty array, and pairs are returned unchanged.
            if (result == null)
                return new DataPair[0];
            if (result is DataPair[] pairs)
                return pairs;

            Type resultType = result.GetType();
            // Primitives, enums, arrays, strings, decimals and DateTimes become one "Result" pair,
            // e.g. 42 gives ("Result", 42).
            if (resultType.IsPrimitive || resultType.IsEnum || resultType.IsArray || result is string || result is decimal || result is DateTime)
                return new[] { new DataPair("Result", result) };

            // Any other object gives one pair per data member accessor of its class.
            return resultType.GetDataMemberAccessorsForClass()
                .Select(d => new DataPair(d.Name, d.GetValue(result)))
                .ToArray();
        }

        #endregion

        #region - Actions -

        [PropertyHidden]
        public bool AllowActionsToOutputData
        {
            // Answered by the behavior.
            get { return this.GetRuleBehavior().AllowActionsToOutputData; }
        }

        public bool CanRunActions()
        {
            // Needs both the stored flag and the behavior's permission.
            return this.AllowActions && this.GetRuleBehavior().CanAllowActions;
        }

        public IRuleAction[] GetAllActions()
        {
            // Actions from every step in Steps order, null steps and null actions dropped.
            return (this.Steps ?? new RuleStep[0])
                .Where(s => s != null)
                .SelectMany(s => s.GetAllActions())
                .Where(a => a != null)
                .ToArray();
        }

        /// <summary>
        /// The actions of an outcome path, on the given truth table row or else on the root.
        /// </summary>
        public IRuleAction[] GetActions(RuleOutputPath outputPath, RuleStep row)
        {
            // Without a row, the root's actions are used; a rule without a root has none.
            RuleStep step = row ?? this.GetRootStep();
            if (step == null)
                return new IRuleAction[0];

            switch (outputPath)
            {
                case RuleOutputPath.True:
                    return step.PositiveActions;
                case RuleOutputPath.False:
                    return step.NegativeActions;
                // Any other path, that is MissingData, gives the missing data actions.
                default:
                    return step.MissingDataActions;
            }
        }

        public IRuleAction FindAction(string actionId)
        {
            // First action with that id across all steps; null when there is none.
            return this.GetAllActions().FirstOrDefault(a => a.Id == actionId);
        }

        private RuleStep FindStepOfAction(string actionId)
        {
            // First step holding an action with that id, searched over all three paths.
            return (this.Steps ?? new RuleStep[0]).FirstOrDefault(s => s != null && s.GetAllActions().Any(a => a != null && a.Id == actionId));
        }

        [PropertyHidden]
        public bool HasActionsOutput
        {
            // Needs the stored flag, the behavior's permission and at least one action that adds
            // output.
            get { return this.AllowActions && this.AllowActionsToOutputData && this.GetOutputProvidedByActions().Length > 0; }
        }

        public DataDescription[] GetOutputProvidedByActions()
        {
            // Only actions that implement IAddOutputRuleAction contribute, and a null answer
            // counts as none.
            return this.GetAllActions()
                .OfType<IAddOutputRuleAction>()
                .SelectMany(a => a.GetAdditionalOutputs(this) ?? new DataDescription[0])
                .ToArray();
        }

        private void AddActionToStep(RuleStep step, IRuleAction action, RuleOutputPath outputPath)
        {
            switch (outputPath)
            {
                case RuleOutputPath.True:
                    // The arrays are replaced rather than changed in place, so the step's property
                    // setter runs.
                    step.PositiveActions = step.PositiveActions.Concat(new[] { action }).ToArray();
                    break;
                case RuleOutputPath.False:
                    step.NegativeActions = step.NegativeActions.Concat(new[] { action }).ToArray();
                    break;
                default:
                    step.MissingDataActions = step.MissingDataActions.Concat(new[] { action }).ToArray();
                    break;
            }
        }

        /// <summary>
        /// Creates an action of the named type on an outcome path of the given step and returns
        /// the action with the step that holds it.
        /// </summary>
        public Tuple<IRuleAction, RuleStep> AddActionOfType(string actionTypeName, string parentGroupId, RuleOutputPath outputPath)
        {
            // The type name must resolve before the step is looked up, and both failures throw
            // ArgumentException. The action is created with its parameterless constructor and
            // initialized with this rule when it supports that.
            Type actionType = TypeUtilities.FindTypeByFullName(actionTypeName, true);
            if (actionType == null)
                throw new ArgumentException(string.Format("Cannot find rule action type '{0}'.", actionTypeName), nameof(actionTypeName));

            RuleStep step = this.GetStepById(parentGroupId);
            if (step == null)
                throw new ArgumentException("Rule step not found: " + parentGroupId, nameof(parentGroupId));

            IRuleAction action = (IRuleAction)Activator.CreateInstance(actionType);
            (action as IRuleInitializableAction)?.Initialize(this);
            this.AddActionToStep(step, action, outputPath);
            return Tuple.Create(action, step);
        }

        public RunFlowRuleAction AddRunFlowActionWithFlow(string stepId, RuleOutputPath outputPath, string flowId)
        {
            RuleStep step = this.GetStepById(stepId);
            if (step == null)
                throw new ArgumentException("Rule step not found: " + stepId, nameof(stepId));

            // The flow id is given to the action at construction, then the action is initialized
            // with this rule before it is attached.
            RunFlowRuleAction action = new RunFlowRuleAction(flowId);
            action.Initialize(this);
            this.AddActionToStep(step, action, outputPath);
            return action;
        }

        public void ChangeActionValue(string actionId, string value)
        {
            // Only actions that implement IChangeRuleAction accept a value; any other action
            // throws as if it were missing.
            IChangeRuleAction action = this.FindAction(actionId) as IChangeRuleAction;
            if (action == null)
                throw new ArgumentException("Rule action not found or cannot be changed: " + actionId, nameof(actionId));
            action.Change(this, value);
            // The root refreshes so the changed action shows.
            this.InvokeRootStepPropertyChanged("DisplayData");
        }

        public void SetActionDataValue(string actionId, string value)
        {
            // Only actions that implement IChangeDataRuleAction take a constant value.
            IChangeDataRuleAction action = this.FindAction(actionId) as IChangeDataRuleAction;
            if (action == null)
                throw new ArgumentException("Rule action not found or has no data value: " + actionId, nameof(actionId));
            action.SetConstantValue(value);
            this.InvokeRootStepPropertyChanged("DisplayData");
        }

        public void RemoveAction(string actionId)
        {
            // An unknown id does nothing.
            RuleStep step = this.FindStepOfAction(actionId);
            if (step == null)
                return;

            IRuleAction action = step.GetAllActions().First(a => a != null && a.Id == actionId);
            // The action is filtered out of all three paths by reference, then notified if it
            // implements IRuleActionRemoved.
            step.PositiveActions = step.PositiveActions.Where(a => a != action).ToArray();
            step.NegativeActions = step.NegativeActions.Where(a => a != action).ToArray();
            step.MissingDataActions = step.MissingDataActions.Where(a => a != action).ToArray();
            (action as IRuleActionRemoved)?.RemovedFromRule(this);
        }

        public DataDescription[] GetDataDescriptionsForAction(string actionId, string path)
        {
            IRuleAction action = this.FindAction(actionId);
            // An unknown id throws a LoggedException.
            if (action == null)
                throw new LoggedException("No rule step or action found with Id: " + actionId);

            // Context editor actions supply their own descriptions for the path; other actions see
            // all input data.
            if (action is IContextEditorRuleAction contextEditorAction)
                return contextEditorAction.GetDataDescriptionsForEditContext(this, path);

            return this.GetAllInputData();
        }

        #endregion

        #region - Editing -

        public void InvokeRootStepPropertyChanged(string propertyName)
        {
            // Does nothing while the rule has no root.
            RuleStep root = this.GetRoot();
            if (root != null)
                this.InvokePropertyChanged(root, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Puts the step right before the target step in the step order; false when either step
        /// is missing or they are the same.
        /// </summary>
        public bool MoveStepBeforeStep(string stepId, string targetStepId)
        {
            // Offset 0 places the step at the target's index.
            return this.MoveStep(stepId, targetStepId, 0);
        }

        public bool MoveStepAfterStep(string stepId, string targetStepId)
        {
            // Offset 1 places the step just after the target.
            return this.MoveStep(stepId, targetStepId, 1);
        }

        private bool MoveStep(string stepId, string targetStepId, int offset)
        {
            RuleStep step = this.GetStepById(stepId);
            RuleStep target = this.GetStepById(targetStepId);
            if (step == null || target == null || object.ReferenceEquals(step, target))
                return false;

            // Works on the base step list directly. Removing the step first can shift the target's
            // index, so IndexOf is read after the removal. For example, with order A, B, C, moving
            // C before A gives C, A, B, and moving A after B gives B, A, C.
            this.steps.Remove(step);
            this.steps.Insert(this.steps.IndexOf(target) + offset, step);
            // stepDict is cleared because the step list changed.
            this.stepDict = null;

            this.InvokePropertyChanged(step, new PropertyChangedEventArgs("DisplayData"));
            this.InvokePropertyChanged(target, new PropertyChangedEventArgs("DisplayData"));
            return true;
        }

        public void HookEditingEvents()
        {
            // Removing first keeps the handler attached once even when hooking is called
            // repeatedly.
            this.PropertyChanged -= OnEditingPropertyChanged;
            this.PropertyChanged += OnEditingPropertyChanged;
        }

        public void UnHookEditingEvents()
        {
            this.PropertyChanged -= OnEditingPropertyChanged;
        }

        // While the rule is edited, rule table columns follow the inputs and changed outputs drop
        // the cached external rows.
        private void OnEditingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only events whose sender is this rule are handled.
            if (!object.ReferenceEquals(sender, this))
                return;

            // Input changes matter only for rule tables; output and source changes drop the cached
            // rows.
            if ((e.PropertyName == "Input" || e.PropertyName == "InputData" || e.PropertyName == "InputDataDefinitions") && this.UseInputDataAsHeaders)
                RuleTableHelper.SyncHeadersWithInputData(this);
            else if (e.PropertyName == nameof(MultipleOutputData) || e.PropertyName == nameof(ExternalDataSourceId))
                this.CachedExternalData = null;
        }

        [PropertyHidden]
        public bool CanChangeBehaviorType
        {
            get { return this.GetRuleBehavior().CanChangeBehavior; }
        }

        // The behavior sees the rule once more before it is stored, and a rule table keeps its
        // element type on the registration.
        public void BeforeSaveToRegistration(ElementRegistration registration)
        {
            // The behavior runs before the registration is updated.
            this.GetRuleBehavior().OnRuleStore(this);

            // RuleTable is added to the registration's element types only once, and a null list
            // starts empty.
            if (registration != null && this.IsRuleTable() && !(registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.RuleTable))
                registration.ElementAttribute = (registration.ElementAttribute ?? new ElementType[0]).Concat(new[] { ElementType.RuleTable }).ToArray();
        }

        public ElementRegistration GetElementRegistration()
        {
            // The registration is loaded on first use with a system user context and cached in
            // Source. A rule without an id returns whatever Source holds.
            if (this.Source == null && !string.IsNullOrEmpty(this.Id))
                this.Source = ConfigurationStorageService.GetInternal(new SystemUserContext(), this.Id, false);
            return this.Source;
        }

        /// <summary>
        /// The folders the rule is in, from the top.
        /// </summary>
        public override string[] GetEntityPath()
        {
            // For example, folder path "Rules/Pricing" gives "Rules" and "Pricing". No
            // registration or no path gives an empty array.
            return this.GetElementRegistration()?.FolderFullPath?.Split('/') ?? new string[0];
        }

        /// <summary>
        /// What the rule uses (its steps' mappings, the flows its actions run, its data types): stored
        /// as its dependencies when its registration is saved, and exported with it.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            return ElementUsageDataHelper.GetUsageDataForRule(this);
        }

        public byte[] Write()
        {
            // Serializes the rule with the shared writer.
            return WritableHelper.Write(this);
        }

        /// <summary>
        /// The data the designer resolves anchors and values against: the rule constants and the
        /// default values mapped for the rule inputs.
        /// </summary>
        public FlowStateData GetResolvedStateData()
        {
            FlowStateData data = new FlowStateData();
            // The constants input always comes first, so mappings resolved below can read it.
            data.Add(INPUT_FLOW_CONSTANTS_NAME, new RuleConstantData());

            // Default input mappings are used only while SpecifyDefaultInputs is on. A missing or
            // ignored mapping leaves that input out.
            if (this.SpecifyDefaultInputs && this.dummyStep != null)
            {
                IInputMapping[] inputMappings = this.dummyStep.InputMapping ?? new IInputMapping[0];
                foreach (DataDescription input in this.InputData ?? new DataDescription[0])
                {
                    IInputMapping mapping = FlowUtilities.GetMappingForInput(inputMappings, input.Name);
                    if (mapping == null || mapping is IgnoreInputMapping)
                        continue;
                    // Each value is resolved against the data built so far, so a later input's
                    // mapping can read the constants and earlier inputs.
                    data[input.Name] = this.dummyStep.GetInputMappingValue(data, (IDataConsumer)this.dummyStep.WrappedStep, input, mapping);
                }
            }
            return data;
        }

        #endregion

        #region - Sample Sets -

        // Stored sample set providers; the property returns an empty array for null.
        [WritableValue]
        private ISampleSetDataProvider[] sampleSetProviders;

        [WritableValue]
        private string defaultSampleSetId;

        [WritableValue]
        private SyncSampleDataPolicy syncSamplePolicy;

        [PropertyHidden]
        public ISampleSetDataProvider[] SampleSetProviders
        {
            // Never null for callers.
            get { return this.sampleSetProviders ?? new ISampleSetDataProvider[0]; }
            set { this.sampleSetProviders = value; }
        }

        [PropertyHidden]
        public string DefaultSampleSetId
        {
            get { return this.defaultSampleSetId; }
            set { ChangeProperty(ref this.defaultSampleSetId, value, nameof(DefaultSampleSetId)); }
        }

        [PropertyHidden]
        public SyncSampleDataPolicy SyncSamplePolicy
        {
            get { return this.syncSamplePolicy; }
            set { ChangeProperty(ref this.syncSamplePolicy, value, nameof(SyncSamplePolicy)); }
        }

        [PropertyHidden]
        public bool CanLoadSampleSet
        {
            get { return this.GetRuleBehavior().CanLoadSampleSet; }
        }

        public void SetSampleSet(string reportId)
        {
            this.DefaultSampleSetId = reportId;
        }

        public ISampleSetDataProvider GetSampleSetProvider(string sampleSetId)
        {
            // Plain string equality on ID, so a null id matches a provider whose ID is null.
            return this.SampleSetProviders.FirstOrDefault(sp => string.Equals(sp.ID, sampleSetId));
        }

        public ISampleSetDataProvider GetDefaultSampleSetProvider()
        {
            return this.GetSampleSetProvider(this.DefaultSampleSetId);
        }

        #endregion

        #region - Design Pattern -

        public string GetDesignPatternId()
        {
            // The pattern id is kept in the rule's extra data under the declared interface key.
            return this.GetDeclaredInterface()?.Id;
        }

        public bool CanApplyDesignPattern()
        {
            // Only behaviors that implement IAllowDesignPatternBehavior and allow patterns permit
            // it.
            return this.GetRuleBehavior() is IAllowDesignPatternBehavior allow && allow.AllowDesignPattern;
        }

        public void ApplyDesignPattern(string patternId)
        {
            // Throws through the assert when the behavior doesn't allow patterns; removing a
            // pattern has no such check.
            TorveNor.Utilities.Extenders.Assert(this.CanApplyDesignPattern(), "Design Pattern is not allowed by current behavior");
            this.SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, patternId);
            this.OnDesignPatternChanged();
        }

        public void UnApplyDesignPattern()
        {
            this.SetExtraData(DeclaredInterface.INTERFACE_ID_NAME, null);
            this.OnDesignPatternChanged();
        }

        public void OnDesignPatternChanged()
        {
            // Inputs and outputs may follow the pattern, so both editors are told to refresh.
            this.OnPropertyChanged(nameof(InputDataDefinitions));
            this.OnPropertyChanged(nameof(MultipleOutputData));
        }

        #endregion

        #region - Audit -

        /// <summary>
        /// Closes the audit entry of a truth table run with the conditions of the matched row (or
        /// the root, when no row matched) and the row's result.
        /// </summary>
        public void CaptureTruthTableRuleAudit(string stepId, FlowStateData startData, object outputData)
        {
            // Audits only inside an active capture. When the current capture belongs to another
            // rule id, one is started for this rule first.
            if (RuleAuditCapture.CurrentCapture == null)
                return;

            if (RuleAuditCapture.CurrentCaptureDetails?.RuleId != this.Id)
                RuleAuditCapture.StartRuleCapture(this.Id, this.Name, "Truth Table", startData?.ToDataPairs());

            RuleStep row = this.GetStepById(stepId);
            string textOnly;
            string textForHtml;
            // A step that isn't found, or the root with no parent, is reported as no row matched.
            if (row == null || string.IsNullOrEmpty(row.ParentGroupId))
            {
                textOnly = "No row matched";
                textForHtml = "<p>No row matched</p>";
            }
            else
            {
                // Only the row's direct condition cells are listed, joined with "and", e.g. two
                // cells give "if [..] and [..]".
                RuleStepDisplayData[] cells = this.GetStepsByParentId(row.Id, RuleStepType.Step)
                    .Select(step => step.GetDisplayData(true))
                    .ToArray();
                textOnly = "if " + string.Join(" and ", cells.Select(c => this.GetSimpleRuleStepText(c, false, false, null)));
                textForHtml = "<p>if " + string.Join(" and ", cells.Select(c => this.GetSimpleRuleStepText(c, true, false, null))) + "</p>";
            }

            // The duration is recorded as zero.
            RuleAuditCapture.EndRuleCapture(this.Id, textForHtml, textOnly, outputData, TimeSpan.Zero);
        }

        #endregion

        TorveNor.Design.ConfigurationStorage.SerializationFaultPolicy ISerializationFaultPolicyBehavior.GetDeserializationFaultBehavior()
        {
            // Rules are read with the Tolerant fault policy.
            return TorveNor.Design.ConfigurationStorage.SerializationFaultPolicy.Tolerant;
        }

        internal string GetMultipleDataTypeId()
        {
            // For example, "Price Check" gives "Price CheckOutcome", which is then passed through
            // the strip.
            return (string.Format("{0}Outcome", Name)).StripInvalidCharactersFromVariableName();
        }

        internal string GetMappingAlias(IInputMapping mapping)
        {
            // No mapping gives "[no mapping set]". In a truth table an ignore mapping shows as
            // IGNORE_ALIAS; everywhere else each mapping uses its own ToString.
            if (mapping == null)
                return "[no mapping set]";
            else if (this.IsTruthTable)
                return mapping is IgnoreInputMapping ? IGNORE_ALIAS : mapping.ToString();
            else
                return mapping.ToString();
        }

        // Wrapped by the rule's hidden override step. Its InputData declares the statistics
        // parameters, default inputs and outcome values whose mappings the rule reads, and it
        // never runs as a condition.
        [Writable]
        internal class DummyDataStep : IRuleStep, IDataConsumer, INotifyPropertyChanged, IDataConsumerMetadataProvider, IDefaultInputMappingStep
        {
            /// <summary>
            /// Set once; the Rule setter refuses a second, different rule.
            /// </summary>
            private Rule rule;

            /// <summary>
            /// Names and masks of the outcome mappings; a mask takes an output name, e.g.
            /// MISSING_MASK with "Total" gives "Total [Missing Data]".
            /// </summary>
            internal const string TRUE_NAME = "Outcome Data [True]";
            internal const string TRUE_MASK = @"{0} [True]";

            internal const string FALSE_NAME = "Outcome Data [False]";
            internal const string FALSE_MASK = @"{0} [False]";

            internal const string TRUTHTABLE_DEFAULT_NAME = "Outcome Data [Default]";
            internal const string TRUTHTABLE_DEFAULT_MASK = @"{0} [Default]";

            internal const string MISSING_NAME = "Outcome Data [Missing Data]";
            internal const string MISSING_MASK = @"{0} [Missing Data]";

            // For Stat Options
            internal const string Parameter1 = "Parameter 1";
            internal const string Parameter2 = "Parameter 2";
            internal const string Parameter3 = "Parameter 3";
            internal const string Parameter4 = "Parameter 4";
            internal const string Parameter5 = "Parameter 5";

            /// <summary>
            /// Used when reading from storage; the rule is set afterwards by ReadComplete.
            /// </summary>
            public DummyDataStep()
            {
            }

            public DummyDataStep(Rule rule)
            {
                this.Rule = rule;
            }

            internal Rule Rule
            {
                set
                {
                    // A null rule throws, and a different rule than the one already set throws
                    // too.
                    if (value == null)
                        throw new ArgumentNullException("value");

                    if (rule != null && !object.ReferenceEquals(rule, value))
                        throw new ArgumentException("you can't set rule more than one time.", "value");

                    if (object.ReferenceEquals(rule, value))
                        return;

                    rule = value;
                    // From here the step follows the rule's change events.
                    rule.PropertyChanged += OnRulePropertyChanged;

                    // This is done to fire the update on any subscribers, we ignore the property changed event.
                    OnRulePropertyChanged(rule, new PropertyChangedEventArgs("SetOutputValueForEndSteps"));
                }
            }

            /// <summary>
            /// Kept as given; nothing in this step reads it.
            /// </summary>
            public DataDescription AnchorData { get; set; }

            public string GetVerbInfo(IInputMapping[] mappings)
            {
                // The step shows no verb and, below, no value.
                return string.Empty;
            }

            public string GetValueInfo(IInputMapping[] mappings)
            {
                return string.Empty;
            }

            public bool Run(RuleStepExecutionData data)
            {
                // The step is never evaluated as a condition; calling Run throws.
                throw new NotSupportedException();
            }

            public bool HasEditableValue
            {
                get { return false; }
            }

            public DataDescription[] InputData
            {
                get
                {
                    // Reading the descriptions turns a truth table left as LogicalRule into
                    // DataReturnRule, which raises the rule's change events as a side effect.
                    if (this.rule.IsTruthTable && this.rule.RuleType == RuleType.LogicalRule)
                    {
                        this.rule.RuleType = RuleType.DataReturnRule;
                    }

                    List<DataDescription> descriptions = new List<DataDescription>();

                    // Five string parameters come first while statistics are captured;
                    // DefaultInputs starts them as ignore mappings.
                    if (this.rule.CaptureStatistics)
                    {
                        descriptions.Add(new DataDescription(typeof(string), Parameter1)
                        {
                            Categories = new[] { "Statistics" }
                        });

                        descriptions.Add(new DataDescription(typeof(string), Parameter2)
                        {
                            Categories = new[] { "Statistics" }
                        });
                        descriptions.Add(new DataDescription(typeof(string), Parameter3)
                        {
                            Categories = new[] { "Statistics" }
                        });
                        descriptions.Add(new DataDescription(typeof(string), Parameter4)
                        {
                            Categories = new[] { "Statistics" }
                        });
                        descriptions.Add(new DataDescription(typeof(string), Parameter5)
                        {
                            Categories = new[] { "Statistics" }
                        });
                    }

                    // The Default Inputs category is set on the descriptions returned by the
                    // rule's InputData, and they are listed only while default inputs are
                    // specified.
                    if (!(ArrayUtilities.IsEmpty(this.rule.InputData)))
                    {
                        if (this.rule.SpecifyDefaultInputs)
                        {
                            Array.ForEach(this.rule.InputData, i => i.Categories = new[] { "Default Inputs" });
                            descriptions.AddRange(this.rule.InputData);
                        }
                    }

                    // Simple rules stop here, since they have no output values to map.
                    if (!this.rule.SetOutputValueForEndSteps)
                        return descriptions.ToArray();

                    if (this.rule.RuleType == RuleType.MultipleDataRule || this.rule.RuleType == RuleType.MultipleDataRuleValueOutput)
                    {
                        // SortIndex grows by 10 per valid output, so all paths of one output sort
                        // together; e.g. outputs A and B get 10 and 20.
                        int sortIndex = 10;
                        foreach (DataDescription item in this.rule.multipleOutputs ?? new DataDescription[0])
                        {
                            // Null or invalid outputs are skipped without using up a sort index.
                            if (item == null || !item.IsValid())
                                continue;

                            if (this.rule.IsTruthTable)
                            {
                                // A truth table lists only the default row value per output, e.g.
                                // "Total [Default]".
                                descriptions.Add(new DataDescription(item.Type, String.Format(TRUTHTABLE_DEFAULT_MASK, item.Name), item.IsList, item.CanBeNull, item.IsReadOnly)
                                {
                                    DisplayName = item.Name,
                                    Categories = new[] { "Output", "Default Output" },
                                    SortIndex = sortIndex
                                });
                            }
                            else
                            {
                                // A statement rule lists a true and a false value per output, e.g.
                                // "Total [True]" and "Total [False]".
                                descriptions.Add(new DataDescription(item.Type, String.Format(TRUE_MASK, item.Name), item.IsList, item.CanBeNull, item.IsReadOnly)
                                {
                                    DisplayName = item.Name,
                                    Categories = new[] { "Output", "True" },
                                    SortIndex = sortIndex
                                });

                                descriptions.Add(new DataDescription(item.Type, String.Format(FALSE_MASK, item.Name), item.IsList, item.CanBeNull, item.IsReadOnly)
                                {
                                    DisplayName = item.Name,
                                    Categories = new[] { "Output", "False" },
                                    SortIndex = sortIndex
                                });
                            }

                            // Outputs of the missing data path are listed only when the rule has
                            // that path.
                            if (this.rule.HasMissingOutput)
                            {
                                descriptions.Add(new DataDescription(item.Type, String.Format(MISSING_MASK, item.Name), item.IsList, item.CanBeNull, item.IsReadOnly)
                                {
                                    DisplayName = item.Name,
                                    Categories = new[] { "Output", "Missing Data" },
                                    SortIndex = sortIndex
                                });
                            }

                            sortIndex += 10;
                        }
                        return descriptions.ToArray();
                    }
                    else
                    {
                        // Single output: the default row name for a truth table, the True and
                        // False names otherwise, all typed by OverrideOutputType.
                        if (this.rule.IsTruthTable)
                        {
                            descriptions.Add(new DataDescription(this.rule.OverrideOutputType, TRUTHTABLE_DEFAULT_NAME, this.rule.IsList, false, false));
                        }
                        else
                        {
                            descriptions.AddRange(new[]
                            {
                                new DataDescription(this.rule.OverrideOutputType, TRUE_NAME, this.rule.IsList, false, false){ DisplayName = TRUE_NAME, Categories = new[] { "Output", "True" } },
                                new DataDescription(this.rule.OverrideOutputType, FALSE_NAME, this.rule.IsList, false, false) { DisplayName = FALSE_NAME, Categories = new[] { "Output", "False" } }
                            });
                        }
                        if (this.rule.HasMissingOutput)
                        {
                            descriptions.Add(new DataDescription(this.rule.OverrideOutputType, MISSING_NAME, this.rule.IsList, false, false) { DisplayName = MISSING_NAME, Categories = new[] { "Output", "Missing Data" } });
                        }
                        return descriptions.ToArray();
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            private void OnRulePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // The rule raises SetOutputValueForEndSteps whenever its outputs change; this step
                // turns that into an InputData change for its own listeners.
                if (PropertyChanged != null && e.PropertyName == "SetOutputValueForEndSteps")
                    PropertyChanged(this, new PropertyChangedEventArgs("InputData"));
            }

            public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
            {
                // Designer grouping: the description's categories become the path, or "Output"
                // when there are none. A zero SortIndex gets key 1000, after the indices assigned
                // to outputs.
                return new DataDescriptionInformation(
                    path: (data.Categories != null && data.Categories.Length > 0 ? data.Categories : new[] { "Output" }),
                    sortKey: (data.SortIndex == 0 ? 1000 : data.SortIndex));
            }

            internal static IInputMapping[] FilterTrueMappings(DataDescription[] data, IInputMapping[] inputMappings, bool removeSpaces)
            {
                // Fixed true mask; the truth table flag plays no part here.
                return FilterMappings(data, inputMappings, TRUE_MASK, removeSpaces);
            }

            internal static IInputMapping[] FilterFalseMappings(DataDescription[] data, IInputMapping[] inputMappings, bool isTruthTable, bool removeSpaces)
            {
                // A truth table's false path reads its default row mappings.
                return FilterMappings(data, inputMappings, isTruthTable? TRUTHTABLE_DEFAULT_MASK : FALSE_MASK, removeSpaces);
            }

            internal static IInputMapping[] FilterMappings(DataDescription[] data, IInputMapping[] inputMappings, string mask, bool removeSpaces)
            {
                List<IInputMapping> mappings = new List<IInputMapping>();
                // For each output, its mapping under the masked name is wrapped to answer under
                // the output name, stripped when removeSpaces is set. Outputs without a mapping
                // are left out; e.g. "Unit Price" with "{0} [True]" finds "Unit Price [True]".
                foreach (DataDescription item in data ?? new DataDescription[0])
                {
                    IInputMapping result = FlowUtilities.GetMappingForInput(inputMappings ?? new IInputMapping[0], name: String.Format(mask, item.Name));
                    if (result != null)
                    {
                        mappings.Add(new NameChangeInputMapping(result,
                            removeSpaces ? item.Name.StripInvalidCharactersFromVariableName() : item.Name));
                    }
                }

                return mappings.ToArray();
            }

            public IInputMapping[] DefaultInputs
            {
                get
                {
                    List<IInputMapping> mappings = new List<IInputMapping>();

                    // Every statistics parameter starts with an ignore mapping, whether or not
                    // statistics are captured.
                    mappings.AddRange(new[]
                    {
                        new IgnoreInputMapping() {InputDataName = Parameter1},
                        new IgnoreInputMapping() {InputDataName = Parameter2},
                        new IgnoreInputMapping() {InputDataName = Parameter3},
                        new IgnoreInputMapping() {InputDataName = Parameter4},
                        new IgnoreInputMapping() {InputDataName = Parameter5},
                    });

                    // Each rule input also starts ignored, so none needs a default value until one
                    // is mapped.
                    var defaultValueMappings = this.rule.InputData.Select(id => new IgnoreInputMapping()
                    {
                        InputDataName = id.Name
                    }).ToArray();

                    mappings.AddRange(defaultValueMappings);

                    return mappings.ToArray();
                }
            }

            /// <summary>
            /// Presents a mapping under another name while passing type, list flag, value and data
            /// usage on to the wrapped mapping. Setting the type or list flag changes the wrapped
            /// mapping.
            /// </summary>
            private class NameChangeInputMapping : IInputMapping, IWritable
            {
                private IInputMapping targetMapping;
                private string newName;

                public NameChangeInputMapping(IInputMapping targetMapping, string newName)
                {
                    this.targetMapping = targetMapping;
                    this.newName = newName;
                }

                public string InputDataName
                {
                    // Only the name is held here; renaming leaves the wrapped mapping's name as it
                    // was.
                    get { return newName; }
                    set { newName = value; }
                }

                public string InputDataTypeName
                {
                    get { return targetMapping.InputDataTypeName; }
                    set { targetMapping.InputDataTypeName = value; }
                }

                public bool InputDataIsList { get { return targetMapping.InputDataIsList; } set { targetMapping.InputDataIsList = value; } }

                public object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, string valueName, object parentObject)
                {
                    return targetMapping.GetInputValue(consumer, currentData, expectedType, expectingArray, valueName, parentObject);
                }

                public bool UsesData(string name)
                {
                    return targetMapping.UsesData(name);
                }

                public void ChangeDataName(string fromName, string toName)
                {
                    targetMapping.ChangeDataName(fromName, toName);
                }

                public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
                {
                    // This wrapper can't be read or saved; both calls throw.
                    throw new NotSupportedException();
                }

                public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
                {
                    throw new NotSupportedException("This is not a storable mapping type.  It should only be used in rule execution.");
                }
            }
        }
    }
}
