/*
 * Defines a designer-side form button whose caption, outcome name and component name are kept in
 * step. The Text, OutcomePathName and ComponentName setters feed into one another. With
 * SyncTextAndPath on, setting Text or OutcomePathName copies the value to the other. An outcome
 * rename also rewrites a ComponentName of the form "Button: <outcome>", and setting such a
 * ComponentName writes the outcome back. When DataNameRequired is on, Text is derived from
 * DataName instead, and Read restores the sync flag before the caption and outcome so the copying
 * behaves as stored.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
	[Writable]
	public class SilverButton : ContentButtonBase<object>
	{
		LabelAttributes buttonFontAttributes;
		bool useFormFont = false;
		string dataName;
		bool dataNameRequired;
		/// <summary>
		/// Defaults to true for a new button, but Read sets it to false when the stream has no
		/// syncText value.
		/// </summary>
		bool syncTextAndPath = true;
		bool specifyVisibility;

		/// <summary>
		/// Gets or sets a value indicating whether [sync label and Text] - the name in the outcomes
		/// </summary>
		/// <value><c>true</c> if [sync label and Text]; otherwise, <c>false</c>.</value>
		[PropertyClassification(1, "Sync Text with Outcome Name", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("DataNameRequired", true, true)]
		public bool SyncTextAndPath
		{
			get
			{
				return syncTextAndPath;

			}
			set
			{
				// Mirroring happens only when the flag actually changes to true. Switching sync on
				// copies the current OutcomePathName, which may itself be the ComponentName
				// fallback, into Text. Switching it off leaves Text as it is.
				if (this.ChangeProperty(ref syncTextAndPath, value, "SyncTextAndPath") && syncTextAndPath)
				{
					Text = OutcomePathName;
				}

			    // ShowOutcomeName has no setter and is computed from this flag, so its change is
			    // announced here on every assignment, even when nothing changed.
			    OnPropertyChanged("ShowOutcomeName");
			}
		}
		string visiblityDataName;

		string outcomePathName;
		string text;

		[ClientOption]
		[WritableValue]
		[PropertyClassification(9, "Button Text", new string[] { "Common Properties" })]
		[EmptyStringRule]
		[PropertyHiddenByValue("DataNameRequired", true, true)]
		public string Text
		{
			get 
			{
				// Data-name mode overrides any stored text. With DataName "Customer" the caption
				// reads "[Customer]", and with a blank DataName it reads "[n/a]".
				if (dataNameRequired) return String.Format("[{0}]", String.IsNullOrWhiteSpace(dataName) ? "n/a" : dataName);
				// A blank caption falls back to OutcomePathName, which in turn falls back to
				// ComponentName, so a fresh button shows its component name.
				if (String.IsNullOrWhiteSpace(text)) return OutcomePathName;
				return text;
			}
			set
			{
				// With sync on, the new caption becomes the outcome name, and OutcomePathName then
				// assigns the same value back to Text. Each setter passes the value on only when
				// ChangeProperty returns true.
				if (this.ChangeProperty(ref text, value, "Text") && SyncTextAndPath) OutcomePathName = text;
			}
		}


		bool overrideBackgroundColor = false;
		[WritableValue]
		[PropertyClassification(45, "Override Background Color", new string[] { "View" })]
		public virtual bool OverrideBackgroundColor
		{
			get
			{
				return overrideBackgroundColor;
			}
			set
			{
				// BackgroundColor is named as well because its PropertyHiddenByValue attribute
				// ties its visibility to this flag.
				this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
			}
		}

		[PropertyHidden]
		public bool ShowOutcomeName
		{
			get
			{
				// True when the outcome name is not simply mirrored from the caption, that is when
				// sync is off or the caption comes from DataName. OutcomePathName's
				// PropertyHiddenByValue attribute reads this value.
				return !SyncTextAndPath || DataNameRequired;
			}
		}

		[WritableValue]
		[OutcomePathNameValidation]
		[PropertyClassification(10, "Outcome Name", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("ShowOutcomeName", true, false)]
		public override string OutcomePathName
		{
			get
			{
				// The getter falls back to ComponentName, but Save and the rename check in the
				// setter use the raw field, so this fallback is never persisted.
				if (String.IsNullOrWhiteSpace(outcomePathName)) return ComponentName;
				return outcomePathName; 
			}
			set 
			{
				// The previous raw value is captured before ChangeProperty overwrites the field,
				// so the ComponentName comparison below can use it.
				var outcomePathOld = outcomePathName;
				if (this.ChangeProperty(ref outcomePathName, value, "OutcomePathName"))
				{
					if (SyncTextAndPath) Text = outcomePathName;
					// Only a component name that still follows the outcome is renamed. With old
					// outcome "Save" and ComponentName "Save" or "Button: Save", setting "Submit"
					// yields "Button: Submit", while a custom name is left alone. The
					// ComponentName setter then parses "Submit" back out of the prefix and assigns
					// it here again.
					if (ComponentName == outcomePathOld || ComponentName == "Button: " + outcomePathOld) 
						ComponentName = "Button: " + outcomePathName;
				}
			}
		}

		DesignerColor backgroundColor = null;

		[WritableValue]
		[PropertyClassification(50, "Background Color", new string[] { "View" })]
		[PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
		public DesignerColor BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
			}
		}

		bool translate = true;


		[PropertyClassification(40, "Translate Text", new string[] { "View" })]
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

		[ClientOption]
		[PropertyClassification(30, "Data Name", new string[] { "View" })]
		[PropertyHiddenByValue("DataNameRequired", true, false)]
		[WritableValue]
		[PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public override string DataName
		{
			get
			{
				return dataName ?? string.Empty;
			}
			set
			{
				// Null is stored as an empty string. Text is also named because its getter shows
				// DataName in data-name mode.
				this.ChangeProperty(ref dataName, value ?? string.Empty, "DataName", "Text");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Text from Data Name", new string[] { "View" })]
		public bool DataNameRequired
		{
			get
			{
				return dataNameRequired;
			}
			set
			{
				// Text changes meaning with this flag and ShowOutcomeName depends on it, so both
				// are announced. ShowOutcomeName is raised on every assignment.
				this.ChangeProperty(ref dataNameRequired, value, "DataNameRequired", "Text");
			    OnPropertyChanged("ShowOutcomeName");
			}
		}


		[PropertyHidden]
		[ClientOption]
		[WritableValue]
		[PropertyClassification(50, "Specify Visibility", new string[] { "Behavior" })]
		public virtual bool SpecifyVisibility
		{
			get { return specifyVisibility; }
			set { this.ChangeProperty(ref specifyVisibility, value, "SpecifyVisibility"); }
		}

		[ClientOption]
		[PropertyClassification(60, "Visibility Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("SpecifyVisibility", true, false)]
		[WritableValue]
		public string VisiblityDataName
		{
			get
			{
				return visiblityDataName ?? string.Empty;
			}
			set
			{
				this.ChangeProperty(ref visiblityDataName, value ?? string.Empty, "VisiblityDataName");
			}
		}

		[WritableValue]
		[PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		public virtual LabelAttributes TextFont
		{
			get
			{
				// The flag and the backing field go to the base helper, which receives the field
				// by ref.
				return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
			}
			set
			{
				// Assigning null stores a fresh LabelAttributes, so the backing field is not null
				// after any set. The notification is raised without an equality check.
				if (value == null)
					buttonFontAttributes = new LabelAttributes();
				else
					buttonFontAttributes = value;
				OnPropertyChanged("TextFont");
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new string[] { "View" })]
		public virtual bool UseFormFont
		{
			get
			{
				return useFormFont;
			}
			set
			{
				// TextFont is announced too because its getter depends on useFormFont.
				this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
			}
		}

		[WritableValue]
		[PropertyClassification(0, "Name", new string[] { "Common Properties" })]
		public override string ComponentName
		{
			get
			{
				return base.ComponentName;
			}
			set
			{
				// The base value is stored first so the prefix check below sees the new name.
				base.ComponentName = value;
				// A name such as "Button: Save" drives the outcome name to "Save"; any other name
				// leaves OutcomePathName untouched.
				if (this.ComponentName != null && this.ComponentName.StartsWith("Button: "))
				{
					OutcomePathName = this.ComponentName.Substring("Button: ".Length);
				}
			}
		}

		string cssClass;

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public virtual string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				// Unlike most setters here, this one raises CssClass on every assignment without
				// comparing values.
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		bool needsConfirm = false;
		/// <summary>
		/// Shows a confirmation dialog when you click a button with this checked.  
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(110, "Needs Confirmation", new string[] { "Behavior" })]
		public bool NeedsConfirm
		{
			get
			{
				return needsConfirm;
			}
			set
			{
				// The equality check skips redundant notifications. The confirmation properties
				// below use the same pattern.
				if (needsConfirm == value)
					return;
				needsConfirm = value;
				OnPropertyChanged("NeedsConfirm");
			}
		}

		/// <summary>
		/// The confirmation message and the yes and no button captions each come as a literal value
		/// plus a flag that switches it to a data name. Their attributes tie visibility to
		/// NeedsConfirm and to that flag.
		/// </summary>
		string confirmMessage = string.Empty;
		/// <summary>
		/// Gets or sets the confirm message if one will be displayed before the button on click event is called.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(120, "Confirmation Message", new string[] { "Behavior" })]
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
				if (confirmMessage == value)
					return;
				confirmMessage = value;
				OnPropertyChanged("ConfirmationMessage");
			}
		}
		bool isConfirmMessageFromDataName = false;
		/// <summary>
		/// Gets or sets a value indicating whether is confirm message from data name
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(121, "Confirmation Message From Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		public bool IsConfirmMessageFromDataName
		{
			get { return isConfirmMessageFromDataName; }
			set 
			{
				if (isConfirmMessageFromDataName == value) 
					return;
				isConfirmMessageFromDataName = value;
				OnPropertyChanged("IsConfirmMessageFromDataName");

			}
		}
		string confirmMessageDataName = string.Empty;
		/// <summary>
		/// Gets or sets the confirm message data name - for binding the message in a dialog box from a form data
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(122, "Confirmation Message Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		[PropertyHiddenByValue("IsConfirmMessageFromDataName", false, true)]
		[FormDataPickerEditor]
		public string ConfirmMessageDataName
		{
			get { return confirmMessageDataName; }
			set 
			{
				if (confirmMessageDataName == value) 
					return;
				confirmMessageDataName = value;
				OnPropertyChanged("ConfirmMessageDataName");

			}
		}

		string confirmDialogYesButtonText = string.Empty;
		/// <summary>
		/// Gets or sets the confirm dialog yes button text - name of the button on the confirmation dialog that does the action.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(123, "Yes Button Text On Confirm Dialog", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		[PropertyHiddenByValue("IsYesButtonTextFromDataName", true, true)]
		public string ConfirmDialogYesButtonText
		{
			get { return confirmDialogYesButtonText; }
			set 
			{
				if (confirmDialogYesButtonText == value) 
					return;
				confirmDialogYesButtonText = value;
				OnPropertyChanged("ConfirmDialogYesButtonText");

			}
		}
		bool isYesButtonTextFromDataName = false;
		/// <summary>
		/// Gets or sets a value indicating whether is yes button text from data name on the confirmation dialog - the yes button label text on the confirm dialog that does the action.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(124, "Yes Button Text From Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		public bool IsYesButtonTextFromDataName
		{
			get { return isYesButtonTextFromDataName; }
			set 
			{
				if (isYesButtonTextFromDataName == value) 
					return;
				isYesButtonTextFromDataName = value;
				OnPropertyChanged("IsYesButtonTextFromDataName");

			}
		}
		string yesButtonTextDataName = null;
		/// <summary>
		/// Gets or sets the yes button text data name on the confirmation dialog.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(125, "Yes Button Text Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		[PropertyHiddenByValue("IsYesButtonTextFromDataName", false, true)]
		[FormDataPickerEditor]
		public string YesButtonTextDataName
		{
			get { return yesButtonTextDataName; }
			set 
			{
				if (yesButtonTextDataName == value) 
					return;
				yesButtonTextDataName = value;
				OnPropertyChanged("YesButtonTextDataName");

			}
		}

		string confirmDialogNoButtonText = string.Empty;
		/// <summary>
		/// Gets or sets the name of the no button that returns the user to the form.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(126, "No Button Text On Confirm Dialog", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		[PropertyHiddenByValue("IsNoButtonTextFromDataName", true, true)]
		public string ConfirmDialogNoButtonText
		{
			get { return confirmDialogNoButtonText; }
			set 
			{
				if (confirmDialogNoButtonText == value) 
					return;
				confirmDialogNoButtonText = value;
				OnPropertyChanged("ConfirmDialogNoButtonText");

			}
		}
		bool isNoButtonTextFromDataName = false;
		/// <summary>
		/// Gets or sets a value indicating whether is no button text from data name.  - the text for the no button on the confirm dialog.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(127, "No Button Text From Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		public bool IsNoButtonTextFromDataName
		{
			get { return isNoButtonTextFromDataName; }
			set 
			{
				if (isNoButtonTextFromDataName == value) 
					return;
				isNoButtonTextFromDataName = value;
				OnPropertyChanged("IsNoButtonTextFromDataName");

			}
		}

		string noButtonTextDataName = null;
		/// <summary>
		/// Gets or sets the no button text data name on the confirmation dialog.
		/// </summary>
		[ClientOption]
		[WritableValue]
		[PropertyClassification(128, "No Button Text Data Name", new string[] { "Behavior" })]
		[PropertyHiddenByValue("NeedsConfirm", false, true)]
		[PropertyHiddenByValue("IsNoButtonTextFromDataName", false, true)]
		[FormDataPickerEditor]
		public string NoButtonTextDataName
		{
			get { return noButtonTextDataName; }
			set 
			{
				if (noButtonTextDataName == value) 
					return;
				noButtonTextDataName = value;
				OnPropertyChanged("NoButtonTextDataName");
			}
		}


		/// <summary>
		/// These three auto-properties carry WritableValue and ClientOption but have no logic of
		/// their own and raise no change notification.
		/// </summary>
		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public string DisplayText { get; set; }

		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public bool ConsiderVisibility { get; set; }

		[WritableValue]
		[PropertyHidden]
		[ClientOption]
		public bool IsButtonVisibleBasedOnDataName { get; set; }
		
		public override void Read(ReadStream stream)
		{
			// The base class reads its own values first. The keys below are then applied through
			// the property setters, so their side effects run.
			base.Read(stream);
			// Sync is restored first so the following Text and OutcomePathName setters know
			// whether to mirror each other. A stream without syncText turns sync off rather than
			// keeping the default true.
			if (stream.ContainsValue("syncText")) SyncTextAndPath = (bool)stream.GetValue<bool>("syncText"); else SyncTextAndPath = false;
			if (stream.ContainsValue("Text")) Text = stream.GetValue<string>("Text");
			// This is read after Text, so when both keys are stored and sync is on, both
			// properties end up holding the stored outcome name. This assignment can also rename a
			// ComponentName that matches the previous outcome.
			if (stream.ContainsValue("OutcomePathName")) OutcomePathName = stream.GetValue<string>("OutcomePathName");
			if (stream.ContainsValue("Translate")) Translate = (bool)stream.GetValue<bool>("Translate");
		}

		public override void Save(WriteStream stream)
		{
			base.Save(stream);

			// Only the raw fields are saved, never the getter fallbacks. Blank values are skipped,
			// so on load the missing key leaves the fallback in effect.
			if (!String.IsNullOrWhiteSpace(text))
				stream.Add("Text", text);
			if (!String.IsNullOrWhiteSpace(outcomePathName))
				stream.Add("OutcomePathName", outcomePathName);
			// The sync flag is always written, so Read does not default it to false for a button
			// saved here.
			stream.Add("syncText", syncTextAndPath);
			stream.Add("Translate", Translate);
		}

		public string[] PossibleOutcomeNames
		{
			get
			{
				// OutcomePathName already falls back to ComponentName, so this is empty only when
				// both are null or empty. A whitespace-only ComponentName passes this check and
				// becomes the single name.
				if (String.IsNullOrEmpty(OutcomePathName))
					return new string[] { };

				return new string[] { OutcomePathName };
			}
		}
	}
}
