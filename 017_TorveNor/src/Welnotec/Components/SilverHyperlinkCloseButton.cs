/*
 * Defines a hyperlink-style close component on BaseCloseButton with the same font, underline, CSS
 * and alignment options as the outcome link, but no outcome or confirmation handling. Its Text has
 * no field of its own and reads and writes ComponentName. Read and Save add only the Translate
 * flag to the base stream data.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.Theme;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;

namespace Welnotec.Components;

public class SilverHyperlinkCloseButton : BaseCloseButton, IActionableFormComponent
{
	private bool translate;

	private bool useFormFont;

	private LabelAttributes buttonFontAttributes;

	private string cssClass;

	private LabelAlignment alignment = LabelAlignment.Left;

	private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

	[ClientOption]
	[WritableValue]
	[PropertyClassification(5, "Text", new string[] { "Data" })]
	[TranslateValue]
	[HtmlEncodeValue]
	public string Text
	{
		// Text is an alias for ComponentName, so renaming the component changes the shown text and
		// the reverse; a new instance shows "Close Link".
		get
		{
			return base.ComponentName;
		}
		set
		{
			base.ComponentName = value;
		}
	}

	[PropertyClassification(40, "Translate Text", new string[] { "Data" })]
	public bool Translate
	{
		get
		{
			return translate;
		}
		set
		{
			ChangeProperty(ref translate, value, "Translate");
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(15, "Use Form Font", new string[] { "View" })]
	public bool UseFormFont
	{
		get
		{
			return useFormFont;
		}
		set
		{
			// TextFont is named as changed too, since its getter reads useFormFont.
			ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
	[PropertyHiddenByValue("UseFormFont", true, true)]
	public LabelAttributes TextFont
	{
		get
		{
			return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
		}
		set
		{
			// Null becomes fresh default attributes, keeping the field non-null after any set.
			if (value == null)
			{
				buttonFontAttributes = new LabelAttributes();
			}
			else
			{
				buttonFontAttributes = value;
			}
			OnPropertyChanged("TextFont");
		}
	}

	private ShowUnderlineOptions showUnderline { get; set; }

	[ClientOption]
	[WritableValue]
	[PropertyClassification(21, "Show Underline", new string[] { "View" })]
	public ShowUnderlineOptions ShowUnderline
	{
		get
		{
			return showUnderline;
		}
		set
		{
			// Raised on every set, even when the value is the same; CssClass below does the same.
			showUnderline = value;
			OnPropertyChanged("ShowUnderline");
		}
	}

	[ClientOption]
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

	[ClientOption]
	[WritableValue]
	[PropertyClassification(30, "Alignment", new string[] { "View" })]
	public LabelAlignment LabelAlignment
	{
		get
		{
			return alignment;
		}
		set
		{
			ChangeProperty(ref alignment, value, "LabelAlignment");
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(40, "Vertical Alignment", new string[] { "View" })]
	public LabelVerticalAlignment LabelVerticalAlignment
	{
		get
		{
			return labelVerticalAlignment;
		}
		set
		{
			ChangeProperty(ref labelVerticalAlignment, value, "LabelVerticalAlignment");
		}
	}

	public SilverHyperlinkCloseButton()
	{
		Initialize();
	}

	private void Initialize()
	{
		base.ComponentId = Guid.NewGuid().ToString();
		base.ComponentName = "Close Link";
		base.RequestedWidth = 100.0;
		base.RequestedHeight = 20.0;
		buttonFontAttributes = new LabelAttributes();
	}

	public override void Read(ReadStream stream)
	{
		base.Read(stream);
		// Translate keeps its current value when the stream lacks the key; Save always writes it,
		// so streams saved here carry it.
		if (stream.ContainsValue("Translate"))
		{
			Translate = stream.GetValue<bool>("Translate");
		}
	}

	public override void Save(WriteStream stream)
	{
		base.Save(stream);
		stream.Add("Translate", Translate);
	}
}
