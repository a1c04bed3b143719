/*
 * Configures a date-and-time picker that offers the Enter, Exit and ValueChanged triggers. Format
 * overriding always reads as off. The invalid-format message always quotes the culture's date-time
 * format. Values and data handling are inherited unchanged.
 */
using System;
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
    public class DateTimePickerLookAndFeelProvider : BaseDateTimeFieldLookAndFeelProvider
    {
        public const string NAME = "DateTime";

        public DateTimePickerLookAndFeelProvider() : base()
        {
        }

        public DateTimePickerLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        /// <summary>
        /// The getter always returns false, so anything that reads this property never sees a
        /// custom format in use.
        /// </summary>
        [PropertyHidden]
        public override bool OverrideDateFormat
        {
            get
            {
                return false;
            }
        }

        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public override string InvalidDateFormatValidationMessage
        {
            // Uses CultureHelper's date-time format, whatever DateFormat holds. The setter is
            // empty, so assigned text is discarded.
            get
            {
                string dateFormat = CultureHelper.GetDateTimeFormat();
                return "Invalid DateTime Format, Specified format is '" + dateFormat + "'";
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
    }
}
