using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
	/// <summary>
	/// Designer model for a date picker bound to a DateTime value; the value it produces is
	/// DefaultValue.
	/// </summary>
	[Writable]
	public sealed class SilverCalendar : DataContentBase<object, DateTime>
	{
		string cssClass;
		private bool translate = true;


		[WritableValue]
		[PropertyClassification(0, "Date", new string[] { "Data" })]
		[PropertyHiddenByValue("StaticInput", true, false)]
		public override DateTime DefaultValue
		{
			get
			{
				// DateTime.MinValue stands for "no date set" and is shown as the current time from
				// DateUtilities.Now().
				return base.DefaultValue == DateTime.MinValue ? DateUtilities.Now() : base.DefaultValue;
			}
			set
			{
				// The setter also replaces MinValue with the current time, so the moment of
				// assignment is stored rather than the empty marker.
				base.DefaultValue = value == DateTime.MinValue ? DateUtilities.Now() : value;
			}
		}

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		[WritableValue]
		[PropertyClassification(16, "Translate Text", new string[] { "View" })]
		public bool Translate
		{
			get
			{
				return translate;
			}
			set
			{
				this.ChangeProperty(ref translate, value, "Translate");
			}
		}

		/// <summary>
		/// These lists with their specific contents are culture-dependent for the JQuery Datepicker control (array of 7 texts)
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string[] DayNamesMin { get; set; }

		/// <summary>
		/// These lists with their specific contents are culture-dependent for the JQuery Datepicker control (array of 12 texts)
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string[] MonthNames { get; set; }

		/// <summary>
		/// These lists with their specific contents are culture-dependent for the JQuery Datepicker control (array of 12 texts)
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string[] MonthNamesShort { get; set; }

		/// <summary>
		/// These lists with their specific contents are culture-dependent for the JQuery Datepicker control (array of 7 texts)
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string[] DayNames { get; set; }

		[PropertyHidden]
		public override bool ShowKeyTriggers
		{
			get
			{
				return false;
			}
		}

		// slightly change the properties for this - we want to hide the message override stuff
		[PropertyHidden]
		public override bool OverrideRequiredMessage
		{
			get
			{
				return base.OverrideRequiredMessage;
			}
			set
			{
				base.OverrideRequiredMessage = value;
			}
		}
		/// <summary>
		/// The control's value and its designer default share the same storage, so reading and
		/// writing the value go through DefaultValue and its MinValue rule.
		/// </summary>
		protected override DateTime GetValue()
		{
			return DefaultValue;
		}

		protected override bool SetValue(DateTime value)
		{
			if (DefaultValue == value)
				return false;
			DefaultValue = value;
			return true;
		}
	}
}
