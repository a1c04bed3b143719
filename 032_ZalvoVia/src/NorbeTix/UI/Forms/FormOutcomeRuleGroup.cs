/*
 * Bundles several outcome rules under one group name, outcome path and trigger list, and presents
 * them to the form as a single IFormRule. RuleInputs concatenates the inputs of all member rules,
 * and UpdateFormRuleData forwards the call to each member rule. Triggers and TriggersForHTMLPortal
 * read and write one shared field, so either editor changes the same list. Id follows the same
 * GUID-or-derived scheme as FormOutcomeRule, except that the derived key uses the group name and a
 * fixed RuleId string.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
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
    public sealed class FormOutcomeRuleGroup : INotifyPropertyChanged, IFormRule, TorveNor.Design.ConfigurationStorage.IWritable
    {
        [PropertyHidden]
        [WritableValue]
        public string Id
        {
            get
            {

                // With no stored id, a group named "Approve" gets "Approve-dummy. cannot be
                // empty.-NorbeTix.UI.Forms.FormOutcomeRuleGroup". Renaming the group therefore
                // changes the key.
                return id ?? $"{this.name}-{ ((IFormRule)this).RuleId}-{this.GetType()}";
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Each new group starts with a unique GUID key; Read nulls this field when the stored
        /// settings have no "Id".
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        FormCustomRuleInput[] IFormRule.RuleInputs
        {
            get
            {
                // Inputs are collected in rule order. A null Rules array or a rule whose
                // RuleInputs is null adds nothing. For example, rules with 2 and 3 inputs yield 5.
                // A new array is built on every call, so changing it does not affect the rules.
                List<FormCustomRuleInput> inputs = new List<FormCustomRuleInput>();
                foreach (FormOutcomeRule rule in Rules ?? new FormOutcomeRule[0])
                {
                    inputs.AddRange(((IFormRule)rule).RuleInputs ?? new FormCustomRuleInput[0]);
                }
                return inputs.ToArray();
            }
        }

        void IFormRule.UpdateFormRuleData()
        {
            // A null Rules array is treated as empty, so the call then does nothing.
            foreach (FormOutcomeRule rule in Rules ?? new FormOutcomeRule[0])
            {
                rule.UpdateFormRuleData();
            }
        }

        /// <summary>
        /// This constant is used both as the interface's rule id and inside the derived Id.
        /// </summary>
        string IFormRule.RuleId => "dummy. cannot be empty.";

        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(10, "Name", "Rule Data")]
        public string GroupName
        {
            get
            {
                return name;
            }
            set
            {
                if (name == value)
                    return;
                name = value;
                OnPropertyChanged("GroupName");
            }
        }

        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(20, "Outcome Path", "Rule Data")]
        public string OutcomePath
        {
            get
            {
                return outcomePath;
            }
            set
            {
                if (outcomePath == value)
                    return;
                outcomePath = value;
                OnPropertyChanged("OutcomePath");
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Triggers", "Rule Data")]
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
                // This writes the same field that TriggersForHTMLPortal exposes, but it notifies
                // only under the name "Triggers".
                triggers = value;
                OnPropertyChanged("Triggers");
            }
        }

        /// <summary>
        /// CheckboxListEditor on TriggersForHTMLPortal refers to this property by name. Unlike
        /// Triggers, it has no WritableValue attribute.
        /// </summary>
        [PropertyHidden]
        public string[] AllControlTriggers
        {
            get;
            set;
        }

        [PropertyClassification(30, "Triggers", "Rule Data")]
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
                // Both names are raised because both properties read this one field, so views
                // bound to either one refresh.
                triggers = value;
                OnPropertyChanged("TriggersForHTMLPortal");
                OnPropertyChanged("Triggers");
            }
        }


        [WritableValue]
        [PropertyClassification(25, "Rules", "Rule Data")]
        public FormOutcomeRule[] Rules
        {
            get
            {
                return rules;
            }
            set
            {
                // The array is stored as given, with no copy, and PropertyChanged fires on every
                // assignment.
                rules = value;
                OnPropertyChanged("Rules");
            }
        }

        [PropertyHidden]
        public bool IsHTMLPortal
        {
            get
            {
                // This always returns true and has no setter. The PropertyHiddenByValue attributes
                // on the two trigger properties name it.
                return true;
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
            // A group name "Approve" with path "Done" shows "Approve: Done". With no name it shows
            // "OUT: Done", and with neither it shows "Outcome Rule Group".
            if (!string.IsNullOrWhiteSpace(name))
                return $"{name}: {outcomePath}";
            if (!string.IsNullOrWhiteSpace(outcomePath))
                return $"OUT: {outcomePath}";
            return "Outcome Rule Group";
        }

        public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // The missing "Id" case works as in FormOutcomeRule.Read, making Id derive from the
            // group name.
            if (!stream.ContainsValue("Id"))
            {
                // Set the ID to null. This will force Id to recompute based on existing params.
                id = null;
            }
        }

        public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
        }

        private string name, outcomePath;
        private string[] triggers;
        private FormOutcomeRule[] rules;
    }
}
