/*
 * Configures a calendar date control that raises only the ValueChanged trigger. The default date
 * applies only in static input mode and otherwise is today. Values arriving from the client are
 * cut to their date part, and DateTime.MinValue becomes today. Server data and produced data carry
 * only the date part, under DataName. Runtime validation reports no issues.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ComponentData;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl
{
    [Writable]
    [ClientOptionProvider]
    public class CalendarLookAndFeelProvider : BaseDateTimeFieldLookAndFeelProvider
    {
        public const string NAME = "Calendar";

        public CalendarLookAndFeelProvider() : base()
        {
        }

        public CalendarLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        /// <summary>
        /// Only ValueChanged is offered, without the Enter and Exit triggers that the picker
        /// providers expose.
        /// </summary>
        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[] { FormTriggerType.ValueChanged };
            }
        }

        /// <summary>
        /// As an auto-property, this override keeps its own value and does not go through the base
        /// accessor. The same holds for OverrideDateFormat below.
        /// </summary>
        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            get;
            set;
        }

        /// <summary>
        /// Captures today's date when the provider is constructed, not when the value is read.
        /// </summary>
        DateTime? defaultDate = DateTime.Today;
        [PropertyHidden]
        public override bool OverrideDateFormat
        {
            get;
            set;
        }

        [DateEditor]
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [PropertyClassification(7, "Date", new[] { "Look And Feel" })]
        public override DateTime? DefaultValue
        {
            // In non-static mode this returns the date of the moment it is read, so the stored
            // default is ignored.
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

        private CalendarOrientation orientation;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Orientation", new[] { "Look And Feel" })]
        public CalendarOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                orientation = value;
                OnPropertyChanged(nameof(Orientation));
            }
        }

        [PropertyHidden]
        public override TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
        {
            get
            {
                return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(DataName, Value) };
            }
            set
            {
                // GetValue is called with false, and any time of day is dropped through .Date.
                DateTime? newValue = GetValue(new FormDataDictionary(value.ToDictionary()), false)?.Date;
                // A parsed DateTime.MinValue is treated as "no date" and becomes today. A null
                // result stays null.
                Value = newValue == DateTime.MinValue ? DateTime.Today : newValue;
            }
        }

        /// <summary>
        /// An entry is added only when both DataName and Value are set. The value is the date part,
        /// for example 2020-03-05 14:30 becomes 2020-03-05 00:00. Otherwise the dictionary is
        /// empty.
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

        /// <summary>
        /// The calendar never reports runtime issues, even when a value is required on an output.
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            return Array.Empty<ValidationIssue>();
        }
    }
}
