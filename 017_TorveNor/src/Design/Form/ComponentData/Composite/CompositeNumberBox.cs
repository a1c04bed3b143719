/*
 * Implements a numeric input form component that is configured at design time and exchanges its
 * value with the surrounding flow at run time. Configuration properties cover range, formatting,
 * output type and population, and their setters raise change notifications so dependent editors
 * and derived descriptions refresh. At run time ConsumeData loads ValueObject from incoming data,
 * applies InitialValue, and optionally reads bounds from other data names. NumberBoxValue converts
 * ValueObject to the selected numeric type and is the single source for ProduceData, ServerData,
 * ClientData and server state. InputData and OutcomeScenarios describe the expected and produced
 * data, while the two validation methods check design settings and the current value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Welnotec.Components;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public class CompositeNumberBox : BaseCompositeDataControl<object>, IComponentQuickEdit, IComponentReplacement, IControlDataToClientDataConverter, IRaiseValueChangeEventOnExit
    {
        /// <summary>
        /// Matches the short .NET type name exactly and case-sensitively. For example, "Int32" or
        /// "Byte" gives OutputAsInt, and "Double" gives OutputAsDouble. Any other name, including
        /// "Decimal", an unlisted integer name or null, falls to the default branch and gives
        /// OutputAsDecimal.
        /// </summary>
        public static NumericBoxOutputType GetOutputTypeFromTypeName(string typeName)
        {
            switch (typeName)
            {
                case "Int16":
                case "Int32":
                case "Int64":
                case "Byte":
                case "UInt64":
                    return NumericBoxOutputType.OutputAsInt;
                case "Single":
                case "Double":
                    return NumericBoxOutputType.OutputAsDouble;
                default:
                    return NumericBoxOutputType.OutputAsDecimal;
            }
        }

        /// <summary>
        /// Category label shared by the data-related properties in their PropertyClassification
        /// attributes.
        /// </summary>
        public const string DataCategoryName = "Common Properties";

        public CompositeNumberBox()
        {
            this.ComponentName = "NumberBox";
        }

        /// <summary>
        /// Together with maximum, this gives a default range of 0 to int.MaxValue. When UseMinMax
        /// is on and the bounds are never changed, negative values therefore fail runtime
        /// validation.
        /// </summary>
        private int minimum = 0;

        /// <summary>
        /// Raises a notification only on an actual change. The PropertyHiddenByValue attributes on
        /// the range properties key off this value, so toggling it shows or hides them.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(49, "Define Min And Max", new[] { "Setup Data" })]
        public bool UseMinMax
        {
            get
            {
                return this.useMinMax;
            }

            set
            {
                if (this.useMinMax != value)
                {
                    this.useMinMax = value;
                    OnPropertyChanged("UseMinMax");
                }
            }
        }

        /// <summary>
        /// The setter has no equality check and always notifies Maximum and InitialValue as well,
        /// so anything tied to the range is refreshed. When bounds come from data names,
        /// ConsumeData overwrites this value on every call.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(50, "Minimum", new[] { "Setup Data" })]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, true)]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        public int Minimum
        {
            get
            {
                return this.minimum;
            }

            set
            {
                this.minimum = value;
                OnPropertyChanged("Minimum");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("InitialValue");
            }
        }

        /// <summary>
        /// The default upper bound is int.MaxValue. ConsumeData also falls back to it when no
        /// maximum data name value is supplied.
        /// </summary>
        private int maximum = int.MaxValue;

        [ClientOption]
        [PropertyClassification(60, "Maximum", new[] { "Setup Data" })]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, true)]
        [WritableValue]
        public int Maximum
        {
            get
            {
                return this.maximum;
            }

            // Notifies Minimum and InitialValue too, mirroring the Minimum setter.
            set
            {
                this.maximum = value;
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
                OnPropertyChanged("InitialValue");
            }
        }

        /// <summary>
        /// Takes effect only together with UseMinMax. ConsumeData then reads the bounds from
        /// MinimumDataName and MaximumDataName, InputData requests those names, and the fixed
        /// Minimum and Maximum editors are hidden.
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyClassification(50, "Get Minimum And Maximum From DataName", new[] { "Setup Data" })]
        public bool GetMinMaxFromDataName
        {
            get
            {
                return this.getMinMaxFromDataName;
            }

            set
            {
                if (this.getMinMaxFromDataName != value)
                {
                    this.getMinMaxFromDataName = value;
                    OnPropertyChanged("GetMinMaxFromDataName");
                }
            }
        }

        /// <summary>
        /// A flow data name whose value ConsumeData converts with Convert.ToInt32 into Minimum.
        /// When the name is empty or absent from the data, Minimum resets to 0.
        /// </summary>
        [WritableValue]
        [PropertyClassification(51, "Minimum DataName", new[] { "Setup Data" })]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, false)]
        public string MinimumDataName
        {
            get
            {
                return this.minimumDataName;
            }

            set
            {
                this.minimumDataName = value;
                OnPropertyChanged("MinimumDataName");
            }
        }

        /// <summary>
        /// A flow data name whose value becomes Maximum in ConsumeData. When the name is empty or
        /// absent from the data, Maximum resets to int.MaxValue.
        /// </summary>
        [WritableValue]
        [PropertyClassification(61, "Maximum DataName", new[] { "Setup Data" })]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, false)]
        public string MaximumDataName
        {
            get
            {
                return this.maximumDataName;
            }

            set
            {
                this.maximumDataName = value;
                OnPropertyChanged("MaximumDataName");
            }
        }

        /// <summary>
        /// ConsumeData assigns this to ValueObject when AutoPopulate is on and no value arrived.
        /// The editor is hidden when AutoPopulate is false.
        /// </summary>
        private double initialValue = 0;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(70, "Initial Value", new[] { "Setup Data" })]
        [PropertyHiddenByValue("AutoPopulate", false, true)]
        public double InitialValue
        {
            get
            {
                return this.initialValue;
            }

            set
            {
                this.initialValue = value;
                OnPropertyChanged("InitialValue");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("Minimum");
            }
        }

        private double increment = 1;

        /// <summary>
        /// Step size sent to the client. The NumberAboveRule attribute is given 0 as its bound.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(80, "Increment", new[] { "Setup Data" })]
        [NumberAboveRule(0)]
        public double Increment
        {
            get
            {
                return this.increment;
            }

            set
            {
                this.increment = value;
                OnPropertyChanged("Increment");
            }
        }

        private bool isEditable = true;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(81, "Is Editable", new[] { "Setup Data" })]
        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            set
            {
                this.isEditable = value;
                OnPropertyChanged("IsEditable");
            }
        }

        private bool doNotFormatWholeNumber;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(81, "Do Not Format Whole Number", new[] { "Setup Data" })]
        public bool DoNotFormatWholeNumber
        {
            get
            {
                return this.doNotFormatWholeNumber;
            }

            set
            {
                this.doNotFormatWholeNumber = value;
                OnPropertyChanged("DoNotFormatWholeNumber");
            }
        }

        private bool allowNullValue;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(82, "Allow Null Value", new[] { "Setup Data" })]
        public bool AllowNullValue
        {
            get
            {
                return this.allowNullValue;
            }

            set
            {
                this.allowNullValue = value;
                OnPropertyChanged("AllowNullValue");
            }
        }

        /// <summary>
        /// The key used to read the value from incoming data and to write it out. The setter also
        /// notifies InputData and OutcomeScenarios, because both are built from this name.
        /// </summary>
        string dataName;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Data Name", new string[] { DataCategoryName })]
        [TorveNor.Design.Properties.PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                this.dataName = value;
                OnPropertyChanged("DataName");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        /// <summary>
        /// Selects the conversion in NumberBoxValue, the declared type in OutcomeScenarios and the
        /// parser in GetRuntimeValidationIssues.
        /// </summary>
        NumericBoxOutputType outputType = NumericBoxOutputType.OutputAsDecimal;

        [WritableValue]
        [PropertyClassification(110, "Output Type", new string[] { DataCategoryName })]
        [ClientOption]
        public virtual NumericBoxOutputType OutputType
        {
            get
            {
                return this.outputType;
            }

            // Notifies OutcomeScenarios, because the declared output type in the scenarios depends
            // on this value.
            set
            {
                this.outputType = value;
                OnPropertyChanged("OutputType");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        private bool outputAsInt;

        [WritableValue]
        [PropertyHiddenAttribute()]
        public bool OutputAsInt
        {
            get => this.outputAsInt;
            set
            {
                this.outputAsInt = value;
                if (this.outputAsInt)
                {
                    this.OutputType = NumericBoxOutputType.OutputAsInt;
                }
            }
        }

        /// <summary>
        /// When true, InputData stops requesting DataName, so the control only produces a value and
        /// never receives one.
        /// </summary>
        bool outputOnly;

        [WritableValue]
        [PropertyClassification(12, "Output only", new string[] { DataCategoryName })]
        public bool OutputOnly
        {
            get
            {
                return this.outputOnly;
            }
            set
            {
                this.outputOnly = value;
                OnPropertyChanged("OutputOnly");
                OnPropertyChanged("InputData");
            }
        }

        /// <summary>
        /// The nullable formatting fields use null to mean "not set", which makes the matching
        /// getters fall back to culture values.
        /// </summary>
        private bool useMinMax = false;
        private NumberFormatOptions formatOptions = NumberFormatOptions.Default;
        private int? decimalDigits = null;
        private bool? useNumberGroupSeparator = null;
        private string numberGroupSeparator = null;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Format", new string[] { DataCategoryName })]
        public NumberFormatOptions FormatOptions
        {
            get
            {
                return this.formatOptions;
            }
            set
            {
                if (this.formatOptions != value)
                {
                    this.formatOptions = value;
                    OnPropertyChanged("FormatOptions");
                }
            }
        }

        /// <summary>
        /// Visible only when FormatOptions is Custom.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Decimal Digits", new string[] { DataCategoryName })]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public int DecimalDigits
        {
            // When unset, the getter returns the current UI culture's currency decimal digits. A
            // stored value above 20 is clamped to 20 and written back to the field, so 25 reads
            // back as 20.
            get
            {
                if (!decimalDigits.HasValue)
                    return System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencyDecimalDigits;
                if (decimalDigits.HasValue && decimalDigits > 20)
                    decimalDigits = 20;
                return decimalDigits.Value;
            }
            set
            {
                if (decimalDigits != value)
                {
                    decimalDigits = value;
                    OnPropertyChanged("DecimalDigits");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Show Number Group Separator", new string[] { DataCategoryName })]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public bool UseNumberGroupSeparator
        {
            // When unset, the getter reports true exactly when the current UI culture defines a
            // non-empty group separator.
            get
            {
                if (!useNumberGroupSeparator.HasValue)
                    return !string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator);
                return useNumberGroupSeparator.Value;
            }
            set
            {
                useNumberGroupSeparator = value;
                OnPropertyChanged("UseNumberGroupSeparator");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Number Group Separator", new string[] { DataCategoryName })]
        [PropertyHiddenByValue("UseNumberGroupSeparator", false, true)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public string NumberGroupSeparator
        {
            // Only null falls back to the culture separator. An explicitly set empty string is
            // returned as is.
            get => numberGroupSeparator == null ? System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator : numberGroupSeparator;
            set
            {
                numberGroupSeparator = value;
                OnPropertyChanged("NumberGroupSeparator");
            }
        }

        bool autoSelectOnFocus;

        [ClientOption]
        [PropertyClassification(100, "Auto Select on Focus", new string[] { "Setup Data" })]
        [WritableValue]
        public virtual bool AutoSelectOnFocus
        {
            get
            {
                return this.autoSelectOnFocus;
            }
            set
            {
                if (this.autoSelectOnFocus == value)
                    return;
                this.autoSelectOnFocus = value;
                OnPropertyChanged("AutoSelectOnFocus");
            }
        }

        /// <summary>
        /// Defaults to true. When on, ConsumeData fills a missing value with InitialValue. When
        /// off, NumberBoxValue passes a null ValueObject through as null instead of converting it.
        /// </summary>
        private bool autoPopulate = true;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(82, "AutoPopulate", new string[] { "Setup Data" })]
        public bool AutoPopulate
        {
            get
            {
                return this.autoPopulate;
            }

            set
            {
                this.autoPopulate = value;
                OnPropertyChanged("AutoPopulate");
            }
        }

        bool getMinMaxFromDataName;
        string minimumDataName;
        string maximumDataName;

        /// <summary>
        /// Hidden from the property editor. Both overrides are plain auto-properties.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput
        {
            get;
            set;
        }

        [PropertyHidden]
        [ClientOption]
        public override object DefaultValue { get; set; }

        string watermarkText = string.Empty;
        [ClientOption]
        [WritableValue]
        [Welnotec.Components.TranslateValue]
        [PropertyClassification(20, "Watermark", new string[] { "View" })]
        public string WatermarkText
        {
            get { return this.watermarkText; }
            // Routes the change through the base ChangeProperty helper, which receives the backing
            // field by reference.
            set { this.ChangeProperty<string>(ref this.watermarkText, value); }
        }

        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                // Builds a new array on every read, listing the four trigger types this control
                // can raise.
                return new FormTriggerType[] { FormTriggerType.StoppedTyping, FormTriggerType.ValueChanged, FormTriggerType.Exit, FormTriggerType.Enter };
            }
        }

        /// <summary>
        /// Backing field for RaiseValueChangeEventOnlyOnExit, which is the member required by
        /// IRaiseValueChangeEventOnExit.
        /// </summary>
        bool raiseValueChangeEventOldOnly;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit
        {
            get { return this.raiseValueChangeEventOldOnly; }
            set { this.raiseValueChangeEventOldOnly = value; }
        }

        /// <summary>
        /// Produces data only for outcome paths listed in RequiredOnOutputs or OptionalOnOutputs.
        /// Any other path gets an empty dictionary.
        /// </summary>
        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1) ||
                (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1))
            {

                // When nulls are not allowed, a missing value is stored back as 0 before it is
                // read. This changes the control's own state, not just the output.
                if (!AllowNullValue && ValueObject == null)
                {
                    ValueObject = 0;
                }

                result.Add(this.DataName, this.NumberBoxValue);
            }

            return result;
        }

        /// <summary>
        /// Converts ValueObject through its string form, using the current culture on both the
        /// formatting and parsing side. A parse failure, or a null value when nulls are disallowed
        /// and AutoPopulate is on, yields the boxed int 0 whatever the OutputType is.
        /// </summary>
        private object NumberBoxValue
        {
            get
            {
                // Null is returned as null only when nulls are allowed or auto-population is off.
                // Otherwise null falls through, formats as an empty string and becomes 0.
                if (AllowNullValue || !AutoPopulate)
                {
                    if (ValueObject == null)
                    {
                        return ValueObject;
                    }
                }


                object value = 0;
                string valueString = Convert.ToString(ValueObject);

                switch (this.OutputType)
                {
                    case NumericBoxOutputType.OutputAsDouble:
                        if (double.TryParse(valueString, out double dValue))
                        {
                            value = dValue;
                        }
                        break;
                    case NumericBoxOutputType.OutputAsInt:
                        // Parses as double first so out-of-range and fractional input can be
                        // handled. For example, "3000000000" clamps to int.MaxValue, and "2.5"
                        // becomes 2 because Convert.ToInt32 rounds halves to even.
                        if (double.TryParse(valueString, out double intValue))
                        {
                            if (intValue < int.MinValue)
                            {
                                value = int.MinValue;
                            }
                            else if (intValue > int.MaxValue)
                            {
                                value = int.MaxValue;
                            }
                            else
                            {
                                value = Convert.ToInt32(intValue);
                            }
                        }
                        break;
                    case NumericBoxOutputType.OutputAsDecimal:
                        if (decimal.TryParse(valueString, out decimal decValue))
                        {
                            value = decValue;
                        }
                        break;
                }
                return value;
            }
        }

        /// <summary>
        /// Returns an empty array when DataName is blank. Otherwise it declares the value under
        /// DataName with a type chosen by OutputType, where int and decimal map directly and
        /// OutputAsDouble falls to double.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var result = new List<OutcomeScenarioData>();

                if (!string.IsNullOrWhiteSpace(DataName))
                {
                    DecisionsType decisionsType;

                    switch (OutputType)
                    {
                        case NumericBoxOutputType.OutputAsInt:
                            decisionsType = new QuameVex(typeof(int));
                            break;
                        case NumericBoxOutputType.OutputAsDecimal:
                            decisionsType = new QuameVex(typeof(decimal));
                            break;
                        default:
                            decisionsType = new QuameVex(typeof(double));
                            break;
                    }
                    if (decisionsType == null)
                        return result.ToArray();
                    // Each required path gets a non-optional description.
                    foreach (string path in this.RequiredOnOutputs ?? new string[0])
                    {
                        result.Add(new OutcomeScenarioData(path, new DataDescription[] { new DataDescription(decisionsType, this.DataName, false) }));
                    }

                    // Optional paths that are also required are excluded, so a path present in
                    // both lists appears only once, as required. The fourth constructor argument
                    // marks these descriptions as optional.
                    foreach (string path in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
                    {
                        result.Add(new OutcomeScenarioData(path, new DataDescription[] { new DataDescription(decisionsType, this.DataName, false, true) }));
                    }
                }

                return result.ToArray();
            }
        }

        [PropertyHidden]
        public override bool GetRequiredFromInputData
        {
            get => base.GetRequiredFromInputData;
            set => base.GetRequiredFromInputData = value;
        }

        /// <summary>
        /// Processing order matters. The base call runs first, then the required-flag merge, then
        /// the value, then the fallback to InitialValue, and finally the bounds. The InitialValue
        /// check sees the value just loaded, so it fills in only when nothing arrived.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            base.ConsumeData(data);
            // When the boolean input under VariableName is true, every optional output is appended
            // to the required outputs. ProduceData and OutcomeScenarios then treat them as
            // required.
            if (UseAdditionalOutputProperties && GetRequiredFromInputData && data.TryGetValue(VariableName, out object value) && value is bool && (bool)value)
            {
                this.RequiredOnOutputs = (this.RequiredOnOutputs ?? new string[0]).Concat(this.OptionalOnOutputs ?? new string[0]).ToArray();
            }

            if (!string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
            {
                // When DataName is missing from the data, ValueObject keeps whatever value it
                // already held.
                ValueObject = data[this.DataName];
            }
            if (this.AutoPopulate && ValueObject == null)
            {
                this.ValueObject = this.InitialValue;
            }

            // Maximum is assigned before Minimum, and each bound that is missing resets to its
            // default. Convert.ToInt32 rounds fractional inputs, for example 7.6 becomes 8.
            if (this.UseMinMax && this.GetMinMaxFromDataName)
            {
                if (!string.IsNullOrEmpty(this.MaximumDataName) && data.ContainsKey(this.MaximumDataName))
                {
                    this.Maximum = Convert.ToInt32(data[this.MaximumDataName]);
                }
                else
                {
                    this.Maximum = int.MaxValue;
                }

                if (!string.IsNullOrEmpty(this.MinimumDataName) && data.ContainsKey(this.MinimumDataName))
                {
                    this.Minimum = Convert.ToInt32(data[this.MinimumDataName]);
                }
                else
                {
                    this.Minimum = 0;
                }
            }
        }

        /// <summary>
        /// Returns ValueObject after passing it through the base GetConvertedValue.
        /// </summary>
        protected override object GetValue()
        {
            return GetConvertedValue(ValueObject);
        }

        /// <summary>
        /// Returns true only when the new value differs from the current one according to
        /// DataUtilities.IsSame. An equal value leaves ValueObject untouched.
        /// </summary>
        protected override bool SetValue(object value)
        {
            if (!DataUtilities.IsSame(this.ValueObject, value))
            {
                ValueObject = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists the flow data the control needs. It includes the label name only when the label is
        /// not static.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                var result = new List<DataDescription>();
                if (!StaticLabel && !string.IsNullOrEmpty(LabelDataName))
                {
                    result.Add(new DataDescription(typeof(string), LabelDataName));
                }
                if (!OutputOnly && !string.IsNullOrWhiteSpace(DataName))
                {
                    // The value is always requested as double regardless of OutputType, and it is
                    // marked as accepting null exactly when AllowNullValue is set.
                    result.Add(new DataDescription(typeof(double), DataName, false, AllowNullValue));
                }
                if (UseAdditionalOutputProperties && GetRequiredFromInputData)
                {
                    result.Add(new DataDescription(new QuameVex(typeof(bool)), VariableName));
                }

                // Each bound name is requested as int, and only when it has been filled in.
                if (this.UseMinMax && this.GetMinMaxFromDataName)
                {
                    if (!string.IsNullOrEmpty(this.MaximumDataName))
                    {
                        result.Add(new DataDescription(new QuameVex(typeof(int)), MaximumDataName));
                    }
                    if (!string.IsNullOrEmpty(this.MinimumDataName))
                    {
                        result.Add(new DataDescription(new QuameVex(typeof(int)), MinimumDataName));
                    }
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// A null or empty value produces no issue. A value that fails the parser for OutputType
        /// reports that type's full range. With UseMinMax, Minimum 0 and Maximum 10, an int value
        /// of "12" reports "Number should be between 0 and 10".
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            string valueString = Convert.ToString(ValueObject);
            string msg = "Number should be between {0} and {1}";

            if (!string.IsNullOrEmpty(valueString))
            {
                switch (OutputType)
                {
                    case NumericBoxOutputType.OutputAsInt:
                        // int.TryParse rejects fractional text, so "2.5" under OutputAsInt is
                        // reported with the int range rather than checked against the bounds.
                        if (!int.TryParse(valueString, out int iValue))
                        {
                            result.Add(new ValidationIssue(this, string.Format(msg, int.MinValue, int.MaxValue)));
                        }
                        else if (UseMinMax)
                        {
                            if (iValue < Minimum || iValue > Maximum)
                            {
                                result.Add(new ValidationIssue(this, string.Format(msg, Minimum, Maximum)));
                            }
                        }
                        break;
                    case NumericBoxOutputType.OutputAsDecimal:
                        if (!decimal.TryParse(valueString, out decimal cValue))
                        {
                            result.Add(new ValidationIssue(this, string.Format(msg, decimal.MinValue, decimal.MaxValue)));
                        }
                        else if (UseMinMax)
                        {
                            if (cValue < Minimum || cValue > Maximum)
                            {
                                result.Add(new ValidationIssue(this, string.Format(msg, Minimum, Maximum)));
                            }
                        }
                        break;
                    case NumericBoxOutputType.OutputAsDouble:
                        if (!double.TryParse(valueString, out double value))
                        {
                            result.Add(new ValidationIssue(this, string.Format(msg, double.MinValue, double.MaxValue)));
                        }
                        else if (UseMinMax)
                        {
                            if (value < Minimum || value > Maximum)
                            {
                                result.Add(new ValidationIssue(this, string.Format(msg, Minimum, Maximum)));
                            }
                        }
                        break;
                }
            }



            return result.ToArray();
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base issues, treating a null result as none. A null base result
            // yields an empty list.
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            // Both range checks are Fatal and name the offending property. With Minimum and
            // Maximum both set to 5, both messages are added, one for each property.
            if (this.UseMinMax && this.Minimum >= this.Maximum)
                result.Add(new ValidationIssue(this.Minimum, "Minimum cannot be greater than or equal to Maximum", null, BreakLevel.Fatal, nameof(this.Minimum)));
            if (this.UseMinMax && this.Maximum <= this.Minimum)
                result.Add(new ValidationIssue(this.Maximum, "Maximum cannot be less than or equal to Minimum", null, BreakLevel.Fatal, nameof(this.Maximum)));
            if (this.FormatOptions == NumberFormatOptions.Custom && this.DecimalDigits > 20)
                result.Add(new ValidationIssue(this.DecimalDigits, "Please enter a value between 0 and 20", null, BreakLevel.Fatal, nameof(this.DecimalDigits)));

            return result.ToArray();
        }

        /// <summary>
        /// Names of the properties carried over when this component replaces another.
        /// </summary>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[] { nameof(this.DataName), "UseFormFont" };
        }

        /// <summary>
        /// The getter builds a fresh one-entry dictionary from NumberBoxValue. The setter ignores
        /// null, applies the value only when DataName is present, and always updates the label from
        /// the supplied data.
        /// </summary>
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get => new Dictionary<string, object>()
            {
                { this.DataName,this.NumberBoxValue },
            };
            set
            {
                if (value == null)
                    return;
                if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                    this.SetControlValue(new FormDataDictionary(value));
                SetLabelValueFromFlow(value);
            }
        }

        /// <summary>
        /// Stores the converted value under ComponentId rather than DataName, so it can be restored
        /// with SetServerStateData.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.ComponentId, this.NumberBoxValue) };
        }

        /// <summary>
        /// Goes through SetValue, so a value equal to the current one leaves the control unchanged.
        /// A missing ComponentId key also leaves the value untouched.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                object state = serverStateData[this.ComponentId];
                this.SetValue(state);
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            // Returns the converted value and the label value that was loaded from data, each
            // under its own data name.
            get => new DataPair[] { new DataPair(this.DataName, this.NumberBoxValue), new DataPair(this.LabelDataName, this.labelFromData) };
            set
            {
                if (value == null)
                    return;
                // Takes the first pair whose name matches DataName and stores its OutputValue as
                // is, without numeric conversion. When no pair matches, the value is left alone.
                DataPair dataPair = value.FirstOrDefault(s => s.Name == this.DataName);
                if (dataPair != null)
                    this.ValueObject = dataPair.OutputValue;
            }
        }

        [PropertyHidden]
        [ClientOption]
        public int NumberOfDecimalDigits
        {
            // Integer output always reports 0 digits. The Default format uses the current user's
            // culture. Any other format uses DecimalDigits, whose own fallback is the current UI
            // culture's currency digits.
            get
            {
                if (this.OutputType == NumericBoxOutputType.OutputAsInt)
                {
                    return 0;
                }
                else if (this.FormatOptions == NumberFormatOptions.Default)
                {
                    return AccountService.GetUserCulture(UserContextHolder.GetCurrent()).NumberFormat.NumberDecimalDigits;
                }
                return this.DecimalDigits;
            }
        }

        [PropertyHidden]
        [ClientOption]
        public string GroupSeprator
        {
            get
            {

                // Any non-Custom format takes the separator from the current user's culture.
                // Custom returns the configured separator, or an empty string when grouping is
                // turned off.
                if (FormatOptions != NumberFormatOptions.Custom)
                {
                    return AccountService.GetUserCulture(UserContextHolder.GetCurrent()).NumberFormat.NumberGroupSeparator;
                }
                else
                {
                    return UseNumberGroupSeparator ? NumberGroupSeparator : string.Empty;
                }
            }
        }

        [PropertyHidden]
        [ClientOption]
        public string DecimalSeprator
        {
            // Always taken from the current user's culture, whatever FormatOptions is set to.
            get => AccountService.GetUserCulture(UserContextHolder.GetCurrent()).NumberFormat.NumberDecimalSeparator;
        }

        /// <summary>
        /// Delegates to the ServerData setter and always reports success.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        /// <summary>
        /// Returns a newly built dictionary on every call.
        /// </summary>
        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }
    }
}
