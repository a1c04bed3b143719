/*
 * Holds the designer settings for one custom validation rule on a form, and checks them for setup
 * problems. A rule takes its logic either from a stored rule (RuleId) or from a flow (FlowId), as
 * chosen by ValidationSource. Most properties are persisted through WritableValue attributes and
 * raise PropertyChanged, often for other properties whose visibility depends on them. Several
 * "ForHTMLPortal" properties share a backing field with a standard twin, so both editors always
 * show the same data. UpdateInputData rebuilds Inputs from the selected rule's declared input data
 * and keeps any existing input whose name still matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using System.ComponentModel;
using TorveNor.Design.Form;
using TorveNor;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties.Attributes;

namespace NorbeTix.UI.Forms {
    [Writable]
    [ValidationRules]
    [CategoryClassification(0, new string[] { "Validation Setup" })]
    [CategoryClassification(2, new string[] { "Rule Data" })]
    [CategoryClassification(3, new string[] { "Rule Execution" })]
    [CategoryClassification(4, new string[] { "Advanced" })]
    public class FormCustomRule : INotifyPropertyChanged, IValidationSource, IFormRule, IWritable {
        private FormValidationSource validationSource = FormValidationSource.Rule;

        // Also drives the two default messages: the RuleName setter rewrites them while they still
        // look generated from this name.
        string ruleName;
        FormCustomRuleInput[] inputs;

        [WritableValue()]
        [EmptyStringRule]
        [PropertyClassification(1, "Name", new string[] { "Validation Setup" })]
        public string RuleName {
            get {
                return ruleName;
            }
            set {
                // A message counts as generated if it is still null, or if it contains the old
                // rule name. If it does not, the user has edited it, and it is left alone.
                // Example: name "A" and message "Missing rule inputs for: A"; setting the name to
                // "B" gives "Missing rule inputs for: B" and "Error running rule: B".
                bool missingRuleInputsStartWithGenerated = false;
                if (ruleName != null && missingRuleInputsMessage != null && missingRuleInputsMessage.Contains(ruleName))
                    missingRuleInputsStartWithGenerated = true;
                if (missingRuleInputsMessage == null)
                    missingRuleInputsStartWithGenerated = true;
                ruleName = value;
                // A null new name never rewrites the messages. Both messages are rewritten based
                // only on the check of the missing-inputs message.
                if (missingRuleInputsStartWithGenerated && value != null) {
                    missingRuleInputsMessage = "Missing rule inputs for: " + value;
                    ruleExceptionMessage = "Error running rule: " + value;
                }
                // All three events are raised even when the messages were not rewritten.
                OnPropertyChanged("RuleName");
                OnPropertyChanged("MissingRuleInputsMessage");
                OnPropertyChanged("RuleExceptionMessage");
            }
        }

        [WritableValue]
        [EmptyStringRule]
        [EnumEditor(SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(2, "Validation Source", new string[] { "Validation Setup" })]
        public FormValidationSource ValidationSource {
            get {
                return this.validationSource;
            }
            set {
                this.validationSource = value;
                OnPropertyChanged("ValidationSource");
                // FlowId's visibility is keyed on ValidationSource, so listeners on FlowId are
                // told to refresh as well.
                OnPropertyChanged("FlowId");
            }
        }
        [PropertyHidden()]
        [WritableValue]
        public string Id {
            get {
                // Returns the stored id when there is one. Otherwise it composes one from the
                // name, the active source's id and the type name. Example: name "Check", source
                // Rule and ruleId "r1" give "Check-r1-NorbeTix.UI.Forms.FormCustomRule".
                return id ?? String.Format("{0}-{1}-{2}", ruleName, validationSource == FormValidationSource.Rule ? ruleId : flowid, this.GetType());
            }
            set {
                id = value;
            }
        }
        string flowid;

        [WritableValue]
        [PropertyClassification(3, "Flow", new string[] { "Validation Setup" })]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Flow, false)]
        public string FlowId {
            get {
                return flowid;
            }
            set {
                // Assigning the same value is a no-op and raises no event. RuleId and several
                // other setters below follow the same pattern.
                if (flowid == value)
                    return;
                flowid = value;
                OnPropertyChanged("FlowId");
            }
        }

        string ruleId;
        [WritableValue]
        [FormRulePickerEditor()]
        [PropertyClassification(3, "Rule", new string[] { "Validation Setup" })]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Rule, false)]
        public string RuleId {
            get {
                return ruleId;
            }
            set {
                if (ruleId == value)
                    return;
                ruleId = value;
                OnPropertyChanged("RuleId");
            }
        }

        [WritableValue()]
        [PropertyClassification(54, "Rule Inputs", new string[] { "Validation Setup" })]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        public FormCustomRuleInput[] Inputs {
            get { return this.inputs; }
            set {
                this.inputs = value;
                OnPropertyChanged("Inputs");
            }
        }

        // Exposes the same array as Inputs to IFormRule consumers; it is not a copy.
        FormCustomRuleInput[] IFormRule.RuleInputs {
            get { return Inputs; }
        }

        [WritableValue()]
        [PropertyClassification(60, "Triggers", new string[] { "Rule Execution" })]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public string[] Triggers {
            get {
                return this.triggers;
            }
            set {
                this.triggers = value;
                OnPropertyChanged("Triggers");
            }
        }

        string[] triggers;

        [PropertyClassification(60, "Triggers", new string[] { "Rule Execution" })]
        [CheckboxListEditor("AllControlTriggers")]
        [PropertyHiddenByValue("IsHTMLPortal", true, false)]
        public string[] TriggersForHTMLPortal {
            get {
                return this.triggers;
            }
            set {
                this.triggers = value;
                OnPropertyChanged("TriggersForHTMLPortal");
                OnPropertyChanged("Triggers");
            }
        }

        [WritableValue()]
        [PropertyHidden()]
        public string[] CustomTriggers {
            get {
                return this.customTriggers;
            }
            set {
                this.customTriggers = value;
                OnPropertyChanged("CustomTriggers");
            }
        }
        string[] customTriggers;

        [PropertyHidden]
        public string[] AllControlTriggers {
            get;
            set;
        }

        [WritableValue]
        [LongTextPropertyEditor(100)]
        [PropertyClassification(20, "Validation Break Text", new string[] { "Rule Data" })]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Rule, false)]
        public string ValidationBreakText {
            get {
                return this.validationBreakText;
            }
            set {
                if (this.validationBreakText == value)
                    return;
                this.validationBreakText = value;
                OnPropertyChanged("ValidationBreakText");
            }
        }

        // Default text for a new rule; ToString falls back to it when there is no name.
        string validationBreakText = "Validation Rule Broken";

        [WritableValue]
        [PropertyClassification(30, "Break Level", new string[] { "Rule Data" })]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Rule, false)]
        public BreakLevel BreakLevel {
            get {
                return this.breakLevel;
            }
            set {
                if (this.breakLevel == value)
                    return;
                this.breakLevel = value;
                OnPropertyChanged("BreakLevel");
            }
        }

        // New rules break at Fatal level unless changed.
        BreakLevel breakLevel = BreakLevel.Fatal;

        // Each new instance gets a fresh GUID. Read clears it to null when the stored data has no
        // "Id", so the Id getter then composes one.
        string id = Guid.NewGuid().ToString();
        string[] applyToControls;

        [WritableValue]
        [PropertyClassification(40, "Apply to Controls", new string[] { "Rule Data" })]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Rule, false)]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public string[] ApplyToControls {
            get {
                return this.applyToControls;
            }
            set {
                this.applyToControls = value;
                OnPropertyChanged("ApplyToControls");
            }
        }

        [PropertyClassification(40, "Apply to Controls", new string[] { "Rule Data" })]
        [PropertyHiddenByValue("IsHTMLPortal", true, false)]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Rule, false)]
        [CheckboxListEditor("AllControls")]
        public string[] ApplyToControlsForHTMLPortal {
            get {
                return this.applyToControls;
            }
            set {
                this.applyToControls = value;
                OnPropertyChanged("ApplyToControls");
                OnPropertyChanged("ApplyToControlsForHTMLPortal");
            }
        }

        [PropertyHidden]
        public string[] AllControls {
            get;
            set;
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Rule Execution" }, "Run Rule On All Outcomes", 8)]
        public bool ProcessOnAllOutcomes {
            get {
                return this.processOnAllOutcomes;
            }
            set {
                this.processOnAllOutcomes = value;
                OnPropertyChanged("ProcessOnAllOutcomes");
                // ProcessForOutcomes is hidden by the value of this flag, so its listeners are
                // notified too.
                OnPropertyChanged("ProcessForOutcomes");

            }
        }
        // By default the rule runs for every outcome, and ProcessForOutcomes is hidden.
        bool processOnAllOutcomes = true;

        [WritableValue]
        [PropertyClassification(new string[] { "Rule Execution" }, "Run Rule On Form Show", 7)]
        public bool ProcessOnFormShow {
            get {
                return this.processOnFormShow;
            }
            set {
                this.processOnFormShow = value;
                OnPropertyChanged("ProcessOnFormShow");
            }
        }

        bool processOnFormShow = false;

        [WritableValue]
        [PropertyClassification(new string[] { "Rule Execution" }, "Run Rule For Outcomes", 9)]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleOutcomeChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [BooleanPropertyHidden("ProcessOnAllOutcomes")]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public string[] ProcessForOutcomes {
            get {
                return this.processForOutcomes;
            }
            set {
                this.processForOutcomes = value;
                OnPropertyChanged("ProcessForOutcomes");
            }
        }

        string[] processForOutcomes;

        [PropertyClassification(new string[] { "Rule Execution" }, "Run Rule For Outcomes", 9)]
        [BooleanPropertyHidden("ProcessOnAllOutcomes")]
        [PropertyHiddenByValue("IsHTMLPortal", true, false)]
        [CheckboxListEditor("AllOutcomes")]
        public string[] ProcessForOucomesForHTMLPortal {
            get {
                return this.processForOutcomes;
            }
            set {
                this.processForOutcomes = value;
                OnPropertyChanged("ProcessForOutcomes");
                OnPropertyChanged("ProcessForOucomesForHTMLPortal");
            }
        }

        [PropertyHidden]
        public string[] AllOutcomes {
            get;
            set;
        }

        // Both message fields start as null until RuleName is first set to a non-null value. That
        // first assignment fills them, because a null message counts as generated.
        string missingRuleInputsMessage;
        string ruleExceptionMessage;

        [PropertyClassification(new string[] { "Advanced" }, "Rule Exception Message", 40)]
        [PropertyHiddenByValue("RuleExceptionBehavior", CustomRuleNonHandledBehavior.Ignore, true)]
        [WritableValue]
        public string RuleExceptionMessage {
            get {
                return this.ruleExceptionMessage;
            }
            set {
                this.ruleExceptionMessage = value;
                OnPropertyChanged("RuleExceptionMessage");
            }
        }

        bool appendRuleException = true;

        [PropertyClassification(new string[] { "Advanced" }, "Append Server Exception Message", 50)]
        [PropertyHiddenByValue("RuleExceptionBehavior", CustomRuleNonHandledBehavior.Ignore, true)]
        [WritableValue]
        public bool AppendRuleException {
            get {
                return this.appendRuleException;
            }
            set {
                if (this.appendRuleException == value)
                    return;
                this.appendRuleException = value;
                OnPropertyChanged("AppendRuleException");
            }
        }

        CustomRuleNonHandledBehavior ruleExceptionBehavior = CustomRuleNonHandledBehavior.RunRuleAndFail;

        [PropertyClassification(new string[] { "Advanced" }, "Rule Exception Behavior", 30)]
        [WritableValue]
        public CustomRuleNonHandledBehavior RuleExceptionBehavior {
            get {
                return this.ruleExceptionBehavior;
            }
            set {
                this.ruleExceptionBehavior = value;
                OnPropertyChanged("RuleExceptionBehavior");
                // RuleExceptionMessage and AppendRuleException are shown or hidden by this value,
                // so the message listeners are refreshed too.
                OnPropertyChanged("RuleExceptionMessage");
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, "Inputs Missing Message", 20)]
        [PropertyHiddenByValue("MissingRuleInputsBehavior", CustomRuleNonHandledBehavior.Ignore, true)]
        [WritableValue]
        public string MissingRuleInputsMessage {
            get {
                return this.missingRuleInputsMessage;
            }
            set {
                this.missingRuleInputsMessage = value;
                OnPropertyChanged("MissingRuleInputsMessage");
            }
        }

        // By default, missing inputs propagate a failure, while a rule exception runs the rule and
        // fails.
        CustomRuleNonHandledBehavior missingRuleInputsBehavior = CustomRuleNonHandledBehavior.PropogateFail;

        [PropertyClassification(new string[] { "Advanced" }, "Inputs Missing Behavior", 10)]
        [WritableValue]
        public CustomRuleNonHandledBehavior MissingRuleInputsBehavior {
            get {
                return this.missingRuleInputsBehavior;
            }
            set {
                this.missingRuleInputsBehavior = value;
                OnPropertyChanged("MissingRuleInputsBehavior");
                // MissingRuleInputsMessage's visibility is keyed on this behavior, so its
                // listeners are told to refresh.
                OnPropertyChanged("MissingRuleInputsMessage");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Copies nothing: it reads the event field and raises it synchronously with the given
        // property name.
        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString() {
            // Display text falls back from the rule name to the break text to "Custom Rule". A
            // whitespace-only name is still returned as is, because only the break text is checked
            // with IsNullOrWhiteSpace.
            if (!String.IsNullOrEmpty(ruleName))
                return ruleName;
            return String.IsNullOrWhiteSpace(validationBreakText) ? "Custom Rule" : validationBreakText;
        }

        // Always returns an array, never null; it is empty when the setup has no problems.
        public ValidationIssue[] GetValidationIssues() {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Maps each form input name to the first description seen for it, so later inputs
            // sharing that name are compared against the first one.
            Dictionary<string, DataDescription> dataDescriptions = new Dictionary<string, DataDescription>();

            if (inputs != null) {
                foreach (FormCustomRuleInput input in inputs) {
                    // Any input that fails its own validation, such as a missing form data or
                    // input name, yields one Fatal issue here.
                    if (!ValidationEngine.IsValid(input)) {
                        issues.Add(new ValidationIssue(this, "Input Not Valid: " + input.InputName, null, BreakLevel.Fatal, "Validation Setup"));
                    }
                    // Only InputData inputs with a form input name take part in the duplicate-name
                    // check; Form inputs and unnamed ones are skipped.
                    if (input.InputType == FormCustomRuleInputType.InputData && input.FormInputName != null) {
                        if (dataDescriptions.ContainsKey(input.FormInputName)) {
                            DataDescription desc = input.InputDescription;
                            DataDescription existingDesc = dataDescriptions[input.FormInputName];
                            // Inputs sharing a name must agree on type, list flag and nullability.
                            // Example: two inputs both mapped to "Total", one a list and one not,
                            // give an issue naming the second input.
                            if (desc.Type != existingDesc.Type || desc.IsList != existingDesc.IsList || desc.CanBeNull != existingDesc.CanBeNull)
                                issues.Add(new ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + input.InputName, null, BreakLevel.Fatal, "Validation Setup"));
                        }
                        else {
                            dataDescriptions[input.FormInputName] = input.InputDescription;
                        }
                    }
                }
            }
            // Only the id required by the active source is checked; the other id may be empty.
            if (ValidationSource == FormValidationSource.Flow && String.IsNullOrEmpty(FlowId))
                issues.Add(new ValidationIssue(this, "Flow not selected ", null, BreakLevel.Fatal, "FlowId"));
            if (ValidationSource == FormValidationSource.Rule && String.IsNullOrEmpty(RuleId))
                issues.Add(new ValidationIssue(this, "Rule not selected ", null, BreakLevel.Fatal, "RuleId"));

            return issues.ToArray();
        }

        public void Read(ReadStream stream) {
            // Only the presence of "Id" matters here; the stored values themselves are loaded
            // through the WritableValue properties.
            if (!stream.ContainsValue("Id")) {
                this.id = null;
            }
        }

        public void Save(WriteStream stream) {

        }

        /// <summary>
        /// Acts as a button: the getter always returns 0, and any non-zero value written by the
        /// editor refreshes the inputs from the rule.
        /// </summary>
        [PropertyClassification(55, "Update Flow Data Trigger", new string[] { "Validation Setup" })]
        [UpdateInputTriggered]
        [PropertyHiddenByValue("ValidationSource", FormValidationSource.Rule, false)]
        public int UpdateRuleDataTrigger {
            get { return 0; }
            set {
                if (value != 0)
                    this.UpdateFormRuleData();
            }
        }

        // Uses the current RuleId; the UpdateRuleDataTrigger setter calls this.
        public void UpdateFormRuleData() {
            this.UpdateInputData(this.RuleId);
        }

        private void UpdateInputData(string ruleId) {
            // A blank rule id clears the inputs without looking the rule up.
            if (String.IsNullOrWhiteSpace(ruleId)) {
                this.Inputs = new FormCustomRuleInput[] { };
                return;
            }
            // Looks up the stored rule under the current user's context. If nothing is found, reg
            // is null and the inputs end up empty.
            var reg = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), ruleId, false);

            DataDescription[] returnData = null;
            if (reg != null)
                returnData = reg.InputData;

            // Existing inputs are matched by IName so their mappings survive a refresh. Example:
            // old inputs [a, b] and a rule declaring [b, c] give [old b, new c]. Input a is
            // dropped, and the order follows the rule's declared inputs.
            FormCustomRuleInput[] oldInputs = this.Inputs ?? new FormCustomRuleInput[] { };
            // A reused input keeps its own stored type, list and null flags; only new inputs take
            // the rule's description. Assigning Inputs raises its change event.
            this.Inputs = (returnData ?? new DataDescription[] { })
                .Select(dd => oldInputs.FirstOrDefault(oi => oi.IName == dd.Name) ?? new FormCustomRuleInput() { InputDescription = dd })
                .ToArray();
        }

        [PropertyHidden]
        public bool IsHTMLPortal {
            get {
                return true;
            }
        }
    }
}
