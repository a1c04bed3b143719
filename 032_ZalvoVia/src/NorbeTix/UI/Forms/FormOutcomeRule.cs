/*
 * Names one form rule by RuleName and RuleId and holds its input mappings. IFormRule sees those
 * mappings through RuleInputs. A new instance keys itself with a fresh GUID. When stored settings
 * lack an "Id" value, Read clears the key, and the Id getter then derives one from the rule name,
 * the rule id and the type name. GetValidationIssues checks only the inputs. RuleName and RuleId
 * notify only on a real change, while Inputs notifies on every assignment.
 */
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

namespace NorbeTix.UI.Forms
{
    [Writable]
    public sealed class FormOutcomeRule : INotifyPropertyChanged, TorveNor.IValidationSource, IFormRule, TorveNor.Design.ConfigurationStorage.IWritable
    {
        [PropertyHidden]
        [WritableValue]
        public string Id
        {
            get
            {

                // The derived key follows the current name and rule id, so it changes whenever
                // either of them changes. RuleName "Check" with RuleId "r1" gives
                // "Check-r1-NorbeTix.UI.Forms.FormOutcomeRule".
                return id ?? $"{ruleName}-{ruleId}-{this.GetType()}";
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Each new instance starts with a unique key; only Read sets this field back to null.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        /// <summary>
        /// IFormRule receives the same array instance that Inputs holds, including null.
        /// </summary>
        FormCustomRuleInput[] IFormRule.RuleInputs => Inputs;
        string[] IFormRule.Triggers => new string[0] ; // dummy implement


        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(new string[] { "Rule Data" }, 0)]
        public string RuleName
        {
            get
            {
                return ruleName;
            }

            set
            {
                // The equality guard keeps PropertyChanged from firing when the same name is
                // assigned again.
                if (ruleName == value)
                    return;
                ruleName = value;
                OnPropertyChanged("RuleName");
            }
        }

        [WritableValue]
        [EmptyStringRule]
        [FormRulePickerEditor]
        [PropertyClassification(10, "Rule", "Rule Data")]
        public string RuleId
        {
            get
            {
                return ruleId;
            }

            set
            {
                if (ruleId == value)
                    return;
                ruleId = value;
                OnPropertyChanged("RuleId");
            }
        }




        [WritableValue]
        [PropertyClassification(50, "Inputs", "Rule Data")]
        [LinkArrayEditor(true, true, false, ArraySortOrder.Ascending, false)]
        public FormCustomRuleInput[] Inputs
        {
            get
            {
                return inputs;
            }
            set
            {
                // There is no equality guard here, so assigning even the same array raises
                // PropertyChanged.
                inputs = value;
                OnPropertyChanged("Inputs");
            }
        }
        // begin INPCImplement
        public event PropertyChangedEventHandler PropertyChanged = null;

        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // end INPCImplement


        public override string ToString()
        {
            // The fallback applies only to a null or empty name; a whitespace-only name is
            // returned unchanged.
            if (!string.IsNullOrEmpty(ruleName))
                return ruleName;
            return "Outcome Rule";
        }

        /// <summary>
        /// A null inputs array yields an empty result. Each input that ValidationEngine rejects
        /// adds one Fatal issue that names the input and points at the "Inputs" property.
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
                }
            }

            return ret.ToArray();
        }

        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // Without a stored "Id" value, the Id getter switches to the derived name-based key
            // instead of the GUID set at construction.
            if (!stream.ContainsValue("Id"))
            {
                // Set the ID to null. This will force Id to recompute based on existing params.
                id = null;
            }
        }

        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
        }

        private string ruleName, ruleId;
        private FormCustomRuleInput[] inputs;

        /// <summary>
        /// This does nothing; FormOutcomeRuleGroup still calls it on each of its rules.
        /// </summary>
        public void UpdateFormRuleData()
        {
        }
    }
}
