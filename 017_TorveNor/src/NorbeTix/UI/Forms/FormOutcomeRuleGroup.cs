/*
 * Groups several outcome rules of a form under one name, outcome path and set of triggers, and
 * presents them to the form as a single rule. The child rules in Rules supply the group's combined
 * rule inputs, and each data update sent to the group is passed on to them. SetParent must receive
 * the form surface before the HTML portal trigger list can offer choices, because it fills
 * AllControlTriggers from that surface. Property setters raise change notifications. Read switches
 * the Id to a name-derived value for stored groups that carry none.
 */
using NorbeTix.UI;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using Welnotec.Components;

namespace NorbeTix.UI.Forms
{
    [Writable]
    public sealed class FormOutcomeRuleGroup : IParentContextTargetAware, ISurfaceAware, System.ComponentModel.INotifyPropertyChanged, IFormRule, IBaseRuleInfo, IWritable
    {
        /** Persisted properties */
        private string name;
        private string outcomePath;
        private string[] triggers;

        private FormOutcomeRule[] rules;
        /// <summary>
        /// Each new group starts with a unique GUID; only Read can clear it to null, for stored
        /// groups that lack an Id.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        [IgnoreDataMember]
        [PropertyHidden]
        public IFormSurface Surface { get; set; }

        [PropertyHidden]
        public bool IsHTMLPortal
        {
            get
            {
                // Evaluated from the root user context on every access, so it follows the current
                // display type.
                return UserContextHolder.GetRootUserContext().DisplayType != DisplayType.Silverlight;
            }
        }

        public void SetParent(object parent)
        {
            // The surface supplies the control triggers offered by the checkbox editor of
            // TriggersForHTMLPortal. Any other parent leaves Surface unchanged and gives that
            // editor a single placeholder entry.
            if (parent is IFormSurface surface)
            {
                this.Surface = surface;

                this.AllControlTriggers = FormSurfaceHelpers.GetControlTriggersOnSurfaceAsString(surface);
            }
            else
            {
                this.AllControlTriggers = new [] { "form context not found" };
            }
        }

        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string Id
        {
            // Used only when id is null. For example, a group named "Approve" gives
            // "Approve-dummy. cannot be
            // empty.-NorbeTix.UI.Forms.FormOutcomeRuleGroup". RuleId is constant, so
            // two such groups with the same name get the same Id.
            get => id ?? $"{name}-{((IFormRule)this).RuleId}-{GetType()}";
            set => id = value;
        }

        [PropertyHidden]
        [ClientOption]
        public FormCustomRuleInput[] RuleInputs
        {
            get
            {
                // Concatenates the inputs of every child rule in order, read through each child's
                // IFormRule interface. A null Rules, or a child returning null inputs, adds
                // nothing, so the result is never null.
                var result = new List<FormCustomRuleInput>();

                foreach (var rule in Rules ?? new FormOutcomeRule[0])
                {
                    result.AddRange(((IFormRule) rule).RuleInputs ?? new FormCustomRuleInput[0]);
                }

                return result.ToArray();
            }
            // Assignments are discarded; the value is always rebuilt from Rules.
            set { }
        }

        void IFormRule.UpdateFormRuleData()
        {
            // Forwards the update to each child in order; when Rules is null nothing happens.
            foreach (var rule in Rules ?? new FormOutcomeRule[0])
            {
                rule.UpdateFormRuleData();
            }
        }

        [ClientOption]
        public string RuleId
        {
            get => "dummy. cannot be empty.";
        }

        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(10, "Name", new[] { "Rule Data" })]
        public string GroupName
        {
            get => this.name;
            set
            {
                // Assigning the same string raises no notification, whereas Triggers and Rules
                // notify on every assignment, even of the same array.
                if (name == value) return;
                name = value;
                this.OnPropertyChanged("GroupName");
            }
        }

        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(20, "Outcome Path", new[] { "Rule Data" })]
        public string OutcomePath
        {
            get => this.outcomePath;
            set
            {
                if (outcomePath == value) return;
                outcomePath = value;
                this.OnPropertyChanged("OutcomePath");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(30, "Triggers", new[] { "Rule Data" })]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleTriggerEventSelector,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue(nameof(IsHTMLPortal), true, true)]
        public string[] Triggers
        {
            get => triggers;
            set
            {
                this.triggers = value;
                this.OnPropertyChanged(nameof(Triggers));
            }
        }

        [CheckboxListEditor("AllControlTriggers")]
        [PropertyClassification(30, "Triggers", new[] { "Rule Data" })]
        [PropertyHiddenByValue(nameof(IsHTMLPortal), true, false)]
        public string[] TriggersForHTMLPortal
        {
            // Shares the triggers field with Triggers, so writing either one changes both. This
            // setter therefore notifies under both names, so views bound to Triggers refresh too.
            get => triggers;
            set
            {
                this.triggers = value;
                OnPropertyChanged(nameof(TriggersForHTMLPortal));
                OnPropertyChanged(nameof(Triggers));
            }
        }
        [PropertyHidden]
        public string[] AllControlTriggers { get; set; }

        [WritableValue]
        [PropertyClassification(25, "Rules", new[] { "Rule Data" })]
        public FormOutcomeRule[] Rules
        {
            get => this.rules;
            set
            {
                this.rules = value;
                this.OnPropertyChanged("Rules");
            }
        }

        /*
         * INotifyPropertyChanged Implementation
         */
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            // For example, name "Approve" and path "Done" give "Approve: Done". A blank name with
            // path "Done" gives "OUT: Done", and both blank give "Outcome Rule Group".
            if (!string.IsNullOrWhiteSpace(name))
                return $"{name}: {outcomePath}";

            if (!string.IsNullOrWhiteSpace(outcomePath))
                return $"OUT: {outcomePath}";

            return "Outcome Rule Group";
        }

        /// <summary>
        ///     This method is used to handle legacy forms where this field has never existed.
        /// </summary>
        public void Read(ReadStream stream)
        {
            // A stored group without an Id value gets id null, so the Id getter derives the value
            // from the group name instead of keeping the GUID created at construction.
            if (!stream.ContainsValue(nameof(Id)))
            {
                this.id = null;
            }
        }
        public void Save(WriteStream stream) { }

        /// <summary>
        /// Returns the same constant as the public RuleId; the Id getter reads this implementation
        /// through its cast to IFormRule.
        /// </summary>
        string IFormRule.RuleId 
        {
            // dummy. cannot be empty.
            get { return "dummy. cannot be empty."; }
        }

        FormCustomRuleInput[] IFormRule.RuleInputs
        {
            get
            {
                // Same concatenation as the public RuleInputs, used when the group is reached
                // through IFormRule; the result is never null.
                List<FormCustomRuleInput > inputs = new List<FormCustomRuleInput >();

                foreach (FormOutcomeRule rule in Rules ?? new FormOutcomeRule[0])
                    inputs.AddRange((rule as IFormRule).RuleInputs ?? new FormCustomRuleInput[0]);
                return inputs.ToArray();
            }
        }
    }
}
