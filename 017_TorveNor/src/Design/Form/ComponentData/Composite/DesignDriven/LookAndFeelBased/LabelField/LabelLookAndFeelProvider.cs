/*
 * Default label provider that adds translation, alignment, text behaviour, copy and number
 * formatting settings to the base label. When FormatAsNumber is on, SaveLabelValue parses each
 * incoming value as a decimal and rewrites it with the "N" format in the current user's culture,
 * adjusted by FormatOptions, before the base class stores it. The number settings follow the
 * current UI culture until they are assigned.
 */
using System;
using System.Globalization;
using Welnotec.Components;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.LabelField
{
    [Writable]
    [ClientOptionProvider]
    public class LabelLookAndFeelProvider : BaseLabelLookAndFeelProvider, ITranslate
    {
        public const string NAME = "Label";

        /// <summary>
        /// Backs this class's own Text override, separate from the base class field, and starts as
        /// "Label".
        /// </summary>
        private string text = NAME;
        private bool translate;
        private LabelAlignment alignment;
        TextBehaviour textBehaviour;
        bool isCopyable = false;
        /// <summary>
        /// Starts at Middle.
        /// </summary>
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        private bool formatAsNumber;
        private NumberFormatOptions formatOptions;
        private int? decimalDigits;
        private bool? useNumberGroupSeparator;
        private string numberGroupSeparator;

        public LabelLookAndFeelProvider()
            : base()
        {
        }

        public LabelLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        [WritableValue]
        [PropertyClassification(1, "Label Text", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true)]
        [ClientOption]
        [TranslateValue]
        public override string Text
        {
            get
            {
                // Same rule as the base: the placeholder "[DataName]" is shown when the label is
                // data-bound.
                return StaticInput ? text : string.Format("[{0}]", DataName);
            }
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        [PropertyClassification(2, "Translate Text", new string[] { "Look And Feel" })]
        [WritableValue]
        public bool Translate
        {
            get { return translate; }
            set
            {
                translate = value;
                OnPropertyChanged(nameof(Translate));
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Alignment", new string[] { "Look And Feel" })]
        [ClientOption]
        public LabelAlignment LabelAlignment
        {
            // Default is reported as Left, so readers never see Default.
            get { return alignment == LabelAlignment.Default ? LabelAlignment.Left : alignment; }
            set
            {
                alignment = value;
                OnPropertyChanged(nameof(LabelAlignment));
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Vertical Alignment", new string[] { "Look And Feel" })]
        [ClientOption]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            // Default is reported as Middle.
            get { return labelVerticalAlignment == LabelVerticalAlignment.Default ? LabelVerticalAlignment.Middle : labelVerticalAlignment; }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged(nameof(LabelVerticalAlignment));
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Text Behaviour", new string[] { "Look And Feel" })]
        [ClientOption]
        public TextBehaviour TextBehaviour
        {
            get { return textBehaviour; }
            set
            {
                textBehaviour = value;
                OnPropertyChanged(nameof(TextBehaviour));
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Is Copyable", new string[] { "Look And Feel" })]
        [ClientOption]
        public bool IsCopyable
        {
            get { return this.isCopyable; }
            set
            {
                this.isCopyable = value;
                OnPropertyChanged(nameof(IsCopyable));
            }
        }

        [WritableValue]
        [PropertyClassification(7, "Format As Number", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true, true)]
        public bool FormatAsNumber
        {
            get => this.formatAsNumber;
            set
            {
                // Notifies only on an actual change; FormatOptions and DecimalDigits follow the
                // same rule.
                if (this.formatAsNumber != value)
                {
                    this.formatAsNumber = value;
                    this.OnPropertyChanged(nameof(this.FormatAsNumber));
                }
            }
        }

        [WritableValue]
        [PropertyClassification(8, "Format", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true, true)]
        [PropertyHiddenByValue(nameof(FormatAsNumber), true)]
        public NumberFormatOptions FormatOptions
        {
            get => this.formatOptions;
            set
            {
                if (this.formatOptions != value)
                {
                    this.formatOptions = value;
                    this.OnPropertyChanged(nameof(this.FormatOptions));
                }
            }
        }

        [WritableValue]
        [PropertyClassification(9, "Decimal Digits", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true, true)]
        [PropertyHiddenByValue(nameof(FormatAsNumber), true)]
        [PropertyHiddenByValue(nameof(FormatOptions), NumberFormatOptions.Custom)]
        public int DecimalDigits
        {
            // Until set, this follows the current UI culture's decimal digits. Once assigned, it
            // no longer changes with the culture.
            get => this.decimalDigits ?? CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalDigits;
            set
            {
                if (this.decimalDigits != value)
                {
                    this.decimalDigits = value;
                    this.OnPropertyChanged(nameof(this.DecimalDigits));
                }
            }
        }

        [WritableValue]
        [PropertyClassification(10, "Show Number Group Separator", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true, true)]
        [PropertyHiddenByValue(nameof(FormatAsNumber), true)]
        [PropertyHiddenByValue(nameof(FormatOptions), NumberFormatOptions.Custom)]
        public bool UseNumberGroupSeparator
        {
            // When unset, this is on whenever the current UI culture has a non-empty group
            // separator.
            get => this.useNumberGroupSeparator ?? !string.IsNullOrEmpty(CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator);
            set
            {
                this.useNumberGroupSeparator = value;
                this.OnPropertyChanged(nameof(this.UseNumberGroupSeparator));
            }
        }

        [WritableValue]
        [PropertyClassification(11, "Number Group Separator", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(FormatAsNumber), true)]
        [PropertyHiddenByValue(nameof(UseNumberGroupSeparator), false, true)]
        [PropertyHiddenByValue(nameof(FormatOptions), NumberFormatOptions.Custom)]
        public string NumberGroupSeparator
        {
            // When unset, this follows the current UI culture's separator.
            get => this.numberGroupSeparator ?? CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator;
            set
            {
                this.numberGroupSeparator = value;
                base.OnPropertyChanged(nameof(this.NumberGroupSeparator));
            }
        }

        protected override void SaveLabelValue(string value)
        {
            // format the number, if applicable
            if (this.FormatAsNumber && !string.IsNullOrEmpty(value))
            {
                // Parses with the current culture; text that is not a decimal is stored just as it
                // came.
                if (decimal.TryParse((value ?? string.Empty).ToString(), out var decimalValue))
                {
                    // The culture comes from the account service for the current user context, and
                    // the branches below set number settings on it.
                    var format = AccountService.GetUserCulture(UserContextHolder.GetCurrent());
                    if (this.FormatOptions == NumberFormatOptions.Custom)
                    {
                        // Custom example: value "1234.5" with DecimalDigits 2 and separator ","
                        // with grouping on gives "1,234.50" when the user culture uses "." for
                        // decimals. With grouping off the separator is empty, giving "1234.50".
                        format.NumberFormat.NumberDecimalDigits = this.DecimalDigits;
                        format.NumberFormat.NumberGroupSeparator = this.UseNumberGroupSeparator ? this.NumberGroupSeparator : string.Empty;
                    }
                    else if (this.FormatOptions == NumberFormatOptions.None)
                    {
                        // None takes the digit count from the value itself through
                        // FormatUtilities. Any other option keeps the user culture's own number
                        // settings.
                        format.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(decimalValue);
                    }

                    // "N" applies the group separator and NumberDecimalDigits set above.
                    value = decimalValue.ToString("N", format);
                }
            }

            base.SaveLabelValue(value);
        }
    }
}
