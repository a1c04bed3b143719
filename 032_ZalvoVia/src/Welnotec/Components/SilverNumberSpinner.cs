/*
 * Holds the configuration of a spinner-style numeric input whose value type is double. It covers
 * integer bounds, a step, a decimal-places count, editability, label attributes and CSS classes
 * for the text box and both arrows. The initial value has no field of its own and reads and writes
 * the base DefaultValue. Setters store the value and raise change notifications, with Minimum,
 * Maximum and InitialValue each notifying all three names. The decimal-places count is capped at
 * 20 when read.
 */
namespace Welnotec.Components
{
    using System;
    using NorbeTix.UI.Badges;
    using NorbeTix.UI.Utilities;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Form.ComponentData;
    using TorveNor.Design.Properties;
    using TorveNor.Utilities.validation.Rules;

    public sealed class SilverNumberSpinner : DataContentBase<object, double>, IRaiseValueChangeEventOnExit
    {
        /// <summary>
        /// Both bounds default to 0, so a new spinner starts with a range of 0 to 0, unlike the
        /// number box whose maximum defaults to int.MaxValue.
        /// </summary>
        private int minimum;
        private int maximum;
        private double increment = 1;
        private int decimalPlaces;
        /// <summary>
        /// Defaults to false, so a new spinner is not editable, whereas the number box starts
        /// editable.
        /// </summary>
        private bool isEditable;
        private LabelAttributes labelAttributes;
        private string textBoxCssClass;
        private string upArrowCssClass;
        private string downArrowCssClass;
        private bool useFormFont = false;

        [PropertyHidden]
        public override bool StaticInput { get; set; }

        [ClientOption]
        [PropertyClassification(5, "Minimum", "Spinner Data")]
        [WritableValue]
        public int Minimum
        {
            get { return this.minimum; }
            set
            {
                // No comparison between the bounds or with the initial value is made; the setter
                // only stores and notifies.
                this.minimum = value;
                this.OnPropertyChanged("Minimum");
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("InitialValue");
            }
        }

        [ClientOption]
        [PropertyClassification(6, "Maximum", "Spinner Data")]
        [WritableValue]
        public int Maximum
        {
            get { return this.maximum; }
            set
            {
                this.maximum = value;
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("Minimum");
                this.OnPropertyChanged("InitialValue");
            }
        }

        [ClientOption]
        [PropertyClassification(7, "Initial Value", "Spinner Data")]
        public double InitialValue
        {
            // Reads and writes go to DefaultValue, which carries WritableValue while this property
            // does not.
            get { return this.DefaultValue; }
            set
            {
                this.DefaultValue = value;
                this.OnPropertyChanged("InitialValue");
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("Minimum");
            }
        }

        [PropertyHidden]
        [WritableValue]
        public override double DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }

        [ClientOption]
        [PropertyClassification(8, "Increment", "Spinner Data")]
        [WritableValue]
        [NumberAboveRule(0)]
        public double Increment
        {
            get => this.increment;
            set
            {
                // Any value is stored here, zero or negative included; NumberAboveRule(0) is not
                // checked in this setter.
                this.increment = value;
                this.OnPropertyChanged("Increment");
            }
        }

        [ClientOption]
        [PropertyClassification(9, "Decimal Places", "Spinner Data")]
        [WritableValue]
        public int DecimalPlaces
        {
            get
            {
                // Values above 20 are clamped and written back during the read, without a
                // notification: a stored 30 reads as 20 and stays 20. Negative values pass
                // unchanged.
                if (this.decimalPlaces > 20) this.decimalPlaces = 20;
                return this.decimalPlaces;
            }
            set
            {
                this.decimalPlaces = value;
                this.OnPropertyChanged("DecimalPlaces");
            }
        }

        [ClientOption]
        [PropertyClassification(10, "IsEditable", "Spinner Data")]
        [WritableValue]
        public bool IsEditable
        {
            get { return this.isEditable; }
            set
            {
                this.isEditable = value;
                this.OnPropertyChanged("IsEditable");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The field is passed by ref with useFormFont, so the helper can replace the stored
            // value and the result depends on UseFormFont.
            get { return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes); }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }

            set
            {
                // Both names go to ChangeProperty because the LabelAttributes getter reads this
                // flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        public string TextBoxCssClass
        {
            get { return this.textBoxCssClass; }
            set
            {
                this.textBoxCssClass = value;
                this.OnPropertyChanged("TextBoxCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Up Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        public string UpArrowCssClass
        {
            get { return this.upArrowCssClass; }
            set
            {
                this.upArrowCssClass = value;
                this.OnPropertyChanged("UpArrowCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Down Arrow Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        public string DownArrowCssClass
        {
            get { return this.downArrowCssClass; }
            set
            {
                this.downArrowCssClass = value;
                this.OnPropertyChanged("DownArrowCssClass");
            }
        }

        /// <summary>
        /// Hidden pass-through that keeps the base behaviour unchanged.
        /// </summary>
        [PropertyHidden]
        public override bool OverrideRequiredMessage { get => base.OverrideRequiredMessage; set => base.OverrideRequiredMessage = value; }

        /// <summary>
        /// An auto-property, so setting it raises no change notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
