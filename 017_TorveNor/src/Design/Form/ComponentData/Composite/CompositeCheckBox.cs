/*
 * Composite check box whose value is a nullable bool. Two-state boxes turn a null default into
 * false, while three-state boxes keep null as a third value. The designer edits the default
 * through IsChecked or IsNullableChecked, depending on IsThreeState, and both write DefaultValue.
 * ProduceData emits the current value under DataName only for outcomes listed in RequiredOnOutputs
 * or OptionalOnOutputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public class CompositeCheckBox : BaseCompositeDataControl<bool?>
    {
        public CompositeCheckBox()
            : base()
        {
            this.ComponentName = "CheckBox";
            this.defaultComponentName = "CheckBox";
        }

        bool isThreeState;

        /// <summary>
        /// Auto-property override with its own storage, hidden from the designer.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Is Three State", "Behavior")]
        public bool IsThreeState
        {
            get { return isThreeState; }
            set 
            { 
                isThreeState = value;
                OnPropertyChanged("IsThreeState");
            }
        }

        [PropertyClassification(7, "Is Checked", "Data")]
        [BooleanPropertyHidden("IsThreeState", true)]
        public bool IsChecked
        {
            // A null default reads as unchecked.
            get { return DefaultValue.GetValueOrDefault(); }
            set 
            { 
                DefaultValue = value;
                OnPropertyChanged("IsChecked");
            }
        }

        [PropertyClassification(7, "Is Checked", "Data")]
        [BooleanPropertyHidden("IsThreeState", false)]
        public bool? IsNullableChecked
        {
            get { return DefaultValue; }
            set
            {
                DefaultValue = value;
            }
        }

        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public override bool? DefaultValue
        {
            get
            {
                // A null base default gives false for a two-state box and null for a three-state
                // one; true and false pass through either way.
                return IsThreeState ? base.DefaultValue : base.DefaultValue.GetValueOrDefault();
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        public override bool ReadFromDefaultValue
        {
            get
            {
                // Three-state boxes always read from the default value, whatever the base would
                // decide.
                if (this.IsThreeState) { return true; }
                return base.ReadFromDefaultValue;
            }
        }

        public override void ResetControlValues(string[] dataNames)
        {
            // Only this control's DataName triggers a reset, and dataNames must not be null. The
            // base implementation is not called.
            if (dataNames.Contains(this.DataName))
            {
                this.Value = GetConvertedValue(null);
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Drops issues reported for RequiredOnOutputs and OptionalOnOutputs, so those settings
            // never fail validation for a check box.
            return base.GetValidationIssues().Where(x => x.ReferenceProperty != "RequiredOnOutputs" && x.ReferenceProperty != "OptionalOnOutputs").ToArray();
        }

        public override FormTriggerType[] ProvidedEvents => new FormTriggerType[] { FormTriggerType.ValueChanged };

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> delta = new Dictionary<string, object>();

            if (!string.IsNullOrWhiteSpace(DataName))
            {
                // && binds tighter than ||, so this reads as "outcome in RequiredOnOutputs, or
                // outcome in OptionalOnOutputs", and a null array is skipped. For example, an
                // outcome "Save" listed only in OptionalOnOutputs still produces the value.
                if (RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1 || OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1)
                {
                    bool? composite = GetValue();
                    // The value may be null for a three-state box; a blank DataName or an unlisted
                    // outcome leaves the dictionary empty.
                    delta.Add(DataName, composite);
                }
            }

            return delta;
        }
    }
}
