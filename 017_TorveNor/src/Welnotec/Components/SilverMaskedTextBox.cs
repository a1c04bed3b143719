using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    /// <seealso cref="Welnotec.Components.DataContentBase" />
    /// <seealso cref="TorveNor.Design.Form.ComponentData.IRaiseValueChangeEventOnExit" />
    public class SilverMaskedTextBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
    {
        #region Constants
        /// <summary>
        /// The minimum length
        /// </summary>
        public const int Minimum_Length = 0;
        /// <summary>
        /// The maximum length
        /// </summary>
        public const int Maximum_Length = 65535;
        #endregion
        #region Fields

        /// <summary>
        /// The staticinput
        /// </summary>
        private bool staticinput;
        /// <summary>
        /// The textType
        /// </summary>
        private TextType textType;
        /// <summary>
        /// The custom regex
        /// </summary>
        private string customRegex;

        /// <summary>
        /// The maximum number
        /// </summary>
        private int maximumNumber;
        #endregion

        #region Overrides
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns></returns>
        protected override string GetValue()
        {
            return this.Text;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="value">The value.</param>
        protected override bool SetValue(string value)
        {
            // Values are compared after conversion, so input that converts to the same value as
            // the current text returns false and raises no change.
            if (GetConvertedValue(this.Text) != GetConvertedValue(value))
            {
                this.Text = value;
                return true;
            }

            return false;
        }
        #endregion

        #region Properties


        /// <summary>
        /// Sets or Gets the text type
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Value Type", new[] { "Data" })]
        public TextType TextType
        {
            get => this.textType;
            set
            {
                this.textType = value;
                OnPropertyChanged("TextType");
            }
        }

        /// <summary>
        /// Sets or Gets the Custom Regex used as the TextMask filter.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Custom Mask", new[] { "Data" })]
        [PropertyHiddenByValue("TextType", TextType.Custom, false)]
        public string CustomRegex
        {
            get => this.customRegex;
            set
            {
                this.customRegex = value;
                this.OnPropertyChanged("CustomRegex");
            }
        }


       /// <summary>
       /// This sets or gets if the entiries are Editable or static
       /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Static Input", new[] { "Data" })]
        public override bool StaticInput
        {
            get => this.staticinput;
            set
            {
                this.staticinput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The Text.</value>
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(7, "Text", new[] { "Data" })]
        public string Text
        {
            // Never returns null, since a missing default reads as an empty string.
            get => this.DefaultValue ?? string.Empty;
            set
            {
                // While StaticInput is false, any value assigned here is discarded and the default
                // is reset to empty. Only static input keeps typed text as the default.
                if (!this.StaticInput)
                {
                    this.DefaultValue = string.Empty;
                }
                else
                {
                    this.DefaultValue = value;
                }

                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Sets the Default Value of the component.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get  => base.DefaultValue;
            // Null is stored as an empty string, so the base default value is never null once set
            // through this property.
            set => base.DefaultValue = value ?? string.Empty;
        }

        /// <summary>
        /// Gets or Sets the maximum length of a TextBox
        /// </summary>
        [PropertyClassification(7, "Maximum Length", new[] { "File Data" })]
        [WritableValue]
        public int MaximumNumber
        {
            get
            {
                // Zero, which is also the unset field value, means no limit was chosen, so the
                // 65535 ceiling is used. Negative or larger values are returned unchanged.
                if (this.maximumNumber == 0)
                {
                    return Maximum_Length;
                }

                return this.maximumNumber;
            }
            
            set
            {
                // The value is not checked against Minimum_Length or Maximum_Length here.
                this.maximumNumber = value;
                this.OnPropertyChanged("MaximumNumber");
            }
        }
        /// <summary>
        /// If <c>true</c> and StaticInput is <c>true</c>, raise value changed event only when focus is out
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; } = false;
        #endregion
    }
}
