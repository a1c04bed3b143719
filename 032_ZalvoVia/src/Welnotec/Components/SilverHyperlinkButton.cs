/*
 * Holds the settings for a form link button whose display text, outcome name and component name
 * are kept in step with one another. Setting Text or OutcomePathName copies the value into the
 * other while SyncTextAndPath is on. A component name starting with "Link: " drives the outcome
 * name, and an outcome name change renames the component when its name still follows the old
 * outcome name. The sync flag and Translate are written and read by hand under "syncText" and
 * "Translate". Read turns syncing off before the base values load, then restores the stored flag.
 * The remaining properties are font, alignment, CSS and confirmation-dialog options that raise
 * change notifications.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    /// <summary>
    /// PossibleOutcomeNames supplies the single outcome this button can produce, taken from
    /// OutcomePathName.
    /// </summary>
    public sealed class SilverHyperlinkButton : ContentButtonBase<object>, ISilverFormOutcomePathProvider
    {
        /// <summary>
        /// Raw stored values: the Text and OutcomePathName getters fall back to ComponentName when
        /// these are null or whitespace, so callers never see a blank from them.
        /// </summary>
        string text;
        string outcomePathName;
        /// <summary>
        /// New instances start with syncing on, but Read sets it to false when the stored data has
        /// no "syncText" value.
        /// </summary>
        bool syncTextAndPath = true;
        bool translate = true;

        [WritableValue]
        [PropertyClassification(8, "Link Text", "Common Properties")]
        [EmptyStringRule(BreakLevel.Fatal)]
        public string Text
        {
            get
            {
                // A blank text shows the component name instead, for example "Link: Save" when
                // nothing has been typed.
                if (string.IsNullOrWhiteSpace(text))
                    return ComponentName;
                return text;
            }
            set
            {
                // The copy into OutcomePathName happens only when ChangeProperty reports a change
                // and syncing is on. The OutcomePathName setter then writes the same value back
                // into Text.
                if (ChangeProperty(ref text, value, "Text") && SyncTextAndPath)
                    OutcomePathName = text;
            }
        }

        /// <summary>
        /// Has no WritableValue attribute; Save and Read persist it explicitly under the
        /// "Translate" key.
        /// </summary>
        [PropertyClassification(40, "Translate Text", "View")]
        public bool Translate
        {
            get { return translate; }
            set { ChangeProperty(ref translate, value, "Translate"); }
        }

        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(10, "Outcome Name", "Common Properties")]
        [PropertyHiddenByValue("SyncTextAndPath", true, true)]
        public override string OutcomePathName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(outcomePathName))
                    return ComponentName;
                return outcomePathName;
            }
            set
            {
                // The old field value is captured before ChangeProperty replaces it, because the
                // rename test below compares the component name against it.
                string previousName = outcomePathName;
                if (ChangeProperty(ref outcomePathName, value, "OutcomePathName"))
                {
                    // With syncing on, the display text follows the new outcome name, and Text
                    // then pushes the same value back here.
                    if (SyncTextAndPath)
                        Text = outcomePathName;
                    // The component is renamed only if its name still tracks the old outcome. With
                    // outcome "Save" and name "Link: Save" (or just "Save"), setting "Submit"
                    // gives the name "Link: Submit". A hand-chosen name such as "Main link" is
                    // left alone.
                    if (ComponentName == previousName || ComponentName == string.Format("Link: {0}", previousName))
                        ComponentName = string.Format("Link: {0}", OutcomePathName);
                }
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Name", "Common Properties")]
        public override string ComponentName
        {
            get { return base.ComponentName; }
            set
            {
                base.ComponentName = value;
                // A name such as "Link: Approve" sets the outcome name to "Approve". Renaming from
                // the OutcomePathName setter passes back the outcome it just stored. The null
                // check guards StartsWith when the base holds no name.
                if (base.ComponentName != null && base.ComponentName.StartsWith("Link: "))
                    OutcomePathName = base.ComponentName.Substring("Link: ".Length);
            }
        }

        bool useFormFont = false;
        LabelAttributes buttonFontAttributes;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // The getter hands the choice to GetLabelAttributes, passing useFormFont and the
                // field by reference.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // A null assignment is replaced by a fresh LabelAttributes, so this setter never
                // stores null.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        /// <summary>
        /// Unlike the confirmation setters, this setter and the CssClass setter raise a
        /// notification even when the value is unchanged.
        /// </summary>
        ShowUnderlineOptions showUnderline;

        [WritableValue]
        [PropertyClassification(21, "Show Underline", "View")]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return showUnderline; }
            set
            {
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // "TextFont" is passed as well because the TextFont getter's result depends on
                // useFormFont.
                ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Confirmation-dialog state. The message and the Yes and No button texts can each be given
        /// directly or through a data name, chosen by the matching From-Data-Name flag.
        /// </summary>
        bool needsConfirm = false;
        string confirmMessage = string.Empty;
        bool isConfirmMessageFromDataName = false;
        string confirmMessageDataName = string.Empty;
        string confirmDialogYesButtonText = string.Empty;
        bool isYesButtonTextFromDataName = false;
        /// <summary>
        /// This field and noButtonTextDataName start as null, while the other confirmation strings
        /// start as empty strings.
        /// </summary>
        string yesButtonTextDataName;
        string confirmDialogNoButtonText = string.Empty;
        bool isNoButtonTextFromDataName = false;
        string noButtonTextDataName;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", "Behavior")]
        public bool NeedsConfirm
        {
            get
            {
                return needsConfirm;
            }
            set
            {
                // Each confirmation setter returns early on an equal value, so reassigning the
                // same value raises no notification.
                if (needsConfirm == value) return;
                needsConfirm = value;
                OnPropertyChanged("NeedsConfirm");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", "Behavior")]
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
                if (confirmMessage == value) return;
                confirmMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Confirmation Message From Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsConfirmMessageFromDataName
        {
            get
            {
                return isConfirmMessageFromDataName;
            }
            set
            {
                if (isConfirmMessageFromDataName == value) return;
                isConfirmMessageFromDataName = value;
                OnPropertyChanged("IsConfirmMessageFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Confirmation Message Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", false, true)]
        [FormDataPickerEditor]
        public string ConfirmMessageDataName
        {
            get
            {
                return confirmMessageDataName;
            }
            set
            {
                if (confirmMessageDataName == value) return;
                confirmMessageDataName = value;
                OnPropertyChanged("ConfirmMessageDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Yes Button Text On Confirm Dialog", "Behavior")]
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
                if (confirmDialogYesButtonText == value) return;
                confirmDialogYesButtonText = value;
                OnPropertyChanged("ConfirmDialogYesButtonText");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Yes Button Text From Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsYesButtonTextFromDataName
        {
            get
            {
                return isYesButtonTextFromDataName;
            }
            set
            {
                if (isYesButtonTextFromDataName == value) return;
                isYesButtonTextFromDataName = value;
                OnPropertyChanged("IsYesButtonTextFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(125, "Yes Button Text Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", false, true)]
        [FormDataPickerEditor]
        public string YesButtonTextDataName
        {
            get
            {
                return yesButtonTextDataName;
            }
            set
            {
                if (yesButtonTextDataName == value) return;
                yesButtonTextDataName = value;
                OnPropertyChanged("YesButtonTextDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(126, "No Button Text On Confirm Dialog", "Behavior")]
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
                if (confirmDialogNoButtonText == value) return;
                confirmDialogNoButtonText = value;
                OnPropertyChanged("ConfirmDialogNoButtonText");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(127, "No Button Text From Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsNoButtonTextFromDataName
        {
            get
            {
                return isNoButtonTextFromDataName;
            }
            set
            {
                if (isNoButtonTextFromDataName == value) return;
                isNoButtonTextFromDataName = value;
                OnPropertyChanged("IsNoButtonTextFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(128, "No Button Text Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", false, true)]
        [FormDataPickerEditor]
        public string NoButtonTextDataName
        {
            get
            {
                return noButtonTextDataName;
            }
            set
            {
                if (noButtonTextDataName == value) return;
                noButtonTextDataName = value;
                OnPropertyChanged("NoButtonTextDataName");
            }
        }

        public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            // Syncing stays off while the base values load, so the stored text and outcome name
            // do not overwrite each other.
            syncTextAndPath = false;
            // The base values load while syncing is off, so any Text or OutcomePathName they set
            // does not copy into the other.
            base.Read(stream);
            // Data without a "syncText" value loads with syncing off. When the stored flag is
            // true, the setter sees a change from false and copies OutcomePathName into Text.
            if (stream.ContainsValue("syncText"))
                SyncTextAndPath = stream.GetValue<bool>("syncText");
            else
                SyncTextAndPath = false;
            // When "Translate" is absent, the current value is kept: true for a new instance.
            if (stream.ContainsValue("Translate"))
                Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            // The field is written directly. The keys match the ones Read looks up.
            stream.Add("syncText", syncTextAndPath);
            stream.Add("Translate", Translate);
        }

        /// <summary>
        /// Has no WritableValue attribute; Save and Read carry it under the "syncText" key.
        /// </summary>
        [PropertyClassification(9, "Sync Text with Outcome Name", "Common Properties")]
        public bool SyncTextAndPath
        {
            get { return syncTextAndPath; }
            set
            {
                // Only turning syncing on copies anything, and the outcome name wins over the
                // current text. Turning it off leaves both values as they are.
                if (ChangeProperty(ref syncTextAndPath, value, "SyncTextAndPath") && syncTextAndPath)
                    Text = OutcomePathName;
            }
        }

        public string[] PossibleOutcomeNames
        {
            get
            {
                // Because OutcomePathName falls back to ComponentName, the list is empty only when
                // the stored outcome name is blank and the component name is null or empty.
                // Otherwise it holds exactly one name.
                if (string.IsNullOrEmpty(OutcomePathName))
                    return new string[0];
                return new string[] { OutcomePathName };
            }
        }

        /// <summary>
        /// New instances are centred horizontally and vertically until these are changed.
        /// </summary>
        LabelAlignment alignment = LabelAlignment.Center;
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;

        [WritableValue]
        [PropertyClassification(30, "Alignment", "View")]
        public LabelAlignment LabelAlignment
        {
            get { return alignment; }
            set
            {
                ChangeProperty(ref alignment, value, "LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get { return labelVerticalAlignment; }
            set
            {
                ChangeProperty(ref labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }
    }
}
