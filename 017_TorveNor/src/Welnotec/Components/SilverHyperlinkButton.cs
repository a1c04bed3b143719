/*
 * Defines a hyperlink-style form component built on ContentButtonBase that carries one outcome
 * path and an optional confirmation dialog. Designer properties raise change notifications. The
 * confirmation message and the dialog's yes and no texts can each be fixed or drawn from a named
 * form data item. At run time ConsumeData or SetControlValue copy those named values into private
 * fields, and ControlValues hands them back as data pairs. InputData declares the same names as
 * string inputs. Read and Save persist the text/outcome sync flag and the Translate flag on top of
 * the base stream data.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;

namespace Welnotec.Components;

public class SilverHyperlinkButton : ContentButtonBase<object>, IActionableFormComponent, ISilverFormDataConsumer, IDataConsumer, IDefaultOutcomeProvider, ISilverFormOutcomePathProvider, ITranslate
{
	/// <summary>
	/// Passed with buttonFontAttributes to GetLabelAttributes in the TextFont getter, so changing
	/// it also reports TextFont as changed.
	/// </summary>
	private bool useFormFont;

	private LabelAttributes buttonFontAttributes;

	/// <summary>
	/// Backing store for Text; when it is null or whitespace the getter falls back to ComponentName
	/// instead.
	/// </summary>
	private string text;

	private bool translate;

	private string confirmMessage = string.Empty;

	private string confirmMessageDataName = string.Empty;

	private bool needsConfirm;

	private bool isConfirmMessageFromDataName;

	private bool isYesButtonTextFromDataName;

	private string yesButtonTextDataName;

	private string confirmDialogYesButtonText = string.Empty;

	private bool isNoButtonTextFromDataName;

	private string noButtonTextDataName;

	private string confirmDialogNoButtonText = string.Empty;

	private LabelAlignment alignment = LabelAlignment.Left;

	private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

	/// <summary>
	/// Run-time confirmation text, filled by ConsumeData or SetControlValue from the item named in
	/// ConfirmMessageDataName and reported back through ControlValues; it is kept apart from the
	/// design-time ConfirmationMessage.
	/// </summary>
	private string confirmationText = string.Empty;

	/// <summary>
	/// Run-time yes and no dialog texts, filled and reported the same way as confirmationText
	/// through their own data names.
	/// </summary>
	private string yesButtonText = string.Empty;

	private string noButtonText = string.Empty;

	[PropertyClassification(40, "Translate Text", new string[] { "View" })]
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
	[PropertyClassification(8, "Link Text", new string[] { "Common Properties" })]
	[EmptyStringRule(BreakLevel.Fatal)]
	[TranslateValue]
	[HtmlEncodeValue]
	public override string Text
	{
		get
		{
			// A blank stored text reads as the component name, e.g. text " " with the name "Link"
			// returns "Link".
			if (string.IsNullOrWhiteSpace(text))
			{
				return ComponentName;
			}
			return text;
		}
		set
		{
			// ChangeProperty's result gates the sync: only an actual change, with SyncTextAndPath
			// on, copies the raw stored text into OutcomePathName, so link text and outcome name
			// stay equal.
			if (ChangeProperty(ref text, value, "Text") && base.SyncTextAndPath)
			{
				OutcomePathName = text;
			}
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
			// The field is passed by ref so the helper can write to it, and useFormFont is handed
			// over with it.
			return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
		}
		set
		{
			// A null assignment is replaced by fresh default attributes, so buttonFontAttributes
			// stays non-null after any set.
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
			// Unlike the ChangeProperty-based setters, this raises the notification even when the
			// value is unchanged; CssClass below does the same.
			showUnderline = value;
			OnPropertyChanged("ShowUnderline");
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

	private string cssClass { get; set; }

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
	[PropertyClassification(10, "Needs Confirmation", new string[] { "Behavior" })]
	public bool NeedsConfirm
	{
		get
		{
			return needsConfirm;
		}
		set
		{
			// Notification fires only on an actual change; the confirmation properties below
			// follow the same pattern.
			if (needsConfirm != value)
			{
				needsConfirm = value;
				OnPropertyChanged("NeedsConfirm");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(20, "Confirmation Message", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	[PropertyHiddenByValue("IsConfirmMessageFromDataName", true, true)]
	public string ConfirmationMessage
	{
		get
		{
			return confirmMessage;
		}
		set
		{
			if (confirmMessage != value)
			{
				confirmMessage = value;
				OnPropertyChanged("ConfirmationMessage");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(121, "Confirmation Message From Data Name", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	public bool IsConfirmMessageFromDataName
	{
		get
		{
			return isConfirmMessageFromDataName;
		}
		set
		{
			if (isConfirmMessageFromDataName != value)
			{
				isConfirmMessageFromDataName = value;
				OnPropertyChanged("IsConfirmMessageFromDataName");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(122, "Confirmation Message Data Name", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	[PropertyHiddenByValue("IsConfirmMessageFromDataName", false, true)]
	[FormDataPickerEditor(false)]
	public string ConfirmMessageDataName
	{
		get
		{
			return confirmMessageDataName;
		}
		set
		{
			if (confirmMessageDataName != value)
			{
				confirmMessageDataName = value;
				OnPropertyChanged("ConfirmMessageDataName");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(123, "Yes Button Text On Confirm Dialog", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	[PropertyHiddenByValue("IsYesButtonTextFromDataName", true, true)]
	public string ConfirmDialogYesButtonText
	{
		get
		{
			return confirmDialogYesButtonText;
		}
		set
		{
			if (confirmDialogYesButtonText != value)
			{
				confirmDialogYesButtonText = value;
				OnPropertyChanged("ConfirmDialogYesButtonText");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(124, "Yes Button Text From Data Name", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	public bool IsYesButtonTextFromDataName
	{
		get
		{
			return isYesButtonTextFromDataName;
		}
		set
		{
			if (isYesButtonTextFromDataName != value)
			{
				isYesButtonTextFromDataName = value;
				OnPropertyChanged("IsYesButtonTextFromDataName");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(125, "Yes Button Text Data Name", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	[PropertyHiddenByValue("IsYesButtonTextFromDataName", false, true)]
	[FormDataPickerEditor(false)]
	public string YesButtonTextDataName
	{
		get
		{
			return yesButtonTextDataName;
		}
		set
		{
			if (yesButtonTextDataName != value)
			{
				yesButtonTextDataName = value;
				OnPropertyChanged("YesButtonTextDataName");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(126, "No Button Text On Confirm Dialog", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	[PropertyHiddenByValue("IsNoButtonTextFromDataName", true, true)]
	public string ConfirmDialogNoButtonText
	{
		get
		{
			return confirmDialogNoButtonText;
		}
		set
		{
			if (confirmDialogNoButtonText != value)
			{
				confirmDialogNoButtonText = value;
				OnPropertyChanged("ConfirmDialogNoButtonText");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(127, "No Button Text From Data Name", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	public bool IsNoButtonTextFromDataName
	{
		get
		{
			return isNoButtonTextFromDataName;
		}
		set
		{
			if (isNoButtonTextFromDataName != value)
			{
				isNoButtonTextFromDataName = value;
				OnPropertyChanged("IsNoButtonTextFromDataName");
			}
		}
	}

	[ClientOption]
	[WritableValue]
	[PropertyClassification(128, "No Button Text Data Name", new string[] { "Behavior" })]
	[PropertyHiddenByValue("NeedsConfirm", false, true)]
	[PropertyHiddenByValue("IsNoButtonTextFromDataName", false, true)]
	[FormDataPickerEditor(false)]
	public string NoButtonTextDataName
	{
		get
		{
			return noButtonTextDataName;
		}
		set
		{
			if (noButtonTextDataName != value)
			{
				noButtonTextDataName = value;
				OnPropertyChanged("NoButtonTextDataName");
			}
		}
	}

	public string[] PossibleOutcomeNames
	{
		get
		{
			// The link has at most one outcome: an empty array when no outcome path name is set,
			// otherwise just that name.
			if (string.IsNullOrEmpty(base.OutcomePathName))
			{
				return new string[0];
			}
			return new string[1] { OutcomePathName };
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

	[PropertyHidden]
	public override DataPair[] ControlValues
	{
		get
		{
			List<DataPair> list = new List<DataPair>();
			// Each pair maps an enabled, non-empty data name to the text last stored for it, with
			// null sent as an empty string; e.g. only the yes flag set with the name "YesText"
			// yields the single pair ("YesText", yesButtonText).
			if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(ConfirmMessageDataName))
			{
				list.Add(new DataPair(ConfirmMessageDataName, confirmationText ?? string.Empty));
			}
			if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(YesButtonTextDataName))
			{
				list.Add(new DataPair(YesButtonTextDataName, yesButtonText ?? string.Empty));
			}
			if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(NoButtonTextDataName))
			{
				list.Add(new DataPair(NoButtonTextDataName, noButtonText ?? string.Empty));
			}
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			// With no enabled source this returns an empty array, while InputData returns null for
			// the same case.
			return new DataPair[0];
		}
	}

	public DataDescription[] InputData
	{
		get
		{
			List<DataDescription> list = new List<DataDescription>();
			// Uses the same three flag-and-name checks as ControlValues, so every declared string
			// input has a matching control value.
			if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(ConfirmMessageDataName))
			{
				list.Add(new DataDescription((QuameVex)typeof(string), ConfirmMessageDataName, false, false, true));
			}
			if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(YesButtonTextDataName))
			{
				list.Add(new DataDescription((QuameVex)typeof(string), YesButtonTextDataName, false, false, true));
			}
			if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(NoButtonTextDataName))
			{
				list.Add(new DataDescription((QuameVex)typeof(string), NoButtonTextDataName, false, false, true));
			}
			if (list.Count <= 0)
			{
				// Null rather than an empty array when nothing is read from data.
				return null;
			}
			return list.ToArray();
		}
	}

	public SilverHyperlinkButton()
	{
		Initialize();
	}

	private void Initialize()
	{
		// Assigning base.ComponentName here skips the ComponentName override below, so no outcome
		// name is derived from the default name.
		base.ComponentId = Guid.NewGuid().ToString();
		base.ComponentName = "Link";
		base.RequestedWidth = 100.0;
		base.RequestedHeight = 20.0;
		buttonFontAttributes = new LabelAttributes();
	}

	public override void Read(ReadStream stream)
	{
		// Syncing stays off while the base values load, so the stored text and outcome name
		// do not overwrite each other.
		base.syncTextAndPath = false;
		base.Read(stream);
		// Streams without the "syncText" key load with syncing off, so Text and OutcomePathName
		// stay independent.
		if (stream.ContainsValue("syncText"))
		{
			base.SyncTextAndPath = stream.GetValue<bool>("syncText");
		}
		else
		{
			base.SyncTextAndPath = false;
		}
		// A missing "Translate" key leaves the current value, which is false for a new instance.
		if (stream.ContainsValue("Translate"))
		{
			Translate = stream.GetValue<bool>("Translate");
		}
	}

	public override void Save(WriteStream stream)
	{
		base.Save(stream);
		// The base flag that Read sets is written back under the same key "syncText".
		stream.Add("syncText", base.SyncTextAndPath);
		// Translate is always written, so the ContainsValue check in Read finds it for streams
		// saved here.
		stream.Add("Translate", Translate);
	}

	public object ConsumeDataReturnValue { get; set; }

	public void ConsumeData(IDictionary<string, object> data)
	{
		// A value is taken only when its from-data-name flag is on, its name is set and the data
		// holds that key. A null value becomes an empty string, and a missing key keeps the
		// earlier text; e.g. {"Msg": null} with ConfirmMessageDataName "Msg" sets confirmationText
		// to "".
		if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(confirmMessageDataName) && data.ContainsKey(confirmMessageDataName))
		{
			object confirmValue = data[confirmMessageDataName];
			confirmationText = (confirmValue ?? string.Empty).ToString();
		}
		if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(YesButtonTextDataName) && data.ContainsKey(YesButtonTextDataName))
		{
			object yesValue = data[YesButtonTextDataName];
			yesButtonText = (yesValue ?? string.Empty).ToString();
		}
		if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(NoButtonTextDataName) && data.ContainsKey(NoButtonTextDataName))
		{
			object noValue = data[NoButtonTextDataName];
			noButtonText = (noValue ?? string.Empty).ToString();
		}
	}

	public override void SetControlValue(FormDataDictionary dataDictionary)
	{
		// A null or empty dictionary changes nothing. Unlike ConsumeData, the from-data-name flags
		// are not checked here, so any set data name is looked up, and a null value keeps the
		// earlier text rather than clearing it.
		if (dataDictionary != null && dataDictionary.Count != 0)
		{
			if (!string.IsNullOrEmpty(ConfirmMessageDataName))
			{
				object confirmValue = dataDictionary[ConfirmMessageDataName];
				if (confirmValue != null)
				{
					confirmationText = confirmValue?.ToString();
				}
			}
			if (!string.IsNullOrEmpty(YesButtonTextDataName))
			{
				object yesValue = dataDictionary[YesButtonTextDataName];
				if (yesValue != null)
				{
					yesButtonText = yesValue?.ToString();
				}
			}
			if (!string.IsNullOrEmpty(NoButtonTextDataName))
			{
				object noValue = dataDictionary[NoButtonTextDataName];
				if (noValue != null)
				{
					noButtonText = noValue?.ToString();
				}
			}
		}
	}

	public override ValidationIssue[] GetValidationIssues()
	{
		List<ValidationIssue> list = new List<ValidationIssue>();
		// Base issues come first, and the checks below apply only when NeedsConfirm is on.
		list.AddRange(base.GetValidationIssues());
		if (NeedsConfirm)
		{
			// Each text source switched to data with no data name set adds a fatal issue tied to
			// that property.
			if (IsConfirmMessageFromDataName && string.IsNullOrEmpty(ConfirmMessageDataName))
			{
				list.Add(new ValidationIssue(ConfirmMessageDataName, "Confirmation Message Data Name cannot be empty", null, BreakLevel.Fatal, "ConfirmMessageDataName"));
			}
			if (IsYesButtonTextFromDataName && string.IsNullOrEmpty(YesButtonTextDataName))
			{
				list.Add(new ValidationIssue(YesButtonTextDataName, "Yes Button Text Data Name cannot be empty", null, BreakLevel.Fatal, "YesButtonTextDataName"));
			}
			if (IsNoButtonTextFromDataName && string.IsNullOrEmpty(NoButtonTextDataName))
			{
				list.Add(new ValidationIssue(NoButtonTextDataName, "No Button Text Data Name cannot be empty", null, BreakLevel.Fatal, "NoButtonTextDataName"));
			}
		}
		return list.ToArray();
	}

	[WritableValue]
	[PropertyClassification(0, "Name", "Common Properties")]
	public override string ComponentName
	{
		get { return base.ComponentName; }
		set
		{
			base.ComponentName = value;
			// A name of the form "Link: X" sets OutcomePathName to X, e.g. "Link: Next" gives
			// "Next"; other names, including null, leave the outcome unchanged.
			if (base.ComponentName != null && base.ComponentName.StartsWith("Link: "))
				OutcomePathName = base.ComponentName.Substring("Link: ".Length);
		}
	}

	string outcomePathName;
}
