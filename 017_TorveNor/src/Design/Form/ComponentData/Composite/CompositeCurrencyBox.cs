/*
 * Currency variant of the composite number box that adds a currency symbol, defaulting to "$", and
 * a number alignment, defaulting to right, as client options.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public class CompositeCurrencyBox : CompositeNumberBox
    {
        public CompositeCurrencyBox() : base()
        {
            // Only ComponentName is replaced here; all other defaults come from the
            // CompositeNumberBox constructor, which runs first.
            this.ComponentName = "CurrencyBox";
        }

        /// <summary>
        /// OutputType keeps its own field rather than the base's storage, and each assignment
        /// raises change notifications for OutputType and then OutcomeScenarios.
        /// </summary>
        NumericBoxOutputType outputType;

        [WritableValue()]
        [PropertyClassification(110, "Output Type", "Common Properties")]
        [Welnotec.Components.ClientOption]
        public override NumericBoxOutputType OutputType 
        { 
            get => outputType; 
            set
            {
                outputType = value;
                OnPropertyChanged("OutputType");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        string currencySymbol = "$";
        [Welnotec.Components.ClientOption]
        [WritableValue()]
        [PropertyClassification(80, "Currency Symbol", "Setup Data")]
        public string CurrencySymbol 
        { 
            get => currencySymbol;
            set
            {
                // Any string is accepted, including null or an empty symbol, and every assignment
                // raises OnPropertyChanged.
                currencySymbol = value;
                OnPropertyChanged("CurrencySymbol");
            }
        }

        LabelAlignment numberAlignment = LabelAlignment.Right;
        [WritableValue]
        [Welnotec.Components.ClientOption]
        [PropertyClassification(1, "Number Alignment", "View")]
        public LabelAlignment NumberAlignment
        {
            get { return numberAlignment; }
            set
            {
                numberAlignment = value;
                OnPropertyChanged("NumberAlignment");
            }
        }
    }
}
