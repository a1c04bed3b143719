/*
 * Holds a form rule that points at a rule element by RuleId, together with the input values for
 * that rule, and reports invalid inputs to the validation engine. The instance listens to its own
 * PropertyChanged event: when RuleId changes outside a read, the Inputs array is rebuilt from the
 * element's InputData fetched from ConfigurationStorageService, keeping existing inputs whose
 * names still match. BeforeRead and ReadComplete bracket deserialization so assigned values do not
 * start that rebuild. Id is a random GUID for new instances and falls back to a string built from
 * name, rule id and type when it is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;


namespace NorbeTix.UI.Forms
{
    [Writable]
    public sealed class FormOutcomeRule : INotifyPropertyChanged, IValidationSource, IFormRule, IBeforeRead, IReadComplete, TorveNor.Design.ConfigurationStorage.IWritable
    {
        /// <summary>
        /// RuleInputs exposes the same Inputs array, and Triggers always returns a new empty array.
        /// </summary>
        FormCustomRuleInput[] IFormRule.RuleInputs => this.Inputs;
        string[] IBaseRuleInfo.Triggers => new string[0];

        #region Properties
        private string ruleName;
        [EmptyStringRule]
        [WritableValue]
        [PropertyClassification(new string[] { "Rule Data" }, 0)]
        public string RuleName
        {
            get { return this.ruleName; }
            set
            {
                // Skipping equal values keeps a repeated assignment from raising the event; for
                // RuleId this also prevents an unneeded rebuild of Inputs.
                if (this.ruleName == value)
                    return;

                this.ruleName = value;
                this.OnPropertyChanged("RuleName");
            }
        }

        private string ruleId;
        [PropertyClassification(10, "Rule", new string[] { "Rule Data" })]
        [EmptyStringRule]
        [WritableValue]
        [FormRulePickerEditor()]
        public string RuleId
        {
            get { return this.ruleId; }
            set
            {
                if (this.ruleId == value)
                    return;

                this.ruleId = value;
                this.OnPropertyChanged("RuleId");
            }
        }

        private FormCustomRuleInput[] inputs;
        [PropertyClassification(50, "Inputs", new string[] { "Rule Data" })]
        [WritableValue]
        [ArrayTypeEditor(false, false, true, false)]
        public FormCustomRuleInput[] Inputs
        {
            get { return this.inputs; }
            set
            {
                // Unlike RuleName and RuleId, every assignment raises "Inputs", even when the same
                // array is set again.
                this.inputs = value;
                this.OnPropertyChanged("Inputs");
            }
        }
        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion PropertyChanged

        /// <summary>
        /// Returns the ruleName when available.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.ruleName))
                return this.ruleName;

            return "Outcome Rule";
        }

        /// <summary>
        /// Interface function for Validation Engine.
        /// Checks if this instance is valid. If not, a list of ValidationIssues
        /// will be returned.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            
            // Null inputs give no issues; each input that fails validation adds one Fatal issue on
            // the "Inputs" property naming that input.
            if (this.inputs != null)
            {
                foreach (FormCustomRuleInput oi in this.inputs)
                {
                    if (!ValidationEngine.IsValid(oi))
                        issues.Add(new ValidationIssue(this, "Input Not Valid: " + oi.InputName, null, BreakLevel.Fatal, "Inputs"));
                }
            }

            return issues.ToArray();
        }

        public FormOutcomeRule()
        {
            // Subscribing to its own event is how a RuleId change reaches UpdateInputData; the
            // handler overload with the event signature is the one bound here.
            this.PropertyChanged += this.OnPropertyChanged;
        }

        /// <summary>
        /// True between BeforeRead and ReadComplete; if ReadComplete is never called, RuleId
        /// changes stop rebuilding Inputs.
        /// </summary>
        private bool isReading = false;
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!this.isReading && e.PropertyName == "RuleId")
            {
                UpdateInputData(this.RuleId);
            }
        }

        /// <summary>
        /// Blank rule ids and unknown elements both end with an empty Inputs array. Otherwise, with
        /// old inputs A and B and element inputs B and C, the result is the old B followed by a new
        /// C; A is dropped, and the first old input wins on duplicate names.
        /// </summary>
        private void UpdateInputData(string ruleId)
        {
            if (string.IsNullOrWhiteSpace(ruleId))
            {
                this.Inputs = new FormCustomRuleInput[0];
                return;
            }
            ElementRegistration element = ConfigurationStorageService.Instance.GetByID(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), ruleId);
            DataDescription[] inputDescriptions = null;
            if (element != null)
                inputDescriptions = element.InputData;
            FormCustomRuleInput[] oldInputs = this.Inputs ?? new FormCustomRuleInput[0];
            this.Inputs = (inputDescriptions ?? new DataDescription[0]).Select(dd => oldInputs.FirstOrDefault(oi => oi.InputName == dd.Name) ?? new FormCustomRuleInput() { InputDescription = dd }).ToArray();
        }

        public void BeforeRead()
        {
            this.isReading = true;
        }

        public void ReadComplete()
        {
            this.isReading = false;
        }

        /// <summary>
        /// The getter always returns 0, so setting any non-zero value from the editor reruns
        /// UpdateFormRuleData; setting 0 does nothing.
        /// </summary>
        [PropertyClassification(55, "Update Flow Data Trigger", new string[] { "Rule Data" })]
        [PropertyEditor("NorbeTix.UI.Forms.UpdateRuleDataTriggerEditor, Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public int UpdateRuleDataTrigger
        {
            get { return 0; }
            set { if (value != 0) this.UpdateFormRuleData(); }
        }

        public void UpdateFormRuleData()
        {
            this.UpdateInputData(this.RuleId);
        }

        /// <summary>
        /// Only resets id when the stream has no "Id" value, so Id then falls back to its computed
        /// form.
        /// </summary>
        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            if (!stream.ContainsValue("Id"))
            {
                // Set the ID to null. This will force Id to recompute based on existing params.
                id = null;
            }
        }

        /// <summary>
        /// Writes nothing to the stream.
        /// </summary>
        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
        }

        [PropertyHidden]
        [WritableValue]
        public string Id
        {
            get
            {

                // For ruleName "Check" and ruleId "r1" the fallback is
                // "Check-r1-NorbeTix.UI.Forms.FormOutcomeRule".
                return id ?? $"{ruleName}-{ruleId}-{this.GetType()}";
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// New instances start with a random GUID, so the computed fallback only applies once id
        /// has been set to null.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
    }
}
