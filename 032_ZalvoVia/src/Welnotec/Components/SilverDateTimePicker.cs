/*
 * Defines a combined date and time input for the form designer. It has a nullable DateTime value,
 * a null option, alignment, CSS classes for each part of the picker, fonts, translation and hidden
 * display texts. DefaultValue lives in the base class and is normalised so that DateTime.MinValue
 * and null count as the same in both directions. The time format comes from the portal settings in
 * ServerCache. Format builds the full date-time pattern once from that setting and HideSeconds,
 * then keeps it. The element offers Exit, ValueChanged and Enter events.
 */
using System;
using System.Linq;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Portal;
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;

namespace Welnotec.Components
{
	public class SilverDateTimePicker : DataContentBase<object, DateTime?>
	{
		bool allowNull;
		LabelAlignment alignment;
		LabelVerticalAlignment labelVerticalAlignment;

		bool autoSelectOnFocus = false;

		bool hideSeconds = false;

		string layerCssClass;
		string textBoxCssClass;
		string buttonCssClass;
		string calendarCssClass;
		string timePickerCssClass;
		string doneButtonCssClass;

		LabelAttributes labelAttributes;

		[ClientOption]
		[WritableValue]
		[DateTimeEditor]
		[PropertyClassification(1, "DateTime", "Data")]
		[PropertyHiddenByValue("StaticInput", true, false)]
		public override DateTime? DefaultValue
		{
			get
			{
                // Returns null when StaticInput is off. When it is on, a stored MinValue also
                // reads as null, so callers never see MinValue.
                return StaticInput
                    ? (DateTime.MinValue == base.DefaultValue ? null : base.DefaultValue)
                    : null;
				
			}
			set 
			{
                // MinValue is turned into null before it reaches the base. A null stays null,
                // because comparing MinValue with null is false.
                base.DefaultValue = DateTime.MinValue == value ? null : value;
			}
		}

        [WritableValue]
        [PropertyClassification(2, "Allow Null", "Data")]
        [ClientOption]
        public bool AllowNull
        {
            get
            {
                return allowNull;
            }
            set
            {
                allowNull = value;
                OnPropertyChanged("AllowNull");
            }
        }


		[PropertyHidden]
		[WritableValue]
		[PropertyClassification(0, "Alignment", "View")]
		public LabelAlignment LabelAlignment
		{
			get
			{
				// Default is read as Left.
				if(alignment == LabelAlignment.Default)
					return LabelAlignment.Left;
				return alignment;
			}
			set
			{
				alignment = value;
				OnPropertyChanged("LabelAlignment");
			}
		}
		[WritableValue]
		[PropertyHidden]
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
				// Returns early when the value is unchanged, so repeated sets raise no event.
				if (autoSelectOnFocus == value)
					return;
				autoSelectOnFocus = value;
				OnPropertyChanged("AutoSelectOnFocus");
			}
		}


		/// <summary>
		/// Read by GetDateTimeFormat. Once Format has been built, changing this no longer alters
		/// it.
		/// </summary>
		[PropertyClassification(101, "Hide Seconds", "Setup Data")]
		[WritableValue]
		public bool HideSeconds
		{
			get
			{
				return hideSeconds;
			}
			set
			{
				hideSeconds = value;
				OnPropertyChanged("HideSeconds");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Layer Css Class", "View", "Css Classes")]
		[SelectStringEditor("CssClassList")]
		public string LayerCssClass
		{
			get { return layerCssClass; }
			set
			{
				this.layerCssClass = value;
				this.OnPropertyChanged("LayerCssClass");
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

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "TimePicker Css Class", "View", "Css Classes")]
		[SelectStringEditor("CssClassList")]
		public string TimePickerCssClass
		{
			get { return timePickerCssClass; }
			set
			{
				this.timePickerCssClass = value;
				this.OnPropertyChanged("TimePickerCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Done Button Css Class", "View", "Css Classes")]
		[SelectStringEditor("CssClassList")]
		[PropertyHidden]
		public string DoneButtonCssClass
		{
			get { return doneButtonCssClass; }
			set
			{
				this.doneButtonCssClass = value;
				this.OnPropertyChanged("DoneButtonCssClass");
			}
		}

		private bool useFormFont = false;
		private bool translate = true;

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", "View")]
		public bool UseFormFont
		{
			get { return useFormFont; }
			// The change also names LabelAttributes, whose getter depends on this flag.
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
				return GetLabelAttributes(useFormFont, ref labelAttributes); 
			}
			set
			{
				// A null is stored as given, with no replacement object.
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
		/// Hidden display texts for the picker, kept as plain auto-properties with no change event.
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string[] DayNamesMin { get; set; }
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
		public string HourLabelText { get; set; }
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string MinuteLabelText { get; set; }
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string TodayLinkText { get; set; }
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string ClearLinkText { get; set; }
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string NowLinkText { get; set; }
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string DoneBtnText { get; set; }
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string[] DayNames { get; set; }


		public override SilverFormEvent[] ProvidedEvents
		{
			// Returns a new array on each read, with Exit, ValueChanged and Enter.
			get { return new SilverFormEvent[] { SilverFormEvents.Exit, SilverFormEvents.ValueChanged, SilverFormEvents.Enter }; }
		}

		[ClientOption]
		public TimeFormats TimeFormatType
		{
			// Read from the portal settings on every access. If the settings or their TimeFormat
			// are null, the enum's default value is returned.
			get { return ServerCache.GetPortalSettings()?.TimeFormat ?? default(TimeFormats);  }
		}
	

		/// <summary>
		/// Cache for Format; a null or empty value means it has not been built yet.
		/// </summary>
		string _format;
		[ClientOption]
		public string Format // Note: this is the dateTime format used by the data picker compenent (from JS)
		{
            get
			{
				// Built on the first read and reused afterwards. If GetDateTimeFormat returns null
				// or empty, it is tried again on the next read.
				if (string.IsNullOrEmpty(_format))
				{
					_format = GetDateTimeFormat();
				}
				return _format;
			}
		}

		/// <summary>
		/// Chooses between the controller's full date-time format and a shorter pattern without
		/// seconds.
		/// </summary>
		private string GetDateTimeFormat()
		{
			// With seconds hidden, the pattern is the date format, one space, then a time part.
			// For example, TimeFormatType Twelve gives the date format followed by " h:mm tt", and
			// any other value gives " H:mm".
			if (this.HideSeconds == true)
			{
				var dateFormat = ActionController.GetDateFormat();
				var timeFormat = "H:mm";
				if (TimeFormatType == TimeFormats.Twelve)
					timeFormat = "h:mm tt";
				return dateFormat + " " + timeFormat;
			}
			// When seconds are shown, the controller's date-time format is used unchanged.
			return ActionController.GetDateTimeFormat();
		}
	}
}
