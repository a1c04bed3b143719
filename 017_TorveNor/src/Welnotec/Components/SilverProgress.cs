/*
 * Defines a progress form component that shows a numeric value taken from form data named by
 * DataName, within Min and Max bounds. Data arrives through ConsumeData or SetControlValue, both
 * of which write ValueObject, and leaves through ControlValues keyed by DataName. InputData
 * advertises a single double input whenever DataName is set. The quick-edit and replacement
 * interfaces both centre on DataName, and validation requires DataName and a Min below Max.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form.ComponentData;
using System.Xml.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;

namespace Welnotec.Components
{
    public class SilverProgress : ContentBase<object>, IComponentQuickEdit, IComponentReplacement, ISilverFormDataConsumer, IDataConsumer
    {
        /// <summary>
        /// Null until set; an empty or blank name turns off data consumption, the input description
        /// and control values.
        /// </summary>
        string dataName = null;
        double minimum;
        string cssClass;
        /// <summary>
        /// The default range is 0 to 99.
        /// </summary>
        double maximum = 99;		
        
        public SilverProgress()
        {
            Initialize();
        }

        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Progress";
            RequestedWidth = 125;
            RequestedHeight = 25;
        }

        #region Properties

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Min", "Progress Data")]
        public double Min
        {
            get
            {
                return this.minimum;
            }
            set
            {
                // ChangeProperty receives the backing field by reference together with the
                // property names to notify.
                this.ChangeProperty(ref this.minimum, value, new string[] { "Min" });
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Max", "Progress Data")]
        public double Max
        {
            get
            {
                return this.maximum;
            }
            set
            {
                this.ChangeProperty(ref this.maximum, value, new string[] { "Max" });
            }
        }

        [ClientOption]
        [EmptyStringRule]
        [PropertyClassification(1, "Data Name", "Progress Data")]
        [WritableValue]
        [FormDataPickerEditor(false)]
        public override string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                this.ChangeProperty(ref this.dataName, value, new string[] { "DataName" });
            }
        }

        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            // Both overrides are fixed to false, have no setter and are hidden from the designer.
            get
            {
                return false;
            }
        }

        [PropertyHidden]
        public override bool RespectTabbing
        {
            get
            {
                return false;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public virtual string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        #endregion

        void IComponentQuickEdit.SetQuickEditValue(string value)
        {
            // Quick edit sets DataName and renames the component: for a value of Score, the name
            // becomes Score followed by a space and the bracketed QuickComponentName.
            this.DataName = value;
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        bool IComponentQuickEdit.CanGenerateLabel => true;

        string IComponentQuickEdit.EditorWatermark => "Set Data Name";

        string[] IComponentReplacement.GetMergeProperties()
        {
            // DataName is the single property named for merging on replacement.
            return new string[] { "DataName" };
        }

        public object ConsumeDataReturnValue { get; set; }

        public void ConsumeData(IDictionary<string, object> data)
        {
            // Nothing happens if DataName is blank or is absent from the data.
            if (!string.IsNullOrWhiteSpace(this.DataName))
            {
                if (data.ContainsKey(this.DataName))
                {
                    object value = data[this.DataName];
                    // Numeric values of any type are converted to double, while a null or
                    // non-numeric value sets the progress to Min.
                    this.ValueObject = value != null && TorveNor.Utilities.TypeExtensions.IsNumeric(value.GetType()) ? Convert.ToDouble(value) : this.Min;
                }
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Describes one double input named by DataName, and returns null rather than an
                // empty array when no name is set.
                if (!string.IsNullOrWhiteSpace(this.DataName))
                    return new DataDescription[]
                    {
                        new DataDescription((QuameVex)typeof(Double), this.dataName, false, false, true)
                    };
                else
                    return null;
            }
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                // Returns an empty array when DataName is null or empty; otherwise it returns one
                // pair holding the raw ValueObject.
                if (!string.IsNullOrEmpty(this.DataName))
                {
                    return new DataPair[]
                    {
                            new DataPair(this.DataName, this.ValueObject)
                    };
                }
                return new DataPair[0];
            }
        }

        public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
        {
            // Null or empty dictionaries are ignored.
            if (dataDictionary == null || dataDictionary.Count == 0)
                return;

            object dataValue = dataDictionary[this.DataName];
            if (dataValue != null)
            {
                double doubleValue;
                // String entries that parse as doubles are stored as numbers, so "42.5" becomes
                // 42.5; any other non-null value, including an unparseable string, is stored as
                // is.
                if (dataValue is string && double.TryParse(((string)dataValue), out doubleValue))
                    this.ValueObject = doubleValue;
                else
                    this.ValueObject = dataValue;
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            // A missing DataName is fatal because consumption, input description and control
            // values all depend on it.
            if (string.IsNullOrEmpty(this.DataName))
            {
                issues.Add(new ValidationIssue(this, "DataName is required", null, TorveNor.BreakLevel.Fatal, "DataName"));
            }
            // This check and the next share one condition, so Min 5 with Max 5 adds two fatal
            // issues, one on each property.
            if (this.Min >= this.Max)
            {
                issues.Add(new ValidationIssue(this.Min, "Min cannot be greater than or equal to Max", null, TorveNor.BreakLevel.Fatal, "Min"));
            }
            if (this.Max <= this.Min)
            {
                issues.Add(new ValidationIssue(this.Max, "Max cannot be less than or equal to Min", null, TorveNor.BreakLevel.Fatal, "Max"));
            }
            return issues.ToArray();
        }

    }
}
