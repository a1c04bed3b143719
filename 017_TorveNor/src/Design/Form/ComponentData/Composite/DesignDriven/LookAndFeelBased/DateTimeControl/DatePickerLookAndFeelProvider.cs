/*
 * Configures a date picker text field that offers the Enter, Exit and ValueChanged triggers. The
 * default date applies only in static input mode and otherwise is today. The invalid-format
 * message names either the overridden format or the culture's date format. Client values are cut
 * to their date part. Server data and produced data carry only the date part, under DataName.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.ComponentData;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl
{
    [Writable]
    [ClientOptionProvider]
    public class DatePickerLookAndFeelProvider : BaseDateTimeFieldLookAndFeelProvider
    {
        public const string NAME = "Date";

        public DatePickerLookAndFeelProvider() : base()
        {
        }

        public DatePickerLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }
        /// <summary>
        /// Set to today's date when the provider is constructed.
        /// </summary>
        DateTime? defaultDate = DateTime.Today;

        [DateEditor]
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [PropertyClassification(6, "Date", new[] { "Look And Feel" })]
        public override DateTime? DefaultValue
        {
            // Without static input, the default is recomputed as today on each read.
            get
            {
                return StaticInput ? defaultDate : DateTime.Today;
            }
            set
            {
                defaultDate = value;
                OnPropertyChanged(nameof(DefaultValue));
            }
        }

        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public override string InvalidDateFormatValidationMessage
        {
            // Builds the message from DateFormat when it is overridden, or else from the culture's
            // date format. The setter is empty, so assigned text is discarded.
            get
            {
                string dateFormat = OverrideDateFormat ? DateFormat : CultureHelper.GetDateFormat();
                return "Invalid Date Format, Specified format is '" + dateFormat + "'";
            }
            set
            {
            }
        }

        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[] { FormTriggerType.Enter, FormTriggerType.Exit, FormTriggerType.ValueChanged };
            }
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                var buildData = new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, Value) };
                return buildData;
            }
            set
            {
                // GetValue is called with false and only the date part is kept. Unlike the
                // calendar, a DateTime.MinValue result is stored as it is.
                var calculatedValue = GetValue(new FormDataDictionary(value.ToDictionary()), false)?.Date;
                Value = calculatedValue;
            }
        }

        /// <summary>
        /// Adds the date part under DataName only when both DataName and Value are set, so the
        /// dictionary is empty otherwise.
        /// </summary>
        public override IDictionary<string, object> GetServerData()
        {
            var ctxVars = new Dictionary<string, object>();
            if (DataName != null && Value != null)
            {
                ctxVars.Add(DataName, Value.Value.Date);
            }
            return ctxVars;
        }

        public override Dictionary<string, object> ProduceData()
        {
            var ctxVars = new Dictionary<string, object>();
            if (DataName != null && Value != null)
            {
                ctxVars.Add(DataName, Value.Value.Date);
            }
            return ctxVars;
        }
    }
}
