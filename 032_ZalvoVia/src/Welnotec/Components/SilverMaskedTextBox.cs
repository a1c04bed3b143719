using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage;

namespace Welnotec.Components
{
    /// <summary>
    /// An input form control with a mask for input.
    /// </summary>
	public class SilverMaskedTextBox : DataContentBase<object, string>, TorveNor.Design.Form.ComponentData.IRaiseValueChangeEventOnExit
    {
        private bool staticinput;
        private TextType textType;
        private string customRegex;
        private int maximumNumber;
        /// <summary>
        /// These bounds are public constants and are not enforced in this class; MaximumNumber
        /// accepts any int.
        /// </summary>
        public const int Minimum_Length = 0;
        public const int Maximum_Length = 65535;

        /// <summary>
        /// The Type of the Text Box
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Value Type", new string[] { "Data" })]
        public TextType TextType
        {
            get
            {
                return textType;

            }
            set
            {
                textType = value;
                OnPropertyChanged("TextType");
            }
        }

        /// <summary>
        /// Custom Expression used to Validate the Text
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Custom Mask", new string[] { "Data" })]
        [PropertyHiddenByValue("TextType", Welnotec.Components.TextType.Custom, false)]
        public string CustomRegex
        {
            get
            {
                return customRegex;
            }
            set
            {
                customRegex = value;
                OnPropertyChanged("CustomRegex");
            }
        }

        /// <summary>
        /// The static input - if true, the Default Value is the used as text and cannot be modified by users.
        /// </summary>
        [WritableValue]
        [PropertyClassification(6, "Static Input", new string[] { "Data" })]
        public override bool StaticInput
        {
            get
            {
                return this.staticinput;
            }
            set
            {
                this.staticinput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        /// <summary>
        /// The Default Value of the Input
        /// </summary>
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(7, "Text", new string[] { "Data" })]
        public string Text
        {
            get
            {
                // A null DefaultValue is read as an empty string, so the designer never shows
                // null.
                return this.DefaultValue??string.Empty;
            }
            set
            {
                // Unless StaticInput is on, any text given is thrown away and the default is
                // cleared. Turn StaticInput on before setting Text, or the value is lost.
                if (!this.StaticInput){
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
        /// The base DefaultValue property just Converted as a String.  This allows easy access to the value in strings.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                // Null is stored as an empty string, so a stored default is never null from this
                // setter.
                base.DefaultValue = value ?? string.Empty;
            }
        }

        /// <summary>
        /// The Maximum Length Of The Input String
        /// </summary>
        [PropertyClassification(7, "Maximum Length", new string[] { "File Data" })]
        [WritableValue]
        public int MaximumNumber
        {
            get
            {
                // Zero is taken to mean unset and maps to 65535. A negative value is returned as
                // it is.
                if (maximumNumber == 0)
                    return SilverMaskedTextBox.Maximum_Length;
                return maximumNumber;
            }
            set
            {
                maximumNumber = value;
                OnPropertyChanged("MaximumNumber");
            }
        }

        /// <summary>
        /// True/false, if true the Value Changed event is not raised until the context leaves the Field.  (I.E. on Blur of Textbox) if false it is raised immediately on value typed.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
