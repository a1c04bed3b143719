/*
 * Base for rule actions that write a value into one piece of flow data, called the anchor. A
 * designer picks the anchor through Change, which resets the cached value description and builds a
 * constant input mapping for it. That mapping may later be replaced or edited through the nested
 * wrapper and SetConstantValue. At run time RunAction evaluates the mapping, passes the current
 * and new values through ProcessValue and writes the result into a nested property. A root-level
 * anchor is instead exposed as an additional output, and GetAdditionOutputValue computes its
 * value. Subclasses choose the combining rule, the value type and what may be picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.RuleAction.Actions
{
    [Writable]
    public abstract class BaseChangeMappingRuleAction : IRuleAction, IContextEditorRuleAction, IEditRuleAction, 
        IChangeDataRuleAction, IChangeRuleAction, IAddOutputRuleAction, IClientDataProviderAction, IValidationSource
    {
        public BaseChangeMappingRuleAction() { }

        /// <summary>
        /// Generated once per instance and never reassigned; Id returns it.
        /// </summary>
        [WritableValue]
        readonly String id = System.Guid.NewGuid().ToString();

        [WritableValue]
        IInputMapping mapping;

        [WritableValue]
        DataDescription anchor;

        /// <summary>
        /// Cached value description, not marked [WritableValue]. ValueData rebuilds it from
        /// CreateValueDataDescription whenever it is null, and the AnchorData setter clears it.
        /// </summary>
        DataDescription value;



        public String Id
        {
            get { return this.id; }
        }

        public IInputMapping ValueMapping
        {
            // Creates a constant mapping over ValueData on first read when none is set. Once an
            // anchor is picked, callers therefore normally get a mapping.
            get
            {
                if (this.mapping == null && this.ValueData != null)
                {
                    this.mapping = new ConstantInputMapping(this.ValueData);
                }
                return this.mapping;
            }
            set
            {
                this.mapping = value;
            }
        }

        public DataDescription AnchorData
        {
            get { return this.anchor; }
            // Only a different instance counts as a change; reassigning the same object keeps the
            // current value description and mapping. The cache is cleared before ValueData is read
            // on the following line, so the new constant mapping is built over a description for
            // the new anchor. Any earlier mapping is discarded.
            set
            {
                if (!object.ReferenceEquals(this.anchor, value))
                {
                    this.anchor = value;
                    this.value = null;
                    this.mapping = new ConstantInputMapping(this.ValueData);
                }
            }
        }

        /// <summary>
        /// The default value description is a clone of the anchor, so the mapped value has the
        /// anchor's type; the text actions override this with a string.
        /// </summary>
        public virtual DataDescription CreateValueDataDescription()
        {
            return AnchorData.CloneData();
        }

        public DataDescription ValueData
        {
            get
            {
                if (this.value == null)
                {
                    this.value = this.CreateValueDataDescription();
                }
                return this.value;
            }
        }

        /// <summary>
        /// Dotted path of the anchor as stored by Change, for example "order.Customer.Name"; it is
        /// null while no anchor is picked.
        /// </summary>
        internal string DataPath
        {
            get { return this.AnchorData?.NestedVariableName; }

        }

        public bool CanEdit()
        {
            return this.AnchorData != null;
        }


        public abstract string Title { get; }

        public virtual string Category
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Falls back to a placeholder until an anchor path exists.
        /// </summary>
        public virtual string GetName(IRule rule)
        {
            return DataPath ?? "[pick data]";
        }

        /// <summary>
        /// Candidates for the anchor are the rule's input data with flow constants removed. With no
        /// path the top-level list is returned. With a path, the descriptions below it are resolved
        /// for writing, and a failed lookup yields an empty array instead of null.
        /// </summary>
        public virtual DataDescription[] GetDataDescriptionsToChange(IRule rule, string path)
        {
            var descriptions = rule.GetAllInputData() ?? new DataDescription[0];
            descriptions = FlowUtilitiesCore.SkipFlowConstants(descriptions).ToArray();

            if (String.IsNullOrEmpty(path))
            {
                return descriptions;
            }

            return DataUtilities.GetDataDescriptions(descriptions, path, DataDescriptionType.Write, false) ?? new DataDescription[0];
        }

        /// <summary>
        /// Unlike GetDataDescriptionsToChange, this keeps flow constants and uses the default
        /// lookup, so the mapping editor can read from everything the rule offers.
        /// </summary>
        public virtual DataDescription[] GetDataDescriptionsForEditContext(IRule rule, string path)
        {
            DataDescription[] descriptions = rule.GetAllInputData() ?? new DataDescription[0];

            if (String.IsNullOrEmpty(path))
                return descriptions;

            return DataUtilities.GetDataDescriptions(descriptions, path) ?? new DataDescription[0];
        }

        public void RunAction(IRule rule, string ruleTrackingId, FlowStateData overallData)
        {
            if (this.AnchorData == null)
            {
                throw new LoggedException("Anchor data description is not setup");
            }

            if (this.ValueMapping == null)
            {
                throw new LoggedException("Mapping is not setup for value");
            }

            // Evaluated outside the try block, so a failing mapping surfaces with its own
            // exception rather than the wrapped one below.
            object value = this.ValueMapping.GetInputValue(null, overallData, this.AnchorData.Type, false, this.DataPath);
            try
            {
                // Root anchors are not written here; they are delivered through
                // GetAdditionalOutputs and GetAdditionOutputValue.
                if (!AnchorData.IsRoot())
                {
                    // Splits only at the first dot: "order.Customer.Name" gives the variable
                    // "order" and the property path "Customer.Name".
                    var nameToPropertyName = DataPath.Split(new char[] {'.'}, 2);

                    if (overallData[nameToPropertyName[0]] == null)
                    {
                        throw new LoggedException($"ChangeMapping action is trying to set a property on a NULL object named: {nameToPropertyName[0]}");
                    }

                    object target = overallData[nameToPropertyName[0]]; //get the value for the variable name
                    // A reference is resolved so the property read and write act on the underlying
                    // object.
                    if (target is AbstractDataReference)
                    {
                        target = (target as AbstractDataReference).GetValue();
                    }
                    object oldValue = DataUtilities.GetValue(target, nameToPropertyName[1], false, true);
                    object result = DataUtilities.SetValue(target, nameToPropertyName[1], ProcessValue(oldValue, value));

                    // When SetValue hands back a different object than the one it was given, that
                    // object replaces the variable in the state; otherwise the change was made in
                    // place.
                    if (!object.Equals(target, result))
                    {
                        overallData[nameToPropertyName[0]] = result;
                    }
                }
            }
            catch(Exception ex)
            {
                // Every failure inside the block, including the null-variable check above, is
                // rewrapped with the concrete action type's name.
                throw new LoggedException(this.GetType().Name + " failed to change value", ex);
            }
        }

        /// <summary>
        /// The default replaces the old value outright; subclasses combine the two, as the text
        /// actions do.
        /// </summary>
        public virtual Object ProcessValue(Object oldValue, Object newValue)
        {
            return newValue;
        }

        /// <summary>
        /// Looks the path up in the full top-level list, then assigns the anchor, which resets the
        /// value description and mapping. It finally stores the path so DataPath can split it
        /// later.
        /// </summary>
        public void Change(IRule rule, string path)
        {
            var dataDescriptions = GetDataDescriptionsToChange(rule, null);
            this.AnchorData = DataUtilities.GetDataDescription(dataDescriptions, path, DataDescriptionType.Read, true);
            this.AnchorData.NestedVariableName = path;

        }

        /// <summary>
        /// Reads the mapping field directly, so a mapping that ValueMapping would create lazily
        /// does not count here. Both missing parts are reported as fatal.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (this.AnchorData == null)
            {
                issues.Add(new ValidationIssue(this, "No data picked", "", BreakLevel.Fatal));
            }

            if (this.mapping == null)
            {
                issues.Add(new ValidationIssue(this,
                    "Input mapping not set.",
                    String.Empty,
                    BreakLevel.Fatal, "ValueMapping"));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Mapping-specific checks run only when a mapping exists. They go through the wrapper, so
        /// the value is validated as the single input of a step.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues(IRule rule)
        {
            ValidationIssue[] issues = this.GetValidationIssues();

            if (this.mapping == null)
            {
                return issues;
            }

            var valueMappingValidations = RuleUtilities.GetMappingValidations(this.ValueMapping, this.ValueData, new ChangeValueMappingWrapper(rule, this), RuleStep.VALUE_VALIDATION_CODE);

            return issues.Concat(valueMappingValidations).ToArray();
        }

        public virtual IContextProvider GetContextProvider(IRule rule)
        {
            return new MappingConsumerContextProvider(new ChangeValueMappingWrapper(rule, this));
        }

        /// <summary>
        /// Offered only for rules that expose at least one input datum.
        /// </summary>
        public virtual bool Applies(IRule rule)
        {
            var descriptions = rule.GetAllInputData();
            if (descriptions == null)
            { return false; }

            return descriptions.Length > 0;
        }

        /// <summary>
        /// Returns null, not an empty array, until both the anchor and the mapping are available.
        /// </summary>
        public virtual DataPair[] GetClientData(IRule rule)
        {
            if (this.AnchorData == null || this.ValueMapping == null)
                return null;

            return new[] { new DataPair("InlineMapping", this.ValueMapping.GetInlineMapping(this.ValueData)) };
        }

        /// <summary>
        /// Ignored when no anchor is picked; otherwise the string is handed to the mapping together
        /// with ValueData.
        /// </summary>
        public void SetConstantValue(string value)
        {
            if (this.AnchorData != null && this.ValueMapping != null)
            {
                this.ValueMapping.SetInputMappingValueFromString(value, this.ValueData);
            }
        }
        
        /// <summary>
        /// Presents the action as a flow step with one input, ValueData, and one input mapping, so
        /// mapping context providers and validation can treat it like any step. Members about
        /// outputs, outcomes and inner steps return null or ignore assignments.
        /// </summary>
        private class ChangeValueMappingWrapper : IFlowStepWrapper, System.ComponentModel.INotifyPropertyChanged
        {
            private readonly IRule rule;
            private readonly BaseChangeMappingRuleAction action;

            public ChangeValueMappingWrapper(IRule rule, BaseChangeMappingRuleAction action)
            {
                this.rule = rule;
                this.action = action;
            }
            public DataDescription[] InputData
            {
                get
                {
                    if (this.action.ValueData == null)
                    {
                        return new DataDescription[0];
                    }

                    return new DataDescription[] { this.action.ValueData };
                }
            }

            public IInputMapping[] InputMapping
            {
                get
                {
                    if (this.action.ValueMapping == null)
                    {
                        return new IInputMapping[0];
                    }

                    return new IInputMapping[] { this.action.ValueMapping };
                }
                set
                {
                    // Keeps only the first mapping; an empty array sets the mapping to null.
                    this.action.ValueMapping = value.FirstOrDefault();
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public AbstractFlowStep InnerStep
            {
                get { return null; }
            }

            public OutcomeScenarioData[] OutcomeScenarios
            {
                get { return null; }
            }

            public IOutputMapping[] OutputMapping
            {
                get
                {
                    return null;
                }
                set
                {
                }
            }

            public DataDescription GetDataDescriptionForMapping(object rawMapping)
            {
                return null;
            }

            public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
            {
                return null;
            }

            public DataDescription[] GetDataDescriptionsForStep(DataDescriptionType dataDescriptionType)
            {
                // Sources for the mapping come from the rule, regardless of the requested
                // description type.
                return this.action.GetDataDescriptionsForEditContext(rule, null);
            }

            public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns at most one entry: the anchor, and only when it sits at the root of the data.
        /// </summary>
        public DataDescription[] GetAdditionalOutputs(IRule rule)
        {
            var dataDesriptions = new List<DataDescription>();

            if (this.AnchorData != null && this.AnchorData.IsRoot())
            {
                dataDesriptions.Add(this.AnchorData);
            }

            return dataDesriptions.ToArray();

        }

        /// <summary>
        /// Produces the value for a root anchor whose name matches dataName. For AppendText with
        /// current "a" and mapped "b", the result is "ab". Any other name yields null.
        /// </summary>
        public Object GetAdditionOutputValue(IRule rule, FlowStateData overallData, string dataName)
        {
            if (this.AnchorData != null && this.ValueMapping != null && this.AnchorData.IsRoot() && this.AnchorData.Name == dataName)
            {
                object value = this.ValueMapping.GetInputValue(null, overallData, this.AnchorData.Type, false, this.DataPath);

                return this.ProcessValue(overallData[this.DataPath], value);
            }

            return null;
        }
    }
}
