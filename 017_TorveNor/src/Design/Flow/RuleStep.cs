/*
 * Represents one step in a rule's step tree. It wraps a step object, binds an anchor value through
 * a select-value or converter mapping, and evaluates to true or false when the rule runs. The
 * owning Rule supplies the input declarations, the behavior hooks and the sibling order, and this
 * step listens to the rule's PropertyChanged so that override eligibility stays current. At design
 * time, GetValidationIssues and GetDisplayData build validation and display information, including
 * output-override inputs for truth-table rows and for last steps. At run time, Run gathers the
 * anchor value and the mapped inputs, runs the wrapped step, and then applies the truth-table
 * inversion and the NOT inversion. When reading completes, legacy true/false step arrays are
 * converted into rule actions before the actions are initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleExternalData;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.RuleAction;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities.Data;
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A sealed flow step whose wrapped object must be an IRuleStep for Run, or an AnyGroupStep or
    /// AllGroupStep for grouping; IObjectEditorSource lets the designer ask GetEditors which
    /// editors to show for it.
    /// </summary>
    public sealed class RuleStep
        : AbstractFlowStep
        , IObjectEditorSource
    {
        /// <summary>
        /// Legacy storage for the true branch, still readable from saved configuration;
        /// ConvertOldActionSteps turns it into positiveActions and then sets it to null.
        /// </summary>
        [WritableValue]
        [Obsolete("use positiveActions")]
        RuleStep[] trueActions;

        /// <summary>
        /// Legacy storage for the false branch; ConvertOldActionSteps turns it into negativeActions
        /// and then sets it to null.
        /// </summary>
        [WritableValue]
        [Obsolete("use negativeActions")]
        RuleStep[] falseActions;

        /// <summary>
        /// Actions for the true outcome. Storage may hold null, but the PositiveActions property
        /// always hands out an array.
        /// </summary>
        [WritableValue]
        IRuleAction[] positiveActions;

        /// <summary>
        /// Actions for the false outcome, with the same null handling as positiveActions.
        /// </summary>
        [WritableValue]
        IRuleAction[] negativeActions;

        /// <summary>
        /// Actions for the missing-data outcome. GetAllActions and the display data include them
        /// only when the rule reports HasMissingOutput.
        /// </summary>
        [WritableValue]
        IRuleAction[] missingDataActions;

        /// <summary>
        /// Placeholder text for a step that has no verb chosen yet.
        /// </summary>
        public const string VERB_NOT_SELECTED_TEXT = "[Pick Verb]";
        /// <summary>
        /// Placeholder text returned by GetMappedValueInfo when the wrapped object is not an
        /// IRuleStep.
        /// </summary>
        public const string VALUE_NOT_SELECTED_TEXT = "[Configure]";

        /// <summary>
        /// Serves both as the input name of the anchor mapping and as the property name raised when
        /// AnchorData changes.
        /// </summary>
        public const string DataName = "AnchorData";
        public const string DATA_NOT_SELECTED_TEXT = "[Select Data Element]";
        
        /// <summary>
        /// Shared prefix for the output-override input names below, so the single-output name and
        /// the mask stay consistent.
        /// </summary>
        const string parseRulePrefix = "Specified ";

        /// <summary>
        /// Name of the single override input used by data-return rules; it resolves to "Specified
        /// Outcome Data".
        /// </summary>
        internal const string TRUE_OVERRIDE_DATA_NAME = parseRulePrefix + "Outcome Data";
        /// <summary>
        /// Format mask for per-output override inputs: an output named Total becomes "Specified
        /// Total".
        /// </summary>
        internal const string TRUE_OVERRIDE_MASK = parseRulePrefix + "{0}";

        /// <summary>
        /// Description of the anchor value. Changing it can clear WrappedStep when the type or the
        /// list flag differs (see the AnchorData setter).
        /// </summary>
        [WritableValue]
        DataDescription anchorData;

        /// <summary>
        /// Anchor mapping; the setter accepts only a SelectValueInputMapping, a
        /// RunConverterInputMapping or null.
        /// </summary>
        [WritableValue]
        IInputMapping anchorDataMapping;

        /// <summary>
        /// Raw override flag. OverrideOutputValue reports it only while CanSetOverride holds, and
        /// truth tables ignore it.
        /// </summary>
        [WritableValue]
        bool overrideOutputValue;

        [WritableValue]
        bool isDisabled;

        [WritableValue]
        bool evaluateWithNot;

        /// <summary>
        /// Owning rule; it is not stored with the step and must be assigned after loading. The Rule
        /// setter moves the PropertyChanged subscription along with it.
        /// </summary>
        Rule rule;
        /// <summary>
        /// Runtime caches filled on the first Run and cleared by ClearRuntimeData whenever
        /// WrappedStep changes, so repeated runs skip re-reading InputMapping and InputData.
        /// </summary>
        IInputMapping[] runtimeInputMappings;
        DataDescription[] runtimeInputData;

        /// <summary>
        /// Caches the result of the IsEnumeratorChild ancestor walk. It stays unset while no rule
        /// is assigned.
        /// </summary>
        bool? cachedIsEnumeratorChild;

        /// <summary>
        /// Validation codes attached to issues to say which part of the phrase is affected: anchor,
        /// verb, value or output override.
        /// </summary>
        public const ushort ANCHOR_VALIDATION_CODE = 1;
        public const ushort VERB_VALIDATION_CODE = 2;
        public const ushort VALUE_VALIDATION_CODE = 3;
        public const ushort OUTPUT_VALIDATION_CODE = 4;
    
        [PropertyHidden]
        public IRuleAction[] NegativeActions
        {
            // Falls back to a fresh empty array, so callers never see null even when storage holds
            // none.
            get => negativeActions ?? new IRuleAction[0];
            set
            {
                // A null assignment is stored as an empty array.
                negativeActions = value ?? new IRuleAction[0];
                OnPropertyChanged(nameof(NegativeActions));
            }
        }

        [PropertyHidden]
        public IRuleAction[] PositiveActions
        {
            get => positiveActions ?? new IRuleAction[0];
            set
            {
                positiveActions = value ?? new IRuleAction[0];
                OnPropertyChanged(nameof(PositiveActions));
            }
        }

        [PropertyHidden]
        public IRuleAction[] MissingDataActions
        {
            get => missingDataActions ?? new IRuleAction[0];
            set
            {
                missingDataActions = value ?? new IRuleAction[0];
                OnPropertyChanged(nameof(MissingDataActions));
            }
        }

        /// <summary>
        /// Concatenates true-outcome and false-outcome actions, then adds missing-data actions only
        /// when the rule has a missing-data output; with no rule assigned, only the first two lists
        /// are returned.
        /// </summary>
        public IRuleAction[] GetAllActions()
        {
            var result = PositiveActions.Concat(NegativeActions).ToArray();
            if (Rule?.HasMissingOutput == true)
            {
                result = result.Concat(MissingDataActions).ToArray();
            }
            return result;
        }

        /// <summary>
        /// Removes the constant override value for one rule output. For example, with mask
        /// TRUE_OVERRIDE_MASK and an output named Total, constant mappings named "Specified Total"
        /// are dropped, while other mapping kinds with that name are kept. Throws when the
        /// description is not among the rule's output descriptions. Reads the rule field directly,
        /// so a Rule must already be assigned.
        /// </summary>
        internal void RemoveOutputDataMappingValue(DataDescription dataDesc, string mask)
        {
            if (!rule.MultipleOutputDataDescriptions.Any(d => d.Equals(dataDesc)))
            {
                throw new LoggedException("No such data defined as Output: " + dataDesc.ToString());
            }
            var maskedDataDescName = string.Format(mask, dataDesc.Name);
            InputMapping = InputMapping.Where(m => m.InputDataName != maskedDataDescName || !(m is ConstantInputMapping)).ToArray();
        }

        /// <summary>
        /// Builds issues in this order: base issues, rule membership, anchor mapping, wrapped-step
        /// verb and value, input mappings, unmapped inputs. The list is then handed either to a
        /// flow-aware wrapped step or to the rule behavior for final processing.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            issues.AddRange(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (Rule == null)
            {
                issues.Add(new ValidationIssue(this, "Rule step is not part of a rule.") { Level = BreakLevel.Fatal });
            }

            issues.AddRange(GetAnchorDataValidationIssues());
            
            if (WrappedStep == null)
            {
                issues.Add(new ValidationIssue(Id, "No rule step selected", string.Empty, BreakLevel.Fatal) { ValidationCode = VERB_VALIDATION_CODE });
            }
            else if (WrappedStep != null)
            {
                // Calls the Inner variants, which throw instead of returning "[Error]", so any
                // failure is reported as a fatal issue with the matching validation code.
                try
                {
                    GetVerbInfoInner();
                }
                catch (Exception)
                {
                    issues.Add(new ValidationIssue(Id, "Error occured during getting info about rule step verb", string.Empty, BreakLevel.Fatal) { ValidationCode = VERB_VALIDATION_CODE });
                }
                try
                {
                    GetValueInfoInner();
                }
                catch (Exception)
                {
                    issues.Add(new ValidationIssue(Id, "Error occured during getting info about rule step value", string.Empty, BreakLevel.Fatal) { ValidationCode = VALUE_VALIDATION_CODE });
                }
                AddValidationIssues(issues, WrappedStep);
            }

            if (rule != null)
            {
                IEnumerable<IInputMapping> mappings = InputMapping;

                // In truth tables, steps that are not rows are checked under VALUE_VALIDATION_CODE
                // and rows under OUTPUT_VALIDATION_CODE. A disabled non-row step skips these
                // checks. Every mapping seen here is then removed from the generic pass below so
                // it is not reported twice.
                if (rule.IsTruthTable)
                {
                    var isTruthTableAnyStep = !Service.TruthTable.TruthTableHelper.IsRow(this);
                    var outputValueCode = isTruthTableAnyStep ? VALUE_VALIDATION_CODE : OUTPUT_VALIDATION_CODE;
                    var positiveMappings = new List<IInputMapping>();
                    foreach (var (dataDescription, inputMapping) in FlowUtilities.GetMappingsForInputs(InputData, InputMapping).Where(item => item.Item2 != null))
                    {
                        if (!isTruthTableAnyStep || !IsDisabled)
                        {
                            issues.AddRange(RuleUtilities.GetMappingValidations(inputMapping, dataDescription, new FlowStepWrapper(this, false), outputValueCode));
                        }
                        positiveMappings.Add(inputMapping);
                    }
                    mappings = mappings.Except(positiveMappings);
                }

                foreach (var mapping in mappings)
                {
                    AddValidationIssues(issues, mapping);
                }

                // Every declared input without a mapping is fatal. The one exception is "Specified
                // Outcome Data", which is required only when this step is last and overrides the
                // output.
                foreach (var inputData in (InputData ?? new DataDescription[0]).Where(dd => FlowUtilities.GetMappingForInput(InputMapping, dd.Name) == null))
                {
                    if ((IsLast && OverrideOutputValue) || inputData.Name != TRUE_OVERRIDE_DATA_NAME)
                    {
                        issues.Add(new ValidationIssue("No mapping set for {0}.", new[] { inputData.Name }) { Source = Id, Level = BreakLevel.Fatal, ReferenceProperty = inputData.Name });
                    }
                }
            }

            // A flow-aware wrapped step takes over the final list, and in that path Source is not
            // reset to this step's Id.
            if (WrappedStep is IFlowAwareValidationStep flowAwareValidationStep)
            {
                return flowAwareValidationStep.GetValidationIssues(issues.ToArray());
            }
            // The rule behavior may filter or rewrite the issues. With no rule or no behavior, the
            // collected list is used as is. Every returned issue is then stamped with this step's
            // Id.
            var ruleProcessedIssues = Rule?.GetRuleBehavior()?.ProcessStepValidation(this, issues.ToArray()) ?? issues.ToArray();
            foreach (var issue in ruleProcessedIssues)
            {
                issue.Source = Id;
            }

            return ruleProcessedIssues;
        }

        /// <summary>
        /// Validates the anchor mapping against the expected anchor input through a
        /// RuleStepAnchorWrapper. Only converter and select-value mappings are checked; any other
        /// case, including no mapping, yields no issues.
        /// </summary>
        private ValidationIssue[] GetAnchorDataValidationIssues()
        {
            var converterMapping = AnchorDataMapping as RunConverterInputMapping;
            if (converterMapping != null)
            {
                return RuleUtilities.GetMappingValidations(converterMapping, RuleStepMappingWrapper.ExpectedInputData, new RuleStepAnchorWrapper(this), ANCHOR_VALIDATION_CODE)
                        .ToArray();
            }
            if (AnchorDataMapping is SelectValueInputMapping inputMapping)
            {
                return RuleUtilities.GetMappingValidations(inputMapping, RuleStepMappingWrapper.ExpectedInputData, new RuleStepAnchorWrapper(this), ANCHOR_VALIDATION_CODE)
                        .ToArray();
            }

            return new ValidationIssue[0];
        }

        /// <summary>
        /// Delegates formatting of the anchor text to RuleUtilities, passing the rule, an anchor
        /// wrapper for this step and the current anchor mapping.
        /// </summary>
        public string GetAnchorDisplayValue()
        {
            return RuleUtilities.GetAnchorDisplayValue(Rule, new RuleStepAnchorWrapper(this), AnchorDataMapping);
        }

        /// <summary>
        /// After deserialization, reconnects a rule-aware wrapped step to this rule and step, then
        /// converts legacy arrays before initializing actions, so converted actions are part of the
        /// initialization pass.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();
            if (WrappedStep is IRuleAwareStep)
            {
                ((IRuleAwareStep)WrappedStep).Rule = this.Rule;
                ((IRuleAwareStep)WrappedStep).RuleStep = this;
            }
            ConvertOldActionSteps();
            InitializeRuleActions();
        }

        /// <summary>
        /// Gives each initializable action the owning rule. Because GetAllActions is used,
        /// missing-data actions are initialized only when the rule has a missing-data output.
        /// </summary>
        private void InitializeRuleActions()
        {
            foreach (var ruleAction in this.GetAllActions())
            {
                if (ruleAction is IRuleInitializableAction parameterizedAction)
                {
                    parameterizedAction.Initialize(this.Rule);
                }
            }
        }

        /// <summary>
        /// Converts legacy arrays only when the new array is still null and the legacy array has
        /// data. Entries without a wrapped step are dropped, and each remaining step is wrapped in
        /// a RunFlowRuleAction. The legacy field is then nulled so a later ReadComplete does not
        /// convert it again.
        /// </summary>
        private void ConvertOldActionSteps()
        {
            IRuleAction[] casted = null;
            if (this.negativeActions == null && this.falseActions != null)
            {
                this.negativeActions =
                    casted = this.falseActions.Where(fa => fa.WrappedStep != null).Select(fs => new RunFlowRuleAction(fs)).ToArray();
                this.falseActions = null;
            }
            if (this.positiveActions == null && this.trueActions != null)
            {
                this.positiveActions =
                    casted = (this.trueActions ?? new RuleStep[0]).Where(fa => fa.WrappedStep != null).Select(fs => new RunFlowRuleAction(fs)).ToArray();
                this.trueActions = null;
            }
        }

        string parentGroupId = string.Empty;

        /// <summary>
        /// Parameterless constructor; the rule and the wrapped step are assigned afterwards.
        /// </summary>
        public RuleStep()
        {
        }

        /// <summary>
        /// Creates a step that wraps the given rule step through the base constructor.
        /// </summary>
        public RuleStep(IRuleStep step) : base(step)
        {
        }

        /// <summary>
        /// Rule steps report no parent flow id; their position in the tree is tracked through
        /// ParentGroupId.
        /// </summary>
        protected override string GetParentFlowId()
        {
            return string.Empty;
        }

        /// <summary>
        /// Overridden only to hide the color from the property grid; it reads and writes the base
        /// value unchanged.
        /// </summary>
        [PropertyHidden]
        public override DesignerColor OverrideColor
        {
            get
            {
                return base.OverrideColor;
            }
            set
            {
                base.OverrideColor = value;
            }
        }

        [PropertyHidden]
        public Rule Rule
        {
            get => rule;
            set
            {
                // Moves the PropertyChanged subscription to the new rule, so a replaced rule no
                // longer raises CanSetOverride on this step.
                if (rule == value)
                    return;
                if (rule != null)
                    rule.PropertyChanged -= OnParentRulePropertyChanged;
                rule = value;
                if (rule != null)
                    rule.PropertyChanged += OnParentRulePropertyChanged;
            }
        }

        /// <summary>
        /// Reacts only to the current rule's SetOutputValueForEndSteps change, which is one of the
        /// inputs of CanSetOverride; events from a previously assigned rule or about other
        /// properties are ignored.
        /// </summary>
        private void OnParentRulePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (rule != sender || e.PropertyName != "SetOutputValueForEndSteps")
                return;
            OnPropertyChanged(nameof(CanSetOverride));
        }

        /// <summary>
        /// A disabled step makes Run return true without evaluating and shows "[do not consider]"
        /// as its value. In truth tables this flag is recomputed from the mappings in
        /// OnPropertyChanged. The change event is raised only when the value actually changes.
        /// </summary>
        [PropertyHidden]
        public bool IsDisabled
        {
            get => isDisabled;
            set
            {
                if (isDisabled == value)
                {
                    return;
                }

                isDisabled = value;
                OnPropertyChanged(nameof(IsDisabled));
            }
        }

        [PropertyHidden]
        public bool EvaluateWithNot
        {
            get => evaluateWithNot;
            set
            {
                if (evaluateWithNot == value)
                {
                    return;
                }

                evaluateWithNot = value;
                OnPropertyChanged(nameof(EvaluateWithNot));
            }
        }

        /// <summary>
        /// Input data of the enclosing flow, read from and written to the rule. Writes are ignored
        /// when no rule is assigned or the value is empty; null entries are dropped and each
        /// description is wrapped by FlowInputDataDescription.Create.
        /// </summary>
        protected override DataDescription[] FlowInputData
        {
            get => Rule != null ? Rule.InputData : null;
            set
            {
                if (Rule == null || value.IsEmpty())
                {
                    return;
                }
                Rule.Input = (value ?? new DataDescription[0]).Where(dd => dd != null).Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
            }
        }

        /// <summary>
        /// Id of the group step that contains this step. Empty or whitespace marks a root step, so
        /// a change also raises IsRoot.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public string ParentGroupId
        {
            get
            {
                return parentGroupId;
            }
            set
            {
                if (parentGroupId == value)
                {
                    return;
                }
                parentGroupId = value;
                OnPropertyChanged(nameof(ParentGroupId));
                OnPropertyChanged(nameof(IsRoot));
            }
        }

        /// <summary>
        /// Overridden only to hide the name from the property grid.
        /// </summary>
        [PropertyHidden]
        public override string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// Overridden only to hide the description from the property grid.
        /// </summary>
        [PropertyHidden]
        public override string Description
        {
            get { return base.Description; }
            set { base.Description = value; }
        }

        /// <summary>
        /// Keeps a list step's companion AllGroup child in sync. A list step gets one created and
        /// added to the rule if it is missing, and its id is returned. A non-list step has a
        /// leftover AllGroup child removed. Group steps return an empty string without changes.
        /// Because GetDisplayData calls this, building display data can add or remove steps in the
        /// rule.
        /// </summary>
        string EnsureListGroupId()
        {
            if (Rule == null)
            {
                throw new InvalidOperationException("This step must be part of a Rule.");
            }
            if (StepType != RuleStepType.Step)
            {
                return string.Empty;
            }

            var isList = WrappedStep != null && WrappedStep is IListRuleStep;

            // Only the first AllGroup child of this step is considered.
            var acceptanceGroup = Rule.GetStepsByParentId(Id, RuleStepType.AllGroup).FirstOrDefault();
            if (isList)
            {
                if (acceptanceGroup == null)
                {
                    acceptanceGroup = new RuleStep(new AllGroupStep());
                    acceptanceGroup.ParentGroupId = Id;
                    Rule.AddStep(acceptanceGroup);
                }
                return acceptanceGroup.Id;
            }
            else if (!isList && acceptanceGroup != null)
            {
                Rule.RemoveStep(acceptanceGroup);
            }
            return string.Empty;
        }

        /// <summary>
        /// Display-safe verb text: failures are logged and shown as "[Error]" instead of being
        /// thrown.
        /// </summary>
        internal string GetVerbInfo()
        {
            try
            {
                return GetVerbInfoInner();
            }
            catch (Exception ex)
            {
                log.Exception(ex);
                return "[Error]";
            }
        }

        /// <summary>
        /// Builds the verb text from the wrapped step and the current input mappings; exceptions
        /// propagate, which GetValidationIssues relies on.
        /// </summary>
        internal string GetVerbInfoInner()
        {
            return RuleUtilities.GetVerbDisplayValue(WrappedStep, InputMapping);
        }

        /// <summary>
        /// Display-safe value text with the same "[Error]" fallback as GetVerbInfo.
        /// </summary>
        internal string GetValueInfo()
        {
            try
            {
                return GetValueInfoInner();
            }
            catch (Exception ex)
            {
                log.Exception(ex);
                return "[Error]";
            }
        }

        /// <summary>
        /// Passes IsDisabled so the value text can reflect a disabled step.
        /// </summary>
        internal string GetValueInfoInner()
        {
            return RuleUtilities.GetValueDisplayValue(Rule, WrappedStep as IRuleStep, InputMapping, IsDisabled);
        }

        /// <summary>
        /// Builds the verb without any mappings, so the result is only the anchor's display name
        /// followed by the bare verb. When there is no anchor, string.Join yields a leading space,
        /// which Trim removes.
        /// </summary>
        internal string GetAnchorAndVerbDisplayInfo()
        {
            var verb = RuleUtilities.GetVerbDisplayValue(WrappedStep, new IInputMapping[0]);
            return string.Join(" ", AnchorData?.DisplayName, verb).Trim();
        }
        /// <summary>
        /// Produces value text from concrete values. When captured step input values are given,
        /// each non-null value becomes a constant mapping and each null value a NullInputMapping.
        /// Otherwise the current mappings are resolved against the flow state through
        /// ConvertToConstantMappings.
        /// </summary>
        internal string GetMappedValueInfo(FlowStateData data, DataPair[] stepInputValues)
        {
            if (isDisabled)
            {
                return "[do not consider]";
            }

            if (!(WrappedStep is IRuleStep ruleStep))
            {
                return VALUE_NOT_SELECTED_TEXT;
            }

            IInputMapping[] mappings;
            if (stepInputValues != null)
            {
                mappings = stepInputValues.Select((DataPair dp) =>
                {
                    if (dp.OutputValue != null)
                    {
                        // The constant's type name and list flag come from the runtime value's
                        // type, and the value is converted to its client form before display.
                        return (IInputMapping)new ConstantInputMapping(dp.Name, dp.OutputValue.GetType().GetInnerType().FullName, dp.OutputValue.GetType().IsArray, ContextProviderCheckAndChangeValueHelper.ChangeToClientValue(dp.OutputValue), true, false);
                    }
                    return new NullInputMapping
                    {
                        InputDataName = dp.Name
                    };
                })
                .ToArray();

                return ruleStep.GetValueInfo(mappings);
            }

            mappings = ConvertToConstantMappings(InputMapping, data);
            return ruleStep.GetValueInfo(mappings);
        }

        /// <summary>
        /// Resolves each mapping whose name matches one of the consumer's declared inputs into a
        /// constant holding the resolved value. Mappings for undeclared names are dropped. A
        /// wrapped object that is not a data consumer yields an empty array.
        /// </summary>
        ConstantInputMapping[] ConvertToConstantMappings(IInputMapping[] inputMappings, FlowStateData data)
        {
            IDataConsumer consumer = WrappedStep as IDataConsumer;
            if (consumer == null)
            {
                return new ConstantInputMapping[0];
            }

            List<ConstantInputMapping> result = new List<ConstantInputMapping>();
            foreach (IInputMapping mapping in inputMappings)
            {
                DataDescription dataDesc = consumer.InputData.FirstOrDefault(dd => mapping.InputDataName == dd.Name);
                if (dataDesc != null)
                {
                    result.Add(new ConstantInputMapping(true)
                    {
                        InputDataName = mapping.InputDataName,
                        InputDataIsList = mapping.InputDataIsList,
                        InputDataTypeName = mapping.InputDataTypeName,
                        Value = GetInputMappingValue(data, consumer, dataDesc, mapping)
                    });
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// A step has a value to show when its rule step declares an editable value or when this
        /// step has any input data. Without an IRuleStep the answer is false.
        /// </summary>
        bool GetHasValue()
        {
            IRuleStep step = WrappedStep as IRuleStep;
            if (step == null)
            {
                return false;
            }
            return step.HasEditableValue || !this.InputData.IsEmpty();
        }

        /// <summary>
        /// AnyGroupStep is checked before AllGroupStep. Every other wrapped object, including null,
        /// counts as a plain Step.
        /// </summary>
        [PropertyHidden]
        internal RuleStepType StepType
        {
            get
            {
                if (WrappedStep is AnyGroupStep)
                {
                    return RuleStepType.AnyGroup;
                }
                else if (WrappedStep is AllGroupStep)
                {
                    return RuleStepType.AllGroup;
                }
                return RuleStepType.Step;
            }
        }

        /// <summary>
        /// Setting an equal anchor does nothing. Replacing an existing anchor with null, or with
        /// one of a different type or list flag, clears WrappedStep; for example, int to int-list
        /// clears it. If the current anchor's Type is null, the type comparison is treated as a
        /// match. The first assignment never clears anything. The new anchor is then pushed to the
        /// rule step, and a NotSupportedException from it also clears the step.
        /// </summary>
        [PropertyHidden]
        public DataDescription AnchorData
        {
            get => anchorData;
            set
            {
                if (anchorData != null && anchorData.Equals(value))
                {
                    return;
                }

                if (anchorData != null && !(value != null && anchorData.Type?.Equals(value?.Type) != false && anchorData.IsList == value.IsList))
                {
                    WrappedStep = null;
                }

                anchorData = value;
                OnPropertyChanged(DataName);

                if (WrappedStep is IRuleStep ruleStep)
                {
                    try
                    {
                        ruleStep.AnchorData = this.anchorData;
                    }
                    catch (NotSupportedException)
                    {
                        WrappedStep = null;
                    }
                }
            }
        }

        /// <summary>
        /// The getter rebuilds a missing Root piece for a select-value mapping that has a path,
        /// such as after loading, by resolving the path against the rule step inputs. The setter
        /// rejects other mapping types. Setting null also clears AnchorData, a select-value mapping
        /// derives AnchorData from its path, and a converter mapping leaves AnchorData as it is.
        /// </summary>
        [PropertyHidden]
        public IInputMapping AnchorDataMapping
        {
            get
            {
                if (anchorDataMapping is SelectValueInputMapping inputMapping
                    && inputMapping.HasValue()
                    && inputMapping.Root == null)
                {
                    inputMapping.Root = SelectValueHelper.ConvertPathToPiece(RuleEngine.GetRuleStepInputs(this), inputMapping.GetPathAsString());
                }
                return anchorDataMapping;
            }
            set
            {
                if (value != null
                    && !(value is SelectValueInputMapping)
                    && !(value is RunConverterInputMapping))
                {
                    throw new ArgumentOutOfRangeException("value", "Only 'Select Value' and 'Run Converter Flow' input mappings are supported.");
                }

                if (value == null)
                {
                    anchorDataMapping = null;
                    AnchorData = null;
                }
                else if (value is SelectValueInputMapping svim)
                {
                    anchorDataMapping = svim;
                    UpdateAnchorDataByPath();
                }
                else
                {
                    anchorDataMapping = (RunConverterInputMapping)value;
                }
                OnPropertyChanged("AnchorDataText");
                OnPropertyChanged("AnchorDataMapping");
            }
        }

        /// <summary>
        /// Only select-value anchors produce a builder; the lambda fetches the rule step inputs
        /// when the builder needs them. Converter anchors and missing anchors give null.
        /// </summary>
        public SequenceBuilder GetSequenceBuilder()
        {
            var selectMapping = AnchorDataMapping as SelectValueInputMapping;
            if (selectMapping != null)
            {
                return new SequenceBuilder(selectMapping.Root, () => RuleEngine.GetRuleStepInputs(this));
            }
            return null;
        }

        /// <summary>
        /// A converter anchor always counts as specified, while a select-value anchor counts only
        /// when it holds a path value.
        /// </summary>
        public bool IsAnchorDataSpecified
        {
            get
            {
                return this.anchorDataMapping is RunConverterInputMapping || (this.anchorDataMapping as SelectValueInputMapping)?.HasValue() == true;
            }
        }

        /// <summary>
        /// Text of the select-value path, or an empty string when there is no builder.
        /// </summary>
        public string AnchorDataText
        {
            get { return GetSequenceBuilder()?.ToString() ?? string.Empty; }
        }

        /// <summary>
        /// Creates a select-value mapping from a path, bound to this step under DataName, and
        /// assigns it through AnchorDataMapping so the type check and the anchor derivation run.
        /// </summary>
        public void SetMappingByPath(string path)
        {
            this.AnchorDataMapping = new SelectValueInputMapping(DataName, path, this);
            UpdateAnchorDataByPath();
            OnPropertyChanged("AnchorDataMapping");
        }

        /// <summary>
        /// A null piece clears the anchor mapping and, through the setter, the anchor data.
        /// </summary>
        internal void SetAnchorMapping(SelectValuePiece piece)
        {
            AnchorDataMapping = piece == null ? null : new SelectValueInputMapping(piece, DataName);
        }

        /// <summary>
        /// Recomputes AnchorData from the selected path against the current rule step inputs. This
        /// does nothing for converter anchors.
        /// </summary>
        internal void UpdateAnchorDataByPath()
        {
            if (anchorDataMapping is SelectValueInputMapping inputMapping)
            {
                AnchorData = inputMapping.GetDataDescription(RuleEngine.GetRuleStepInputs(this));
            }
        }

        /// <summary>
        /// After the base handling, reconnects a rule-aware step to this rule and step, notifies
        /// steps that need to know they were added to a rule, and drops the runtime caches so the
        /// next Run reads mappings and inputs for the new step.
        /// </summary>
        protected override void WrappedStepChanged(object oldStep, object newStep)
        {
            base.WrappedStepChanged(oldStep, newStep);

            if (WrappedStep is IRuleAwareStep)
            {
                IRuleAwareStep aware = (IRuleAwareStep)WrappedStep;
                aware.Rule = this.Rule;
                aware.RuleStep = this;
            }

            if (WrappedStep is IAddedToRule addedToRule)
            {
                addedToRule.AddedToRule();
            }

            ClearRuntimeData();
        }

        /// <summary>
        /// True only for the last plain Step, in the rule's Steps order, among the siblings sharing
        /// this ParentGroupId. Group siblings are ignored: in a group holding A, an AnyGroup and B,
        /// B is last. Root steps, group steps and steps without a rule are never last.
        /// </summary>
        [PropertyHidden]
        internal bool IsLast
        {
            get
            {
                if (Rule == null || string.IsNullOrEmpty(ParentGroupId) || StepType != RuleStepType.Step)
                {
                    return false;
                }

                return this == Rule.Steps.Where(step => step != null && step.StepType == RuleStepType.Step && step.ParentGroupId == ParentGroupId).LastOrDefault();
            }
        }

        /// <summary>
        /// Whitespace-only parent ids count as root, as do empty ones.
        /// </summary>
        [PropertyHidden]
        internal bool IsRoot
        {
            get
            {
                return string.IsNullOrWhiteSpace(parentGroupId);
            }
        }

        /// <summary>
        /// Output overrides are allowed only outside truth tables and only when the rule sets
        /// output values for end steps; OnParentRulePropertyChanged raises this when the latter
        /// changes.
        /// </summary>
        [PropertyHidden]
        internal bool CanSetOverride
        {
            get
            {
                return Rule != null && (!Rule.IsTruthTable && Rule.SetOutputValueForEndSteps);
            }
        }

        /// <summary>
        /// Truth tables always report true. Otherwise the stored flag counts only while
        /// CanSetOverride holds. The setter compares the raw field and also raises InputData,
        /// because the override inputs appear in InputData only while this is on.
        /// </summary>
        [PropertyClassification(0, "Specify different outcome", new[] { "Output Overrides" })]
        [PropertyHiddenByValue(nameof(IsLast), false, true)]
        [PropertyHiddenByValue(nameof(CanSetOverride), false, true)]
        public bool OverrideOutputValue
        {
            get
            {
                if (Rule != null && Rule.IsTruthTable)
                {
                    return true;
                }

                return CanSetOverride && overrideOutputValue;
            }
            set
            {
                if (overrideOutputValue == value)
                {
                    return;
                }
                overrideOutputValue = value;
                OnPropertyChanged(nameof(OverrideOutputValue));
                OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Returns no editors without a wrapped step. A mapping editor is added when a data
        /// consumer still declares inputs after rule-behavior processing, which needs a Rule to be
        /// assigned. A property-grid editor is added for plain steps only.
        /// </summary>
        public EditorInformation[] GetEditors()
        {
            if (WrappedStep == null)
            {
                return new EditorInformation[0];
            }

            List<EditorInformation> editors = new List<EditorInformation>();

            if (WrappedStep is IDataConsumer)
            {
                DataDescription[] inputData = ((IDataConsumer)WrappedStep).InputData;
                inputData = Rule.GetRuleBehavior().ProcessStepInputDeclaration(this, inputData);
                if (inputData != null && inputData.Length > 0)
                {
                    // The editor class is named by an assembly-qualified type name and receives
                    // the edit session, rule and step ids; the rule ids are empty strings when no
                    // rule is assigned.
                    editors.Add(new FlowStepEditorInformation
                    {
                        EditorClassName = "Silverdark.Designers.Common.Mapping.Editors.ShowMappingEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                        EditorType = ObjectEditorType.AboveProperties,
                        Name = "Show Mapping Editor",
                        FlowSessionId = rule == null ? string.Empty : rule.EditSessionId,
                        FlowId = rule == null ? string.Empty : rule.Id,
                        FlowStepId = Id,
                        IsFlow = false,
                    });
                }
            }

            if (StepType == RuleStepType.Step)
            {
                editors.Add(new EditorInformation
                {
                    EditorClassName = "Silverdark.Designers.Rules.Editors.ShowPropertyGridEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    EditorType = ObjectEditorType.AboveProperties,
                    Name = "Edit Properties"
                });
            }

            return editors.ToArray();
        }

        /// <summary>
        /// Starts from the base inputs, processed by the rule behavior when a rule exists. Override
        /// inputs are added for a last overriding step outside truth tables, or for a truth-table
        /// row, provided end-step outputs are enabled. Data-return rules get one "Specified Outcome
        /// Data" input, plus action outputs when present; multi-outcome rules get one masked input
        /// per valid output. If nothing results and the rule allows it, a single bool EvaluatesTrue
        /// input is added.
        /// </summary>
        [PropertyHidden]
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> result = new List<DataDescription>(Rule != null ? Rule.GetRuleBehavior().ProcessStepInputDeclaration(this, base.InputData ?? new DataDescription[0]) : (base.InputData ?? new DataDescription[0]));
                if (Rule != null
                    && ((!Rule.IsTruthTable && Rule.SetOutputValueForEndSteps && IsLast && OverrideOutputValue)
                        || (TruthTableHelper.IsRow(this) && Rule.SetOutputValueForEndSteps)))
                {
                    if (rule.RuleType == RuleType.DataReturnRule)
                    {
                        var returnMapping = new DataDescription(Rule.OverrideOutputType, TRUE_OVERRIDE_DATA_NAME, rule.IsList, true);

                        // A custom editor is attached only when the rule names one and that name
                        // is found among the registered runtime editors; an unknown name leaves
                        // the default editor.
                        if (rule.UseCustomEditor && !string.IsNullOrWhiteSpace(rule.CustomEditorType))
                        {
                            RuntimeSelectablePropertyEditorHelper.InitValues();
                            if (RuntimeSelectablePropertyEditorHelper.editors != null &&
                                RuntimeSelectablePropertyEditorHelper.editors.ContainsKey(rule.CustomEditorType))
                            {
                                returnMapping.EditorAttribute =
                                    (PropertyEditorAttribute)Activator.CreateInstance(
                                        RuntimeSelectablePropertyEditorHelper.editors[rule.CustomEditorType]);
                            }
                        }

                        result.Add(returnMapping);

                        if (rule.HasActionsOutput)
                        {
                            AddActionsOutputData(result);
                        }
                    }
                    else if (rule.IsMultiOutcomes)
                    {
                        // The index is incremented before use, so the first valid output gets sort
                        // index 10 and the next 20, and invalid outputs do not consume a number.
                        var index = 0;
                        foreach (var outputData in rule.MultipleOutputDataDescriptions ?? new DataDescription[0])
                        {
                            if (outputData.IsValid())
                            {
                                result.Add(CreateInputForMultipleOutput(outputData, index += 10));
                            }
                        }
                    }
                }

                if (result.Count == 0 && rule != null && rule.AllowEvaluatesTrueMapping())
                {
                    result.Add(new DataDescription(typeof(bool), EVALUATES_TRUE));
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Clones an output description as an override input. For example, OrderTotal becomes
        /// "Specified OrderTotal", its display name is split from the camel-case name, it is put in
        /// the "Output Overrides" category, and it gets the given sort index.
        /// </summary>
        private DataDescription CreateInputForMultipleOutput(DataDescription dd, int index)
        {
            var input = dd.CloneData();
            input.Name = string.Format(TRUE_OVERRIDE_MASK, input.Name);
            input.DisplayName = StringUtils.SplitCamelCaseString(input.Name);
            input.Categories = new[] { "Output Overrides" };
            input.SortIndex = index;
            return input;
        }

        /// <summary>
        /// Adds an override input for each non-null output provided by actions, skipping names
        /// already in the list. The sort index advances before the duplicate check, so a skipped
        /// duplicate still uses up a step of 10.
        /// </summary>
        private void AddActionsOutputData(List<DataDescription> inputData)
        {
            var index = 0;
            foreach (var actionOutput in rule.GetOutputProvidedByActions())
            {
                if (actionOutput != null)
                {
                    var input = CreateInputForMultipleOutput(actionOutput, index += 10);
                    if (!inputData.Any(d => d.Name == input.Name))
                    {
                        inputData.Add(input);
                    }
                }
            }
        }

        /// <summary>
        /// True when a non-root plain step shares its parent group with an AnyGroup step;
        /// GetDisplayData uses this to withhold result setting from such steps.
        /// </summary>
        private bool HasEitherBlockSibling()
        {
            if (Rule == null || string.IsNullOrEmpty(ParentGroupId) || StepType != RuleStepType.Step)
            {
                return false;
            }

            var eitherStep = Rule.Steps.FirstOrDefault(step => step != null && step.StepType == RuleStepType.AnyGroup && step.ParentGroupId == ParentGroupId);
            if (eitherStep == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Places the single override input in the "Output Overrides" category with order 1; all
        /// other data uses the base information.
        /// </summary>
        public override DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            if (data.Name == TRUE_OVERRIDE_DATA_NAME)
            {
                return new DataDescriptionInformation(new[] { "Output Overrides" }, 1);
            }
            return base.GetDataDescriptionInfo(data);
        }

        /// <summary>
        /// Evaluates this step against the flow state. The order is: debug event, forced-true list,
        /// logging and profiling, the plain-step check, the disabled short-circuit, input
        /// gathering, the step run, inversions, debug event, audit capture. Failures inside the try
        /// block are wrapped in LoggedException.
        /// </summary>
        public bool Run(string ruleId, string ruleTrackingId, FlowStateData data, bool runBeyondPath = false)
        {
            if (RuleEngine.IsDebugging)
            {
                RuleEngine.SendRuleStepExecutingEvent(ruleId, ruleTrackingId, this, data);
            }

            // Steps whose Id is in the "__EVALUATE_TRUE_LIST__" string array return true before
            // anything else runs, including the disabled check, profiling and audit capture.
            if (data.ContainsValue("__EVALUATE_TRUE_LIST__") && (data["__EVALUATE_TRUE_LIST__"] as string[]).Contains(this.Id))
            {
                return true;
            }

            var stepName = this.Name ?? (this.WrappedStep == null ? "Unknown Rule Step" : this.WrappedStep.GetType().Name);
            log.Info($"[Starting Rule Step] {stepName}");

            using (ProfilerService.StartProfile(ProfilerType.RuleStep, stepName))
            {
                // Only IRuleStep type steps are supported within rules at moment.
                if (StepType != RuleStepType.Step)
                {
                    throw new InvalidOperationException("You can call this method only for IRuleStep steps.");
                }

                if (isDisabled)
                {
                    return true;
                }

                try
                {
                    if (WrappedStep == null)
                    {
                        throw new LoggedException("Rule is not configured");
                    }

                    IRuleStep step = (IRuleStep)WrappedStep;

                    var stepInputs = new Dictionary<string, object>();

                    // The anchor value is stored under the anchor's own name. A data reference is
                    // unwrapped to its value so the step receives plain data.
                    if (anchorDataMapping != null && step.AnchorData != null)
                    {
                        var anchorValue = anchorDataMapping.GetInputValue(step, data, step.AnchorData.Type, step.AnchorData.IsList, step.AnchorData.Name);
                        if(anchorValue is AbstractDataReference)
                        {
                            anchorValue = (anchorValue as AbstractDataReference).GetValue();
                        }
                        stepInputs.Add(step.AnchorData.Name, anchorValue);
                    }

                    // Mappings and input data are cached on first use and reused on later runs
                    // until ClearRuntimeData clears them.
                    if (runtimeInputMappings == null)
                    {
                        runtimeInputMappings = this.InputMapping;
                    }

                    if (runtimeInputData == null)
                    {
                        runtimeInputData = this.InputData;
                    }

                    if (runtimeInputData.IsNotEmpty())
                    {
                        runtimeInputData = Rule.GetRuleBehavior().ProcessStepInputDeclaration(this, runtimeInputData);
                        if (runtimeInputData != null && runtimeInputData.Length > 0)
                        {
                            foreach (var valuePair in MappingUtility.GetInputMappingValues(data, runtimeInputData, runtimeInputMappings, this.WrappedStep as IDataConsumer))
                            {
                                // The anchor and the mapped inputs share one dictionary, so an
                                // input with the anchor's name is rejected.
                                if (stepInputs.ContainsKey(valuePair.Key))
                                {
                                    throw new LoggedException("anchor data has same name as a required input: " + valuePair.Key);
                                }

                                stepInputs.Add(valuePair.Key, valuePair.Value);
                            }
                        }
                    }

                    var stepExecutionData = new RuleStepExecutionData(ruleId, Id, ruleTrackingId, stepInputs)
                    {
                        AllData = data,
                    };

                    bool result = step.Run(stepExecutionData);

                    // In truth tables, an EvaluatesTrue input of false means the cell expects the
                    // step to fail, so the result is flipped. For example, a step result of true
                    // becomes false, and with EvaluateWithNot it flips back to true.
                    stepInputs.TryGetValue(EVALUATES_TRUE, out var evaluatesTrue);
                    if (Rule is Rule rule && rule.IsTruthTable && evaluatesTrue is bool b && b == false)
                    {
                        result = !result;
                    }
                    result = evaluateWithNot ? !result : result;

                    if (RuleEngine.IsDebugging)
                    {
                        RuleEngine.SendRuleStepExecutedEvent(ruleId, ruleTrackingId, this, data, result, runBeyondPath, null, stepInputs.Select(p => new TorveNor.ServiceLayer.Services.ContextData.DataPair(p.Key, p.Value)).ToArray());
                    }

                    // Audit phrases are recorded only while an audit capture is active.
                    if (RuleAuditCapture.CurrentCapture != null)
                    {
                        CaptureStepEnd(data, result, stepInputs.Select(p => new TorveNor.ServiceLayer.Services.ContextData.DataPair(p.Key, p.Value)).ToArray());
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // The error message depends on whether the step is unconfigured or has
                    // validation issues; in the latter two cases the original exception is kept as
                    // the inner exception.
                    if (WrappedStep == null)
                    {
                        throw new LoggedException("Rule is not configured");
                    }

                    if (GetValidationIssues().IsNotEmpty())
                    {
                        throw new LoggedException("Error evaluating rule with validation issues", ex);
                    }

                    throw new LoggedException("Error evaluating rule", ex);
                }
            }
        }

        /// <summary>
        /// Forces the next Run to reload mappings and input declarations.
        /// </summary>
        private void ClearRuntimeData()
        {
            runtimeInputData = null;
            runtimeInputMappings = null;
        }

        /// <summary>
        /// Returns null when there is no rule step, no anchor mapping, no anchor description, or a
        /// select-value anchor without a path. Otherwise the value is resolved through
        /// MappingUtility.
        /// </summary>
        internal object GetAnchorValue(FlowStateData data)
        {
            IRuleStep step = (IRuleStep)WrappedStep;
            if (step != null)
            {
                if (this.anchorDataMapping != null && step.AnchorData != null)
                {
                    if (anchorDataMapping is SelectValueInputMapping inputMapping
                        && !inputMapping.HasValue())
                    {
                        return null;
                    }
                    return GetInputMappingValue(data, step, step.AnchorData, anchorDataMapping);
                }
            }

            return null;
        }

        /// <summary>
        /// Single entry point for resolving one mapping value through MappingUtility, shared by the
        /// anchor, constant conversion and output lookups.
        /// </summary>
        internal object GetInputMappingValue(FlowStateData data, IDataConsumer consumer, DataDescription input, IInputMapping mapping)
        {
            return MappingUtility.GetInputMappingValue(data, consumer, input, mapping);
        }

        /// <summary>
        /// A missing mapping or any exception gives null with isSuccessful set to false. A
        /// successful lookup may still return null as the value.
        /// </summary>
        internal object TryGetInputMappingValue(FlowStateData data, DataDescription input, out bool isSuccessful)
        {
            try
            {
                IInputMapping mapping = FlowUtilities.GetMappingForInput(InputMapping, input);
                if (mapping == null)
                {
                    isSuccessful = false;
                    return null;
                }

                var result = GetInputMappingValue(data, (IDataConsumer)WrappedStep, input, mapping);
                isSuccessful = true;
                return result;
            }
            catch (Exception)
            {
                isSuccessful = false;
                return null;
            }
        }

        [PropertyHidden]
        public object MappedOutputValue
        {
            // Always reports true as the mapped output value, regardless of the mappings.
            get { return true; }
        }

        /// <summary>
        /// In truth tables, a plain step reads override values from its parent row and a row reads
        /// its own. Data-return rules use the single override name, while other rules use the
        /// per-output mask. Outside truth tables, an overriding step reads its own mappings, and
        /// any other step falls back to the rule's true-path results.
        /// </summary>
        internal DataPair[] GetMappedOutputValueForEndStep(FlowStateData data)
        {
            if (this.Rule.IsTruthTable)
            {
                RuleStep step = null;
                if (StepType == RuleStepType.Step)
                {
                    step = this.Rule.GetStepById(ParentGroupId);
                }
                else if (Service.TruthTable.TruthTableHelper.IsRow(this))
                {
                    step = this;
                }

                if (step != null)
                {
                    if (rule.RuleType == RuleType.DataReturnRule)
                    {
                        return step.GetDataFromMapping(data, TRUE_OVERRIDE_DATA_NAME);
                    }

                    return step.GetDataFromMapping(data, TRUE_OVERRIDE_MASK);
                }
            }

            if (OverrideOutputValue)
            {
                if (rule.RuleType == RuleType.DataReturnRule)
                {
                    return GetDataFromMapping(data, TRUE_OVERRIDE_DATA_NAME);
                }

                return GetDataFromMapping(data, TRUE_OVERRIDE_MASK);
            }
            return this.Rule.GetResultsForOutcomePath(data, RuleOutputPath.True);
        }

        /// <summary>
        /// Filters this step's mappings to the rule's outputs using the mask, then matches each to
        /// the declared input named with the mask, using either the raw or the character-stripped
        /// mapping name. With TRUE_OVERRIDE_DATA_NAME as the mask there is no placeholder, so every
        /// name formats to "Specified Outcome Data". Results are keyed by the unmasked mapping
        /// name.
        /// </summary>
        private DataPair[] GetDataFromMapping(FlowStateData flowState, string mask)
        {
            var results = new List<DataPair>();
            var mappedData = rule.MultipleOutputDataDescriptions;
            var mappings = Rule.DummyDataStep.FilterMappings(mappedData, this.InputMapping, mask, false);
            foreach (var mapping in mappings)
            {
                var input = this.InputData.FirstOrDefault(m =>
                    m.Name == string.Format(mask, mapping.InputDataName) ||
                    m.Name == string.Format(mask,
                        StringUtils.StripInvalidCharactersFromVariableName(mapping.InputDataName)));
                var value = GetInputMappingValue(flowState, (IDataConsumer)WrappedStep, input, mapping);
                results.Add(new DataPair(mapping.InputDataName, value));
            }
            return results.ToArray();
        }

        /// <summary>
        /// Every mapping except the internal EvaluatesTrue one.
        /// </summary>
        private IInputMapping[] SkipInternalInputMapping()
        {
            return (InputMapping ?? new IInputMapping[0])
             .Where(im => im.InputDataName != EVALUATES_TRUE)
             .ToArray();
        }

        /// <summary>
        /// In truth tables, an InputMapping change recomputes IsDisabled. The step is disabled when
        /// it has no mappings at all, or when it has at least one non-internal mapping and each of
        /// them is null or an ignore mapping. A step mapped only to EvaluatesTrue stays enabled.
        /// </summary>
        internal override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (this.rule != null && this.rule.IsTruthTable && propertyName == nameof(InputMapping))
            {
                var internalImpl = SkipInternalInputMapping();
                this.IsDisabled = this.InputMapping == null || this.InputMapping.Length == 0 || (internalImpl.Any() && internalImpl.All(im => im == null || im is IgnoreInputMapping));
            }
        }

        /// <summary>
        /// Walks up the ParentGroupId chain until an ancestor wraps a list step. The answer is
        /// cached once a rule is present; without a rule it returns false and caches nothing.
        /// </summary>
        public bool IsEnumeratorChild
        {
            get
            {
                if (cachedIsEnumeratorChild.HasValue)
                {
                    return cachedIsEnumeratorChild.Value;
                }

                if (Rule == null)
                {
                    return false;
                }

                var parent = Rule.GetStepById(ParentGroupId);
                while (parent != null)
                {
                    if (parent.WrappedStep is IListRuleStep)
                    {
                        return (this.cachedIsEnumeratorChild = true).Value;
                    }
                    parent = Rule.GetStepById(parent.ParentGroupId);
                }

                return (this.cachedIsEnumeratorChild = false).Value;
            }
        }

        
        /// <summary>
        /// Records the end of this step's evaluation in the active audit capture.
        /// </summary>
        internal void CaptureStepEnd(FlowStateData data, bool result, DataPair[] stepInputValues = null)
        {
            DoCaptureStepEnd(data, result, stepInputValues);
        }

        /// <summary>
        /// Builds a plain phrase from the anchor, verb and values of a fresh evaluation, together
        /// with plain and HTML phrase variants. It adds the anchor path and the error-safe verb and
        /// value texts, then appends the phrase to the audit capture.
        /// </summary>
        private void DoCaptureStepEnd(FlowStateData data, bool result, DataPair[] stepInputValues = null)
        {
            RuleExecutionResult executionResult = result ? RuleExecutionResult.True : RuleExecutionResult.False;

            RuleStepEvaluation evaluation = RuleStepEvaluation.Create(this, data, executionResult, false, null, stepInputValues);
            var phraseRuleValueText = evaluation.Anchor + " " + evaluation.Verb + " " + evaluation.Values;
            var phraseRuleValueTextHtml = evaluation.GetPhrase(true);

            RuleAuditCapture.PhraseData capture = new RuleAuditCapture.PhraseData();
            capture.RuleStepId = this.Id;
            capture.PhraseResult = result;
            capture.PhraseRuleText = phraseRuleValueText;
            capture.PhraseRuleValueText = evaluation.GetPhrase(false);
            capture.PhraseRuleValueTextHtml = phraseRuleValueTextHtml;
            capture.AnchorVariableName = this.AnchorDataText;
            capture.AnchorVariableData = evaluation.Anchor;
            capture.VerbName = this.GetVerbInfo();
            capture.ValueInfo = this.GetValueInfo();
            capture.ValueData = evaluation.Values;

            RuleAuditCapture.AddPhrase(capture);
        }

        /// <summary>
        /// Name of the internal bool input that lets truth-table cells expect a false result; see
        /// Run and SkipInternalInputMapping.
        /// </summary>
        public static string EVALUATES_TRUE = "EvaluatesTrue";
        /// <summary>
        /// Shared log used by every rule step.
        /// </summary>
        public static Log log = new Log("Rule Engine");

        /// <summary>
        /// Per-thread display cache keyed by rule id followed by step id, so rule "R1" with step
        /// "S2" uses key "R1S2". It is created lazily on the first cached request on that thread.
        /// </summary>
        [ThreadStatic]
        internal static Dictionary<string, RuleStepDisplayData> displayDataCache;

        /// <summary>
        /// Last display data built for this instance; it is reused for filtered requests when the
        /// rule has no external data source.
        /// </summary>
        RuleStepDisplayData cachedRuleStepDisplayData = null;

        /// <summary>
        /// Builds the designer's view of this step: phrase texts, flags, validation, outcomes,
        /// actions and results. It expects Rule to be set and may add or remove a list step's
        /// AllGroup child through EnsureListGroupId. The thread cache is checked first, then the
        /// instance cache for filtered requests.
        /// </summary>
        internal RuleStepDisplayData GetDisplayData(bool cache = false, bool applyFilter = false)
        {
            Dictionary<string, RuleStepDisplayData> cachedData = displayDataCache;
            if (cache && cachedData == null)
            {
                cachedData = new Dictionary<string, RuleStepDisplayData>();
                displayDataCache = cachedData;
            }

            RuleStepDisplayData result = null;
            if (cache && displayDataCache.TryGetValue(Rule.Id + Id, out result))
            {
                return result;
            }

            if (applyFilter && cachedRuleStepDisplayData != null && String.IsNullOrEmpty(rule.ExternalDataSourceId))
            {
                return cachedRuleStepDisplayData;
            }

            // Root steps also carry the rule-level validation; every step adds the validation
            // engine's rules for itself.
            ValidationIssue[] GetValidations()
            {
                var issues = new List<ValidationIssue>();
                // For the root step of a rule, include the rule-level validation.
                if (this.IsRoot && Rule != null)
                {
                    issues.AddRange(RuleValidation.Validate(rule, false) ?? new ValidationIssue[0]);
                }
                issues.AddRange(ValidationEngine.RunRulesOnObject(this) ?? new ValidationIssue[0]);
                return issues.ToArray();
            }

            IRuleStep step = WrappedStep as IRuleStep;
            // Result editing is offered only to a last plain step with no AnyGroup sibling,
            // outside enumerators, where overrides are allowed. The editable fields come from
            // GetEditableInputData and stay null unless exactly one mapped input exists.
            RuleStepDisplayData ret = new RuleStepDisplayData
            {
                #region External DataSet
                ExternalDataSet = IsRoot && !String.IsNullOrEmpty(rule.ExternalDataSourceId) ? ExternalDataRuleDataSet.GetClientData(rule, 0, null, applyFilter) : null,
                #endregion
                #region properties
                Id = Id,
                HasAnchor = AnchorData != null,
                HasConverterFlow = false,
                VerbInfo = this.GetVerbInfo(),
                HasVerb = step != null,
                ValueInfo = GetValueInfo(),
                HasValue = GetHasValue(),
                CanSetRuleResultInfo = !HasEitherBlockSibling() && IsLast && CanSetOverride && !IsEnumeratorChild,
                HasRuleResultInfo = GetHasResultInfo(),
                RuleResultInfo = (IsRoot && this.Rule != null) ? this.Rule.GetTrueResultInfo() : GetResultInfo(),
                RuleFalseResultInfo = (IsRoot && this.Rule != null) ? this.Rule.GetFalseResultInfo() : string.Empty,
                HasMultipleResultData = this.Rule.IsMultiOutcomes,
                ParentGroupId = ParentGroupId,
                StepType = StepType,
                ValidationIssues = IgnorableValidationSourceExtender.ProcessValidationIssues(
                    this.Rule,
                    GetValidations()),
                IsIgnored = IsDisabled,
                EvaluateWithNot = EvaluateWithNot,
                IsListStep = WrappedStep is IListRuleStep,
                ListAllGroupId = EnsureListGroupId(),
                IsEnumeratorChild = IsEnumeratorChild,
                RuleType = rule.RuleType,
                OutputVisibility = rule.OutputVisibility,
                EditableDataType = this.GetEditableInputData()?.Item1?.Type?.GetNameForIntersectionEditor(
                    this.GetEditableInputData()?.Item1?.IsList ?? false),
                EditableMappingType = this.GetEditableInputData()?.Item2?.GetType().Name,
                EditableDataValue = this.GetEditableInputData()?.Let(x => x.Item2)?.
                    Let(x => x.GetStringValueForIntersectionEditor(this.GetEditableInputData().Item1.Type,
                        this.GetEditableInputData().Item1.IsList)),
                #endregion
            };
            // Rule-level outputs are shown only on the root step; missing-data output only when
            // the rule has it.
            result = ret;
            //Set Rule outputs only in root, Actions only in root or row
            if (this.IsRoot && Rule != null)
            {
                result.CanChangeOutputData = rule.CanChangeOutputData;
                result.RuleTrueResult = Rule.GetOutputDisplayData(RuleOutputPath.True);
                result.RuleFalseResult = Rule.GetOutputDisplayData(RuleOutputPath.False);
                if (this.Rule.HasMissingOutput)
                {
                    result.RuleMissingDataResult = Rule.GetOutputDisplayData(RuleOutputPath.MissingData);
                }
            }
            // These fields are set after the initializer because they depend on the anchor mapping
            // and on rule behavior rewriting.
            result.AnchorInfo = GetAnchorDisplayValue();
            result.HasConverterFlow = AnchorDataMapping is RunConverterInputMapping;

            if (Rule != null)
            {
                // The rule behavior may rewrite the verb and the predicate text computed above.
                result.VerbInfo = rule.GetRuleBehavior().RewriteVerb(rule, result.VerbInfo);
                result.ValueInfo = rule.GetRuleBehavior().RewritePredicate(rule, this.WrappedStep as IRuleStep, this.AnchorData, this.InputMapping, result.ValueInfo);
            }

            result.ResolvedAnchorData = GetResolvedAnchorValueText();

            // Actions are listed only for rules that allow them, and only on the root step or a
            // truth-table row; other steps get null true and false lists.
            if (this.Rule != null && this.Rule.AllowActions && (this.IsRoot || TruthTableHelper.IsRow(this)))
            {
                result.HasActions = true;
                result.TrueActions = this.PositiveActions.Select(a => new RuleActionDisplayData(rule, a)).ToArray();
                result.FalseActions = this.NegativeActions.Select(a => new RuleActionDisplayData(rule, a)).ToArray();
                if (this.Rule.HasMissingOutput)
                {
                    result.MissingDataActions = this.MissingDataActions.Select(a => new RuleActionDisplayData(rule, a)).ToArray();
                }
            }
            else
            {
                result.HasActions = false;
                result.TrueActions = result.FalseActions = null;
            }

            // Step and default results are computed only for the root or a row in multi-outcome or
            // data-return rules.
            if ((this.IsRoot || TruthTableHelper.IsRow(this)) && (this.Rule.IsMultiOutcomes || this.Rule.RuleType == RuleType.DataReturnRule))
            {
                result.StepResults = GetStepResults();
                result.DefaultResults = GetDefaultResults();
                result.HasNoMatchOutcome = rule.HasNoMatchOutcome;
            }
            else
            {
                result.StepResults = null;
                result.DefaultResults = null;
            }

            // The thread cache is filled only on request, while the instance cache is always
            // refreshed.
            if (cache)
            {
                cachedData[this.Rule.Id + Id] = result;
            }
            cachedRuleStepDisplayData = result;
            return result;
        }

        /// <summary>
        /// Uncached, unfiltered display data.
        /// </summary>
        [PropertyHidden]
        internal RuleStepDisplayData DisplayData => GetDisplayData();

        /// <summary>
        /// Resolved anchor text: empty for non-select anchors, masked as "*****" when the path
        /// references a password constant, and otherwise resolved against the rule's resolved state
        /// data.
        /// </summary>
        public string GetResolvedAnchorValueText()
        {
            if (!(anchorDataMapping is SelectValueInputMapping anchorValueSVIM))
            { return ""; }

            var dataPath = anchorValueSVIM.DataPath;
            if (!string.IsNullOrWhiteSpace(dataPath) && FlowConstant.HasPasswordConstant(dataPath))
            { return "*****"; }

            var stepSetupData = this.Rule.GetResolvedStateData();
            return RuleUtilities.GetResolvedAnchorValue(this, stepSetupData);
        }

        // Truth tables only allow, at most, a single data to mapped as input.
        private Tuple<DataDescription, IInputMapping> GetEditableInputData()
        {
            // Yields a pair only for an enabled step with exactly one input and a mapping for it;
            // two inputs, for example, give null.
            Tuple<DataDescription, IInputMapping> result = null;
            if (!IsDisabled && InputData?.Length == 1 && InputMapping?.Length > 0)
            {
                var mapping = FlowUtilities.GetMappingForInput(InputMapping, InputData[0]);
                if (mapping != null)
                {
                    result = new Tuple<DataDescription, IInputMapping>(InputData[0], mapping);
                }
            }

            return result;
        }
        /// <summary>
        /// Root steps show result info for data-return or multi-outcome rules, truth-table rows
        /// always do, and other steps do only while overriding outside an enumerator.
        /// </summary>
        bool GetHasResultInfo()
        {
            if (rule == null)
            {
                return false;
            }

            if (IsRoot)
            {
                return rule.RuleType == RuleType.DataReturnRule || Rule.IsMultiOutcomes;
            }

            if (TruthTableHelper.IsRow(this))
            {
                return true;
            }

            return CanSetOverride && OverrideOutputValue && !IsEnumeratorChild;
        }

        /// <summary>
        /// Text of the result produced by a row or by a last non-enumerator step. Action rules show
        /// "[not supported]" and branch rules "[true]". Data-return rules show the alias of the
        /// single override mapping. Multi-outcome rules show each output as "[Name] alias" joined
        /// by ", ", such as "[Total] a, [Code] b", or "[no mappings found]" when there are no
        /// outputs.
        /// </summary>
        string GetResultInfo()
        {
            if (Rule != null)
            {
                if (TruthTableHelper.IsRow(this) || (IsLast && !IsEnumeratorChild))
                {
                    if (Rule.RuleType == RuleType.ActionRule)
                    {
                        return "[not supported]";
                    }

                    if (rule.RuleType == RuleType.BranchRule)
                    {
                        return "[true]";
                    }

                    if (rule.RuleType == RuleType.DataReturnRule)
                    {
                        var anchorMapping = FlowUtilities.GetMappingForInput(InputMapping ?? new IInputMapping[0], TRUE_OVERRIDE_DATA_NAME);
                        return Rule.GetMappingAlias(anchorMapping);
                    }
                    if (rule.IsMultiOutcomes)
                    {
                        System.Text.StringBuilder result = new System.Text.StringBuilder();
                        var mappedData = rule.MultipleOutputDataDescriptions;
                        foreach (var data in mappedData ?? new DataDescription[0])
                        {
                            var overrideName = string.Format(TRUE_OVERRIDE_MASK, data.Name);
                            var anchorMapping = FlowUtilities.GetMappingForInput(InputMapping ?? new IInputMapping[0], overrideName);
                            if (result.Length > 0)
                            {
                                result.Append(", ");
                            }
                            result.AppendFormat("[{0}] {1}", data.Name, Rule.GetMappingAlias(anchorMapping));
                        }
                        if (result.Length == 0)
                        {
                            result.Append("[no mappings found]");
                        }
                        return result.ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Data-return rules yield one entry for the single override mapping; multi-outcome rules
        /// yield one entry per defined output, indexed 0, 1, 2 in order.
        /// </summary>
        RuleOutputDisplayData[] GetStepResults()
        {
            RuleOutputDisplayData[] result = new RuleOutputDisplayData[0];

            if (this.Rule != null)
            {
                if (this.Rule.RuleType == RuleType.DataReturnRule)
                {
                    var mapping = FlowUtilities.GetMappingForInput(InputMapping ?? new IInputMapping[0], TRUE_OVERRIDE_DATA_NAME);
                    result = new[] { CreateRuleResultForSingle(mapping) };
                }
                else if (this.Rule.IsMultiOutcomes)
                {
                    var mappedData = new List<DataDescription>(rule.DefinedOutputDataDescriptions ?? new DataDescription[0]);
                    result = mappedData.Select((data, index) =>
                    {
                        var overrideName = string.Format(TRUE_OVERRIDE_MASK, data.Name);
                        var mapping = FlowUtilities.GetMappingForInput(InputMapping ?? new IInputMapping[0], overrideName);
                        return CreateRuleResultForMultiple(mapping, data, index);
                    }).ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Same shape as GetStepResults, but with the rule's default-value mappings, looked up by
        /// "Outcome Data" or by each output name.
        /// </summary>
        RuleOutputDisplayData[] GetDefaultResults()
        {
            RuleOutputDisplayData[] result = new RuleOutputDisplayData[0];
            if (this.Rule != null)
            {
                if (this.Rule.RuleType == RuleType.DataReturnRule)
                {
                    var mapping = TruthTableHelper.GetDefaultValueMapping(rule, "Outcome Data");
                    result = new[] { CreateRuleResultForSingle(mapping) };
                }
                else if (this.Rule.IsMultiOutcomes)
                {
                    var mappedData = new List<DataDescription>(rule.DefinedOutputDataDescriptions ?? new DataDescription[0]);
                    result = mappedData.Select((data, index) =>
                    {
                        var mapping = TruthTableHelper.GetDefaultValueMapping(rule, data.Name);
                        return CreateRuleResultForMultiple(mapping, data, index);
                    }).ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Single result entry at index 0, labelled "Result", typed by the rule's override type and
        /// list flag; a null mapping leaves value and mapping type null.
        /// </summary>
        private RuleOutputDisplayData CreateRuleResultForSingle(IInputMapping mapping)
        {
            var output = new RuleOutputDisplayData
            {
                Index = 0,
                DataDescriptionName = TRUE_OVERRIDE_DATA_NAME,
                DisplayName = "Result",
                DataType = this.Rule.OverrideOutputType?.GetNameForIntersectionEditor(this.Rule.IsList),
                Value = mapping?.GetStringValueForIntersectionEditor(this.Rule.OverrideOutputType, this.Rule.IsList),
                MappingType = mapping?.GetType().Name,
                MappingText = this.Rule.GetMappingAlias(mapping),
                IsList = this.Rule.IsList,
            };
            return output;
        }

        /// <summary>
        /// Entry for one output at the given index, typed by that output's description; a null
        /// mapping leaves value and mapping type null.
        /// </summary>
        private RuleOutputDisplayData CreateRuleResultForMultiple(IInputMapping mapping, DataDescription data, int index = 0)
        {
            var output = new RuleOutputDisplayData
            {
                Index = index,
                DataDescriptionName = data.Name,
                DisplayName = data.DisplayName,
                DataType = data.Type?.GetNameForIntersectionEditor(data.IsList),
                Value = mapping?.GetStringValueForIntersectionEditor(data.Type, data.IsList),
                MappingType = mapping?.GetType().Name,
                MappingText = this.Rule.GetMappingAlias(mapping),
                IsList = this.Rule.IsList,
            };
            return output;
        }

        /// <summary>
        /// Always returns the same converter text, whatever element id is passed.
        /// </summary>
        public string GetConverterAnchorInfo(string elementRegistrationId) => "[converter flow]";

        /// <summary>
        /// Value text from the current mappings resolved against the flow state, with the same
        /// disabled and unconfigured texts as the overload taking captured values.
        /// </summary>
        internal string GetMappedValueInfo(TorveNor.Design.Flow.Mapping.FlowStateData data)
        {
          if (this.isDisabled)
            return "[do not consider]";
          if (!(this.WrappedStep is IRuleStep wrappedStep))
            return "[Configure]";
          IRuleStep ruleStep = wrappedStep;
          IInputMapping[] inputMappingArray = this.ConvertToConstantMappings(this.InputMapping, data);
          return ruleStep.GetValueInfo(inputMappingArray);
        }

        /// <summary>
        /// The getter returns the select-value path, or empty for other anchors. The setter
        /// replaces the mapping directly with a new select-value mapping named "AnchorData", raises
        /// both change events, and when a rule is assigned resolves AnchorData for reading from the
        /// path.
        /// </summary>
        [PropertyHidden]
        public string AnchorDataPath
        {
          get => this.anchorDataMapping == null || !(this.anchorDataMapping is SelectValueInputMapping) ? string.Empty : ((SelectValueInputMapping) this.anchorDataMapping).DataPath;
          set
          {
            this.anchorDataMapping = (IInputMapping) new SelectValueInputMapping()
            {
              DataPath = value,
              InputDataName = "AnchorData"
            };
            this.OnPropertyChanged(nameof (AnchorDataPath));
            this.OnPropertyChanged(nameof (AnchorDataMapping));
            if (this.Rule == null)
              return;
            this.AnchorData = DataUtilities.GetDataDescription(RuleEngine.GetRuleStepInputs(this, (string) null), value, DataDescriptionType.Read);
          }
        }

        /// <summary>
        /// Forwards a change only when the sender is one of the current legacy true-branch steps.
        /// </summary>
        private void OnTrueActionPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
          if (!(sender is RuleStep) || !((IEnumerable<RuleStep>) (this.trueActions ?? new RuleStep[0])).Contains<RuleStep>((RuleStep) sender))
            return;
          this.OnPropertyChanged("TrueActions");
        }

        /// <summary>
        /// Legacy false-branch steps. The setter detaches the listener from the old steps, gives
        /// each new step this step's rule, and attaches the listener so their changes surface as
        /// FalseActions.
        /// </summary>
        [PropertyHidden]
        public RuleStep[] FalseActions
        {
          get => this.falseActions;
          set
          {
            foreach (RuleStep oldAction in this.falseActions ?? new RuleStep[0])
              oldAction.PropertyChanged -= new PropertyChangedEventHandler(this.OnFalseActionPropertyChanged);
            this.falseActions = value;
            foreach (RuleStep falseAction in this.falseActions ?? new RuleStep[0])
            {
              falseAction.Rule = this.Rule;
              falseAction.PropertyChanged += new PropertyChangedEventHandler(this.OnFalseActionPropertyChanged);
            }
            this.OnPropertyChanged(nameof (FalseActions));
          }
        }

        /// <summary>
        /// Legacy true-branch steps, handled like FalseActions.
        /// </summary>
        [PropertyHidden]
        public RuleStep[] TrueActions
        {
          get => this.trueActions;
          set
          {
            foreach (RuleStep oldAction in this.trueActions ?? new RuleStep[0])
              oldAction.PropertyChanged -= new PropertyChangedEventHandler(this.OnTrueActionPropertyChanged);
            this.trueActions = value;
            foreach (RuleStep trueAction in this.trueActions ?? new RuleStep[0])
            {
              trueAction.Rule = this.Rule;
              trueAction.PropertyChanged += new PropertyChangedEventHandler(this.OnTrueActionPropertyChanged);
            }
            this.OnPropertyChanged(nameof (TrueActions));
          }
        }

        /// <summary>
        /// Only the validation engine's rules for this object; null issues are dropped and each
        /// remaining issue is stamped with this step's Id.
        /// </summary>
        internal ValidationIssue[] ValidationIssues
        {
          get
          {
            ValidationIssue[] issues = ((IEnumerable<ValidationIssue>) (ValidationEngine.RunRulesOnObject((object) this) ?? new ValidationIssue[0])).Where<ValidationIssue>((Func<ValidationIssue, bool>) (i => i != null)).ToArray<ValidationIssue>();
            foreach (ValidationIssue validationIssue in issues)
              validationIssue.Source = this.Id;
            return issues;
          }
        }

        /// <summary>
        /// Forwards a change only when the sender is one of the current legacy false-branch steps.
        /// </summary>
        private void OnFalseActionPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
          if (!(sender is RuleStep) || !((IEnumerable<RuleStep>) (this.falseActions ?? new RuleStep[0])).Contains<RuleStep>((RuleStep) sender))
            return;
          this.OnPropertyChanged("FalseActions");
        }
    }
}
