/*
 * Shows the current time as a form element. UseFormFont chooses whether it uses the form's font or
 * its own label attributes. Tab order and key triggers are hidden, and a CSS class can be chosen
 * from a list.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
	public class SilverCurrentTime : ContentBase<object>
	{
		LabelAttributes timeFont;
		private bool useFormFont = false;
		/// <summary>
		/// Label attributes for this CurrentTime
		/// </summary>
		[WritableValue]
		[PropertyClassification(20, "Time Font Attributes", "View")]
		[PropertyHiddenByValue("UseFormFont", true)]
		public LabelAttributes TextFont
		{
			get
			{ return GetLabelAttributes(useFormFont, ref timeFont) ; }
			set
			{
				// A null is replaced with a new LabelAttributes, so the field never holds null
				// after a set.
				if (value == null) timeFont = new LabelAttributes();
				else timeFont = value;
				this.OnPropertyChanged("TextFont");
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", "View")]
		public bool UseFormFont
		{
			get { return useFormFont; }
			// The change also names TextFont, because the TextFont getter depends on this flag.
			set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");}
		}

		#region Hidden overridden properties
		[PropertyHidden]
		public override int TabOrder { get; set; }

		[PropertyHidden]
		public override bool ShowKeyTriggers
		{
			// Always false, since there is no setter.
			get { return false; }
		}
		#endregion

		#region CSS
		private string cssClass;
		[WritableValue]
		[PropertyClassification(-5, "Css Class", "View")]
		[SelectStringEditor("CssClassList")]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				this.cssClass = value;
				this.OnPropertyChanged("CssClass");
			}
		}

		#endregion
	}
}
