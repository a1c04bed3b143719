/*
 * Holds the design settings and runtime value of a numeric input box, and moves that value between
 * flow data, the client and server state. The output type, format and min/max settings feed
 * computed client options (digit count, separators) and both validation passes. Values come in
 * through ConsumeData and SetDataValueFromFlow, which both use SetControlValue to clamp the value
 * to the range; ClientData and SetServerStateData store values unclamped. Values go out through
 * GetNumberBoxValue, which parses the stored object into the chosen numeric type. Bounds can also
 * come from two other data names, and ConsumeData must write them before it clamps the incoming
 * value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    /// <summary>
    /// Extends BaseNumberBoxLookAndFeelProvider; Minimum, Maximum, SetValue, InputData and the data
    /// exchange members override base members, and the formatting and range settings are added
    /// here.
    /// </summary>
    [Welnotec.Components.ClientOptionProvider]
    [Writable]
    public class NumberBoxLookAndFeelProvider : BaseNumberBoxLookAndFeelProvider
    {
        public const string NAME = "Number Box";
        /// <summary>
        /// Category label shared by every PropertyClassification attribute in this class.
        /// </summary>
        public const string SetupCateoryName = "Look And Feel";
        public NumberBoxLookAndFeelProvider() { }
        /// <summary>
        /// The owning component id passed to the base becomes the key that GetServerStateData and
        /// SetServerStateData use.
        /// </summary>
        public NumberBoxLookAndFeelProvider(String owningComponentId)
            : base(owningComponentId)
        {
        }

        /// <summary>
        /// Backs OutputAsInt; setting that property to true also switches OutputType, while setting
        /// it to false leaves OutputType as it was.
        /// </summary>
        private bool outputAsInt;
        /// <summary>
        /// Defaults to decimal, so GetNumberBoxValue parses with decimal.TryParse until another
        /// type is chosen.
        /// </summary>
        private NumericBoxOutputType outputType = NumericBoxOutputType.OutputAsDecimal;
        [WritableValue]
        [PropertyClassification(6, "Output Type", new[] { SetupCateoryName })]
        [ClientOption]
        public virtual NumericBoxOutputType OutputType
        {
            get
            {
                return outputType;
            }
            // Also announces OutcomeScenarios, because the scenarios declare DataName with the CLR
            // type picked from OutputType (Int32, Decimal or double).
            set
            {
                this.outputType = value;
                OnPropertyChanged(nameof(OutputType));
                OnPropertyChanged(nameof(OutcomeScenarios));
            }
        }

        [WritableValue]
        [PropertyHidden]
        public bool OutputAsInt
        {
            get
            {
                return outputAsInt;
            }
            set
            {
                outputAsInt = value;
                // Only true is passed on: it forces OutputType to OutputAsInt, whose setter raises
                // the notifications; false changes only this flag and raises nothing.
                if (outputAsInt)
                {
                    OutputType = NumericBoxOutputType.OutputAsInt;
                }
            }
        }

        private NumberFormatOptions formatOptions;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Format", new[] { SetupCateoryName })]
        public virtual NumberFormatOptions FormatOptions
        {
            get
            {
                return formatOptions;
            }
            set
            {
                // Notifies only on an actual change, so assigning the same option again is silent.
                if (formatOptions != value)
                {
                    this.formatOptions = value;
                    OnPropertyChanged(nameof(FormatOptions));
                }
            }
        }

        /// <summary>
        /// Null means not set; the getter then falls back to a culture value.
        /// </summary>
        int? decimalDigits;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Decimal Digits", new[] { SetupCateoryName })]
        [PropertyHiddenByValue(nameof(FormatOptions), NumberFormatOptions.Custom, false)]
        public virtual int DecimalDigits
        {
            get
            {
                // Unset digits come from CurrentUICulture's CurrencyDecimalDigits, which can
                // differ from the user culture that NumberOfDecimalDigits consults under the
                // Default format.
                if (!decimalDigits.HasValue)
                    return CultureInfo.CurrentUICulture.NumberFormat.CurrencyDecimalDigits;
                // A stored value above 20 is lowered to 20 and written back to the field without a
                // notification, e.g. 25 reads as 20 and stays 20.
                if (decimalDigits.HasValue && decimalDigits.Value > 20)
                    decimalDigits = 20;
                return decimalDigits ?? default(int);
            }
            set
            {
                // The nullable field compared with an int: the first assignment always counts as a
                // change, even if it equals the culture fallback, because the field is still null.
                if (decimalDigits != value)
                {
                    decimalDigits = value;
                    OnPropertyChanged(nameof(DecimalDigits));
                }
            }
        }

        /// <summary>
        /// Null means unset; the getter then reports whether the current UI culture has a non-empty
        /// group separator.
        /// </summary>
        bool? useNumberGroupSeparator;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "Show Number Group Separator", new[] { SetupCateoryName })]
        [PropertyHiddenByValue(nameof(FormatOptions), NumberFormatOptions.Custom, false)]
        public virtual bool UseNumberGroupSeparator
        {
            get
            {
                if (!useNumberGroupSeparator.HasValue)
                    return !string.IsNullOrEmpty((CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator));
                return useNumberGroupSeparator ?? default(bool);
            }
            set
            {
                useNumberGroupSeparator = value;
                OnPropertyChanged(nameof(UseNumberGroupSeparator));
            }
        }
        /// <summary>
        /// Only null falls back to the current UI culture's separator; an empty string is kept and
        /// returned as set.
        /// </summary>
        string numberGroupSeparator;
        [ClientOption]
        [PropertyClassification(10, "Number Group Separator", new[] { SetupCateoryName })]
        [WritableValue]
        [PropertyHiddenByValue(nameof(UseNumberGroupSeparator), false, true)]
        [PropertyHiddenByValue(nameof(FormatOptions), NumberFormatOptions.Custom, false)]
        public virtual string NumberGroupSeparator
        {
            get
            {
                if (numberGroupSeparator == null)
                    return CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator;
                else
                    return numberGroupSeparator;
            }
            set
            {
                numberGroupSeparator = value;
                OnPropertyChanged(nameof(NumberGroupSeparator));
            }
        }
        /// <summary>
        /// When false, SetControlValue does no clamping and neither validation method checks the
        /// range.
        /// </summary>
        bool useMinMax;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Define Min And Max", new[] { SetupCateoryName })]
        public virtual bool UseMinMax
        {
            get
            {
                return useMinMax;
            }
            set
            {
                if (useMinMax != value)
                {
                    useMinMax = value;
                    OnPropertyChanged(nameof(UseMinMax));
                }
            }
        }

        /// <summary>
        /// Starts at 0; in the from-data-name mode ConsumeData writes it directly, bypassing the
        /// setter.
        /// </summary>
        int minimum;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(13, "Minimum", new[] { SetupCateoryName })]
        [PropertyHiddenByValue(nameof(GetMinMaxFromDataName), true, true)]
        [PropertyHiddenByValue(nameof(UseMinMax), true, false)]
        public override int Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                // While UseMinMax and GetMinMaxFromDataName are both on, the incoming value is
                // ignored and 0 is stored; ConsumeData later fills the real bound from
                // MinimumDataName.
                if (UseMinMax && GetMinMaxFromDataName)
                {
                    minimum = 0;
                }
                else
                {
                    minimum = value;
                }
                // Both bounds are announced on every set, whether or not the value changed;
                // GetValidationIssues judges them as a pair.
                OnPropertyChanged(nameof(Minimum));
                OnPropertyChanged(nameof(Maximum));
            }
        }
        /// <summary>
        /// Defaults to int.MaxValue, so with UseMinMax on and nothing else set the range is 0 to
        /// int.MaxValue.
        /// </summary>
        int maximum = int.MaxValue;
        [ClientOption]
        [PropertyClassification(14, "Maximum", new[] { SetupCateoryName })]
        [PropertyHiddenByValue(nameof(UseMinMax), true, false)]
        [PropertyHiddenByValue(nameof(GetMinMaxFromDataName), true, true)]
        [WritableValue]
        public override int Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                // Same rule as Minimum: in the from-data-name mode the value given is replaced by
                // int.MaxValue.
                if (UseMinMax && GetMinMaxFromDataName)
                {
                    maximum = int.MaxValue;
                }
                else
                {
                    maximum = value;
                }
                OnPropertyChanged(nameof(Maximum));
                OnPropertyChanged(nameof(Minimum));
            }
        }

        bool getMinMaxFromDataName;
        [WritableValue]
        [PropertyHiddenByValue(nameof(UseMinMax), true, false)]
        [PropertyClassification(12, "Get Minimum And Maximum From DataName", new[] { SetupCateoryName })]
        public virtual bool GetMinMaxFromDataName
        {
            get
            {
                return getMinMaxFromDataName;
            }
            set
            {
                if (getMinMaxFromDataName != value)
                {
                    getMinMaxFromDataName = value;
                    OnPropertyChanged(nameof(GetMinMaxFromDataName));
                }
                // Runs on every set, not only on a change. The field is assigned first, so with
                // UseMinMax on the bound setters see the mode and force 0 and int.MaxValue;
                // turning the mode off leaves the bounds as they were.
                if (getMinMaxFromDataName)
                {
                    Minimum = 0;
                    Maximum = int.MaxValue;
                }
            }
        }

        /// <summary>
        /// Names the flow entry that ConsumeData reads as the lower bound; InputData declares it as
        /// an int input.
        /// </summary>
        string minimumDataName;
        [WritableValue]
        [PropertyClassification(15, "Minimum DataName", new[] { SetupCateoryName })]
        [PropertyHiddenByValue(nameof(UseMinMax), true, false)]
        [PropertyHiddenByValue(nameof(GetMinMaxFromDataName), true, false)]
        public virtual string MinimumDataName
        {
            get
            {
                return minimumDataName;
            }
            set
            {
                this.minimumDataName = value;
                OnPropertyChanged(nameof(MinimumDataName));
            }
        }

        /// <summary>
        /// Names the flow entry that ConsumeData reads as the upper bound; InputData declares it
        /// ahead of the minimum name.
        /// </summary>
        string maximumDataName;
        [WritableValue]
        [PropertyClassification(16, "Maximum DataName", new[] { SetupCateoryName })]
        [PropertyHiddenByValue(nameof(UseMinMax), true, false)]
        [PropertyHiddenByValue(nameof(GetMinMaxFromDataName), true, false)]
        public virtual string MaximumDataName
        {
            get
            {
                return maximumDataName;
            }
            set
            {
                this.maximumDataName = value;
                OnPropertyChanged(nameof(MaximumDataName));
            }
        }

        bool doNotFormatWholeNumber;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Do Not Format Whole Number", new[] { SetupCateoryName })]
        public virtual bool DoNotFormatWholeNumber
        {
            get
            {
                return doNotFormatWholeNumber;
            }
            set
            {
                doNotFormatWholeNumber = value;
                OnPropertyChanged(nameof(DoNotFormatWholeNumber));
            }
        }
        bool allowNullValue = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(21, "Allow Null Value", new[] { SetupCateoryName })]
        [PropertyHidden]
        public virtual bool AllowNullValue
        {
            get
            {
                return allowNullValue;
            }
            set
            {
                allowNullValue = value;
                OnPropertyChanged(nameof(AllowNullValue));
            }
        }

        bool autoSelectOnFocus;
        [ClientOption]
        [PropertyClassification(22, "Auto Select on Focus", new[] { SetupCateoryName })]
        [WritableValue]
        public virtual bool AutoSelectOnFocus
        {
            get
            {
                return autoSelectOnFocus;
            }
            set
            {
                if (autoSelectOnFocus != value)
                {
                    autoSelectOnFocus = value;
                    OnPropertyChanged(nameof(AutoSelectOnFocus));
                }
            }
        }

        /// <summary>
        /// Computed option: 0 for integer output; otherwise the user culture's NumberDecimalDigits
        /// under the Default format, or DecimalDigits for any other format. Example: decimal
        /// output, Custom format and DecimalDigits unset gives CurrentUICulture's
        /// CurrencyDecimalDigits.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public virtual int NumberOfDecimalDigits
        {
            get
            {
                if (OutputType == NumericBoxOutputType.OutputAsInt)
                {
                    return 0;
                }

                if (FormatOptions == NumberFormatOptions.Default)
                {
                    // The culture comes from AccountService for the current user context, not from
                    // CurrentUICulture as in the DecimalDigits fallback.
                    return AccountService.GetUserCulture(UserContextHolder.GetCurrent()).NumberFormat.NumberDecimalDigits;
                }
                else
                {
                    return DecimalDigits;
                }
            }
        }

        [ClientOption]
        [PropertyHidden]
        public virtual string GroupSeprator
        {
            get
            {
                // Any non-Custom format uses the user culture's separator; only Custom consults
                // UseNumberGroupSeparator, returning an empty string when it is off and
                // NumberGroupSeparator otherwise.
                if (FormatOptions != NumberFormatOptions.Custom)
                {
                    return AccountService.GetUserCulture(UserContextHolder.GetCurrent()).NumberFormat.NumberGroupSeparator;
                }
                else
                {
                    if (!UseNumberGroupSeparator)
                        return string.Empty;
                    return NumberGroupSeparator;
                }
            }
        }

        [ClientOption]
        [PropertyHidden]
        public virtual string DecimalSeprator
        {
            get
            {
                // Always taken from the user culture; no setting in this class overrides the
                // decimal separator.
                return AccountService.GetUserCulture(UserContextHolder.GetCurrent()).NumberFormat.NumberDecimalSeparator;
            }
        }
        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        [PropertyClassification(19, "Is Editable", new[] { SetupCateoryName })]
        public virtual bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        /// <summary>
        /// Backing field for IsEditable above; starts true.
        /// </summary>
        bool isEditable = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(23, "AutoPopulate", new[] { SetupCateoryName })]
        [PropertyHidden]
        public virtual bool AutoPopulate
        {
            get
            {
                return autoPopulate;
            }
            set
            {
                autoPopulate = value;
                OnPropertyChanged(nameof(AutoPopulate));
            }
        }
        /// <summary>
        /// Backing field for AutoPopulate above; starts true.
        /// </summary>
        bool autoPopulate = true;

        //value
        [PropertyHidden]
        public object ValueObject { get; set; }

        /// <summary>
        /// Converts ValueObject into the type chosen by OutputType; ProduceData, GetServerData,
        /// ClientData and GetServerStateData all send their values through here.
        /// </summary>
        public object GetNumberBoxValue()
        {
            // Null passes through unchanged, so a cleared box produces null rather than 0.
            if (ValueObject == null)
            {
                return ValueObject;
            }

            // Remains a boxed int 0 when parsing fails or OutputType matches no case, e.g. "abc"
            // yields 0 for every output type.
            object result = 0;
            // Convert.ToString and TryParse both use the current culture, so a stored 1.5 goes
            // through "1.5", or "1,5" under a comma culture, and parses back.
            string value = Convert.ToString(ValueObject);
            double doubleVal;
            switch (OutputType)
            {
                case NumericBoxOutputType.OutputAsDouble:
                    if (double.TryParse(value, out doubleVal))
                    {
                        result = doubleVal;
                    }
                    break;
                case NumericBoxOutputType.OutputAsInt:
                    if (double.TryParse(value, out doubleVal))
                    {
                        // Out-of-range doubles saturate: 3e9 becomes int.MaxValue and -3e9 becomes
                        // int.MinValue, so Convert.ToInt32 never sees a value it would reject with
                        // an OverflowException.
                        if (doubleVal < int.MinValue)
                        {
                            result = int.MinValue;
                        }
                        else if (doubleVal > int.MaxValue)
                        {
                            result = int.MaxValue;
                        }
                        else
                        {
                            // Convert.ToInt32 rounds half to even: 2.5 gives 2 and 3.5 gives 4.
                            result = Convert.ToInt32(doubleVal);
                        }
                    }
                    break;
                case NumericBoxOutputType.OutputAsDecimal:
                    decimal decimalVal;
                    if (decimal.TryParse(value, out decimalVal))
                    {
                        result = decimalVal;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns true only when DataUtilities.IsSame reports the new value differs; the value is
        /// stored as given, with no clamping or conversion.
        /// </summary>
        protected override bool SetValue(object value)
        {
            if (!TorveNor.Utilities.Data.DataUtilities.IsSame(ValueObject, value))
            {
                ValueObject = value;
                return true;
            }
            return false;
        }

        public void SetControlValue(object value)
        {
            if (value == null)
            {
                ValueObject = value;
            }
            else
            {
                // Only with UseMinMax on is the value checked. The original object is kept when it
                // lies in range; outside it, the int bound replaces it.
                if (UseMinMax)
                {
                    var doublePortedValue = Convert.ToDouble(value);
                    // Maps the value onto a long for comparison with the int bounds: below the int
                    // range it becomes int.MinValue - 1 and above it int.MaxValue + 1, outside any
                    // possible bound. Example: 3e9 with Maximum 100 gives 2147483648, so the value
                    // becomes 100.
                    long intPortedvalue = doublePortedValue < int.MinValue ? (long)int.MinValue - 1
                        : doublePortedValue > int.MaxValue ? (long)int.MaxValue + 1
                        : Convert.ToInt32(value);
                    // The comparison uses the rounded integer, so with Maximum 10 an input of 10.4
                    // rounds to 10, passes, and 10.4 itself is stored.
                    if (intPortedvalue < Minimum)
                    {
                        value = Minimum;
                    }
                    else if (intPortedvalue > Maximum)
                    {
                        value = Maximum;
                    }
                }
                ValueObject = value;
            }
        }

        /// <summary>
        /// A new array of the four triggers is built on every read.
        /// </summary>
        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[] {
                    FormTriggerType.Enter,
                    FormTriggerType.Exit,
                    FormTriggerType.ValueChanged,
                FormTriggerType.StoppedTyping};
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                var dataDescriptions = new List<DataDescription>();
                // The main value is declared as a double input whatever OutputType is, and only
                // for a box that is neither output-only nor static and has a non-blank DataName.
                if (!OutputOnly && !StaticInput && !string.IsNullOrWhiteSpace(DataName))
                {
                    dataDescriptions.Add(new DataDescription(typeof(double), DataName, false, true, true));
                }
                // Bound names are declared, maximum first, only in the from-data-name mode and
                // only when non-empty.
                if (UseMinMax && GetMinMaxFromDataName)
                {
                    if (!string.IsNullOrEmpty(MaximumDataName))
                    {
                        dataDescriptions.Add(new DataDescription(new QuameVex(typeof(int)), MaximumDataName));
                    }
                    if (!string.IsNullOrEmpty(MinimumDataName))
                    {
                        dataDescriptions.Add(new DataDescription(new QuameVex(typeof(int)), MinimumDataName));
                    }
                }
                return dataDescriptions.ToArray();
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Base issues come first; the checks below append to them.
            var issues = new List<ValidationIssue>(base.GetValidationIssues());
            // Equal bounds are rejected too: Minimum 5 and Maximum 5 add one fatal issue on each
            // property.
            if (UseMinMax && Minimum >= Maximum)
            {
                issues.Add(new ValidationIssue(Minimum, "Minimum cannot be greater than or equal to Maximum", null, BreakLevel.Fatal, nameof(Minimum)));
                issues.Add(new ValidationIssue(Maximum, "Maximum cannot be less than or equal to Minimum", null, BreakLevel.Fatal, nameof(Maximum)));
            }
            if (FormatOptions == NumberFormatOptions.Custom)
            {
                // Checked only under the Custom format; the allowed 0 to 20 matches the cap the
                // DecimalDigits getter applies.
                if (DecimalDigits > 20 || DecimalDigits < 0)
                {
                    issues.Add(new ValidationIssue(DecimalDigits, "Please enter a value between 0 and 20", null, BreakLevel.Fatal, nameof(DecimalDigits)));
                }
            }
            return issues.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues());
            // The value is checked in its string form and parsed per OutputType with the current
            // culture.
            var value = Convert.ToString(ValueObject);
            var rangeError = "Number should be between {0} and {1}";
            if (!string.IsNullOrEmpty(value))
            {
                switch (OutputType)
                {
                    case NumericBoxOutputType.OutputAsInt:
                        int intValue;
                        // Text that is not a whole int, e.g. "2.5" or "3000000000", gets the
                        // message with the full int range.
                        if (!int.TryParse(value, out intValue))
                        {
                            issues.Add(new ValidationIssue(this, string.Format(rangeError, int.MinValue, int.MaxValue), null, BreakLevel.Fatal));
                        }
                        else if (UseMinMax && (intValue < Minimum || intValue > Maximum))
                        {
                            issues.Add(new ValidationIssue(this, string.Format(rangeError, Minimum, Maximum), null, BreakLevel.Fatal));
                        }

                        break;
                    case NumericBoxOutputType.OutputAsDecimal:
                        decimal decimalValue;
                        if (!Decimal.TryParse(value, out decimalValue))
                        {
                            issues.Add(new ValidationIssue(this, string.Format(rangeError, Decimal.MinValue, Decimal.MaxValue), null, BreakLevel.Fatal));
                        }
                        else if (UseMinMax && (decimalValue < Minimum || decimalValue > Maximum))
                        {
                            issues.Add(new ValidationIssue(this, string.Format(rangeError, Minimum, Maximum), null, BreakLevel.Fatal));
                        }

                        break;
                    case NumericBoxOutputType.OutputAsDouble:
                        double doubleValue;
                        if (!double.TryParse(value, out doubleValue))
                        {
                            issues.Add(new ValidationIssue(this, string.Format(rangeError, double.MinValue, double.MaxValue), null, BreakLevel.Fatal));
                        }
                        else if (UseMinMax && (doubleValue < Minimum || doubleValue > Maximum))
                        {
                            issues.Add(new ValidationIssue(this, string.Format(rangeError, Minimum, Maximum), null, BreakLevel.Fatal));
                        }

                        break;

                }
            }
            else
            {
                // Reached for a null or empty value: an issue is added only when the box is
                // required on some output, using the text and arguments from
                // GetRuntimeErrorMessage.
                if (string.IsNullOrEmpty(Convert.ToString(ValueObject) ?? string.Empty) && !ArrayUtilities.IsEmpty(RequiredOnOutputs))
                {
                    string[] values;
                    issues.Add(new ValidationIssue(this, GetRuntimeErrorMessage(out values), values));
                }
            }
            return issues.ToArray();
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // Bounds are written straight into the fields because the Minimum and Maximum setters
            // would force 0 and int.MaxValue in this mode; reading them first lets SetControlValue
            // below clamp against the new bounds.
            if (UseMinMax && GetMinMaxFromDataName)
            {
                // A missing or null entry keeps the previous bound; Convert.ToInt32 rounds half to
                // even, so 7.5 becomes 8.
                if (!string.IsNullOrEmpty(MaximumDataName) && data.ContainsKey(MaximumDataName) && data[MaximumDataName] != null)
                {
                    maximum = Convert.ToInt32(data[MaximumDataName]);
                }
                if (!string.IsNullOrEmpty(MinimumDataName) && data.ContainsKey(MinimumDataName) && data[MinimumDataName] != null)
                {
                    minimum = Convert.ToInt32(data[MinimumDataName]);
                }
            }
            if (!string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                SetControlValue(data[DataName]);
            }
            else
            {
                // Without a matching DataName entry the value is cleared, unless the box is
                // static, in which case it takes NumberValue.
                if (!StaticInput)
                {
                    SetControlValue(null);
                }
                else
                {
                    SetControlValue(NumberValue);
                }
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> results = new List<OutcomeScenarioData>();
                // No scenario is declared without a non-blank DataName.
                if (!string.IsNullOrWhiteSpace(DataName))
                {
                    DecisionsType output;
                    // The declared type follows OutputType; anything other than int or decimal
                    // falls back to double.
                    switch (OutputType)
                    {
                        case NumericBoxOutputType.OutputAsInt:
                            output = new QuameVex(typeof(Int32));
                            break;
                        case NumericBoxOutputType.OutputAsDecimal:
                            output = new QuameVex(typeof(Decimal));
                            break;
                        default:
                            output = new QuameVex(typeof(double));
                            break;
                    }
                    if (output != null)
                    {
                        foreach (var required in RequiredOnOutputs ?? new string[0])
                        {
                            results.Add(
                                new OutcomeScenarioData(
                                    required,
                                    new DataDescription(output, DataName)
                                    )
                                );
                        }
                        // Optional outputs skip names already required, so an output listed in
                        // both appears once, as required.
                        foreach (var optional in (OptionalOnOutputs ?? new string[0]).Except(RequiredOnOutputs ?? new string[0]))
                        {
                            results.Add(
                                new OutcomeScenarioData(
                                    optional,
                                    new DataDescription(output, DataName, false, true)
                                    )
                                );
                        }
                    }
                }
                return results.ToArray();
            }
        }

        public override Dictionary<string, object> ProduceData()
        {
            // Produces a single entry under DataName, or an empty dictionary when DataName is null;
            // the value is converted to the output type.
            if (DataName == null)
                return new Dictionary<string, object>();
            // GetNumberBoxValue returns null for an empty box, so the entry is present with a null
            // value.
            return new Dictionary<string, object>() { { DataName, GetNumberBoxValue() } };
        }

        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                // Sends one pair under DataName holding the converted value.
                return new DataPair[]{
                    new DataPair(DataName, GetNumberBoxValue())
                };
            }
            set
            {
                if (value != null)
                {
                    // Takes the first pair whose Name equals DataName and stores its OutputValue
                    // directly, so client values skip SetControlValue's clamping.
                    var data = value.FirstOrDefault(s => s.Name == DataName);
                    if (data != null)
                    {
                        ValueObject = data.OutputValue;
                    }
                }
            }
        }

        public override DataPair[] GetServerStateData()
        {
            // Server state is keyed by OwningComponentId rather than DataName, and
            // SetServerStateData reads the same key back.
            return new DataPair[]{
                new DataPair(OwningComponentId, GetNumberBoxValue())
            };
        }

        public override void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(OwningComponentId))
            {
                var data = serverStateData[OwningComponentId];
                // Goes through SetValue, which stores without clamping; its changed flag is
                // discarded here.
                SetValue(data);
            }
        }

        public override bool SetServerData(IDictionary<string, object> serverData)
        {
            // Delegates to SetDataValueFromFlow and returns true whatever it did.
            SetDataValueFromFlow(serverData);
            return true;
        }

        public override IDictionary<string, object> GetServerData()
        {
            // Same shape as ProduceData: an empty dictionary without a DataName, otherwise one
            // converted entry.
            if (DataName == null)
                return new Dictionary<string, object>();
            return new Dictionary<string, object>()
            {
                {DataName, GetNumberBoxValue()}
            };
        }

        public override void SetDataValueFromFlow(IDictionary<string, object> data)
        {
            // Unlike ConsumeData, a missing entry leaves the current value untouched instead of
            // clearing it, and the bound data names are not read.
            if (!string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                SetControlValue(data[DataName]);
            }
        }
    }
}
