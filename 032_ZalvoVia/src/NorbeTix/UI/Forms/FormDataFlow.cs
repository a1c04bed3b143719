using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;

namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Form data-flow configuration: names the flow to run, maps form data into its inputs and its
    /// outputs back into form data, and sets when it triggers and how it auto-runs.
    /// </summary>
    [WritableAttribute]
    [ValidationRulesAttribute]
    [CategoryClassification(0, "Flow Data")]
    [CategoryClassification(1, "Flow Excecution")]
    [CategoryClassification(3, "Advanced")]
    public class FormDataFlow : INotifyPropertyChanged, TorveNor.IValidationSource, IFormRule, TorveNor.Design.ConfigurationStorage.IWritable
    {
        [PropertyHidden]
        [WritableValue]
        public string Id
        {
            get
            {

                // A null id only arises after Read finds no stored "Id"; the fallback key is then
                // built from name, flow id and type name, e.g.
                // "Load-42-NorbeTix.UI.Forms.FormDataFlow", so it stays the same on
                // each load.
                return id ?? $"{flowName}-{flowId}-{this.GetType()}";
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Each new instance gets a fresh GUID; Read may clear it so the key is derived from the
        /// other settings instead.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        /// <summary>
        /// The form rule contract sees the flow id as its rule id and the flow inputs as its rule
        /// inputs.
        /// </summary>
        string IFormRule.RuleId => FlowId;
        FormCustomRuleInput[] IFormRule.RuleInputs => FlowInputs;

        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(10, "Name", "Flow Data")]
        public string FlowName
        {
            get
            {
                return flowName;
            }

            set
            {
                // Setting an equal value raises no change notification.
                if (flowName == value)
                    return;
                flowName = value;
                OnPropertyChanged("FlowName");
            }
        }

        [WritableValue]
        [EmptyStringRule]
        [FormDataFlowPickerEditor]
        [PropertyClassification(20, "Flow", "Flow Data")]
        public string FlowId
        {
            get
            {
                return flowId;
            }

            set
            {
                if (flowId == value)
                    return;
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Flow Inputs", "Flow Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        public FormCustomRuleInput[] FlowInputs
        {
            get
            {
                return inputs;
            }
            set
            {
                // No equality check here, so assigning the same array still raises a notification.
                inputs = value;
                OnPropertyChanged("FlowInputs");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Flow Outputs", "Flow Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        public FormDataFlowOutput[] FlowOutputs
        {
            get
            {
                return outputs;
            }
            set
            {
                outputs = value;
                OnPropertyChanged("FlowOutputs");
            }
        }

        /// <summary>
        /// Triggers and TriggersForHTMLPortal share one backing field; which of the two the
        /// designer shows depends on IsHTMLPortal.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Triggers", "Advanced")]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValueAttribute("IsHTMLPortal", true, true)]
        public string[] Triggers
        {
            get
            {
                return triggers;
            }
            set
            {
                triggers = value;
                OnPropertyChanged("Triggers");
            }
        }

        /// <summary>
        /// Not marked WritableValue: it is only a second view of the triggers field, which is
        /// persisted through Triggers.
        /// </summary>
        [PropertyClassification(10, "Triggers", "Advanced")]
        [CheckboxListEditor("AllControlTriggers")]
        [PropertyHiddenByValueAttribute("IsHTMLPortal", true, false)]
        public string[] TriggersForHTMLPortal
        {
            get
            {
                return triggers;
            }
            set
            {
                triggers = value;
                OnPropertyChanged("TriggersForHTMLPortal");
                // Notifies Triggers as well, because both properties read the same field.
                OnPropertyChanged("Triggers");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string[] CustomTriggers
        {
            get
            {
                return customTriggers;
            }
            set
            {
                customTriggers = value;
                OnPropertyChanged("CustomTriggers");
            }
        }

        /// <summary>
        /// Option list for the checkbox editor on TriggersForHTMLPortal; it is not persisted.
        /// </summary>
        [PropertyHidden]
        public string[] AllControlTriggers
        {
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(20, "Run at Startup", "Advanced")]
        public bool RunAtStartup
        {
            get
            {
                return runAtStartup;
            }
            set
            {
                if (runAtStartup == value)
                    return;
                runAtStartup = value;
                OnPropertyChanged("RunAtStartup");
            }
        }
        /// <summary>
        /// Data flows do not run at startup unless it is turned on.
        /// </summary>
        bool runAtStartup = false;

        [WritableValue]
        [PropertyClassification(30, "Is Blocking", "Advanced")]
        public bool IsBlocking
        {
            get
            {
                return isBlocking;
            }
            set
            {
                if (isBlocking == value)
                    return;
                isBlocking = value;
                OnPropertyChanged("IsBlocking");
            }
        }

        /// <summary>
        /// Flows block by default; the loading indicator setting is only visible while this is
        /// true.
        /// </summary>
        bool isBlocking = true;

        [WritableValue]
        [PropertyClassification(31, "Show Loading Indicator", "Advanced")]
        [PropertyHiddenByValue("IsBlocking", true, false)]
        public bool ShowLoadingIndicator
        {
            get
            {
                return showLoadingIndicator;
            }
            set
            {
                showLoadingIndicator = value;
                OnPropertyChanged("ShowLoadingIndicator");
            }
        }

        [WritableValue]
        [PropertyClassification(32, "Auto Run", "Advanced")]
        public bool AutoRun
        {
            get
            {
                return autoRun;
            }
            set
            {
                autoRun = value;
                OnPropertyChanged("AutoRun");
            }
        }

        [WritableValue]
        [PropertyClassification(33, "Auto Run Time", "Advanced")]
        [PropertyHiddenByValue("AutoRun", true, false)]
        public TimeSpan AutoRunTime
        {
            // Only shown when AutoRun is on; the default of zero fails validation if AutoRun is
            // enabled.
            get
            {
                return autoRunTime;
            }
            set
            {
                autoRunTime = value;
                OnPropertyChanged("AutoRunTime");
            }
        }

        [PropertyHidden]
        public bool IsHTMLPortal
        {
            // Always true, so the designer always shows TriggersForHTMLPortal and hides Triggers.
            get
            {
                return true;
            }
        }

        // begin INPCImplement
        public event PropertyChangedEventHandler PropertyChanged = null;

        private void OnPropertyChanged(String propertyName)
        {
            // No handlers attached means no event is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // end INPCImplement

        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(flowName))
                return flowName;
            return "Data Flow";
        }

        /// <summary>
        /// Reports invalid inputs, declared inputs that reuse a form data name with a different
        /// shape, and auto-run times that are too short.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> ret = new List<ValidationIssue>();

            Dictionary<string, DataDescription> names = new Dictionary<string, DataDescription>();
            if (inputs != null)
            {
                foreach (FormCustomRuleInput input in inputs)
                {
                    if (!ValidationEngine.IsValid(input))
                    {
                        ret.Add(new ValidationIssue(this, "Input Not Valid: " + input.InputName, null, BreakLevel.Fatal, "Inputs"));
                    }

                    // Only declared inputs that have a form data name take part in the
                    // duplicate-name check.
                    if (input.InputType == FormCustomRuleInputType.InputData && input.FormInputName != null)
                    {
                        if (names.ContainsKey(input.FormInputName))
                        {
                            DataDescription d1 = input.InputDescription;
                            DataDescription d2 = names[input.FormInputName];
                            // Two inputs may share a name only when type, list flag and
                            // nullability all match; a mismatch is fatal.
                            if (d1.Type != d2.Type || d1.IsList != d2.IsList || d1.CanBeNull != d2.CanBeNull)
                            {
                                ret.Add(new ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + input.InputName, null, BreakLevel.Fatal, "Inputs"));
                            }
                        }
                        else
                        {
                            // The first input seen with a name sets the shape that later ones are
                            // compared against.
                            names[input.FormInputName] = input.InputDescription;
                        }
                    }
                }
            }

            // Only applies while AutoRun is on; any time of 10 seconds or more passes.
            if (this.AutoRun && AutoRunTime < TimeSpan.FromSeconds(10) )
            {
                // Exactly zero is fatal, while something like 5 seconds is only a warning.
                if (TimeSpan.FromSeconds(0) == this.autoRunTime)
                    ret.Add(new ValidationIssue(this, "Auto run time cannot be zero.", "Low timer can cause performance impact.", BreakLevel.Fatal, "AutoRunTime"));
                else
                    ret.Add(new ValidationIssue(this, "The auto run time is too short. A short timer can impact performance", "Short timer can cause performance impact.", BreakLevel.Warning, "AutoRunTime"));
            }

            return ret.ToArray();
        }

        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // Settings stored before Id was persisted have no "Id"; clearing the field makes the
            // getter derive a key from the flow name and flow id.
            if (!stream.ContainsValue("Id"))
            {
                // Set the ID to null. This will force Id to recompute based on existing params.
                id = null;
            }
        }

        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
        }

        private string flowName, flowId;
        private FormCustomRuleInput[] inputs;
        private FormDataFlowOutput[] outputs;
        private string[] triggers;
        private bool autoRun = false;
        private TimeSpan autoRunTime;
        private bool showLoadingIndicator;
        private string[] customTriggers;

        public void UpdateFormRuleData()
        {
        }

        public string FlowStepID { get; set; }

        public ISilverForm FormInstance { get; set; }

        public string[] FormOutcomeScenarioNames { get; set; }
    }
}
