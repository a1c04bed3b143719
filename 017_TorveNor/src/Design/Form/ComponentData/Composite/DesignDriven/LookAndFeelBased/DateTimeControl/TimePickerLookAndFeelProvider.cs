/*
 * Configures a time-of-day field whose value is a nullable TimeSpan. Incoming data is parsed by
 * the base GetValue as a DateTime, and only its TimeOfDay is kept. The client receives the time as
 * a 12-hour string. Server data and produced data carry the TimeSpan itself. Format settings are
 * relabelled for time, and the format is checked against a fixed character set. A zero time counts
 * as empty when outputs require a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ComponentData;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl
{
    [Writable]
    [ClientOptionProvider]
    public class TimePickerLookAndFeelProvider : BaseDateAndTimeLookAndFeelProvider<TimeSpan?>
    {
        public const string NAME = "Time";
        public TimePickerLookAndFeelProvider() : base()
        {
        }

        public TimePickerLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }
        /// <summary>
        /// Starts as null, so a static input with no default set has no value.
        /// </summary>
        TimeSpan? defaultValue;

        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [PropertyClassification(6, "Time", new[] { "Look And Feel" })]
        public override TimeSpan? DefaultValue
        {
            get
            {
                // In non-static mode the default is always midnight (TimeSpan.Zero). Runtime
                // validation treats that as missing.
                return StaticInput ? defaultValue : TimeSpan.Zero;
            }
            set
            {
                defaultValue = value;
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        /// <summary>
        /// Re-declared only to give the setting a time-specific label and a change notification.
        /// Storage stays in the base class.
        /// </summary>
        [PropertyClassification(102, "Override Time Format", new[] { "Look And Feel", "Setup Data" })]
        [WritableValue]
        [ClientOption]
        public override bool OverrideDateFormat
        {
            get
            {
                return base.OverrideDateFormat;
            }
            set
            {
                base.OverrideDateFormat = value;
                OnPropertyChanged(nameof(OverrideDateFormat));
            }
        }

        [PropertyClassification(103, "Time Format", new[] { "Look And Feel", "Setup Data" })]
        [PropertyHiddenByValue(nameof(OverrideDateFormat), false, true)]
        [WritableValue]
        [ClientOption]
        public override string DateFormat
        {
            get
            {
                return base.DateFormat;
            }
            set
            {
                base.DateFormat = value;
                OnPropertyChanged(nameof(DateFormat));
            }
        }

        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[] { FormTriggerType.Enter, FormTriggerType.Exit, FormTriggerType.ValueChanged };
            }
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // With a bound name present in the data, the value is replaced by the parsed time of
            // day, or by null if parsing yields null. Without that key, static input falls back to
            // DefaultValue. Otherwise Value is left as it was.
            if (!String.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                DateTime? newValue = GetValue(new FormDataDictionary(data), false);
                Value = newValue?.TimeOfDay;
                return;
            }
            else if (StaticInput)
            {
                Value = DefaultValue;
            }
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, GetClientValue()) };
            }
            set
            {
                // Passes true to GetValue, unlike the date providers, which pass false. Only the
                // time of day of the result is stored.
                DateTime? timeSpan = GetValue(new FormDataDictionary(value.ToDictionary()), true);
                Value = timeSpan?.TimeOfDay;
            }
        }
        /// <summary>
        /// A 12-hour clock with seconds and an AM/PM designator.
        /// </summary>
        private const string TIME_FORMAT = "hh:mm:ss tt";

        /// <summary>
        /// Returns null for no value. Otherwise it adds the TimeSpan to DateTime.MinValue and
        /// formats the result: 14:05:30 becomes "02:05:30 PM" in a culture with AM/PM designators.
        /// Days in a span of a day or more are dropped from the text, and a negative span makes
        /// DateTime.Add throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetClientValue()
        {
            if (Value == null)
            {
                return null;
            }
            DateTime tempDateTime = DateTime.MinValue.Add((TimeSpan)Value);
            return tempDateTime.ToString(TIME_FORMAT);
        }

        /// <summary>
        /// Stores the TimeSpan as it is, not a DateTime, and only when both DataName and Value are
        /// set.
        /// </summary>
        public override IDictionary<string, object> GetServerData()
        {
            var ctxVars = new Dictionary<string, object>();
            if (DataName != null && Value != null)
            {
                ctxVars.Add(DataName, Value);
            }
            return ctxVars;
        }

        public override Dictionary<string, object> ProduceData()
        {
            var ctxVars = new Dictionary<string, object>();
            if (DataName != null && Value != null)
            {
                ctxVars.Add(DataName, Value);
            }
            return ctxVars;
        }

        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public override string InvalidDateFormatValidationMessage
        {
            get
            {
                // Quotes DateFormat when it is overridden, or else CultureHelper's date format.
                // The setter is empty, so assigned text is discarded.
                string dateFormat = OverrideDateFormat ? DateFormat : CultureHelper.GetDateFormat();
                return "Invalid Time Format, Specified format is '" + dateFormat + "'";
            }
            set
            {
            }
        }


        /// <summary>
        /// Returns null when the format is acceptable, or else one fatal issue on DateFormat. The
        /// regex allows only H, h, m, s, A, t, whitespace, colon, slash, dot and hyphen. So "hh:mm
        /// tt" and "HH.mm" pass, while anything with "y" or "d" fails.
        /// </summary>
        protected override ValidationIssue GetDateFormatValidation()
        {
            if (String.IsNullOrEmpty(DateFormat))
            {
                return new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Time format must be specified.", false), "", BreakLevel.Fatal, nameof(DateFormat));
            }
            if (!Regex.IsMatch(DateFormat, @"^[HhmsAtt\s\:\/-\/.-]+$"))
            {
                return new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Specified time format is not a valid date format.", false), "", BreakLevel.Fatal, nameof(DateFormat));
            }
            return null;
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Midnight (TimeSpan.Zero) counts as empty, the same as null. The issue is added only
            // when at least one output requires this value, and it lists those outcomes.
            if ((!Value.HasValue || Value.Equals(TimeSpan.Zero)) && !ArrayUtilities.IsEmpty(RequiredOnOutputs))
            {
                string[] outcomes;
                issues.Add(new ValidationIssue(this, GetRuntimeErrorMessage(out outcomes), outcomes));
            }

            return issues.ToArray();
        }
    }
}
