/*
 * Implements a number-entry form component that holds designer settings (range, step, initial
 * value, output type, formatting) and moves a single value between the form's data flow and the
 * client. On load, ConsumeData fills ValueObject from the incoming dictionary or from InitialValue
 * and can also read the minimum and maximum from other data entries. On submit, ProduceData emits
 * that value under DataName. NumberBoxValue converts it to int, double or decimal according to
 * OutputType, and ServerData, ClientData and GetServerStateData read through NumberBoxValue as
 * well. GetValidationIssues checks the design settings, while GetDataValidationIssues checks the
 * entered value at run time. Formatting properties fall back to the UI culture or the user's
 * culture when they are not set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public class SilverNumberBox : DataContentBase<object, object>, IComponentQuickEdit, IComponentReplacement, IRuntimeDataValidationProvider, IControlDataToClientDataConverter, ISilverFormDataProducer, ISilverFormDataConsumer, IRuntimeValidationRulesProvider, ISilverFormEventsProvider, IFormComponent, IRaiseValueChangeEventOnExit, ITranslate
    {
		public const string DataCategoryName = "Common Properties";

        /// <summary>
        /// The default range is 0 through int.MaxValue. ConsumeData resets to these same bounds
        /// when range data is missing, so with UseMinMax on, a negative entry fails runtime
        /// validation unless Minimum is lowered.
        /// </summary>
        private int minimum = 0, maximum = int.MaxValue;
        private double increment = 1;
        private double initialValue;
        /// <summary>
        /// Only feeds OutputType. Setting it to true switches OutputType to OutputAsInt; setting it
        /// to false leaves OutputType as it was.
        /// </summary>
        private bool outputAsInt;
        private bool isEditable = true;
        private bool autoPopulate = true;
        private NumericBoxOutputType outputType = NumericBoxOutputType.OutputAsDecimal;
        private string dataName;
        private bool outputOnly;
        private string watermarkText = string.Empty;
        private bool useFormFont;
        private LabelAttributes labelAttributes;
        private bool useMinMax;
        private NumberFormatOptions formatOptions;
        /// <summary>
        /// Null means the designer never set a value. The DecimalDigits getter then reports the UI
        /// culture's currency digit count.
        /// </summary>
        private int? decimalDigits;
        /// <summary>
        /// Null means follow the UI culture. The getter then reports true when that culture defines
        /// a non-empty group separator.
        /// </summary>
        private bool? useNumberGroupSeparator;
        /// <summary>
        /// Null makes the getter return the UI culture's group separator.
        /// </summary>
        private string numberGroupSeparator;
        private bool autoSelectOnFocus = false;
        private bool getMinMaxFromDataName = false;
        private string minimumDataName;
        private string maximumDataName;
        private bool doNotFormatWholeNumber;
        private bool allowNullValue = false;
        private string cssClass = null;
        private bool translate = false;

		public SilverNumberBox()
		{
			Initialize();
		}

		private void Initialize()
		{
		    // A fresh GUID is made on each construction. The server-state methods use it as their
		    // key, so state is tied to this instance and not to DataName.
		    this.ComponentId = Guid.NewGuid().ToString();
			this.ComponentName = "Number Box";
			this.RequestedWidth = 200;
			this.RequestedHeight = 25;
            // Created here so the LabelAttributes getter starts from a non-null value.
            this.labelAttributes = new LabelAttributes();
		}

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // Passes the UseFormFont flag and the backing field by reference to the base helper,
            // so the helper may assign the field as well as read it.
            get => GetLabelAttributes(useFormFont, ref labelAttributes);
            set
            {
                labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new []{"View"})]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // ChangeProperty also raises a change for LabelAttributes. That property's getter
            // depends on this flag, and its designer row is hidden when the flag is true.
            set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes"); }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(49, "Define Min And Max", new[] { "Setup Data" })]
        public bool UseMinMax
        {
            get { return useMinMax; }
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (useMinMax != value)
                {
                    useMinMax = value;
                    this.OnPropertyChanged("UseMinMax");
                }
            }
        }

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
				// Nothing here checks the value against Maximum; GetValidationIssues checks the
				// pair. Maximum and InitialValue are re-notified because their relation to Minimum
				// may have changed.
				this.minimum = value;
				this.OnPropertyChanged("Minimum");
				this.OnPropertyChanged("Maximum");
				this.OnPropertyChanged("InitialValue");
			}
		}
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
			set
			{
				// Like the Minimum setter, this accepts any value. An inverted range is reported
				// by GetValidationIssues, not rejected here.
				this.maximum = value;
                this.OnPropertyChanged("Maximum");
				this.OnPropertyChanged("Minimum");
				this.OnPropertyChanged("InitialValue");
			}
		}

        [WritableValue]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyClassification(50, "Get Minimum And Maximum From DataName", new[] { "Setup Data" })]
        public bool GetMinMaxFromDataName
        {
            get => this.getMinMaxFromDataName;
            set
            {
                // The early return stops listeners from being notified when the flag is set to its
                // current value.
                if (this.getMinMaxFromDataName == value)
                {
                    return;
                }
                this.getMinMaxFromDataName = value;
                this.OnPropertyChanged("GetMinMaxFromDataName");
            }
        }

        [WritableValue]
        [PropertyClassification(51, "Minimum DataName", new[] { "Setup Data" })]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, false)]
        public string MinimumDataName
        {
            get => this.minimumDataName;
            set
            {
                // Used only when both UseMinMax and GetMinMaxFromDataName are on. ConsumeData then
                // reads this data entry and converts it to int to set Minimum.
                this.minimumDataName = value;
                this.OnPropertyChanged("MinimumDataName");
            }
        }
        [WritableValue]
        [PropertyClassification(61, "Maximum DataName", new[] { "Setup Data" })]
        [PropertyHiddenByValue("UseMinMax", true, false)]
        [PropertyHiddenByValue("GetMinMaxFromDataName", true, false)]
        public string MaximumDataName
        {
            get => this.maximumDataName;
            set
            {
                // The counterpart of MinimumDataName. ConsumeData reads this entry into Maximum,
                // or resets Maximum to int.MaxValue when the entry is absent.
                this.maximumDataName = value;
                this.OnPropertyChanged("MaximumDataName");
            }
        }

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
                // Used by ConsumeData whenever AutoPopulate is on and the incoming value is absent
                // or null. Nothing clamps it to the range.
                this.initialValue = value;
                this.OnPropertyChanged("InitialValue");
                this.OnPropertyChanged("Maximum");
                this.OnPropertyChanged("Minimum");
            }
        }

        /// <summary>
        /// NumberAboveRule(0) requires a positive step through the validation attributes. The
        /// setter itself accepts any value, including zero or a negative one.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(80, "Increment", new[] { "Setup Data" })]
		[NumberAboveRule(0)]
        public double Increment
        {
            get => increment;
            set
            {
                this.increment = value;
                this.OnPropertyChanged("Increment");
            }
        }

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
				this.OnPropertyChanged("IsEditable");
			}
		}
		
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
				this.OnPropertyChanged("DoNotFormatWholeNumber");
			}
		}

        [ClientOption]
        [WritableValue]
        [PropertyClassification(82, "Allow Null Value", new[] { "Setup Data" })]
        public bool AllowNullValue
        {
            get => allowNullValue;
            set
            {
                allowNullValue = value;
                this.OnPropertyChanged("AllowNullValue");
            }
        }

		[ClientOption]
		[WritableValue]
        [PropertyClassification(10, "Data Name", new[] { "Common Properties" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
		{
			get => this.dataName;
            set
            {
                // DataName decides both InputData and OutcomeScenarios, so both are re-notified.
                // An empty or blank name removes this component from each.
                this.dataName = value;
                this.OnPropertyChanged("DataName");
                this.OnPropertyChanged("InputData");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }
		[WritableValue]
		[PropertyClassification(110, "Output Type", new[] { "Common Properties" })]
		[ClientOption]
        public virtual NumericBoxOutputType OutputType
        {
            get
            {
                return this.outputType;
            }
            set
            {
                // OutcomeScenarios is re-notified because the declared output type (int, decimal
                // or double) follows this value.
                this.outputType = value;
                this.OnPropertyChanged("OutputType");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public bool OutputAsInt
        {
            get
            {
                return this.outputAsInt;
            }
            set
            {
                // Raises no change of its own. The OutputType setter, reached only when the value
                // is true, raises OutputType and OutcomeScenarios.
                this.outputAsInt = value;
                if (this.outputAsInt)
                {
                    OutputType = NumericBoxOutputType.OutputAsInt;
                }
            }
        }
        [WritableValue]
        [PropertyClassification(12, "Output only", new[] { "Common Properties" })]
        public bool OutputOnly
        {
            get
            { 
                return this.outputOnly; 
            }
            set
            {
                // InputData is re-notified because an output-only component stops declaring
                // DataName as an input.
                this.outputOnly = value;
                this.OnPropertyChanged("OutputOnly");
                this.OnPropertyChanged("InputData");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Format", new[] { "Common Properties" })]
        public NumberFormatOptions FormatOptions
        {
            get
            {
                return this.formatOptions;
            }
            set
            {
                // Notifies only when the format option actually changes.
                if (this.formatOptions != value)
                {
                    this.formatOptions = value;
                    this.OnPropertyChanged("FormatOptions");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Decimal Digits", new []{"Common Properties"})]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public int DecimalDigits
        {
            get
            {
                // With no stored value, the UI culture's currency digit count is used; for
                // example, en-US gives 2.
                if (!this.decimalDigits.HasValue)
                {
                    return System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencyDecimalDigits;
                }
                // Clamps stored values above 20 in place: a stored 25 is rewritten to 20, and
                // every later read also returns 20. Negative values are not clamped.
                if (this.decimalDigits.HasValue && this.decimalDigits.Value > 20)
                {
                    this.decimalDigits = 20;
                }
                return this.decimalDigits.GetValueOrDefault();
            }
            set
            {
                // Compares the nullable field with the new int. An unset field differs from every
                // int, so the first assignment always notifies.
                if (this.decimalDigits != value)
                {
                    this.decimalDigits = value;
                    this.OnPropertyChanged("DecimalDigits");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Show Number Group Separator", new []{"Common Properties"})]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public bool UseNumberGroupSeparator
        {
            get
            {
                if (!this.useNumberGroupSeparator.HasValue)
                {
                    // With no explicit setting, grouping is on when the UI culture defines a
                    // non-empty separator.
                    return !string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator);
                }
                return this.useNumberGroupSeparator.GetValueOrDefault();
            }
            set
            {
                this.useNumberGroupSeparator = value;
                this.OnPropertyChanged("UseNumberGroupSeparator");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Number Group Separator", new []{"Common Properties"})]
        [PropertyHiddenByValue("UseNumberGroupSeparator", false, true)]
        [PropertyHiddenByValue("FormatOptions", NumberFormatOptions.Custom, false)]
        public string NumberGroupSeparator
        {
            get
            {
                // Only null falls back to the culture. An empty string set by the designer is
                // returned as is.
                if (this.numberGroupSeparator == null)
                {
                    return System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator;
                }
                return this.numberGroupSeparator;
            }
            set
            {
                this.numberGroupSeparator = value;
                this.OnPropertyChanged("NumberGroupSeparator");
            }
        }

        [ClientOption]
        [PropertyClassification(100, "Auto Select on Focus", new[] { "Setup Data" })]
        [WritableValue]
        public virtual bool AutoSelectOnFocus
        {
            get { return this.autoSelectOnFocus; }
            set
            {
                // Returns early on an unchanged value, so no notification is raised.
                if (this.autoSelectOnFocus == value)
                    return;
                this.autoSelectOnFocus = value;
                this.OnPropertyChanged("AutoSelectOnFocus");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(82, "AutoPopulate", new[] { "Setup Data" })]
        public bool AutoPopulate
        {
            get
            {
                return this.autoPopulate;
            }
            set
            {
                this.autoPopulate = value;
                this.OnPropertyChanged("AutoPopulate");
            }
        }


        [PropertyHidden]
        public override bool StaticInput
        {
            // Auto-property hidden from the designer. It has no backing field and raises no change
            // notification.
            get; set;
        }

        [ClientOption]
        [PropertyHidden]
        public override object DefaultValue
        {
            // Sent to the client as an option but hidden from the designer. No code here reads it
            // when populating the value.
            get;
            set;
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get => cssClass;
            set
            {
                cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        [ClientOption]
        [TranslateValue]
        [WritableValue]
        [PropertyClassification(20, "Watermark", new[] { "View" })]
        public string WatermarkText
        {
            get => this.watermarkText;
            // ChangeProperty stores the text and raises WatermarkText. The TranslateValue
            // attribute marks this text for translation handling.
            set { this.ChangeProperty(ref watermarkText, value, "WatermarkText"); }
        }
        [WritableValue]
        [PropertyClassification(21, "Translate Watermark Text", new []{"View"})]
        public bool Translate
        {
            get => this.translate;
            // Stored through ChangeProperty like the watermark. This component only exposes the
            // flag and does not read it itself.
            set { this.ChangeProperty(ref translate, value, "Translate"); }
        }

        /// <summary>
        /// The triggers the form can attach handlers to. A new array is built on each read.
        /// </summary>
        public override FormTriggerType[] ProvidedEvents => new[] { FormTriggerType.StoppedTyping, FormTriggerType.ValueChanged, FormTriggerType.Exit, FormTriggerType.Enter };
        /// <summary>
        /// A plain auto-property: unlike most settings here, it raises no change notification when
        /// set.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
        #region ISilverFormDataProducer Members
        /// <summary>
        /// Emits the value only for outcome paths listed in RequiredOnOutputs or OptionalOnOutputs;
        /// any other path gives an empty dictionary. For example, with RequiredOnOutputs
        /// {"Submit"}, ProduceData("Cancel") returns no entries.
        /// </summary>
        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            var data = new Dictionary<string, object>();
            if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1)
                || (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1))
            {
                // When nulls are not allowed, a missing value is replaced by 0 in ValueObject
                // itself, so the component keeps showing 0 after producing data.
                if(!AllowNullValue && this.ValueObject == null)
                {
                    this.ValueObject = 0;
                }
                // Dictionary.Add throws on a null key, so DataName must be set for any listed
                // outcome path.
                data.Add(this.DataName, this.NumberBoxValue);
            }
            return data;
        }
        /// <summary>
        /// Converts ValueObject to the type named by OutputType by formatting it as a string and
        /// parsing it back. Text that does not parse becomes a boxed int 0 whatever the OutputType.
        /// For example, "12.5" with OutputAsInt fails int.TryParse and gives 0, while with
        /// OutputAsDecimal it gives 12.5m.
        /// </summary>
        private object NumberBoxValue
        {
            get
            {
                // Null passes through only when nulls are allowed or auto-population is off.
                // Otherwise Convert.ToString turns null into an empty string, which fails to parse
                // and becomes 0.
                if (AllowNullValue || !AutoPopulate)
                {
                    if (this.ValueObject == null)
                    {
                        return this.ValueObject;
                    }
                }
                object value = 0;
                // TryParse is called with no format provider, so parsing uses the current thread
                // culture's decimal and group separators.
                string valueString = Convert.ToString(this.ValueObject);
                switch (this.OutputType)
                {
                    case NumericBoxOutputType.OutputAsDouble:
                        if (double.TryParse(valueString, out double d))
                        {
                            value = d;
                        }
                        break;
                    case NumericBoxOutputType.OutputAsInt:
                        if (int.TryParse(valueString, out int i))
                        {
                            value = i;
                        }
                        break;
                    case NumericBoxOutputType.OutputAsDecimal:
                        if (decimal.TryParse(valueString, out decimal dec))
                        {
                            value = dec;
                        }
                        break;
                }
                return value;
            }
        }
        /// <summary>
        /// Describes the typed value this component produces on each outcome path. Required paths
        /// get a plain description; optional paths that are not also required get one built with
        /// extra flags. A blank DataName gives no scenarios.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var outcomeScenarios = new List<OutcomeScenarioData>();

                if (!string.IsNullOrWhiteSpace(this.DataName))
                {
                    DecisionsType decisionsType;
                    // The type follows OutputType. OutputAsDouble and any unlisted value fall to
                    // double.
                    switch (this.OutputType)
                    {
                        case NumericBoxOutputType.OutputAsInt:
                            decisionsType = (QuameVex)typeof(int);
                            break;
                        case NumericBoxOutputType.OutputAsDecimal:
                            decisionsType = (QuameVex)typeof(decimal);
                            break;
                        default:
                            decisionsType = (QuameVex)typeof(double);
                            break;
                    }
                    if (decisionsType != null)
                    {
                        // A null list is treated as empty, so no scenario is added for it.
                        foreach (string outcomePath in this.RequiredOnOutputs ?? new string[]{})
                        {
                            outcomeScenarios.Add(new OutcomeScenarioData(outcomePath, new[] { new DataDescription(decisionsType, this.DataName) }));
                        }

                        // Except drops paths that are already required, and also collapses
                        // duplicates within the optional list, so each path gets only one
                        // scenario.
                        foreach (string outcomePath in (this.OptionalOnOutputs ?? new string[]{}).Except(this.RequiredOnOutputs ?? new string[]{}))
                        {
                            outcomeScenarios.Add(new OutcomeScenarioData(outcomePath, new[] { new DataDescription(decisionsType, this.DataName, false, true, false) }));
                        }
                    }
                }

                return outcomeScenarios.ToArray();
            }
        }
        #endregion

        #region ISilverFormDataConsumer Members
        /// <summary>
        /// Loads the component from incoming form data in three steps: optional promotion of
        /// optional outputs to required, population of the value, then loading of the range.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            // When the entry at VariableName is the bool true, every optional output is appended
            // to RequiredOnOutputs, so ProduceData and OutcomeScenarios treat them as required.
            if (this.UseAdditionalOutputProperties && this.GetRequiredFromInputData &&
                data.TryGetValue(this.VariableName, out var req) && req is bool && (bool) req)
            {
                this.RequiredOnOutputs = (this.RequiredOnOutputs ?? new string[] { }).Concat(this.OptionalOnOutputs ?? new string[] { }).ToArray();
            }

            // Populate data from the incoming data set
            if (!string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
            {
                object secondNumberBoxValue = data[this.DataName];
                // A null incoming value is replaced by InitialValue only when AutoPopulate is on;
                // otherwise the null is kept.
                this.ValueObject = secondNumberBoxValue == null && AutoPopulate ? this.InitialValue : secondNumberBoxValue;
            }
            else if(AutoPopulate)
            {
                // This branch runs when DataName is empty or absent from the data. With
                // AutoPopulate off, the previous ValueObject is left unchanged.
                this.ValueObject = this.InitialValue;
            }
            // Range values come from data only when both flags are on. A missing entry resets to 0
            // or int.MaxValue instead of keeping the designer value. Convert.ToInt32 rounds half
            // to even (9.5 becomes 10), turns null into 0 and throws on non-numeric text.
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
        protected override object GetValue()
        {
            // Returns ValueObject through the base conversion helper, not through NumberBoxValue,
            // so the OutputType rules don't apply here.
            return GetConvertedValue(this.ValueObject);
        }
        protected override bool SetValue(object value)
        {
            // Returns true only when DataUtilities.IsSame sees a difference, so callers can skip
            // change handling for an identical value.
            if (!DataUtilities.IsSame(this.ValueObject, value))
            {
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        public override DataDescription[] InputData
        {
            get
            {
                var inputData = new List<DataDescription>();
                // Don't consume if this component is solely an output
                if (!this.OutputOnly && !string.IsNullOrWhiteSpace(this.DataName))
                {
                    // The consumed value is always described as double, whatever the OutputType,
                    // and AllowNullValue is passed among its flags.
                    inputData.Add(new DataDescription((QuameVex)typeof(double), this.DataName, false, AllowNullValue, true));
                }
                if (this.UseAdditionalOutputProperties && this.GetRequiredFromInputData)
                {
                    // Declares the bool that ConsumeData reads at VariableName to decide whether
                    // optional outputs become required.
                    inputData.Add(new DataDescription(new QuameVex(typeof(bool)), this.VariableName));
                }

                // Range entries are declared as int inputs only under the same two flags that make
                // ConsumeData read them; a blank name is not declared.
                if (UseMinMax && GetMinMaxFromDataName)
                {
                    if (!string.IsNullOrEmpty(this.MaximumDataName))
                    {
                        inputData.Add(new DataDescription(new QuameVex(typeof(int)), this.MaximumDataName));
                    }
                    if (!string.IsNullOrEmpty(this.MinimumDataName))
                    {
                        inputData.Add(new DataDescription(new QuameVex(typeof(int)), this.MinimumDataName));
                    }
                }
                return inputData.ToArray();
            }
        }
        #endregion

        #region IRuntimeDataValidationProvider Members

        /// <summary>
        /// Validates the entered value at run time. Empty text gives no issue. Text that fails to
        /// parse for the OutputType gets a fatal issue quoting that type's full range. A parsed
        /// value outside Minimum..Maximum gets one when UseMinMax is on. For example, with
        /// OutputAsInt, a range of 0..100 and "150", the message reads "Number should be between 0
        /// and 100".
        /// </summary>
        public ValidationIssue[] GetDataValidationIssues()
        {
            var validationIssues = new List<ValidationIssue>();
            string value = Convert.ToString(this.ValueObject);
            string validationMessage = "Number should be between {0} and {1}";
            // Null also lands here, because Convert.ToString turns it into an empty string. A
            // blank box therefore passes whatever AllowNullValue says.
            if (!string.IsNullOrEmpty(value))
            {
                switch (OutputType)
                {
                    case NumericBoxOutputType.OutputAsInt:
                        if (!int.TryParse(value, out int resultInt))
                        {
                            validationIssues.Add(new ValidationIssue(this, string.Format(validationMessage, int.MinValue, int.MaxValue), null, BreakLevel.Fatal));
                        }
                        else if (this.UseMinMax)
                        {
                            // Both bounds are inclusive, so 0 and 100 pass for a range of 0..100.
                            if (resultInt < Minimum || resultInt > Maximum)
                            {
                                validationIssues.Add(new ValidationIssue(this, string.Format(validationMessage, Minimum, Maximum), null, BreakLevel.Fatal));
                            }
                        }
                        break;
                    case NumericBoxOutputType.OutputAsDecimal:
                        if (!decimal.TryParse(value, out decimal resultDecimal))
                        {
                            validationIssues.Add(new ValidationIssue(this, string.Format(validationMessage, decimal.MinValue, decimal.MaxValue), null, BreakLevel.Fatal));
                        }
                        else if (this.UseMinMax)
                        {
                            // The int bounds are widened to decimal for the comparison, so a
                            // fractional value such as 100.5 correctly fails an upper bound of
                            // 100.
                            if (resultDecimal < this.Minimum || resultDecimal > this.Maximum)
                            {
                                validationIssues.Add(new ValidationIssue(this, string.Format(validationMessage, Minimum, Maximum), null, BreakLevel.Fatal));
                            }
                        }
                        break;
                    case NumericBoxOutputType.OutputAsDouble:
                        if (!double.TryParse(value, out double resultDouble))
                        {
                            validationIssues.Add(new ValidationIssue(this, string.Format(validationMessage, double.MinValue, double.MaxValue), null, BreakLevel.Fatal));
                        }
                        else if (this.UseMinMax)
                        {
                            // The int bounds are converted to double; as with the decimal case,
                            // both ends are inclusive.
                            if (resultDouble < this.Minimum || resultDouble > this.Maximum)
                            {
                                validationIssues.Add(new ValidationIssue(this, string.Format(validationMessage, Minimum, Maximum), null, BreakLevel.Fatal));
                            }
                        }
                        break;
                }
            }

            return validationIssues.ToArray();
        }
        #endregion

        #region IComponentValidationState Members
        public override ValidationIssue[] GetValidationIssues()
        {
            // Starts from the base class issues, treating a null result as none, and then adds the
            // design checks for this component.
            var issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[]{});
            // This condition and the next are the same test, so an equal or inverted range adds
            // two issues, one tied to each property. For example, Minimum 10 and Maximum 10 gives
            // both.
            if (this.UseMinMax && this.Minimum >= this.Maximum)
            {
                issues.Add(new ValidationIssue(Minimum, "Minimum cannot be greater than or equal to Maximum", null, BreakLevel.Fatal, nameof(Minimum)));
            }

            if (this.UseMinMax && this.Maximum <= this.Minimum)
            {
                issues.Add(new ValidationIssue(Maximum, "Maximum cannot be less than or equal to Minimum", null, BreakLevel.Fatal, nameof(Maximum)));
            }

            // Checked only when FormatOptions is Custom, matching when the designer shows
            // DecimalDigits.
            if (FormatOptions == NumberFormatOptions.Custom && DecimalDigits > 20)
            {
                issues.Add(new ValidationIssue(DecimalDigits,"Please enter a value between 0 and 20", null, BreakLevel.Fatal, nameof(DecimalDigits)));
            }
            
            return issues.ToArray();
        }
        #endregion

        string[] IComponentReplacement.GetMergeProperties()
        {
            // These two settings are carried over when this component replaces another one.
            return new string[] { "DataName", "UseFormFont" };
        }

        #region ISilverFormDataProducer Members

        /// <summary>
        /// The getter returns the converted value under DataName. The setter ignores null and any
        /// dictionary without DataName; otherwise it passes the whole dictionary to
        /// SetControlValue.
        /// </summary>
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { DataName, this.NumberBoxValue }
                };
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                if (value.ContainsKey(DataName))
                {
                    this.SetControlValue(new FormDataDictionary(value));
                }
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                return new DataPair[]{
                    new DataPair(DataName, this.NumberBoxValue)
                };
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                // Takes the first pair whose name matches DataName. If there is none, the value is
                // unchanged. The match is stored raw, with no conversion, and NumberBoxValue
                // converts it on the next read.
                var setClientData = value.FirstOrDefault(s => s.Name == DataName);
                if (setClientData != null)
                {
                    this.ValueObject = setClientData.OutputValue;
                }
            }
        }
        #endregion
        #region ISilverFormStateProvider Members
        /// <summary>
        /// Keyed by ComponentId rather than DataName, so the saved state doesn't depend on DataName
        /// being set or unique.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new DataPair[]{
                    new DataPair(ComponentId, this.NumberBoxValue)
                };
        }
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // A missing key leaves the value as it is. The change result from SetValue is not
            // used.
            if (serverStateData.ContainsKey(ComponentId))
            {
                object val = serverStateData[ComponentId];
                SetValue(val);
            }
        }
        #endregion


        #region ClientDataProperties
        /// <summary>
        /// The decimal digits the client should show: 0 for integer output, the user's culture
        /// digit count when FormatOptions holds the enum's zero value, and DecimalDigits otherwise.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        public int NumberOfDecimalDigits
        {
            get
            {
                //IF OutputAsInt is set, then there is forced 0
                if (this.OutputType == NumericBoxOutputType.OutputAsInt)
                {
                    return 0;
                }

                if (FormatOptions == default(NumberFormatOptions))
                {
                    // Uses the account culture of the current user, not CurrentUICulture, which
                    // the DecimalDigits getter falls back to.
                    var user = UserContextHolder.GetCurrent();
                    return AccountService.GetUserCulture(user).NumberFormat.NumberDecimalDigits;
                }

                return DecimalDigits;
            }
        }

        [ClientOption]
        [PropertyHidden]
        public string GroupSeprator
        {
            get
            {
                // Any non-Custom format uses the separator of the user's account culture, ignoring
                // the UseNumberGroupSeparator and NumberGroupSeparator settings.
                if (FormatOptions != NumberFormatOptions.Custom)
                {
                    var user = UserContextHolder.GetCurrent();

                    var cultureInfo = AccountService.GetUserCulture(user);

                    return cultureInfo.NumberFormat.NumberGroupSeparator;
                }

                // With Custom formatting and grouping off, an empty separator tells the client not
                // to group. Otherwise the configured separator is used, falling back to the UI
                // culture.
                if (!UseNumberGroupSeparator)
                {
                    return string.Empty;
                }
                
                return NumberGroupSeparator;
            }
        }

        [ClientOption]
        [PropertyHidden]
        public string DecimalSeprator
        {
            get
            {
                // There is no custom decimal separator option: it always comes from the user's
                // account culture.
                var user = UserContextHolder.GetCurrent();
                return AccountService.GetUserCulture(user).NumberFormat.NumberDecimalSeparator;
            }
        }
        #endregion
        #region IComponentQuickEdit Members
        /// <summary>
        /// Quick edit sets DataName and builds a display name from it. For example, "Amount" gives
        /// "Amount [" followed by QuickComponentName and "]".
        /// </summary>
        void IComponentQuickEdit.SetQuickEditValue(string value)
        {
            this.DataName = value;
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        /// <summary>
        /// Routes through the ServerData setter, which ignores data without DataName, yet this
        /// always reports true.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }
        public IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }

        /// <summary>
        /// Backed by the protected field below, so a subclass can stop quick-add from generating a
        /// label.
        /// </summary>
        bool IComponentQuickEdit.CanGenerateLabel => this.quickAddGeneratesLabel;

        string IComponentQuickEdit.EditorWatermark => "Set Data Name";

        protected bool quickAddGeneratesLabel = true;

        #endregion

        /// <summary>
        /// Maps a type's short Name to an output type. Matching is exact and case-sensitive:
        /// "Int32" maps to OutputAsInt, while "Decimal", "UInt32", "SByte" or an unknown name fall
        /// to OutputAsDecimal.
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
    }
}
