/*
 * Configures a rich text input component whose value is a string. Its default value comes from
 * XmlText only while StaticInput is on. Its default font and size are picked from the fixed lists
 * EditorFonts and EditorFontsSize, and the size also goes to the client as a number. Read and Save
 * persist the send-plain-text flag under its own key.
 */
using System;
using System.Xml.Serialization;
using NorbeTix.UI.Utilities;

using System.Web.UI;

using TorveNor.Design.Form;
using TorveNor.Design.Form.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

using Welnotec.Components.Server;

namespace Welnotec.Components
{
	public class SilverRichTextBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
	{
		/// <summary>
		/// Defaults to true and keeps that value when a loaded stream has no sendPlain key.
		/// </summary>
		private bool sendPlainTextToRules = true;
		private string xmlText;
		private string defaultFont = "Arial";
		private string defaultFontSizeString = "9";

		[PropertyHidden]
		public override string DefaultValue
		{
			get
			{
				// Does not read base.DefaultValue: returns XmlText while StaticInput is true and
				// an empty string otherwise. A value assigned through the setter is therefore not
				// what the getter returns.
				return StaticInput ? XmlText : string.Empty;
			}
			set {
				base.DefaultValue = value;
			}
		}
		
		[WritableValue]
		[PropertyClassification(1, "RichText", "Data")]
		[RichTextInputEditor(true)]
		[PropertyHiddenByValue("StaticInput", true, false)]
		public string XmlText
		{
			get
			{
				return xmlText;
			}
			set
			{
				xmlText = value;
				OnPropertyChanged("XmlText");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Send Plain Text to Rules", "Data")]
		public bool SendPlainTextToRules
		{
			get
			{
				return sendPlainTextToRules;
			}
			set
			{
				this.ChangeProperty<bool> ( ref sendPlainTextToRules, value, "SendPlainTextToRules" );
			}
		}

		private string cssClass;
		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(-5, "Css Class", "View")]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Default Font", "Data")]
		[SelectStringEditor("EditorFonts", SelectStringEditorType.DropdownList, true)]
		public string DefaultFont
		{
			get
			{
				return defaultFont;
			}
			set
			{
				defaultFont = value;
				OnPropertyChanged("DefaultFont");
			}
		}

		[WritableValue]
		[PropertyClassification(2, "Default Font Size", "Data")]
		[SelectStringEditor("EditorFontsSize", SelectStringEditorType.DropdownList, false)]
		public string DefaultFontSizeString
		{
			get
			{
				return defaultFontSizeString;
			}
			set
			{
				defaultFontSizeString = value;
				OnPropertyChanged("DefaultFontSizeString");
			}
		}

		/// <summary>
		/// for Client
		/// </summary>
		[ClientOption]
		[PropertyHidden]
		// double parsed from <see cref="DefaultFontSizeString"/>
		public double DefaultFontSize
		{
			get
			{
				return Convert.ToDouble(defaultFontSizeString);
			}
			// Empty setter: the number is always derived from DefaultFontSizeString.
			set
			{

			}
		}
		
		/// <summary>
		/// Named in the SelectStringEditor attribute on DefaultFont. A new array is built on every
		/// read.
		/// </summary>
		[PropertyHidden(true)]
		public string[] EditorFonts
		{
			get
			{
				return new string[] { "Arial", "Comic Sans MS", "Courier New", "Georgia", "Times New Roman", "Trebuchet MS", "Verdana" };
			}
		}

		[PropertyHidden(true)]
		public string[] EditorFontsSize
		{
			get
			{
				return new string[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" };
			}
		}
		public override void Read(ReadStream stream)
		{
			base.Read (stream);
			// The key is checked first, so data saved without it leaves the field at its default.
			if ( stream.ContainsValue ( "sendPlain" ) )
				sendPlainTextToRules = stream.GetValue<bool>( "sendPlain" );
		}

		public override void Save(WriteStream stream)
		{
			base.Save(stream);
			stream.Add("sendPlain", sendPlainTextToRules);
		}

		/// <summary>
		/// Auto-property with no change notification, unlike the other settings here.
		/// </summary>
		[ClientOption]
		[PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
		[WritableValue]
		public bool RaiseValueChangeEventOnlyOnExit { get; set; }
	}
}
