/*
 * Adds two client options to the number box: a currency symbol, defaulting to "$", and a number
 * alignment, defaulting to right. OutputType is overridden with a backing field of its own, so the
 * output type is stored here rather than in the base class. Changing the output type also raises a
 * change notice for OutcomeScenarios.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using Welnotec.Components;
using System;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    [Writable]
    [ClientOptionProvider]
    public class CurrencyBoxLookAndFeelProvider : NumberBoxLookAndFeelProvider
    {
        public const string NAME = "Currency Box";

        #region Constructors
        public CurrencyBoxLookAndFeelProvider() { }
        public CurrencyBoxLookAndFeelProvider(string owningComponentId) : base(owningComponentId) { }
        #endregion
        #region OutputType
        /// <summary>
        /// default is the enum's zero value, so a new instance starts with whichever member has the
        /// value 0.
        /// </summary>
        private NumericBoxOutputType outputType = default;
        [WritableValue]
        [PropertyClassification(6, "Output Type", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [ClientOption]
        public override NumericBoxOutputType OutputType
        {
            get { return outputType; }
            set
            {
                outputType = value;
                OnPropertyChanged(nameof(OutputType));
                // Listeners are told to re-read the outcome scenarios, which are reported as
                // changed whenever the output type changes.
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }
        #endregion
        #region CurrencySymbol

        private string currencySymbol = "$";
        /// <summary>
        /// Defines the currency symbol, shown in the box.
        /// </summary>
        [PropertyClassification(7, "Currency Symbol", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        [ClientOption]
        public string CurrencySymbol
        {
            get { return currencySymbol; }
            set { currencySymbol = value; OnPropertyChanged("CurrencySymbol"); }
        }
        #endregion

        #region NumberAlignment
        /// <summary>
        /// Unlike the other settings, this field has no access modifier, so it is private by
        /// default.
        /// </summary>
        LabelAlignment numberAlignment = LabelAlignment.Right;

        /// <summary>
        /// Sets the text alignment for the number value.
        /// </summary>
        [WritableValue]
        [ClientOption]
        [PropertyClassification(8, "Number Alignment", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public LabelAlignment NumberAlignment
        {
            get { return numberAlignment; }
            set { numberAlignment = value; OnPropertyChanged(nameof(NumberAlignment)); }
        }
        #endregion
    }
}
