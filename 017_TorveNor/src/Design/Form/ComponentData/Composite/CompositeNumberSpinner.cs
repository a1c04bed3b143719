/*
 * Defines a designer form control that holds a double value with integer bounds, a step size, a
 * decimal-place count and an editability flag, most of them sent to the client as options.
 * Minimum, Maximum and InitialValue each raise change notifications for all three, so listeners
 * re-read the related values together. Design-time validation adds fatal issues when the bounds
 * overlap or DecimalPlaces exceeds 20. The value goes out through ServerData, ClientData and
 * GetServerStateData, keyed by DataName or ComponentId, and comes back through the matching
 * setters, where ServerData also refreshes the label from flow data.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.Utils;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using Welnotec.Components;
using TorveNor.Design.Flow;
using FormTriggerType = TorveNor.ComponentData.FormTriggerType;

namespace TorveNor.Design.Form.ComponentData.Composite
{

    [ValidationReference( typeof(NumberAboveRuleAttribute), FieldName = "Increment", MinValue = "0", Inclusive = true)]
    [ProvidesTriggerAction(typeof(ValueChangedAction), FormTriggerType.ValueChanged)]
    [AutoRegisterMethodsOnClass(true, "Data", "Editable - Number Spinner")]
    public class CompositeNumberSpinner :  BaseCompositeDataControl<double>
    {
        /// <summary>
        /// Lower bound, starting at 0. With maximum starting at int.MaxValue, a new spinner passes
        /// the bounds checks in GetValidationIssues.
        /// </summary>
        private int minimum;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Minimum", "Spinner Data")]
        public int Minimum
        {
            get { return this.minimum; }
            // Raising Maximum and InitialValue as well lets listeners re-read every linked spinner
            // value after any one of them changes.
            set
            {
                this.minimum = value;
                this.OnPropertyChanged(nameof(Minimum));
                this.OnPropertyChanged(nameof(Maximum));
                this.OnPropertyChanged(nameof(InitialValue));
            }
        }


        /// <summary>
        /// Defaults to int.MaxValue, so a fresh control has effectively no upper limit until one is
        /// set.
        /// </summary>
        private int maximum = int.MaxValue;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Maximum", "Spinner Data")]
        public int Maximum
        {
            get { return this.maximum; }
            set
            {
                this.maximum = value;
                this.OnPropertyChanged(nameof(Maximum));
                this.OnPropertyChanged(nameof(Minimum));
                OnPropertyChanged(nameof(InitialValue));
            }
        }

        /// <summary>
        /// Designer-facing alias for DefaultValue. It stores nothing itself, so reads and writes go
        /// straight through to the inherited default value.
        /// </summary>
        [ClientOption]
        [PropertyClassification(7, "Initial Value", "Spinner Data")]
        public double InitialValue
        {
            get
            {
                return DefaultValue;
            }
            set
            {
                DefaultValue = value;
                this.OnPropertyChanged(nameof(InitialValue));
                OnPropertyChanged(nameof(Maximum));
                OnPropertyChanged(nameof(Minimum));
            }
        }


        /// <summary>
        /// Hidden from the property grid so the designer edits this value only through
        /// InitialValue. Both accessors defer to the base class.
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        [WritableValue]
        public override double DefaultValue
        {
            get
            {
                return (base.DefaultValue);
            }
            set
            {
                base.DefaultValue = (value);
            }
        }

        /// <summary>
        /// Step size, starting at 1. It is checked by NumberAboveRule with 0 as the bound.
        /// </summary>
        private double increment = 1;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Increment", "Spinner Data")]
        [NumberAboveRule(0)]
        public double Increment
        {
            get { return this.increment; }
            set
            {
                this.increment = value;
                base.OnPropertyChanged("Increment");
            }
        }

        private int decimalPlaces = 0;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "Decimal Places", "Spinner Data")]
        public int DecimalPlaces
        {
            // Clamps on read and writes the clamped value back to the field, so a stored 25 reads
            // as 20 from then on.
            get
            {
                if (this.decimalPlaces > 20)
                {
                    this.decimalPlaces = 20;
                }

                return this.decimalPlaces;
            }
            set
            {
                this.decimalPlaces = (value);
                OnPropertyChanged("DecimalPlaces");
            }
        }

        private bool isEditable;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "IsEditable", "Spinner Data")]
        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }
            set
            {
                this.isEditable = value;
                this.OnPropertyChanged("IsEditable");
            }
        }

        /// <summary>
        /// Always false: the property has no setter and nothing here assigns the field, yet it is
        /// still sent to the client as an option.
        /// </summary>
        private bool isNullable = false;

        [ClientOption]
        [PropertyHidden]
        public bool IsNullable
        {
            get
            {
                return this.isNullable;
            }
        }

        /// <summary>
        /// Client option whose setter raises no change notification, unlike the spinner settings
        /// above.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; } = false;
        
        /// <summary>
        /// The auto-property gives this class its own storage in place of the base accessors and
        /// hides it from the property grid.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput { get; set; }

        public CompositeNumberSpinner() : base()
        {
            ComponentName = "Number Spinner";
        }

        /// <summary>
        /// Builds a new one-entry dictionary on every read, mapping DataName to the current value.
        /// For example, a spinner named Qty holding 3.5 yields { Qty: 3.5 }.
        /// </summary>
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                var formDataDictionary = new Dictionary<string, object>();
                formDataDictionary[this.DataName] = this.GetValue();
                return formDataDictionary;
            }
            // A null dictionary is ignored. The control value changes only when DataName is a key,
            // but the label is refreshed from the flow data either way.
            set
            {
                if (value == null)
                {
                    return;
                }
                if (value.ContainsKey(this.DataName))
                {
                    this.SetControlValue(new FormDataDictionary(value));
                }
                this.SetLabelValueFromFlow(value);
            }

        }

        /// <summary>
        /// Exposes two pairs: the value under DataName and the label text under LabelDataName.
        /// </summary>
        [PropertyHidden]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[]
                {
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.DataName,this.GetValue()),
                    new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.LabelDataName,this.labelFromData)
                };
            }
            // Only the value pair is read back. The first pair whose Name equals DataName sets
            // ValueObject from its OutputValue, and the label pair is ignored.
            set
            {
                if (value == null)
                {
                    return;
                }

                var container = value.FirstOrDefault(s => s.Name == this.DataName);
                if (container != null)
                {
                    this.ValueObject = container.OutputValue;
                }
            }
        }

        [PropertyHidden]
        public override bool GetRequiredFromInputData
        {
            get { return base.GetRequiredFromInputData; }
            set { base.GetRequiredFromInputData = value; }
        }

        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            get { return base.OverrideRequiredMessage; }
            set { base.OverrideRequiredMessage = value; }
        }

        /// <summary>
        /// Starts from the base issues, or an empty list when the base returns null, and appends
        /// fatal issues. Minimum and Maximum are checked from both sides, so equal bounds such as 5
        /// and 5 produce two issues, one attached to each property.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            var validationIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (this.Minimum >= this.Maximum)
            {
                validationIssues.Add(new ValidationIssue(this.Minimum, "Minimum cannot be greater than or equal to Maximum", null, BreakLevel.Fatal, nameof(Minimum)));
            }

            if (this.Maximum <= this.Minimum)
            {
                validationIssues.Add(new ValidationIssue(this.Maximum, "Maximum cannot be less than or equal to Minimum", null, BreakLevel.Fatal, nameof(Maximum)));
            }

            if (this.DecimalPlaces > 20)
            {
                validationIssues.Add(new ValidationIssue(this.DecimalPlaces, "Please enter a value between 0 and 20", null, BreakLevel.Fatal, nameof(DecimalPlaces)));
            }
            
            return validationIssues.ToArray();
        }

        
        /// <summary>
        /// State is keyed by ComponentId rather than DataName, so it pairs with SetServerStateData,
        /// not with ServerData.
        /// </summary>
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetServerStateData()
        {
            return new TorveNor.ServiceLayer.Services.ContextData.DataPair[]
            {
                new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.ComponentId, this.GetValue())
            };
        }

        /// <summary>
        /// serverStateData must not be null. The unboxing cast needs the stored object to be a
        /// boxed double; a boxed int such as 3 throws InvalidCastException instead of converting.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                double value = (double)serverStateData[this.ComponentId];
                this.SetValue(value);
            }
        }

        /// <summary>
        /// Delegates to the ServerData setter and always reports true, even when the dictionary is
        /// null or lacks DataName.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        /// <summary>
        /// Returns the dictionary freshly built by the ServerData getter, so callers can change it
        /// without affecting the control.
        /// </summary>
        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }
        
    }
}
