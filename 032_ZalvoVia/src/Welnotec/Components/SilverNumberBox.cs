/*
 * Defines the configuration model of a numeric input form component, holding its range, step,
 * formatting, label, CSS and data-binding options. Each setter stores the value and raises change
 * notifications by name. Several setters also notify related names: range and initial value
 * together, and data name with input data and outcome scenarios. Formatting values that are not
 * set explicitly fall back to culture settings at read time. The stored format settings fall back
 * to CurrentUICulture, while the read-only separators and digit count at the end also consult the
 * per-user culture from UserSpecificCache.
 */
namespace Welnotec.Components
{
    using System;
    using System.Globalization;
    using NorbeTix.UI.Badges;
    using NorbeTix.UI.Core.FormDesignerModel;
    using NorbeTix.UI.Forms;
    using NorbeTix.UI.Utilities;
    using ZalvoVia.Mvc.Host.Helpers;
    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Form.ComponentData;
    using TorveNor.Design.Properties;
    using TorveNor.Utilities.Configuration;
    using TorveNor.Utilities.Data;
    using TorveNor.Utilities.validation.Rules;

    /// <summary>
    /// The second type argument is object, so DefaultValue here is untyped, unlike the spinner
    /// (double) and the password box (string).
    /// </summary>
    public class SilverNumberBox : DataContentBase<object, object>, ISilverFormEventsProvider, IFormComponent, IRaiseValueChangeEventOnExit
    {
        /// <summary>
        /// Shared category string passed to PropertyClassification on the data-related properties
        /// below, so they all use the same category name.
        /// </summary>
        public const string DataCategoryName = "Common Properties";

        /// <summary>
        /// A double, while minimum and maximum are ints, so an initial value such as 2.5 can sit
        /// between integer bounds.
        /// </summary>
        private double initialValue;
        /// <summary>
        /// Only a flag behind OutputAsInt; the other members read outputType to decide integer
        /// output.
        /// </summary>
        private bool outputAsInt;

        private string dataName;
        private int minimum = 0;
        /// <summary>
        /// With minimum at 0, a new box has a range of 0 to 2147483647 until configured.
        /// </summary>
        private int maximum = int.MaxValue;
        private double increment = 1;
        /// <summary>
        /// isEditable and autoPopulate start true, so a new box is editable and auto-populating by
        /// default.
        /// </summary>
        private bool isEditable = true;
        private bool outputOnly;
        private bool autoPopulate = true;
        private LabelAttributes labelAttributes;
        private NumericBoxOutputType outputType = NumericBoxOutputType.OutputAsDecimal;
        private bool useMinMax;
        private NumberFormatOptions formatOptions;
        /// <summary>
        /// These three are nullable so "not set" can be told apart from an explicit value; null
        /// makes their getters fall back to CurrentUICulture.
        /// </summary>
        private int? decimalDigits;
        private bool? useNumberGroupSeparator;
        private string numberGroupSeparator;
        private bool useFormFont = false;
        private bool getMinMaxFromDataName;
        private string minimumDataName;
        private string maximumDataName;
        private bool autoSelectOnFocus = false;
        private bool doNotFormatWholeNumber;
        private bool allowNullValue;
        private string cssClass;
        private string watermarkText = string.Empty;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The field is passed by ref together with useFormFont, so the helper can replace the
            // stored value during a read, and the result depends on UseFormFont.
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
        [PropertyClassification(49, "Define Min And Max", "Setup Data")]
        public bool UseMinMax
        {
            get { return this.useMinMax; }
            set
            {
                // Notifies only on an actual change, whereas Minimum, Maximum and InitialValue
                // notify on every set.
                if (this.useMinMax != value)
                {
                    this.useMinMax = value;
                    this.OnPropertyChanged("UseMinMax");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(50, "Minimum", "Setup Data")]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        public int Minimum
        {
            get => this.minimum;
            set
            {
                // No comparison with maximum or initialValue is made here; all three related names
                // are notified so anything depending on the range gets the new value.
                this.minimum = value;
                this.OnPropertyChanged("Minimum");
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("InitialValue");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(60, "Maximum", "Setup Data")]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        public int Maximum
        {
            get => this.maximum;
            set
            {
                this.maximum = value;
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("Minimum");
                this.OnPropertyChanged("InitialValue");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyClassification(50, "Get Minimum And Maximum From DataName", "Setup Data")]
        public bool GetMinMaxFromDataName
        {
            get { return this.getMinMaxFromDataName; }
            set
            {
                if (this.getMinMaxFromDataName != value)
                {
                    this.getMinMaxFromDataName = value;
                    this.OnPropertyChanged("GetMinMaxFromDataName");
                }
            }
        }

        [WritableValue]
        [PropertyClassification(51, "Minimum DataName", "Setup Data")]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, false)]
        public string MinimumDataName
        {
            get { return this.minimumDataName; }
            set
            {
                this.minimumDataName = value;
                this.OnPropertyChanged("MinimumDataName");
            }
        }

        [WritableValue]
        [PropertyClassification(61, "Maximum DataName", "Setup Data")]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, false)]
        public string MaximumDataName
        {
            get { return this.maximumDataName; }
            set
            {
                this.maximumDataName = value;
                this.OnPropertyChanged("MaximumDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(70, "Initial Value", "Setup Data")]
        [PropertyHiddenByValue("AutoPopulate", false, true)]
        public double InitialValue
        {
            get => this.initialValue;
            set
            {
                // Not clamped to the range: with Minimum 0 and Maximum 10, an InitialValue of 15
                // is stored as 15.
                this.initialValue = value;
                this.OnPropertyChanged("InitialValue");
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("Minimum");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(80, "Increment", "Setup Data")]
        [NumberAboveRule(0)]
        public double Increment
        {
            get => this.increment;
            set
            {
                // Any value is stored, including 0 or a negative number; NumberAboveRule(0) is the
                // only bound shown, and it is not checked in this setter.
                this.increment = value;
                this.OnPropertyChanged("Increment");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(81, "Is Editable", "Setup Data")]
        public bool IsEditable
        {
            get => this.isEditable;
            set
            {
                this.isEditable = value;
                this.OnPropertyChanged("IsEditable");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(81, "Do Not Format Whole Number", "Setup Data")]
        public bool DoNotFormatWholeNumber
        {
            get => this.doNotFormatWholeNumber;
            set
            {
                this.doNotFormatWholeNumber = value;
                this.OnPropertyChanged("DoNotFormatWholeNumber");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(82, "Allow Null Value", "Setup Data")]
        public bool AllowNullValue
        {
            get => this.allowNullValue;
            set
            {
                this.allowNullValue = value;
                this.OnPropertyChanged("AllowNullValue");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Data Name", DataCategoryName)]
        [PropertyEditor(
            "Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
            "FormDataPickerEditor")]
        public override string DataName
        {
            get { return this.dataName; }
            set
            {
                // Also notifies InputData and OutcomeScenarios, names of members not declared in
                // this class.
                this.dataName = value;
                this.OnPropertyChanged("DataName");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyClassification(110, "Output Type", DataCategoryName)]
        public virtual NumericBoxOutputType OutputType
        {
            get => this.outputType;
            set
            {
                // Also notifies OutcomeScenarios, the same name the DataName setter raises.
                this.outputType = value;
                this.OnPropertyChanged("OutputType");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public bool OutputAsInt
        {
            get => this.outputAsInt;
            set
            {
                this.outputAsInt = value;
                // Setting true switches OutputType through its property, which raises the
                // OutputType and OutcomeScenarios notifications. Setting false leaves OutputType
                // as it is, and this setter never notifies OutputAsInt itself.
                if (this.outputAsInt)
                {
                    this.OutputType = NumericBoxOutputType.OutputAsInt;
                }
            }
        }

        [WritableValue]
        [PropertyClassification(12, "Output only", DataCategoryName)]
        public bool OutputOnly
        {
            get => this.outputOnly;
            set
            {
                // Also notifies InputData, the same name DataName raises.
                this.outputOnly = value;
                this.OnPropertyChanged("OutputOnly");
                this.OnPropertyChanged("InputData");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Format", DataCategoryName)]
        public NumberFormatOptions FormatOptions
        {
            get
            {
                return this.formatOptions;
            }

            set
            {
                // Equality guard: assigning the current value raises no notification.
                if (this.formatOptions != value)
                {
                    this.formatOptions = value;
                    this.OnPropertyChanged("FormatOptions");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Decimal Digits", DataCategoryName)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Numeric, false)]
        public int DecimalDigits
        {
            get
            {
                // With no explicit value, the current UI culture's digit count is returned but not
                // stored, so the result follows culture changes.
                if (!this.decimalDigits.HasValue)
                {
                    return CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalDigits;
                }

                // Values above 20 are clamped and written back into the field during the read,
                // without a notification. For example, a stored 25 reads as 20 and stays 20;
                // negative values are returned unchanged.
                if (this.decimalDigits.HasValue && this.decimalDigits.Value > 20)
                {
                    this.decimalDigits = 20;
                }

                return this.decimalDigits.GetValueOrDefault();
            }

            set
            {
                // The nullable field is compared with an int, so the first assignment always
                // stores, even one equal to the culture default. From then on the culture no
                // longer affects the result.
                if (this.decimalDigits != value)
                {
                    this.decimalDigits = value;
                    this.OnPropertyChanged("DecimalDigits");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Show Number Group Separator", DataCategoryName)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Numeric, false)]
        public bool UseNumberGroupSeparator
        {
            get
            {
                // Unset means separators are shown only when CurrentUICulture has a non-empty
                // group separator.
                if (!this.useNumberGroupSeparator.HasValue)
                {
                    return !string.IsNullOrEmpty(CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator);
                }

                return this.useNumberGroupSeparator.GetValueOrDefault();
            }

            set
            {
                // Stores and notifies on every set, even when the value is unchanged.
                this.useNumberGroupSeparator = value;
                this.OnPropertyChanged("UseNumberGroupSeparator");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Number Group Separator", DataCategoryName)]
        [PropertyHiddenByValue("UseNumberGroupSeparator", false, true)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Numeric, false)]
        public string NumberGroupSeparator
        {
            get
            {
                // Only null falls back to the culture separator; an explicitly stored empty string
                // is returned as is.
                return this.numberGroupSeparator ?? CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator;
            }

            set
            {
                this.numberGroupSeparator = value;
                this.OnPropertyChanged("NumberGroupSeparator");
            }
        }

        [ClientOption]
        [PropertyClassification(100, "Auto Select on Focus", "Setup Data")]
        [WritableValue]
        public bool AutoSelectOnFocus
        {
            get
            {
                return this.autoSelectOnFocus;
            }

            set
            {
                // Returns early on an unchanged value so no notification is raised.
                if (this.autoSelectOnFocus == value) return;
                this.autoSelectOnFocus = value;
                this.OnPropertyChanged("AutoSelectOnFocus");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(82, "AutoPopulate", "Setup Data")]
        public bool AutoPopulate
        {
            get => this.autoPopulate;
            set
            {
                this.autoPopulate = value;
                this.OnPropertyChanged("AutoPopulate");
            }
        }

        /// <summary>
        /// Both are auto-properties in the override, so their values live in this class's own
        /// backing fields rather than going through the base implementation.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput { get; set; }

        [PropertyHidden]
        public override object DefaultValue { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get { return this.cssClass; }
            set
            {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Watermark", "View")]
        public string WatermarkText
        {
            get
            {
                return this.watermarkText;
            }

            set
            {
                // Only WatermarkText is passed to ChangeProperty; no related name is notified.
                this.ChangeProperty(ref this.watermarkText, value, "WatermarkText");
            }
        }

        public override SilverFormEvent[] ProvidedEvents
        {
            get
            {
                // A new three-element array is built on every read.
                return new[] { SilverFormEvents.StoppedTyping, SilverFormEvents.ValueChanged, SilverFormEvents.Exit };
            }
        }

        /// <summary>
        /// An auto-property, so setting it raises no change notification, unlike most properties
        /// here.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }

        [ClientOption]
        public string GroupSeprator
        {
            get
            {
                // Any format other than Numeric uses the per-user culture's separator and ignores
                // the two separator settings. Numeric uses those settings, whose fallbacks come
                // from CurrentUICulture. Example: Numeric with nothing set and a UI culture
                // separator of "," yields ","; with UseNumberGroupSeparator false it yields an
                // empty string.
                if (this.FormatOptions != NumberFormatOptions.Numeric)
                {
                    return this.UserCulture.NumberFormat.NumberGroupSeparator;
                }

                return this.UseNumberGroupSeparator ? this.NumberGroupSeparator : string.Empty;
            }
        }

        [ClientOption]
        public string DecimalSeprator
        {
            // Always taken from the per-user culture; this class has no setting for it.
            get { return this.UserCulture.NumberFormat.NumberDecimalSeparator; }
        }

        [ClientOption]
        public int NumberOfDecimalDigits
        {
            get
            {
                // Integer output is checked first, so OutputAsInt gives 0 digits even when the
                // format is Currency.
                if (this.OutputType == NumericBoxOutputType.OutputAsInt)
                {
                    return 0;
                }
                // Currency uses the user culture's NumberDecimalDigits and ignores the
                // DecimalDigits setting.
                if (FormatOptions == NumberFormatOptions.Currency)
                {
                    return this.UserCulture.NumberFormat.NumberDecimalDigits;
                }

                // Every other format uses DecimalDigits, so the cap of 20 and the CurrentUICulture
                // fallback apply. For example, decimal output, a Numeric format, DecimalDigits
                // unset and a UI culture with 2 digits give 2.
                return this.DecimalDigits;
            }
        }

        /// <summary>
        /// Looked up through UserSpecificCache on every access; nothing is kept in this class.
        /// </summary>
        private CultureInfo UserCulture => UserSpecificCache.GetUserCulture();
    }
}
