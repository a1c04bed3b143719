/*
 * Describes one input passed to a custom form rule, and how it is fed from the form. The declared
 * data (type, name, list and null flags) is kept in four hidden persisted fields, which
 * InputDescription assembles and splits. InputType picks the source: Form uses FormDataName, and
 * InputData uses FormInputName. HideFormData and HideInputData follow InputType to switch editors.
 * Read and Save persist RunOnValueChanged by hand under "runOnChanged", since that property has no
 * WritableValue attribute.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;
using System.Runtime.Serialization.Json;

namespace NorbeTix.UI.Forms {
    [Writable()]
    [ValidationRules]
    public class FormCustomRuleInput : INotifyPropertyChanged, IValidationSource, IWritable {

        [PropertyHidden()]
        [WritableValue()]
        public DecisionsType IType {
            // These four hidden setters raise no change events; InputDescription's setter raises
            // InputName on their behalf.
            get {
                return iType;
            }
            set {
                iType = value;
            }
        }
        DecisionsType iType;
        [PropertyHidden()]
        [WritableValue()]
        public string IName {
            get {
                return iName;
            }
            set {
                iName = value;
            }
        }
        string iName;
        [PropertyHidden()]
        [WritableValue()]
        public bool IsList {
            get {
                return isList;
            }
            set {
                isList = value;
            }
        }
        bool isList;
        [PropertyHidden()]
        [WritableValue()]
        public bool CanBeNull {
            get {
                return canBeNull;
            }
            set {
                canBeNull = value;
            }
        }
        bool canBeNull;

        [WritableValue()]
        [PropertyClassification(0, "Input Name", new string[] { "Input Data" })]
        [ReadonlyEditor]
        public string InputName {
            get {
                // Derived from the declared description. The empty setter only lets the value
                // round-trip through storage and discards what is assigned.
                return this.InputDescription == null ? "Not Defined" : this.InputDescription.ToString();
            }
            set {
                // Needed for serialization
            }
        }

        public DataDescription GetInputForFormInput() {
            // Returns null for Form inputs or when no form input name is set. Otherwise it returns
            // the declared description renamed to FormInputName. Example: declared "amount" mapped
            // to "Total" gives a description named "Total" with the same type and flags.
            if (this.InputType == FormCustomRuleInputType.Form || String.IsNullOrWhiteSpace(this.FormInputName))
                return null;
            return new DataDescription(this.iType, this.FormInputName, this.isList, this.canBeNull, false);
        }

        [PropertyHidden]
        public DataDescription InputDescription {
            get {
                // Built fresh on each call, so changing the returned object does not change this
                // input.
                return new DataDescription(this.iType, this.iName, this.isList, this.canBeNull, false);
            }
            set {
                // A null value leaves the fields as they are, but InputName is still announced as
                // changed.
                if (value != null) {
                    this.iType = value.Type;
                    this.iName = value.Name;
                    this.isList = value.IsList;
                    this.canBeNull = value.CanBeNull;
                }
                OnPropertyChanged("InputName");
            }
        }

        FormCustomRuleInputType inputType;

        [WritableValue()]
        [PropertyClassification(1, "Input Type", new string[] { "Input Data" })]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleInputTypeEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public FormCustomRuleInputType InputType {
            get {
                return this.inputType;
            }
            set {
                if (this.inputType == value)
                    return;
                this.inputType = value;
                // Both Hide flags are computed from InputType, so their listeners are notified
                // here.
                OnPropertyChanged("InputType");
                OnPropertyChanged("HideFormData");
                OnPropertyChanged("HideInputData");
            }
        }

        public bool HideFormData {
            get {
                return this.InputType != FormCustomRuleInputType.Form;
            }
        }

        string formDataName;

        [WritableValue()]
        [PropertyClassification(2, "Form Data Name", new string[] { "Input Data" })]
        [BooleanPropertyHidden("HideFormData")]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        [PropertyHiddenByValue("IsHTMLPortal", true, true)]
        public string FormDataName {
            get {
                return this.formDataName;
            }
            set {
                if (this.formDataName == value)
                    return;
                this.formDataName = value;
                OnPropertyChanged("FormDataName");
            }
        }

        /// <summary>
        /// Defaults to true for new inputs and for stored inputs saved without "runOnChanged".
        /// </summary>
        bool runOnValueChanged = true;

        [PropertyClassification(new string[] { "Run When Value Changes" }, 3)]
        [BooleanPropertyHidden("HideFormData")]
        public virtual bool RunOnValueChanged {
            get {
                return this.runOnValueChanged;
            }
            set {
                if (this.runOnValueChanged == value)
                    return;
                this.runOnValueChanged = value;
                OnPropertyChanged("RunOnValueChanged");
            }
        }

        public bool HideInputData {
            get {
                return this.InputType != FormCustomRuleInputType.InputData;
            }
        }

        string formInputName;
        [WritableValue()]
        [PropertyClassification(3, "Form Input Name", new string[] { "Input Data" })]
        [BooleanPropertyHidden("HideInputData")]
        public string FormInputName {
            get {
                return this.formInputName;
            }
            set {
                if (this.formInputName == value)
                    return;
                this.formInputName = value;
                OnPropertyChanged("FormInputName");
            }
        }

        public override string ToString() {
            return String.IsNullOrWhiteSpace(InputName) ? "Not specified" : InputName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public ValidationIssue[] GetValidationIssues() {
            // Returns at most one issue, and null rather than an empty array when the input is
            // valid. The property name attached to the Form-type issue depends on IsHTMLPortal.
            if (inputType == FormCustomRuleInputType.Form && String.IsNullOrWhiteSpace(this.formDataName)) {
                return new ValidationIssue[] { new ValidationIssue(this, "Form Data Name must be supplied", null, BreakLevel.Fatal, this.IsHTMLPortal ? "FormDataNameForHtmlPortal" : "FormDataName") };
            }
            else if (inputType == FormCustomRuleInputType.InputData && String.IsNullOrWhiteSpace(this.formInputName)) {
                return new ValidationIssue[] { new ValidationIssue(this, "Input Data Name must be supplied", null, BreakLevel.Fatal, "FormInputName") };
            }
            return null;
        }

        public void Read(ReadStream stream) {
            // The key "runOnChanged" must match the one written in Save, or the setting falls back
            // to true on load.
            if (stream.ContainsValue("runOnChanged")) {
                this.runOnValueChanged = stream.GetValue<bool>("runOnChanged");
            }
            else {
                this.runOnValueChanged = true;
            }
        }

        public void Save(WriteStream stream) {
            stream.Add("runOnChanged", this.runOnValueChanged);
        }

        [PropertyHidden]
        public bool IsHTMLPortal {
            get {
                return true;
            }
        }
    }
}
