/*
 * Defines a date-only input for the form designer. It holds a nullable DateTime value plus
 * settings for alignment, date format, suggestions, CSS classes, fonts and translation. Most
 * setters store the field and raise a change by name, but AutoSelectOnFocus raises one only on a
 * real change, and UseFormFont and Translate go through ChangeProperty. The default date is
 * exposed only while StaticInput is on. Hidden string properties carry day names, month names and
 * link texts without raising change events.
 */
using System;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
	public sealed class SilverDatePicker : DataContentBase<object, DateTime?>
	{
		/// <summary>
		/// Read through LabelAlignment, which turns Default into Left.
		/// </summary>
		LabelAlignment alignment;
		/// <summary>
		/// Backing store for DefaultValue; it keeps its value even while StaticInput is off.
		/// </summary>
		DateTime? defaultDate;
		LabelVerticalAlignment labelVerticalAlignment;

		bool autoSelectOnFocus = false;

		/// <summary>
		/// Off by default; DateFormat carries a hidden-by-value attribute tied to this flag being
		/// false.
		/// </summary>
		bool overrideDateFormat;
	
		string dateFormat;

		bool turnOffAllSuggestions = false;

		bool turnOffDatePicker = false;

        string textBoxCssClass;
        string buttonCssClass;
        string calendarCssClass;

		LabelAttributes labelAttributes;
		private bool useFormFont = false;
		/// <summary>
		/// Translation is on unless it is turned off.
		/// </summary>
		private bool translate = true;

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Date", "Data")]
		[PropertyHiddenByValue("StaticInput", true, false)]
		[DateEditor]
		public override DateTime? DefaultValue
		{
			get
			{
				// When StaticInput is off, the stored date is ignored and DateTime.MinValue is
				// returned instead of null. For example, set a date and then clear StaticInput:
				// the getter yields MinValue while the field still holds the date. The stored date
				// comes back once StaticInput is set again.
				if (StaticInput)
					return defaultDate;
				return new DateTime?(DateTime.MinValue);
			}
			set
			{
				// Stored whatever StaticInput is, and with no MinValue-to-null conversion, unlike
				// the date-time picker.
				defaultDate = value;
				OnPropertyChanged("DefaultValue");
			}
		}



		[PropertyHidden]
		[WritableValue]
		[PropertyClassification(0, "Alignment", "View")]
		public LabelAlignment LabelAlignment
		{
			get
			{
				// Default is read as Left, so callers never get Default back from this getter.
				if (alignment == LabelAlignment.Default)
					return LabelAlignment.Left;
				return alignment;
			}
			set
			{
				alignment = value;
				OnPropertyChanged("LabelAlignment");
			}
		}
		[PropertyHidden]
		[WritableValue]
		[PropertyClassification(1, " Vertical Alignment", "View")]
		public LabelVerticalAlignment LabelVerticalAlignment
		{
			get
			{
				// Default is read as Middle.
				if (labelVerticalAlignment == LabelVerticalAlignment.Default)
					return LabelVerticalAlignment.Middle;
				return labelVerticalAlignment;
			}
			set
			{
				labelVerticalAlignment = value;
				OnPropertyChanged("LabelVerticalAlignment");
			}
		}

		[ClientOption]
		[PropertyClassification(100, "Auto Select on Focus", "Setup Data")]
		[WritableValue]
		public bool AutoSelectOnFocus
		{
			get
			{
				return autoSelectOnFocus;
			}
			set
			{
				// Setting the same value returns early, so no change event fires. The other
				// setters here raise an event even when the value is unchanged.
				if (autoSelectOnFocus == value)
					return;
				autoSelectOnFocus = value;
				OnPropertyChanged("AutoSelectOnFocus");
			}
		}

		[PropertyClassification(101, "Override Date Format", "Setup Data")]
		[WritableValue]
		public bool OverrideDateFormat
		{
			get
			{
				return overrideDateFormat;
			}
			set
			{
				overrideDateFormat = value;
				OnPropertyChanged("OverrideDateFormat");
			}
		}

		[PropertyClassification(102, "Date Format", "Setup Data")]
		[PropertyHiddenByValue("OverrideDateFormat", false)]
		[WritableValue]
		public string DateFormat
		{
			get
			{
				return dateFormat;
			}
			set
			{
				dateFormat = value;
				OnPropertyChanged("DateFormat");
			}
		}
		[PropertyClassification(103, "Turn Off All Suggestions", "Setup Data")]
		[WritableValue]
		[ClientOption]
		public bool TurnOffAllSuggestions
		{
			get
			{
				return turnOffAllSuggestions;
			}
			set
			{
				turnOffAllSuggestions = value;
				OnPropertyChanged("TurnOffAllSuggestions");
			}
		}
		[PropertyClassification(103, "Turn Off DatePicker", "Setup Data")]
		[WritableValue]
		[ClientOption]
		public bool TurnOffDatePicker
		{
			get
			{
				return turnOffDatePicker;
			}
			set
			{
				turnOffDatePicker = value;
				OnPropertyChanged("TurnOffDatePicker");
			}
		}

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        public string TextBoxCssClass
        {
            get { return textBoxCssClass; }
            set
            {
                this.textBoxCssClass = value;
                this.OnPropertyChanged("TextBoxCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        public string ButtonCssClass
        {
            get { return buttonCssClass; }
            set
            {
                this.buttonCssClass = value;
                this.OnPropertyChanged("ButtonCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Calendar Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList")]
        public string CalendarCssClass
        {
            get { return calendarCssClass; }
            set
            {
                this.calendarCssClass = value;
                this.OnPropertyChanged("CalendarCssClass");
            }
        }

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", "View")]
		public bool UseFormFont
		{
			get { return useFormFont; }
			// The change also names LabelAttributes, because that getter's result depends on this
			// flag.
			set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes");}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Label Attributes", "View")]
		[PropertyHiddenByValue("UseFormFont", true)]
		public LabelAttributes LabelAttributes
		{
			get 
			{
				// Uses the same base helper as the other elements: the flag plus the field by ref.
				return GetLabelAttributes(useFormFont, ref labelAttributes); 
			}
			set
			{
                // A null is stored as given; no new LabelAttributes is created here.
                labelAttributes = value;
				OnPropertyChanged("LabelAttributes");
			}
		}

		[WritableValue]
		[PropertyClassification(16, "Translate Text", "View")]
		public bool Translate
		{
			get { return translate; }
			set { this.ChangeProperty(ref translate, value, "Translate"); }
		}

        /// <summary>
        /// These hidden display texts are plain auto-properties, so setting them raises no change
        /// event.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string[] DayNamesMin { get; set; }
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string[] DayNames { get; set; }
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string[] MonthNames { get; set; }
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string[] MonthNamesShort { get; set; }
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string DisplayText { get; set; }
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string TodayLinkText { get; set; }
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string ClearLinkText { get; set; }
        /// <summary>
        /// Here Format is a plain settable string and is not derived from other settings.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        [ClientOption]
        public string Format { get; set; }

		public override SilverFormEvent[] ProvidedEvents
		{
			// Returns a new array on each read, in the order Exit, ValueChanged, Enter.
			get { return new SilverFormEvent[] { SilverFormEvents.Exit, SilverFormEvents.ValueChanged, SilverFormEvents.Enter }; }
		}
    }
}
