/*
 * Implements a date entry component whose value is a nullable DateTime, with designer options for
 * alignment, date format, CSS classes, fonts and translatable calendar text. Incoming data from
 * the client, from server state or from a sync call all goes through SetControlValue. That method
 * normalises the entry to a DateTime or null before handing it to the base class. Outgoing data is
 * read through GetValue, where DateTime.MinValue counts as no date. UpdateDisplayText recomputes
 * the display format whenever DateFormat is set and again just before serialization. Design-time
 * validation checks the custom format, and runtime validation checks required dates.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using TorveNor;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ComponentData;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using ArrayUtilities = TorveNor.Utilities.ArrayUtilities;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Welnotec.Components
{
    public class SilverDatePicker : DataContentBase<object,DateTime?>, IControlDataToClientDataConverter, ITranslate, IBeforeFormSessionSurfaceSerializing
    {
        /// <summary>
        /// An en-US culture that SetControlValue uses to turn an incoming DateTime into text.
        /// Parsing also uses an en-US culture, so the round trip agrees.
        /// </summary>
        CultureInfo defaultCulture;

        public SilverDatePicker()
        {
            Initialize();
            // Set after Initialize, which does not read it.
            defaultCulture = new CultureInfo("en-US");
        }

        LabelAlignment alignment;
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(0, "Alignment", new string[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            get 
            {
                // An unset alignment reads as Center, so a stored Default is never returned.
                if (this.alignment == LabelAlignment.Default)
                {
                    return LabelAlignment.Center;
                }
                return alignment; 
            }
            set { alignment = value; OnPropertyChanged(nameof(LabelAlignment)); }
        }

        DateTime? defaultDate;
        [ClientOption]
        [PropertyClassification(1, "Date", new string[] { "Data" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [DateEditor]
        [WritableValue]
        public override DateTime? DefaultValue
        {
            get
            {
                // When StaticInput is false, the stored date is kept but DateTime.MinValue is
                // reported instead, the same value GetValue maps to null.
                return this.StaticInput ? this.defaultDate : DateTime.MinValue;
            }
            set
            {
                this.defaultDate = value; 
                OnPropertyChanged(nameof(DefaultValue));
            } 
        }

        LabelVerticalAlignment labelVerticalAlignment;
        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(1, " Vertical Alignment", new string[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // Default reads as Middle, mirroring the horizontal alignment getter.
                if (this.labelVerticalAlignment == LabelVerticalAlignment.Default)
                {
                    return LabelVerticalAlignment.Middle;
                }
                return labelVerticalAlignment;
            }
            set { labelVerticalAlignment = value; OnPropertyChanged(nameof(LabelVerticalAlignment)); }
        }

        bool autoSelectOnFocus;
        [ClientOption]
        [PropertyClassification(100, "Auto Select on Focus", new string[] { "Setup Data" })]
        [WritableValue]
        public bool AutoSelectOnFocus
        {

            get
            {
                return autoSelectOnFocus;
            }
            set
            {
                // Returns without notifying when the value is unchanged.
                if (autoSelectOnFocus == value)
                {
                    return;
                }
                autoSelectOnFocus = value;
                OnPropertyChanged(nameof(AutoSelectOnFocus));
            }
        }

        bool overrideDateFormat;
        [PropertyClassification(101, "Override Date Format", new string[] { "Setup Data" })]
        [WritableValue]
        public bool OverrideDateFormat
        {
            get { return overrideDateFormat; }
            set { overrideDateFormat = value; OnPropertyChanged(nameof(OverrideDateFormat)); }
        }

        string dateFormat;
        [PropertyClassification(102, "Date Format", new string[] { "Setup Data" })]
        [PropertyHiddenByValue("OverrideDateFormat", false, true)]
        [WritableValue]
        public string DateFormat
        {
            get { return dateFormat; }
            set 
            { 
                dateFormat = value;
                // UpdateDisplayText rewrites Format and DisplayText, whose auto-properties raise
                // no notice of their own, so all three names are announced here. It also reads
                // OverrideDateFormat, so the new format is shown only while the override is on.
                UpdateDisplayText();
                OnPropertyChanged(nameof(DateFormat));
                OnPropertyChanged(nameof(Format));
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        bool turnOffAllSuggestions;
        [PropertyClassification(103, "Turn Off All Suggestions", new string[] { "Setup Data" })]
        [WritableValue]
        [ClientOption]
        public bool TurnOffAllSuggestions
        {
            get { return turnOffAllSuggestions; }
            set { turnOffAllSuggestions = value; OnPropertyChanged(nameof(TurnOffAllSuggestions)); }
        }

        bool turnOffDatePicker;
        [PropertyClassification(103, "Turn Off DatePicker", new string[] { "Setup Data" })]
        [WritableValue]
        [ClientOption]
        public bool TurnOffDatePicker
        {
            get { return turnOffDatePicker; }
            set { turnOffDatePicker = value; OnPropertyChanged(nameof(TurnOffDatePicker)); }
        }

        private string textBoxCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TextBoxCssClass
        {
            get
            {
                return textBoxCssClass;
            }
            set
            {
                this.textBoxCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        private string buttonCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            get
            {
                return buttonCssClass;
            }
            set
            {
                this.buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        private string calendarCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Calendar Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CalendarCssClass
        {
            get
            {
                return calendarCssClass;
            }
            set
            {
                this.calendarCssClass = value;
                OnPropertyChanged("CalendarCssClass");
            }
        }

        bool useFormFont;
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Also announces LabelAttributes, whose getter depends on this flag through
                // GetLabelAttributes.
                this.ChangeProperty(ref useFormFont, value, nameof(UseFormFont), nameof(LabelAttributes));
            }
        }

        LabelAttributes labelAttributes;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return GetLabelAttributes(useFormFont, ref labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        bool translate = false;
        [WritableValue]
        [PropertyClassification(16, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                this.ChangeProperty(ref translate, value, nameof(Translate));
            }
        }


        /// <summary>
        /// The calendar text below is hidden from the designer, sent to the client and marked for
        /// translation. Initialize fills it with en-US names and link captions.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        [TranslateValue]
        public string[] DayNamesMin { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        [TranslateValue]
        public string[] DayNames { get; set; }
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        [TranslateValue]
        public string[] MonthNames { get; set; }
        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string[] MonthNamesShort { get; set; }
        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string DisplayText { get; set; }
        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string TodayLinkText { get; set; }
        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string ClearLinkText { get; set; }
        /// <summary>
        /// Format is not marked for translation. UpdateDisplayText keeps it equal to DisplayText.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        [ClientOption]
        public string Format { get; set; }


		public override FormTriggerType[] ProvidedEvents
		{
            get
            {
                // A new array is built on each read, offering exit, value-changed and enter
                // triggers.
                return new FormTriggerType[]{
                    FormTriggerType.Exit,
                    FormTriggerType.ValueChanged,
                    FormTriggerType.Enter
                };
            }
		}

        void Initialize()
        {
            this.ComponentId = System.Guid.NewGuid().ToString();
            this.ComponentName = "Date Picker";
            RequestedWidth = 220;
            RequestedHeight = 28;            
            this.labelAttributes = new LabelAttributes();
            // Names come from the en-US culture whatever the current culture is, so the calendar
            // starts with English month and day names until they are translated.
            var info = CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat;
            MonthNames = info.MonthNames;
            MonthNamesShort = info.AbbreviatedMonthNames;
            DayNamesMin = info.ShortestDayNames;
            DayNames = info.DayNames;       
            TodayLinkText = "Today";
            ClearLinkText = "Clear";
            
        }

        protected override DateTime? GetValue()
		{
            // A ValueObject that is not a DateTime yields null through the as cast.
            // DateTime.MinValue is also mapped to null, so callers see a single empty state.
            DateTime? result = ValueObject as DateTime?;
            if (result == DateTime.MinValue)
            {
                result = null;
            }
            return result;
		}
        
        protected override bool SetValue(DateTime? value)
        {
            // Both sides go through GetConvertedValue before the comparison. The raw value is
            // stored, and true returned, only when the converted forms differ; an equal value
            // leaves ValueObject untouched.
            DateTime? currentVal = GetConvertedValue(this.ValueObject);
            DateTime? newVal = GetConvertedValue(value);

			if (currentVal != newVal)
            {
                ValueObject = value;
                return true;
            }
			return false;
        }

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // Built fresh on each read, keyed by DataName, holding the current value or null.
                return new Dictionary<string, object> { { this.DataName, this.GetValue() } };
            }
            set
            {
                // A dictionary without this component's DataName is ignored rather than clearing
                // the value.
                if (value.ContainsKey(this.DataName))
                {
                    SetControlValue(new FormDataDictionary(value));
                }
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                return new DataPair[] { new DataPair(this.DataName, GetClientValue()) };
            }
            set
            {
                // Client pairs are turned into a dictionary and go through the same normalisation
                // as server data.
                SetControlValue(new FormDataDictionary(value.ToDictionary()));
            }
        }


        public Object GetClientValue()
        {
            String returnValue = string.Empty;
            if (GetValue() != null)
            {
                
                // Without time-zone translation, the date is sent as invariant text in 24-hour
                // form; for example, a time of 2:05:09 pm is written as 14:05:09 after the date
                // part. With translation, the DateTime itself is returned. A missing value yields
                // an empty string, not null.
                if (!Settings.GetSettings().UseTimeZoneTranslation)
                {
                    return GetValue().Value.ToString("M/d/yyyy H:mm:ss", CultureInfo.InvariantCulture);
                }
                return GetValue().Value;
            }
            return returnValue;
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Nothing happens without a DataName or when the dictionary lacks that key, so
            // unrelated data leaves the value as it is.
            if (String.IsNullOrEmpty(this.DataName) ||
                dataDictionary == null ||
                !dataDictionary.ContainsKey(this.DataName))
                return;

            DateTime date;
            String dataValue = string.Empty;
            if (dataDictionary[this.DataName] != null && dataDictionary[this.DataName] is DateTime)
            {
                // A DateTime is written out with the en-US short date and short time patterns,
                // M/d/yyyy h:mm tt. Seconds are therefore not kept when the text is parsed back
                // below.
                dataValue = ((DateTime)dataDictionary[this.DataName]).ToString(defaultCulture.DateTimeFormat.ShortDatePattern + " " + defaultCulture.DateTimeFormat.ShortTimePattern, defaultCulture);
            }
            else
            {
                // Any other value, such as a string from the client, is taken as text. A null
                // entry gives null text.
                dataValue = dataDictionary[this.DataName]?.ToString();
            }
            // The TryParse result is not checked. A failed parse leaves date at DateTime.MinValue.
            DateTime.TryParse(dataValue, new CultureInfo("en-US"), DateTimeStyles.None, out date);

            // MinValue, whether parsed or left behind by a failed parse, is written back as null,
            // so empty or unreadable input clears the date. The entry in the passed dictionary is
            // replaced before the base class applies it.
            if (date == DateTime.MinValue)
            {
                dataDictionary[this.DataName] = null;
            }
            else
            {
                dataDictionary[this.DataName] = date;
            }
            base.SetControlValue(dataDictionary);
        }

        public override TorveNor.ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            // One runtime issue is added when no value is set and RequiredOnOutputs is non-empty.
            if (!this.GetValue().HasValue && !ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
            {
                // The empty array is overwritten through the out parameter of
                // GetRuntimeErrorMessage, which supplies the message arguments.
                string[] args = new string[] { };
                issues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out args), args));
            }
            return issues.ToArray();
        }

        public override TorveNor.ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            // Format checks run only while the override is on; otherwise DateFormat is not
            // validated.
            if (this.OverrideDateFormat)
            {
                if (string.IsNullOrEmpty(this.DateFormat))
                {
                    issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Date format must be specified.", false), "", BreakLevel.Fatal, "DateFormat"));
                }
                else if (!Regex.IsMatch(this.DateFormat, "^[dmy\\/-\\/.-]+$", RegexOptions.IgnoreCase))
                {
                    // The pattern allows only the letters d, m and y, in either case, and the
                    // characters slash, dot and hyphen. So dd/MM/yyyy passes, while dd MMM yyyy
                    // fails on its spaces.
                    issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Specified date format is not a valid date format.", false), "", BreakLevel.Fatal, "DateFormat"));
                }
            }
            

            return issues.ToArray();
        }

        public DataPair[] GetServerStateData()
        {
            // State is keyed by ComponentId rather than DataName. SetServerStateData reverses this
            // by re-keying the value under DataName before calling SetControlValue.
            return new DataPair[] { new DataPair(this.ComponentId,this.GetValue() )};
        }

        public void SetServerStateData(IDictionary<String, Object> serverStateData)
        {
            if(serverStateData.ContainsKey(this.ComponentId))
            { 
                // Re-keying is needed because SetControlValue reads only the DataName entry. State
                // stored under another component id is ignored.
                Dictionary<String, Object> csLabelData = new Dictionary<String, Object>()
                {
                    {DataName, serverStateData[this.ComponentId]}
                };

                SetControlValue(new FormDataDictionary(csLabelData));
            }

        }
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Always reports success. A dictionary without DataName leaves the value unchanged.
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        private void UpdateDisplayText()
        {
            String format = "";
            if (UserContextHolder.GetCurrent().DisplayType == DisplayType.HtmlMobile)
            {
                // Mobile HTML display always uses year-month-day order, ignoring any override.
                format = "yyyy-MM-dd";
            }
            else
            {
                // Otherwise the custom format applies only while the override is on; without it,
                // the culture format from CultureHelper is used. A null custom format is passed
                // through unchanged.
                format = this.OverrideDateFormat ? this.DateFormat : CultureHelper.GetDateFormat();
            }

            this.Format = format;
            this.DisplayText = format;
        }

        public void BeforeSerializing()
        {
            // Recomputed before serialization because UpdateDisplayText depends on the current
            // user's display type, which can differ from when DateFormat was last set.
            this.UpdateDisplayText();
        }

        public override NewFormDataEvent Sync(FormDataDictionary data)
        {
            // Applies the incoming data, then returns the resulting client value so the caller
            // sees the normalised date.
            this.SetControlValue(data);

            return new NewFormDataEvent()
            {
                Data = this.ClientData
            };
        }
    }
}
