/*
 * Configures a number box as a currency input. It adds a currency symbol and a number alignment,
 * and re-declares output type and auto-select-on-focus with their own backing fields. Each setter
 * notifies listeners by property name, so designer and client options refresh. The constructor
 * only sets the display name shown for the component.
 */
using System;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Properties.Attributes;
using System.ComponentModel.Design.Serialization;

namespace Welnotec.Components
{
    public class SilverCurrencyBox : SilverNumberBox
    {
        public SilverCurrencyBox()
        {
            Initialize();
        }

        void Initialize()
        {
            ComponentName = "Currency Box";
        }

        NumericBoxOutputType outputType;
        [WritableValue]
        [PropertyClassification(110, "Output Type", new[] { "Common Properties" })]
        [ClientOption]
        public override NumericBoxOutputType OutputType
        {
            get { return this.outputType; }
            // A change of output type also raises a notice for OutcomeScenarios, so anything
            // derived from the output type is read again alongside it.
            set { this.outputType = value; OnPropertyChanged("OutputType"); OnPropertyChanged("OutcomeScenarios"); }
        }

        /// <summary>
        /// Defaults to a dollar sign. The setter stores the value as given, with no check for null
        /// or empty.
        /// </summary>
        string currencySymbol = "$";
        [ClientOption]
        [WritableValue]
        [PropertyClassification(80, "Currency Symbol", new[] { "Setup Data" })]
        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { currencySymbol = value; OnPropertyChanged("CurrencySymbol"); }
        }

        LabelAlignment numberAlignment = LabelAlignment.Right;
        [WritableValue]
        [ClientOption]
        [PropertyClassification(1, "Number Alignment", new[] { "View" })]
        public LabelAlignment NumberAlignment
        {
            get { return numberAlignment; }
            set { numberAlignment = value; OnPropertyChanged("NumberAlignment"); }
        }


        /// <summary>
        /// Starts true. The setter returns early when the value is unchanged, so no redundant
        /// change notice is raised.
        /// </summary>
        bool autoSelectOnFocus = true;
        [ClientOption]
        [PropertyClassification(100, "Auto Select on Focus", new[] { "Setup Data" })]
        [WritableValue]
        public override bool AutoSelectOnFocus
        {

            get
            {
                return autoSelectOnFocus;
            }
            set
            {
                if (autoSelectOnFocus == value)
                {
                    return;
                }
                autoSelectOnFocus = value;
                OnPropertyChanged(nameof(AutoSelectOnFocus));
            }
        }
    }

}
