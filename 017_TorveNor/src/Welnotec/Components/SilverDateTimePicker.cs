/*
 * Holds a nullable date-time value for a form component, along with designer settings that are
 * passed to a client-side picker. Incoming values from server data, client data or Sync go through
 * SetControlValue, which turns a DateTime or string into a DateTime parsed with en-US culture
 * before handing it to the base class. Reads go through GetValue, which reports DateTime.MinValue
 * as null. Outgoing data is the raw nullable value for server data, control values and server
 * state, but a DateTime or an invariant-format string for client data, depending on the time zone
 * translation setting. Format is built on first read from HideSeconds and the portal time format,
 * then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Data.Utilities;
using System.Globalization;
using Newtonsoft.Json;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer;

namespace Welnotec.Components
{
    /// <summary>
    /// The base class keeps the value in ValueObject as an object, so every read casts it back to
    /// DateTime? and maps DateTime.MinValue to null.
    /// </summary>
    public class SilverDateTimePicker : DataContentBase<object, DateTime?>, IControlDataToClientDataConverter, ITranslate
    {
        /// <summary>
        /// Used both to format an incoming DateTime as text and to parse that text back in
        /// SetControlValue, so the round trip does not depend on the thread culture.
        /// </summary>
        private CultureInfo defaultCulture;
        private bool allowNull;
        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment;
        private bool autoSelectOnFocus;
        private bool hideSeconds;
        private string layerCssClass;
        private string textBoxCssClass;
        private string buttonCssClass;
        private string calendarCssClass;
        private string timePickerCssClass;
        private string doneButtonCssClass;
        private bool useFormFont;
        private LabelAttributes labelAttributes;
        private bool translate;
        /// <summary>
        /// Initialize runs before defaultCulture is assigned, so nothing it calls may rely on that
        /// field.
        /// </summary>
        public SilverDateTimePicker()
        {
            this.Initialize();
            this.defaultCulture = new CultureInfo("en-US");

        }

        /// <summary>
        /// Gives the component a fresh GUID as its id and a 260 by 30 requested size. It also sets
        /// English calendar names and link captions as client defaults; most of these are marked
        /// for translation.
        /// </summary>
        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "DateTime Picker";
            this.RequestedWidth = 260;
            this.RequestedHeight = 30;
            this.labelAttributes = new LabelAttributes();
            // CreateSpecificCulture builds en-US names whatever the thread culture is, so the
            // defaults are the same on every server.
            DateTimeFormatInfo currentCultureInfo = CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat;
            MonthNames = currentCultureInfo.MonthNames;
            MonthNamesShort = currentCultureInfo.AbbreviatedMonthNames;
            DayNamesMin = currentCultureInfo.ShortestDayNames;
            DayNames = currentCultureInfo.DayNames;
            HourLabelText = "Hour";
            MinuteLabelText = "Minute";
            TodayLinkText = "Today";
            ClearLinkText = "Clear";
            NowLinkText = "Now";
            DoneBtnText = "Done";

        }

        /// <summary>
        /// The getter returns null unless StaticInput is set, even when a value is stored. Both
        /// getter and setter map DateTime.MinValue to null, so assigning MinValue stores null.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(1, "DateTime", new String[] { "Data" })]
        [DateTimeEditor]
        [ClientOption]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public override DateTime? DefaultValue
        {
            get 
            {
                if (this.StaticInput)
                {
                    // If the base value is null, the lifted comparison is false and the null is
                    // returned unchanged.
                    return base.DefaultValue == DateTime.MinValue ? (DateTime?)null : base.DefaultValue;
                }
                return (DateTime?)null;
            }
            set 
            {
                base.DefaultValue = (value == DateTime.MinValue) ? (DateTime?)null : value;
            }
        }

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(2, "Allow Null", new String[] { "Data" })]
       
        [ClientOption]
        public bool AllowNull
        {
            get{
                return allowNull;
            }
            set
            {
                this.allowNull = value;
                OnPropertyChanged("AllowNull");
            }
        }

        [PropertyHidden]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(0, "Alignment", new String[] { "View" })]
        public LabelAlignment LabelAlignment
        {
            // The field still holds Default after it is assigned, and the getter shows Default as
            // Center.
            get
            {
                if (this.alignment == LabelAlignment.Default)
                {
                    return LabelAlignment.Center; //this is default for label alignment
                }
                return this.alignment;
            }
            set 
            {
                this.alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyHidden]
        [PropertyClassification(1, " Vertical Alignment", new String[] { "View" })]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // Compares the enum values as integers, so a stored Default reads back as Middle.
                if ((int)labelVerticalAlignment == (int)LabelVerticalAlignment.Default)
                {
                    return LabelVerticalAlignment.Middle;//this is default for label
                }
                return this.labelVerticalAlignment;
            }
            set
            {
                this.labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }


        [PropertyClassification(100, "Auto Select on Focus", new String[] { "Setup Data" })]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        public bool AutoSelectOnFocus
        {
            get
            {
                return this.autoSelectOnFocus;
            }
            set
            {
                // Unlike the other setters here, this one raises no change notification when the
                // value does not change.
                if (this.autoSelectOnFocus == value)
                {
                    return;
                }

                this.autoSelectOnFocus = value;
                OnPropertyChanged("AutoSelectOnFocus");
            }
        }

        [PropertyClassification(101, "Hide Seconds", new String[] { "Setup Data" })]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
		public bool HideSeconds
        {
            get 
            {
                return this.hideSeconds;
            }
            set
            {
                this.hideSeconds = value;
                OnPropertyChanged("HideSeconds");
            }
        }

        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(-5, "Layer Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string LayerCssClass
        {
            get
            {
                return this.layerCssClass;
            }
            set
            {
                this.layerCssClass = value;
                OnPropertyChanged("LayerCssClass");
            }
        }

       
        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TextBoxCssClass
        {
            get
            {
                return this.textBoxCssClass;
            }
            set
            {
                this.textBoxCssClass = value;
                OnPropertyChanged("TextBoxCssClass");
            }
        }

        
        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(-5, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            get
            {
                return this.buttonCssClass;
            }
            set
            {
                this.buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(-5, "Calendar Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CalendarCssClass
        {
            get
            {
                return this.calendarCssClass;
            }
            set
            {
                this.calendarCssClass = value;
                OnPropertyChanged("CalendarCssClass");
            }
        }

        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(-5, "TimePicker Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TimePickerCssClass
        {
            get
            {
                return this.timePickerCssClass;
            }
            set
            {
                this.timePickerCssClass = value;
                OnPropertyChanged("TimePickerCssClass");
            }
        }
        [ClientOption]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(-5, "Done Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHidden]
        public string DoneButtonCssClass
        {
            get
            {
                return this.doneButtonCssClass;
            }
            set
            {
                this.doneButtonCssClass = value;
                OnPropertyChanged("DoneButtonCssClass");
            }
        }

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // Passes LabelAttributes as an extra name next to UseFormFont, because the
                // LabelAttributes getter reads useFormFont.
                this.ChangeProperty<bool>(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [PropertyHiddenByValue("UseFormFont", true, true)]
        [PropertyClassification(20, "Label Attributes", new String[] { "View" })]
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The field is passed by ref, so GetLabelAttributes may replace the stored object,
                // and the result depends on useFormFont.
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {           
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");

            }
        }

        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [PropertyClassification(16, "Translate Text", new String[] { "View" })]
        public bool Translate
        {
            get { return this.translate; }
            set {
                this.ChangeProperty<bool>(ref this.translate, value, "Translate");
            }
        }
        /// <summary>
        /// Sent to the client but, unlike the other name arrays, not marked with TranslateValue.
        /// </summary>
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [PropertyHidden]
        public String[] DayNamesMin { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string[] MonthNames { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string[] MonthNamesShort { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string HourLabelText { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string MinuteLabelText { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string TodayLinkText { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string ClearLinkText { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string NowLinkText { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string DoneBtnText { get; set; }
        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        [ClientOption]
        [TranslateValue]
        [PropertyHidden]
        public string[] DayNames { get; set; }

        /// <summary>
        /// Builds a new array on each read, listing Exit, ValueChanged and Enter.
        /// </summary>
        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new TorveNor.ComponentData.FormTriggerType[]
                { 
                    TorveNor.ComponentData.FormTriggerType.Exit,
                    TorveNor.ComponentData.FormTriggerType.ValueChanged,
                    TorveNor.ComponentData.FormTriggerType.Enter
                    
                };
            }
        }

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            // Builds a fresh one-entry dictionary on each read, keyed by DataName. Dictionary.Add
            // throws if DataName is null.
            get
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add(this.DataName, GetValue());
                return data;
            }
            set
            {

                // Ignores dictionaries without this component's key. Otherwise the value goes
                // through SetControlValue, so the same parsing applies as for any form data.
                if (value.ContainsKey(this.DataName))
                {
                    this.SetControlValue(new TorveNor.Utilities.Data.FormDataDictionary(value));
                }

            }
        }

        [PropertyHidden]
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                // A single pair keyed by DataName. Its value is whatever GetClientValue returns:
                // an empty string, a DateTime or formatted text.
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.DataName, GetClientValue()) };
            }
            set
            {
                // Converts the pairs to a dictionary and routes them through SetControlValue, so
                // client input is parsed with en-US culture.
                this.SetControlValue(new TorveNor.Utilities.Data.FormDataDictionary(value.ToDictionary()));
            }
        }

        protected override DateTime? GetValue()
        {
            // The as cast yields null for any non-DateTime object. MinValue is then also reported
            // as null, which covers the default that a failed parse leaves behind in
            // SetControlValue.
            DateTime? value = ValueObject as DateTime?;
            if (value == DateTime.MinValue)
            {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// Returns object because the result is either an empty string for no value, a DateTime
        /// when time zone translation is on, or invariant text otherwise.
        /// </summary>
        protected object GetClientValue()
        {
            string value = string.Empty;
            if (GetValue() != null)
            {
                // The value is read again for each branch. GetValue is recomputed from ValueObject
                // on every call.
                if(TorveNor.ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation)
                    return GetValue().Value;
                else
                    return GetValue().Value.ToString("M/d/yyyy H:mm:ss", CultureInfo.InvariantCulture);
            }
            return value;
        }
        protected override bool SetValue(DateTime? value)
        {

            // Both sides go through GetConvertedValue before comparing. The raw value, not the
            // converted one, is what gets stored.
            DateTime? oldVal = GetConvertedValue(this.ValueObject);
            DateTime? newVal = GetConvertedValue(value);
            // Returns true only when the value actually changed, so callers can tell a real update
            // from a repeat.
            if (oldVal != newVal)
            {
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ControlValues
        {
            get
            {
                return new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.DataName, GetValue()) };
            }
        }

        public override void SetControlValue(TorveNor.Utilities.Data.FormDataDictionary dataDictionary)
        {
            // Leaves the value unchanged and the dictionary untouched when there is no DataName,
            // no dictionary, or no entry for this component.
            if (String.IsNullOrEmpty(this.DataName) || dataDictionary == null || !dataDictionary.ContainsKey(DataName))
            {
                return;
            }

            string value = string.Empty;
            if (dataDictionary[this.DataName] != null && dataDictionary[this.DataName] is DateTime)
            {
                // The en-US short date and short time patterns give month/day/year and h:mm tt
                // with no seconds. A value at 14:05:09 is therefore written as "2:05 PM" and
                // parses back as 14:05:00.
                value = ((DateTime)dataDictionary[this.DataName]).ToString(this.defaultCulture.DateTimeFormat.ShortDatePattern + " " + this.defaultCulture.DateTimeFormat.ShortTimePattern, this.defaultCulture);
            }
            else
            {
                // A null entry gives a null string, which TryParse rejects.
                value = dataDictionary[this.DataName]?.ToString();

            }

            DateTime newValue;
            // The return value is ignored. On failure newValue stays DateTime.MinValue, which
            // GetValue later reports as null.
            DateTime.TryParse(value, defaultCulture, DateTimeStyles.None, out newValue);
            // Overwrites the caller's entry with the parsed DateTime, so the caller's dictionary
            // holds the normalized value after this call.
            dataDictionary[this.DataName] = newValue;
            base.SetControlValue(dataDictionary);
        }

        public override TorveNor.ValidationIssue[] GetRuntimeValidationIssues()
        {
            // A null result from the base class is treated as no issues.
            List<TorveNor.ValidationIssue> issues = new List<TorveNor.ValidationIssue>(base.GetRuntimeValidationIssues() ?? new TorveNor.ValidationIssue[0]);
            // An empty value here means null or MinValue. An issue is added only when
            // RequiredOnOutputs lists something.
            if (GetValue() == DateTime.MinValue || GetValue() == null)
            {
                if (!ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
                {
                    string[] invalidDependents;
                    // GetRuntimeErrorMessage also reports, through the out parameter, the
                    // dependents that are attached to the issue.
                    issues.Add(new TorveNor.ValidationIssue(this, this.GetRuntimeErrorMessage(out invalidDependents), invalidDependents));
                }
            }
            return issues.ToArray();
        }
      

        /// <summary>
        /// Keyed by ComponentId rather than DataName, so server state does not depend on the data
        /// binding name.
        /// </summary>
        public TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetServerStateData()
        {
            return new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(this.ComponentId, GetValue()) };
        }

        /// <summary>
        /// A missing key leaves the value unchanged. A non-DateTime entry becomes null through the
        /// as cast.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                // Calls SetValue directly, skipping the en-US parsing and base.SetControlValue
                // that form data goes through.
                this.SetValue(serverStateData[this.ComponentId] as DateTime?);
            }
        }

        /// <summary>
        /// Delegates to the ServerData setter and reports true whether or not the key was present.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        public override TorveNor.Design.Form.NewFormDataEvent Sync(TorveNor.Utilities.Data.FormDataDictionary data)
        {
            // Applies the incoming data first, so the returned client data reflects the new value.
            // If the key was absent, it reflects the current value.
            this.SetControlValue(data);
            return new TorveNor.Design.Form.NewFormDataEvent()
            {
                Data = this.ClientData,
            };
        }

        [ClientOption]
        public TorveNor.ServiceLayer.Services.Portal.TimeFormats TimeFormatType
        {
            // Read from portal settings on every access. Missing settings give the enum's default
            // value.
            get { return TorveNor.ServiceLayer.Services.Portal.PortalSettingsService.GetInternalPortalSettings()?.TimeFormat ?? default(TorveNor.ServiceLayer.Services.Portal.TimeFormats); }
        }

        /// <summary>
        /// Caches the result of GetDateTimeFormat for the Format property.
        /// </summary>
        string _format;
        [ClientOption]
        public string Format // Note: this is the dateTime format used by the data picker compenent (from JS)
        {
            get
            {
                // Once a non-empty format has been computed it is kept, so later changes to
                // HideSeconds or the portal time format do not alter it.
                if (string.IsNullOrEmpty(_format))
                {
                    _format = GetDateTimeFormat();
                }
                return _format;
            }
        }

        /// <summary>
        /// With seconds hidden, the format is the date format plus the hour and minute, e.g. a date
        /// format of "MM/dd/yyyy" gives "MM/dd/yyyy h:mm tt" in 12-hour mode and "MM/dd/yyyy H:mm"
        /// otherwise. With seconds shown, the user's full date-time format is used unchanged.
        /// </summary>
        private string GetDateTimeFormat()
        {
            if (this.HideSeconds)
            {
                var timeFormat = "H:mm";
                if (TimeFormatType == TorveNor.ServiceLayer.Services.Portal.TimeFormats.Use12HourFormat)
                    timeFormat = "h:mm tt";
                return CultureHelper.GetDateFormat() + " " + timeFormat;
            }
            // In this branch the portal 12/24-hour setting is not applied here; the full format
            // comes as is from CultureHelper.
            return CultureHelper.GetDateTimeFormat();
        }
    }
}
