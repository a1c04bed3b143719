/*
 * A date-time picker variant of CompositeDatePicker that hides the date format settings and builds
 * its invalid-input message from the culture's date-time format. The default value is stored in
 * its own field and is returned only when StaticInput is true; otherwise DateTime.MinValue is
 * returned.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public class CompositeDateTimePicker : CompositeDatePicker
    {
        public CompositeDateTimePicker()
        {
            ComponentName = "DateTime Picker";
        }

        [PropertyHidden]
        public override bool OverrideDateFormat
        {
            get
            {
                // The getter always returns false, even though the setter still stores the value
                // in the base.
                return false;
            }
            set
            {
                base.OverrideDateFormat = value;
            }
        }

        [PropertyHidden]
        public override string DateFormat
        {
            get
            {
                return base.DateFormat;
            }
            set
            {
                base.DateFormat = value;
            }
        }

        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public override string InvalidDateFormatValidationMessage
        {
            get
            {
                return $"Invalid DateTime Format, Specified format is '{CultureHelper.GetDateTimeFormat()}'";
            }
            set
            {

            }
        }

        /// <summary>
        /// This field holds the value separately from the base class's default value.
        /// </summary>
        private DateTime? defaultDate = null;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Date", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public override DateTime? DefaultValue
        {
            get
            {
                if (StaticInput)
                    return defaultDate;
                    
                // A non-static control reports DateTime.MinValue even after a date has been
                // assigned.
                return DateTime.MinValue;
            }
            set
            {
                defaultDate = value;
                OnPropertyChanged("DefaultValue");
            }
        }
    }
}
