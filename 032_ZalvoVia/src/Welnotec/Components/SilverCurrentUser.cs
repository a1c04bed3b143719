/*
 * Shows the current user as a form element, with the same font scheme as the time element.
 * UseFormFont decides whether the form's font or the element's own UserFontAttributes are used.
 * Changing the flag also names the attributes property as changed. Tab order and key triggers are
 * hidden, and a CSS class can be chosen from a list.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
	public class SilverCurrentUser : ContentBase<object>
	{
		LabelAttributes userFontAttributes;
		private bool useFormFont = false;
		/// <summary>
		/// Label attributes for this CurrentUser
		/// </summary>
		[WritableValue]
		[PropertyClassification(20, "User Font Attributes", "View")]
		[PropertyHiddenByValue("UseFormFont", true)]
		public LabelAttributes UserFontAttributes
		{
			get
			{ return GetLabelAttributes(useFormFont, ref userFontAttributes); }
			set
			{
                // A null becomes a new LabelAttributes instead of being stored.
                if (value == null) userFontAttributes = new LabelAttributes();
				else userFontAttributes = value;
				this.OnPropertyChanged("UserFontAttributes");
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", "View")]
		public bool UseFormFont
		{
			get { return useFormFont; }
			// The change also names UserFontAttributes, whose getter reads this flag.
			set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "UserFontAttributes");}
		}

		#region Hidden overridden properties
		[PropertyHidden]
		public override int TabOrder { get; set; }

		[PropertyHidden]
		public override bool ShowKeyTriggers
		{
			// Fixed to false; there is no setter.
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
