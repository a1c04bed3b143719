/*
 * Defines a form designer component that offers a list of outcome names as dropdown choices, with
 * a caption above it, label attributes and CSS class settings. Each setter stores its value and
 * raises a change notification by property name so the designer can refresh. PossibleOutcomeNames
 * exposes the configured Items as the component's outcome paths and never returns null.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using System.Xml.Serialization;
using Decisions.ThemeBaseLibrary;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Forms.FormContent;
using NorbeTix.UI.Core.FormDesignerModel.Triggers;

namespace Welnotec.Components
{
	/// <summary>
	/// Declares three key triggers, for the Enter, Left and Right keys, so the form designer can
	/// attach behavior to each of those key presses.
	/// </summary>
	[ContentName("Dropdown Button")]
	[ContentCategory("Form Bricks")]
	[CompileSafe]
	[LimitContentAddition]
	[WritableContent]
	[KeyTrigger("Enter Pressed", "Enter Pressed", "Specify the behavior when the enter key is pressed.", Availability = 8)]
	[KeyTrigger("Left Pressed", "Left Pressed", "Specify the behavior when the left key is pressed.")]
	[KeyTrigger("Right Pressed", "Right pressed", "Specify the behavior when the right key is pressed.")]
	public sealed class SilverDropDownButton : ContentBase<object>, ISilverFormOutcomePathProvider
	{
		/// <summary>
		/// Each entry becomes one outcome name, checked by OutcomePathNameValidationAttribute; the
		/// setter keeps the array reference it is given, and null is accepted.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Outcome Names", new string[]
		{
			"Data"
		})]
		[OutcomePathNameValidationAttribute]
		public string[] Items
		{
			get
			{
				return items;
			}
			set
			{
				this.items = value;
				this.OnPropertyChanged("Items");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Specify Text At Top", new string[]
		{
			"Data"
		})]
		public string TextAtTop
		{
			get { return this.textAtTop; }
			set
			{
				this.textAtTop = value;
				this.OnPropertyChanged("TextAtTop");
			}
		}

		/// <summary>
		/// Falls back to a new empty array when Items is null, so callers can enumerate without a
		/// null check; for example, Items null gives length 0.
		/// </summary>
		public string[] PossibleOutcomeNames => Items ?? new string[0];

		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Label Attributes", new string[]
		{
			"View"
		})]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		public LabelAttributes LabelAttributes
		{
			// The backing field is passed by ref together with useFormFont, so GetLabelAttributes
			// can assign the field as well as return a value.
			get { return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes); }
			set
			{
				this.labelAttributes = value;
				this.OnPropertyChanged("LabelAttributes");
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new string[]
		{
			"View"
		})]
		public bool UseFormFont
		{
			get
			{
				return this.useFormFont;
			}
			set
			{
				// Both property names are passed because the LabelAttributes getter reads
				// useFormFont, so a change here also affects what LabelAttributes returns.
				this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
			}
		}

		/// <summary>
		/// The three CSS class properties share classification -5 and pick their value from the
		/// same "CssClassList" source.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Label Css Class", new string[]
		{
			"View",
			"Css Classes"
		})]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string LabelCssClass
		{
			get { return this.labelCssClass; }
			set
			{
				this.labelCssClass = value;
				this.OnPropertyChanged("LabelCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Button Css Class", new string[]
		{
			"View",
			"Css Classes"
		})]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string ButtonCssClass
		{
			get { return this.buttonCssClass; }
			set
			{
				this.buttonCssClass = value;
				this.OnPropertyChanged("ButtonCssClass");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "DropDownList Css Class", new string[]
		{
			"View",
			"Css Classes"
		})]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string DropDownListCssClass
		{
			get { return this.dropDownListCssClass; }
			set
			{
				this.dropDownListCssClass = value;
				this.OnPropertyChanged("DropDownListCssClass");
			}
		}

		private LabelAttributes labelAttributes;
		private String[] items;
		bool useFormFont = false;
		private string textAtTop;
		private string labelCssClass;
		private string buttonCssClass;
		private string dropDownListCssClass;
	}
}
