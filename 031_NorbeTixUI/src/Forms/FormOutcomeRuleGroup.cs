/*
 * Groups several FormOutcomeRule items under a group name, an outcome path and triggers, and
 * raises PropertyChanged for its settable properties. Through IFormRule the group acts as one
 * rule: its inputs are the rules' inputs joined in rule order, and a refresh request is passed on
 * to each rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.RuleTypes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;


namespace NorbeTix.UI.Forms
{
    [Writable]
    [CategoryClassification(10, new string[] { "Rule Group Data" })]
    [CategoryClassification(20, new string[] { "Rule Data" })]

    public sealed class FormOutcomeRuleGroup : INotifyPropertyChanged, IFormRule
    {
        private string name;
        private string outcomePath;
        private string[] triggers;
        private FormOutcomeRule[] rules;



        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(10, "Group Name", new string[] { "Rule Group Data" })]
        public string GroupName
        {
            get
            {
                return name;
            }
            set
            {
                // Equality guard, so assigning the current name raises no PropertyChanged.
                if (name == value)
                    return;

                name = value;
                OnPropertyChanged("GroupName");
            }
        }

        [EmptyStringRule]
        [WritableValue]
        [PropertyClassification(20, "Outcome Path", new string[] { "Rule Group Data" })]
        public string OutcomePath
        {
            get
            {
                return outcomePath;
            }
            set
            {
                // Equality guard, so assigning the current path raises no PropertyChanged.
                if (outcomePath == value)
                    return;

                outcomePath = value;
                OnPropertyChanged("OutcomePath");
            }
        }

        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyClassification(30, "Triggers", new string[] { "Rule Group Data" })]
        [WritableValue]
        public string[] Triggers
        {
            get
            {
                return triggers;
            }
            set
            {
                // No equality guard, so every assignment raises Triggers.
                triggers = value;
                OnPropertyChanged("Triggers");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Rules", new string[] { "Rule Data" })]
        public FormOutcomeRule[] Rules
        {
            get
            {
                return rules;
            }
            set
            {
                // No equality guard, so every assignment raises Rules.
                rules = value;
                OnPropertyChanged("Rules");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); 
        }

        // Name "Approve" with path "Done" gives "Approve: Done"; a blank name with path "Done"
        // gives "OUT: Done"; both blank gives "Outcome Rule Group".
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(name))
                return string.Format("{0}: {1}", name, outcomePath);
            else if (!string.IsNullOrWhiteSpace(outcomePath))
                return string.Format("OUT: {0}", outcomePath);

            return "Outcome Rule Group";

        }
        #region Implementation of IFormRule

        // Builds a new array on each read; null Rules or a rule's null inputs count as empty, and
        // duplicates are kept, so rules with 2 and 3 inputs give 5 entries.
        FormCustomRuleInput[] IFormRule.RuleInputs
        {
            get
            {
                List<FormCustomRuleInput > inputs = new List<FormCustomRuleInput >();
                
                foreach (FormOutcomeRule rule in Rules ?? new FormOutcomeRule[0])
                    inputs.AddRange((rule as IFormRule).RuleInputs ?? new FormCustomRuleInput[0]);
                return inputs.ToArray();
            }
        }

        // Passes the refresh on to each rule in order; a null Rules array does nothing.
        void IFormRule.UpdateFormRuleData()
        {
            foreach (FormOutcomeRule rule in Rules ?? new FormOutcomeRule[0])
                rule.UpdateFormRuleData();
        }

        // The same fixed id is returned for every group, so it does not tell one group from
        // another.
        string IFormRule.RuleId 
        {
            // dummy. cannot be empty.
            get { return "dummy. cannot be empty."; }
        }

        #endregion
    }
}
