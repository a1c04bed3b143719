/*
 * Holds the settings for a form link that closes the form, with optional confirmation, font,
 * underline, CSS and alignment options. Its Text is the component name itself, so renaming the
 * link changes its shown text. Translate is saved and loaded explicitly under the "Translate" key
 * around the base Save and Read. The constructor gives each new instance a fresh GUID id, the name
 * "Close Link", a 100 by 20 requested size and an empty font attribute set.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using System;

namespace Welnotec.Components
{
    public class SilverHyperlinkCloseButton : ContentBase<object>, NorbeTix.UI.Core.FormDesignerModel.IActionableFormComponent
    {
        bool translate = true;

        [WritableValue]
        [PropertyClassification(5, "Text", "Data")]
        public string Text
        {
            // Text has no storage of its own: reading and writing it goes straight to
            // ComponentName.
            get { return ComponentName; }
            set { ComponentName = value; }
        }

        /// <summary>
        /// Has no WritableValue attribute; Read and Save carry it under the "Translate" key.
        /// </summary>
        [PropertyClassification(40, "Translate Text", "Data")]
        public bool Translate
        {
            get { return translate; }
            set { ChangeProperty(ref translate, value, "Translate"); }
        }

        bool needsConfirm = false;
        string confirmMessage = string.Empty;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", "Action Confirmation")]
        public bool NeedsConfirm
        {
            get
            {
                return needsConfirm;
            }
            set
            {
                // Reassigning the current value returns early and raises no notification.
                if (needsConfirm == value) return;
                needsConfirm = value;
                OnPropertyChanged("NeedsConfirm");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", "Action Confirmation")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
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

        public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
        {
            base.Read(stream);
            // When "Translate" is missing from the stored data, the constructor default of true
            // stays.
            if (stream.ContainsValue("Translate"))
                Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
        {
            base.Save(stream);
            stream.Add("Translate", Translate);
        }

        bool useFormFont = false;
        LabelAttributes buttonFontAttributes;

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

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // GetLabelAttributes receives useFormFont and the field by reference and decides
                // what is returned.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null is replaced with a new LabelAttributes, so this setter never leaves the
                // field null.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        ShowUnderlineOptions showUnderline;

        [WritableValue]
        [PropertyClassification(21, "Show Underline", "View")]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return showUnderline; }
            set
            {
                // This setter notifies on every assignment, even when the value is unchanged.
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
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

        public SilverHyperlinkCloseButton()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each constructed instance gets a new GUID string as its id, so two new links never
            // share one.
            base.ComponentId = Guid.NewGuid().ToString();
            base.ComponentName = "Close Link";
            base.RequestedWidth = 100.0;
            base.RequestedHeight = 20.0;
            // The field is filled here so the TextFont getter has an attribute set to pass by
            // reference.
            buttonFontAttributes = new LabelAttributes();
        }
    }
}
