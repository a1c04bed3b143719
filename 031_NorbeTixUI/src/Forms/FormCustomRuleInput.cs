/*
 * Describes one input of a custom form rule and where its value comes from. IType, IName, IsList
 * and CanBeNull hold the declared data, and InputDescription reads and writes them as one
 * DataDescription. InputType chooses the source: FormRuleData uses FormDataName, and
 * CustomRuleData uses FormInputName. HideFormData and HideInputData tell the editor which of those
 * fields to show. Read and Save persist RunOnValueChanged under the key "runOnChanged".
 */
using C1.Silverlight.Data;
using NorbeTix.UI.Forms.Values;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using System;
using System.ComponentModel;

namespace NorbeTix.UI.Forms
{
    [WritableAttribute()]
    [ValidationRules]
    public class FormCustomRuleInput : INotifyPropertyChanged, IValidationSource, IWritable
    {
        /// <summary>
        /// These four hidden fields are set only through the InputDescription setter or their own
        /// properties, and together they rebuild the description.
        /// </summary>
        DecisionsType iType;
        [WritableValue()]
        [PropertyHidden()]
        public DecisionsType IType
        {
            get { return iType; }
            set { iType = value; }
        }

        string iName;
        [WritableValue()]
        [PropertyHidden()]
        public string IName
        {
            get { return iName; }
            set { iName = value; }
        }

        bool isList;
        [PropertyHidden()]
        [WritableValue()]
        public bool IsList
        {
            get { return isList; }
            set { isList = value; }
        }

        bool canBeNull;
        [PropertyHidden()]
        [WritableValue()]
        public bool CanBeNull
        {
            get { return canBeNull; }
            set { canBeNull = value; }
        }

        /// <summary>
        /// The value is derived from InputDescription and the setter discards any assignment, so
        /// this property is display only.
        /// </summary>
        [WritableValue()]
        [PropertyClassification(new string[] { "Input Data" }, 0)]
        [ReadonlyEditor()]
        public string InputName
        {
            get 
            {
                return this.InputDescription == null ? "Not Defined" : this.InputDescription.ToString();
            }
            set
            {

            }
        }

        //This description should always return a value with a name that is *not* the InputName, but is more
        //  the form visible name
        public DataDescription GetInputForFormInput()
        {
            // This returns null when the input comes from form data or has no form input name.
            // Otherwise it reuses the stored type and the list and null flags under FormInputName.
            if (this.InputType == FormCustomRuleInputType.FormRuleData)
                return null;

            if (String.IsNullOrWhiteSpace(this.FormInputName))
                return null;

            return new DataDescription(iType, this.FormInputName, isList, canBeNull, false);
        }

        [PropertyHidden()]
        public DataDescription InputDescription
        {
            // The getter builds a new DataDescription on each call, so changing the returned
            // object doesn't change this input.
            get { return new DataDescription(iType, iName, this.isList, this.canBeNull, false); }
            set 
            {
                // A null value leaves the stored data as it was, yet InputName is still raised.
                if (value != null)
                {
                    this.iType = value.Type;
                    this.iName = value.Name;
                    this.isList = value.IsList;
                    this.canBeNull = value.CanBeNull;
                }
                this.OnPropertyChanged("InputName");
            }
        }

        FormCustomRuleInputType inputType;
        [WritableValue()]
        [PropertyClassification(new string[] { "Input Data" }, 1)]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleInputTypeEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public FormCustomRuleInputType InputType
        {
            get { return this.inputType; }
            set 
            {
                if (this.inputType == value)
                    return;

                this.inputType = value;
                // Both Hide properties depend on InputType, so they are raised with it to update
                // editor visibility.
                this.OnPropertyChanged("InputType");
                this.OnPropertyChanged("HideFormData");
                this.OnPropertyChanged("HideInputData");
            }
        }

        public bool HideFormData
        {
            get
            {
                return this.InputType != FormCustomRuleInputType.FormRuleData;
            }
        }

        String formDataName;
        [BooleanPropertyHidden("HideFormData")]
        [WritableValue()]
        [PropertyClassification(new string[] { "Input Data" }, 2)]
        [PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
        public string FormDataName
        {
            get { return this.formDataName; }
            set 
            {
                if (this.formDataName == value)
                    return;

                this.formDataName = value;
                this.OnPropertyChanged("FormDataName");
            }
        }

        
        /// <summary>
        /// Defaults to true. It has no WritableValue attribute and is persisted by Read and Save
        /// instead.
        /// </summary>
        private Boolean runOnValueChanged = true;
        [BooleanPropertyHidden("HideFormData")]
        [PropertyClassification(new string[] { "Run When Value Changes" }, 3)]
        public virtual Boolean RunOnValueChanged
        {
            get { return this.runOnValueChanged; }
            set 
            {
                if (this.runOnValueChanged == value)
                    return;

                this.runOnValueChanged = value;
                this.OnPropertyChanged("RunOnValueChanged");
            }
        }

        public bool HideInputData
        {
            get
            {
                return this.InputType != FormCustomRuleInputType.CustomRuleData;
            }
        }


        String formInputName;
        [PropertyClassification(new string[] { "Input Data" }, 3)]
        [BooleanPropertyHidden("HideInputData")]
        [WritableValue()]
        public String FormInputName
        {
            get { return this.formInputName; }
            set
            {
                if (this.formInputName == value)
                    return;

                this.formInputName = value;
                this.OnPropertyChanged("FormInputName");
            }
        }

        public override string ToString()
        {
            return String.IsNullOrWhiteSpace(this.InputName) ? "Not specified" : this.InputName;
        }

        /// <summary>
        /// Returns null, not an empty array, when there is no issue. At most one issue is returned,
        /// chosen by InputType.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (this.inputType == FormCustomRuleInputType.FormRuleData && String.IsNullOrWhiteSpace(this.formDataName))
                    return new ValidationIssue[]{new ValidationIssue(this, "Form Data Name must be supplied", null, BreakLevel.Full, "FormDataName")};
                
            if (this.inputType == FormCustomRuleInputType.CustomRuleData && String.IsNullOrWhiteSpace(this.formInputName))
                    return new ValidationIssue[] { new ValidationIssue(this, "Input Data Name must be supplied", null, BreakLevel.Full, "FormInputName") };

            return null;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged == null)
                return;

            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public void Read(ReadStream stream)
        {
            // Streams without the "runOnChanged" key fall back to true, the same as the field
            // default.
            if (stream.ContainsValue("runOnChanged"))
                this.runOnValueChanged = stream.GetValue<Boolean>("runOnChanged");
            else
                this.runOnValueChanged = true;
        }

        public void Save(WriteStream stream)
        {
            stream.Add("runOnChanged", this.runOnValueChanged);
        }   
    }
}
