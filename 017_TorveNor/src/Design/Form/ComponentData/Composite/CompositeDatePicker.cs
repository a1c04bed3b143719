/*
 * A date-picker form component that keeps its value as a nullable DateTime and treats
 * DateTime.MinValue as "no date", so null reads and writes become MinValue. Incoming values from
 * the ServerData setter, the ClientData setter and SetServerStateData all pass through
 * SetControlValue. SetControlValue turns the stored entry into text, parses it with en-US rules,
 * and writes the parsed DateTime back into the dictionary before the base class applies it.
 * Outgoing values are read through GetValue. Design-time validation checks the optional custom
 * date format, and runtime validation reports a missing date when outputs require one.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Globalization;
using TorveNor.ComponentData;
using TorveNor.Design.Form;
using TorveNor.Utilities;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public class CompositeDatePicker : BaseCompositeDataControl<DateTime?>,IControlDataToClientDataConverter
    {
        /// <summary>
        /// Formats incoming DateTime values in SetControlValue; parsing there also uses en-US, so
        /// the text always round-trips under the same patterns.
        /// </summary>
        private CultureInfo defaultCulture = new CultureInfo("en-US");

        public CompositeDatePicker() : base()
        {
            this.ComponentName = "Date Picker";
        }
        

        private bool overrideDateFormat;
        /// <summary>
        /// When true, DateFormat is checked in GetValidationIssues and used in
        /// InvalidDateFormatValidationMessage instead of the format from CultureHelper.
        /// </summary>
        [PropertyClassification(102, "Override Date Format", new string[] { "Setup Data" })]
        [WritableValue]
        [ClientOption]
        public virtual bool OverrideDateFormat
        {
            get
            {
                return overrideDateFormat;
            }

            set
            {
                this.overrideDateFormat = value;
                OnPropertyChanged(nameof(OverrideDateFormat));
            }
        }

        private string dateFormat;
        [PropertyClassification(103, "Date Format", new string[] { "Setup Data" })]
        [PropertyHiddenByValue(nameof(OverrideDateFormat), false, true)]
        [WritableValue]
        [ClientOption]
        public virtual string DateFormat
        {
            get
            {
                return dateFormat;
            }

            set
            {
                this.dateFormat = value;
                OnPropertyChanged(nameof(DateFormat));
            }
        }

        private DateTime? defaultDate;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Date", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [DateEditor]
        public override DateTime? DefaultValue
        {
            get
            {
                // The stored defaultDate is kept even while StaticInput is false, so turning
                // StaticInput back on brings the earlier date back; meanwhile readers get
                // MinValue.
                if (StaticInput)
                    return defaultDate;
                else 
                    return DateTime.MinValue;
            }

            set
            {
                this.defaultDate = value;
                OnPropertyChanged(nameof(DefaultValue));
            }
        }
        /// <summary>
        /// A null from the base becomes MinValue, so code in this class can test for MinValue to
        /// detect an empty picker.
        /// </summary>
        protected override DateTime? GetValue()
        {
            DateTime? result = base.GetValue();
            if (result == null)
            {
                result = DateTime.MinValue;
            }

            return result;
        }

        protected override bool SetValue(DateTime? value)
        {
            // Both sides go through GetConvertedValue before comparing, so a new value that
            // converts equal to the current one counts as no change and returns false; a null new
            // value is stored as MinValue.
            DateTime? currentValue = GetConvertedValue(this.Value);
            DateTime? newValue = GetConvertedValue(value);

            if (currentValue != newValue)
            {
                if (value is null)
                {
                    this.Value = DateTime.MinValue;
                }
                else
                {
                    this.Value = value;
                }

                return true;
            }
            else
                return false;
        }
        
        #region Jetty Export
        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            // Returns an empty dictionary when DataName is unset; otherwise it returns one entry,
            // DataName mapped to the normalized value from GetValue.
            get
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(DataName))
                {
                    result.Add(DataName, this.GetValue());
                }
                return result;
            }

            set
            {
                // The value is applied only when the DataName key is present, but the label is
                // refreshed from the same dictionary in every case.
                if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                {
                    SetControlValue(new FormDataDictionary(value));
                }

                SetLabelValueFromFlow(value);
            }
        }
        #endregion

        #region Validation
        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public virtual string InvalidDateFormatValidationMessage
        {
            get
            {
                // With OverrideDateFormat on and DateFormat "dd.MM.yyyy", the message reads
                // "Invalid Date Format, Specified format is 'dd.MM.yyyy'". The setter discards
                // anything assigned.
                string dateFormat = OverrideDateFormat ? DateFormat : CultureHelper.GetDateFormat();
                return "Invalid Date Format, Specified format is '" + dateFormat + "'";
            }

            set
            {
            }
        }
        #endregion

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                // Two pairs: the client-formatted value under DataName and the label text under
                // LabelDataName.
                return new DataPair[]
                {
                    new DataPair(this.DataName, this.GetClientValue()),
                    new DataPair(this.LabelDataName, labelFromData)
                };
            }
            set
            {
                this.SetControlValue(new FormDataDictionary(value.ToDictionary()));
            }
        }

        public Object GetClientValue()
        {
            string result = string.Empty;
            var dateValue = GetValue();
            if (dateValue != null)
            {
                // With time zone translation off the date is sent as invariant text, with month
                // and day unpadded and a 24-hour clock with seconds; with it on, the DateTime
                // object is returned as is.
                if (!ServiceLayer.Settings.GetSettings().UseTimeZoneTranslation)
                    return dateValue.Value.ToString("M/d/yyyy H:mm:ss", CultureInfo.InvariantCulture);
                else
                    return dateValue.Value;
            }

            return result;
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Leaves the control unchanged when DataName is unset, the dictionary is null, or the
            // key is absent.
            if (string.IsNullOrEmpty(DataName) || dataDictionary == null || !dataDictionary.ContainsKey(DataName))
                return;

            var value = string.Empty;
            // A DateTime entry is rendered with the en-US short date and short time patterns
            // before re-parsing, so seconds and finer parts are dropped; any other entry uses its
            // ToString text.
            if (dataDictionary[DataName] != null && dataDictionary[DataName] is DateTime)
                value = ((DateTime)dataDictionary[DataName]).ToString($"{this.defaultCulture.DateTimeFormat.ShortDatePattern} {this.defaultCulture.DateTimeFormat.ShortTimePattern}", this.defaultCulture);
            else
                value = dataDictionary[DataName]?.ToString();

            // The TryParse result is ignored: null, empty or unparseable text leaves dateTime at
            // default(DateTime), which equals MinValue, so bad input becomes "no date" instead of
            // an error.
            DateTime.TryParse(value, new CultureInfo("en-US"), DateTimeStyles.None, out DateTime dateTime);
            // The entry in the passed dictionary is replaced with the parsed DateTime before the
            // base class reads it.
            dataDictionary[DataName] = dateTime;

            base.SetControlValue(dataDictionary);
        }

        /// <summary>
        /// Keyed by ComponentId, not DataName; SetServerStateData reads that same key and re-keys
        /// it under DataName.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new DataPair[]
            {
                new DataPair(this.ComponentId, this.GetValue())
            };
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            if (OverrideDateFormat)
            {
                // Both issues are Fatal and attached to DateFormat. An empty format fails first.
                // Otherwise the pattern accepts only d, m and y in either case plus '/', '.' and
                // '-', so "dd/MM/yyyy" passes while "dd MMM yyyy" fails on its spaces.
                if (string.IsNullOrEmpty(DateFormat))
                {
                    validationIssues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Date format must be specified."), "", BreakLevel.Fatal,nameof(DateFormat)));
                }

                else if (!Regex.IsMatch(DateFormat, "^[dmy\\/-\\/.-]+$", RegexOptions.IgnoreCase))
                {
                    validationIssues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Specified date format is not a valid date format."), "", BreakLevel.Fatal, nameof(DateFormat)));
                }
            }

            return validationIssues.ToArray();
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // State without this component's key is ignored, leaving the current value untouched.
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add(this.DataName, serverStateData[this.ComponentId]);
                this.SetControlValue(new FormDataDictionary(data));
            }
        }

        #region Renderer
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Routes through the ServerData setter, so the label is updated as well; the result is
            // true whatever the data held.
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        /// <summary>
        /// Both CSS class properties offer choices from CssClassList in a dropdown editor.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Button Css Class", new string[] { "View" })]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList,true)]
        public string ButtonCssClass 
        {
            get
            {
                return buttonCssClass;
            }

            set
            {
                buttonCssClass = value;
                OnPropertyChanged(nameof(ButtonCssClass));
            }
        }
        

        private string buttonCssClass;
        private string calendarCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Calendar Css Class", new string[] { "View" })]
        [SelectStringEditor(nameof(CssClassList), SelectStringEditorType.DropdownList, true)]
        public string CalendarCssClass
        {
            get
            {
                return calendarCssClass;
            }

            set
            {
                this.calendarCssClass = value;
                OnPropertyChanged(nameof(CalendarCssClass));
            }
        }
        #endregion

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            DateTime? dateTime = GetValue();

            // A required output with a MinValue date, which is how an empty or unparsed input is
            // stored, produces one issue whose message and parameter names come from
            // GetRuntimeErrorMessage.
            if ((dateTime == null || dateTime.Equals(DateTime.MinValue)) && !(ArrayUtilities.IsEmpty(this.RequiredOnOutputs)))
            {
                string[] paramName;
                string errorMessage = GetRuntimeErrorMessage(out paramName);
                validationIssues.Add(new ValidationIssue(this, errorMessage, paramName));
            }

            return validationIssues.ToArray();
        }

        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                // A new array is built on each read, so callers may change it without affecting
                // the component.
                return new FormTriggerType[] { FormTriggerType.Exit, FormTriggerType.ValueChanged, FormTriggerType.Enter };
            }
        }
    }
}
