/*
 * Holds the shared date settings for date and time look-and-feel providers: an optional custom
 * date format that validation checks, a 12-hour clock flag taken from portal settings, and a
 * parser that turns a data dictionary entry into a DateTime. GetValue reads the entry named by
 * DataName and converts it through a fixed en-US culture. It does this both when the entry is
 * already a DateTime and when it is text, so subclasses get one parsing path for all input.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl
{
    [Writable]
    [ClientOptionProvider]
    public class BaseDateAndTimeLookAndFeelProvider<T> : BaseDataLookAndFeelProvider<T>
    {
        /// <summary>
        /// The en-US culture used both to write and to read values in GetValue. Each constructor
        /// sets it, and since it is protected, a subclass that replaces it changes both directions
        /// at once.
        /// </summary>
        protected System.Globalization.CultureInfo defaultCulture;

        private bool overrideDateFormat;
        private string dateFormat;

        public BaseDateAndTimeLookAndFeelProvider()
        {
            this.defaultCulture = new System.Globalization.CultureInfo("en-US");
        }

        public BaseDateAndTimeLookAndFeelProvider(string owningComponentId)
        {
            this.OwningComponentId = owningComponentId;
            this.defaultCulture = new System.Globalization.CultureInfo("en-US");
        }

        #region Properties

        [PropertyClassification(102, "Override Date Format", new String[] { "Look And Feel", "Setup Data" })]
        [WritableValue]
        [ClientOption]
        public virtual bool OverrideDateFormat
        {
            get { return this.overrideDateFormat; }
            set
            {
                this.overrideDateFormat = value;
                this.OnPropertyChanged(nameof(this.OverrideDateFormat));
            }
        }

        [PropertyClassification(103, "Date Format", new String[] { "Look And Feel", "Setup Data" })]
        [PropertyHiddenByValue(nameof(OverrideDateFormat), false, true)]
        [WritableValue]
        [ClientOption]
        public virtual string DateFormat
        {
            get { return this.dateFormat; }
            set
            {
                this.dateFormat = value;
                this.OnPropertyChanged(nameof(this.DateFormat));
            }
        }

        [ClientOption]
        [PropertyHidden]
        public bool Use12HourFormat
        {
            get
            {
                // The portal-wide time format setting decides. Default falls back to the
                // instance's default culture, where a short time pattern with lowercase h, such as
                // "h:mm tt", means a 12-hour clock and "HH:mm" means 24-hour. Any enum value not
                // listed gives false.
                TimeFormats timeFormats = ModuleSettingsAccessor<PortalSettings>.GetSettings().TimeFormat;
                switch (timeFormats)
                {
                    case TimeFormats.Default:
                        var culture = new System.Globalization.CultureInfo(ModuleSettingsAccessor<PortalSettings>.GetSettings().InstanceDefaultCulture);
                        return culture.DateTimeFormat.ShortTimePattern.Contains('h');
                    case TimeFormats.Use12HourFormat:
                        return true;
                    case TimeFormats.Use24HourFormat:
                        return false;
                }
                return false;
            }
        }

        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public virtual string InvalidDateFormatValidationMessage { get; set; }

        #endregion

        #region Methods

        #region Validation

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>(base.GetValidationIssues());

            // The format is checked only when the override is on; otherwise DateFormat may hold
            // anything without raising an issue.
            if (this.OverrideDateFormat)
            {
                var formatValidation = this.GetDateFormatValidation();
                if (formatValidation != null)
                    issues.Add(formatValidation);
            }

            return issues.ToArray();
        }

        protected virtual ValidationIssue GetDateFormatValidation()
        {
            if (string.IsNullOrEmpty(this.DateFormat))
            {
                return new ValidationIssue(this,
                    TranslationServiceHelper.GetMyTranslatedText("Date format must be specified.", false),
                    "",
                    BreakLevel.Fatal,
                    nameof(DateFormat));
            }

            // Accepts only d, m and y in any case, plus slash, dot and hyphen. So "dd/MM/yyyy" or
            // "yyyy-MM-dd" pass, while a format with a space or time part such as "dd/MM/yyyy
            // HH:mm" fails.
            if (!Regex.IsMatch(this.DateFormat, @"^[dmy\/-\/.-]+$", RegexOptions.IgnoreCase))
            {
                return new ValidationIssue(this,
                    TranslationServiceHelper.GetMyTranslatedText("Specified date format is not a valid date format.", false),
                    "",
                    BreakLevel.Fatal,
                    nameof(DateFormat));
            }

            return null;
        }

        #endregion

        #region Data
        /// <summary>
        /// Returns null when DataName is empty, the dictionary is null or the key is missing. Past
        /// that point it always returns a value, except for a null entry with allowNull set.
        /// </summary>
        protected DateTime? GetValue(IDictionary<string, object> dataDictionary, bool allowNull = false)
        {
            if (string.IsNullOrEmpty(this.DataName) || dataDictionary == null || !dataDictionary.ContainsKey(this.DataName))
                return null;

            var value = string.Empty;
            if (dataDictionary[this.DataName] != null && dataDictionary[this.DataName] is DateTime)
            {
                // A stored DateTime is written as en-US short date plus long time text and parsed
                // back with the same culture, so it keeps whole seconds but not fractions of a
                // second.
                value = ((DateTime)dataDictionary[this.DataName]).ToString(defaultCulture.DateTimeFormat.ShortDatePattern + " " + defaultCulture.DateTimeFormat.LongTimePattern, defaultCulture);
            }
            else
            {
                value = dataDictionary[this.DataName]?.ToString();
            }

            DateTime date = DateTime.MinValue;
            if (value == null && allowNull) return null;
            // When parsing fails, or the entry was null and allowNull is false, TryParse leaves
            // date at DateTime.MinValue and that is returned, so callers see MinValue rather than
            // null for unreadable input.
            DateTime.TryParse(value, defaultCulture, System.Globalization.DateTimeStyles.None, out date);
            return date;
        }
        #endregion

        #endregion
    }
}
