/*
 * Holds the settings of one custom form rule and keeps its input list in step with the rule chosen
 * in RuleId. Each property setter raises PropertyChanged, and the constructor subscribes the class
 * to its own event. A change to RuleId therefore rebuilds Inputs through UpdateInputData, which
 * loads the rule's registration from ConfigurationStorageServiceClient. BeforeRead and
 * ReadComplete set and clear a flag that suppresses that rebuild, so inputs loaded from storage
 * stay as they were read. GetValidationIssues checks each input and reports inputs that share a
 * FormInputName but declare data of a different shape.
 */
using C1.Silverlight.Data;
using Decisions.CoreServicesClients;
using NorbeTix.UI.Forms.Values;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.SL;
using TorveNor.SL.UI.Controls.Data;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NorbeTix.UI.Forms
{
    [ValidationRules]
    [CategoryClassification(3, "Advanced")]
    [CategoryClassification(1, "Rule Excecution")]
    [Writable()]
    [CategoryClassification(0, "Rule Data")]
    public class FormCustomRule: INotifyPropertyChanged, IValidationSource, IFormRule, IBeforeRead, IReadComplete
    {
        /// <summary>
        /// ruleName and missingRuleInputsMessage are read together by the RuleName setter to decide
        /// whether the default messages should be regenerated.
        /// </summary>
        string ruleName;
        string ruleId;
        String[] applyToControls;
        FormCustomRuleInput[] inputs;
        string[] triggers;
        String[] processForOutcomes;
        string missingRuleInputsMessage;
        string ruleExceptionMessage;

        [PropertyClassification(new string[] { "Rule Data" }, 0)]
        [WritableValue()]
        [EmptyStringRule()]

        public string RuleName
        {
            get
            {
                return ruleName;
            }
            // The two messages are regenerated only when they are still defaults. That is the case
            // when the missing-inputs message is null, or when it contains the old name. For
            // example, renaming "A" to "B" while the message is "Missing rule inputs for: A"
            // rewrites both messages for "B". A custom message that doesn't mention "A" is kept.
            // Setting the name to null never regenerates the messages.
            set
            {
                Boolean shouldUpdate = false;
                if (ruleName != null && missingRuleInputsMessage != null && missingRuleInputsMessage.Contains(ruleName))
                    shouldUpdate = true;
                if (missingRuleInputsMessage == null)
                    shouldUpdate = true;

                ruleName = value;

                // The exception message follows the same decision as the missing-inputs message,
                // so a custom exception message is still overwritten whenever the missing-inputs
                // message qualifies.
                if (shouldUpdate && value != null)
                {
                    missingRuleInputsMessage = "Missing rule inputs for: " + value;
                    ruleExceptionMessage = "Error running rule: " + value;
                }

                // These three events are raised on every assignment, even when nothing changed.
                // The editor then re-reads both messages.
                this.OnPropertyChanged("RuleName");
                this.OnPropertyChanged("MissingRuleInputsMessage");
                this.OnPropertyChanged("RuleExceptionMessage");

            }
        }

        /// <summary>
        /// Explicit interface view of Inputs; it returns the same array, which can be null.
        /// </summary>
        FormCustomRuleInput[] IFormRule.RuleInputs
        {
            get 
            {
                return this.Inputs;
            }
        }
        [PropertyClassification(10, "Rule", "Rule Data")]
        [WritableValue()]
        [FormRulePickerEditor]
        [EmptyStringRule()]
        public string RuleId
        {
            get { return ruleId; }
            set 
            {
                // The equality guard matters because raising "RuleId" makes the constructor's
                // subscription call UpdateInputData, which rebuilds Inputs.
                if (ruleId == value)
                    return;
                ruleId = value;
                this.OnPropertyChanged("RuleId");
            }
        }

        [PropertyClassification(60, "Triggers", "Rule Data")]
        [WritableValue()]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public string[] Triggers
        {
            get { return triggers; }
            // There is no equality guard here, so assigning the same array still raises the event.
            set 
            { 
                triggers = value;
                this.OnPropertyChanged("Triggers");
            }
        }

        String validationBreakText = "Validation Rule Broken";
        [PropertyClassification(20, "Validation Break Text", "Rule Data")]
        [LongTextPropertyEditor(100)]
        [WritableValue()]
        public String ValidationBreakText
        {
            get
            {
                return this.validationBreakText;
            }
            set
            {
                if (this.validationBreakText == value)
                    return;

                this.validationBreakText = value;
                this.OnPropertyChanged("ValidationBreakText");
            }
        }

        BreakLevel breakLevel = BreakLevel.Full;
        [WritableValue()]
        [PropertyClassification(30, "Break Level", "Rule Data")]
        public BreakLevel BreakLevel
        {
            get
            {
                return this.breakLevel;
            }
            set
            {
                if (this.breakLevel == value)
                    return;

                this.breakLevel = value;
                this.OnPropertyChanged("BreakLevel");
            }
        }

        [PropertyEditor("NorbeTix.UI.Forms.FormRuleControlsChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(40, "Apply to Controls", "Rule Data")]
        [WritableValue()]
        public String[] ApplyToControls
        {
            get
            {
                return this.applyToControls;
            }
            set
            {
                this.applyToControls = value;
                this.OnPropertyChanged("ApplyToControls");
            }
        }

        [PropertyClassification(50, "Inputs", "Rule Data")]
        [ArrayTypeEditor(true, true, false, true, (ArraySortOrder)1)]
        [WritableValue()]
        public FormCustomRuleInput[] Inputs
        {
            get
            {
                return this.inputs;
            }
            set
            {
                this.inputs = value;
                this.OnPropertyChanged("Inputs");
            }
        }

        /// <summary>
        /// Defaults to true, so a new rule runs on every outcome until the user narrows it.
        /// </summary>
        bool processOnAllOutcomes = true;
        [PropertyClassification(new string[] { "Rule Excecution" }, "Run Rule On All Outcomes", 8)]
        [WritableValue()]
        public bool ProcessOnAllOutcomes
        {
            get 
            {
                return this.processOnAllOutcomes;
            }
            set
            {
                // ProcessForOutcomes is also raised because its BooleanPropertyHidden attribute
                // names this property, and its visibility must be re-evaluated.
                this.processOnAllOutcomes = value;
                this.OnPropertyChanged("ProcessOnAllOutcomes");
                this.OnPropertyChanged("ProcessForOutcomes");
            }
        }
        bool processOnFormShow = false;
        [WritableValue()]
        [PropertyClassification(new string[] { "Rule Excecution" }, "Run Rule On Form Show", 7)]
        public bool ProcessOnFormShow
        {
            get
            {
                return this.processOnFormShow;
            }
            set
            {
                this.processOnFormShow = value;
                this.OnPropertyChanged("ProcessOnFormShow");
            }
        }

        [PropertyClassification(new string[] { "Rule Excecution" }, "Run Rule For Outcomes", 9)]
        [BooleanPropertyHidden("ProcessOnAllOutcomes")]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleOutcomeChecklistEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [WritableValue()]
        public String[] ProcessForOutcomes
        {
            get
            {
                return this.processForOutcomes;
            }
            set
            {
                this.processForOutcomes = value;
                this.OnPropertyChanged("ProcessForOutcomes");
            }
        }

        /// <summary>
        /// Backs MissingRuleInputsBehavior, not the message property declared below it. It defaults
        /// to ReturnFalse.
        /// </summary>
        CustomRuleNonHandledBehavior missingRuleInputsBehavior = CustomRuleNonHandledBehavior.ReturnFalse;
        [PropertyHiddenByValue("MissingRuleInputsBehavior", CustomRuleNonHandledBehavior.ReturnTrue, true)]
        [WritableValue()]
        [PropertyClassification(new string[] { "Advanced" }, "Inputs Missing Message", 20)]
        public string MissingRuleInputsMessage
        {
            get
            {
                return this.missingRuleInputsMessage;
            }
            set
            {
                this.missingRuleInputsMessage = value;
                this.OnPropertyChanged("MissingRuleInputsMessage");
            }
        }

        [WritableValue()]
        [PropertyClassification(new string[] { "Advanced" }, "Inputs Missing Behavior", 10)]
        public CustomRuleNonHandledBehavior MissingRuleInputsBehavior
        {
            get
            {
                return missingRuleInputsBehavior;
            }
            set
            {
                // MissingRuleInputsMessage is raised as well because its PropertyHiddenByValue
                // attribute depends on this value.
                missingRuleInputsBehavior = value;
                this.OnPropertyChanged("MissingRuleInputsBehavior");
                this.OnPropertyChanged("MissingRuleInputsMessage");
            }
        }
        
        /// <summary>
        /// Backs RuleExceptionBehavior and defaults to ShowErrorMessage.
        /// </summary>
        CustomRuleNonHandledBehavior ruleExceptionBehavior = CustomRuleNonHandledBehavior.ShowErrorMessage;

        
        [PropertyHiddenByValue("RuleExceptionBehavior", CustomRuleNonHandledBehavior.ReturnTrue, true)]
        [WritableValue()]
        [PropertyClassification(new string[] { "Advanced" }, "Rule Exception Message", 40)]
        public string RuleExceptionMessage
        {
            get
            {
                return this.ruleExceptionMessage;
            }
            set
            {
                this.ruleExceptionMessage = value;
                this.OnPropertyChanged("RuleExceptionMessage");
            }
        }

        bool appendRuleException = true;

        [WritableValue()]
        [PropertyClassification(new string[] { "Advanced" }, "Append Server Exception Message", 50)]
        [PropertyHiddenByValue("RuleExceptionBehavior", CustomRuleNonHandledBehavior.ReturnTrue, true)]
        public bool AppendRuleException
        {
            get
            {
                return this.appendRuleException;
            }
            set
            {
                if (this.appendRuleException == value)
                    return;

                this.appendRuleException = value;
                this.OnPropertyChanged("AppendRuleException");
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, "Rule Exception Behavior", 30)]
        [WritableValue()]
        public CustomRuleNonHandledBehavior RuleExceptionBehavior
        {
            get
            {
                return this.ruleExceptionBehavior;
            }
            set
            {
                // RuleExceptionMessage is raised as well, because it and AppendRuleException are
                // hidden by this value.
                this.ruleExceptionBehavior = value;

                this.OnPropertyChanged("RuleExceptionBehavior");
                this.OnPropertyChanged("RuleExceptionMessage");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached. The constructor always attaches
        /// one, so the guard matters only if that handler is removed.
        /// </summary>
        void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged == null)
                return;

            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // Fallback order is: the rule name if not empty, then the break text if not blank,
            // then "Custom Rule".
            if (!String.IsNullOrEmpty(this.ruleName))
                return this.ruleName;

            return String.IsNullOrWhiteSpace(this.validationBreakText) ? "Custom Rule" : this.validationBreakText;
        }

        /// <summary>
        /// Returns an empty array when Inputs is null or every input passes.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> returnIssues = new List<ValidationIssue>();

            // Maps each FormInputName to the first declared data seen under it; later inputs with
            // that name are compared against this first entry.
            Dictionary<String, DataDescription> namesAndDatas = new Dictionary<string, DataDescription>();

            if (this.inputs != null)
            {
                foreach (FormCustomRuleInput ruleInput in this.inputs)
                {
                    if (!ValidationEngine.IsValid(ruleInput))
                    {
                        returnIssues.Add(new ValidationIssue(this, "Input Not Valid: " + ruleInput.InputName, null, BreakLevel.Full, "Inputs"));
                    }

                    
                    // Only CustomRuleData inputs with a non-null FormInputName take part in the
                    // name check.
                    if (ruleInput.InputType == FormCustomRuleInputType.CustomRuleData &&
                        ruleInput.FormInputName != null)
                    {
                        if (namesAndDatas.ContainsKey(ruleInput.FormInputName))
                        {
                            var newData = ruleInput.InputDescription;
                            var existingData = namesAndDatas[ruleInput.FormInputName];
                            // For example, two inputs both named "X" where the first is a non-list
                            // Int32 and the second a String produce one issue, reported against
                            // the second input.
                            if (newData.Type != existingData.Type ||
                                newData.IsList != existingData.IsList ||
                                newData.CanBeNull != existingData.CanBeNull)
                            {
                                returnIssues.Add(new ValidationIssue(this, "Input has declared data that is of different type but same name as other inputs: " + ruleInput.InputName, null, BreakLevel.Full, "Inputs"));
                            }
                        }
                        else
                        {
                            namesAndDatas[ruleInput.FormInputName] = ruleInput.InputDescription;
                        }
                    }
                }
            }

            return returnIssues.ToArray();
        }

        /// <summary>
        /// Set between BeforeRead and ReadComplete. While it is true, RuleId changes don't rebuild
        /// Inputs.
        /// </summary>
        private Boolean isReading = false;
        public FormCustomRule()
        {
            this.PropertyChanged += OnPropertyChanged;
        }
        /// <summary>
        /// The handler the constructor attaches. It reacts only to "RuleId" and only outside a
        /// read.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.isReading)
            {
                if (e.PropertyName == "RuleId")
                {
                    this.UpdateInputData(this.RuleId);
                }
            }
        }

        /// <summary>
        /// A blank rule id clears Inputs to an empty array. On the UI thread, the method re-invokes
        /// itself through SilverDispatcher.StartSafeThread and returns, so the service lookup below
        /// only runs when that check is false.
        /// </summary>
        private void UpdateInputData(string ruleId)
        {
            if (String.IsNullOrWhiteSpace(ruleId))
            {
                this.Inputs = new FormCustomRuleInput[] { };
                return;
            }
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<String>(this.UpdateInputData, ruleId);
                return;
            }
            ConfigurationStorageServiceClient registrationService = new ConfigurationStorageServiceClient();

            ElementRegistration reg = registrationService.GetByID(SilverServices.Context, ruleId);

            // A missing registration yields an empty input list.
            DataDescription[] returnData = null;
            if (reg != null)
                returnData = reg.InputData;


            // Existing inputs are kept where the old input's InputName equals a returned
            // description's Name, so their settings survive a refresh. Unmatched descriptions get
            // a fresh input, and old inputs with no counterpart are dropped.
            FormCustomRuleInput[] oldInputs = this.Inputs ?? new FormCustomRuleInput[] { };

            this.Inputs = (returnData ?? new DataDescription[] { })
                .Select(dd =>
                {
                    var foundMatch = oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name);
                    if (foundMatch != null)
                        return foundMatch;
                    return new FormCustomRuleInput() { InputDescription = dd };
                })
                .ToArray();
        }

        public void BeforeRead()
        {
            this.isReading = true;
        }

        public void ReadComplete()
        {
            isReading = false;
        }

        /// <summary>
        /// Acts as a button for the property editor. The getter is always 0 and the value is never
        /// stored; setting any nonzero value refreshes Inputs from the current RuleId.
        /// </summary>
        [PropertyClassification(55, "Update Flow Data Trigger", "Rule Data")]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public int UpdateRuleDataTrigger {
            get { return 0; }
            set
            {
                if (value != 0)
                    this.UpdateFormRuleData();
            }
        }

        /// <summary>
        /// Public entry for the same refresh that a RuleId change performs; it ignores the
        /// isReading flag.
        /// </summary>
        public void UpdateFormRuleData()
        {
            this.UpdateInputData(this.RuleId);
        }
    }



}
