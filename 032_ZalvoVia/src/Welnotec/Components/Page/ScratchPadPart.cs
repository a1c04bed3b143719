/*
 * Settings for a scratch pad page part. They cover whether it saves automatically and how often,
 * the default rich text content, a hidden identifier, an optional save button, and CSS classes for
 * the text box and the button. Each setter stores its value and raises a change notification with
 * no equality check. Some settings depend on others in the property editor: the auto-save interval
 * and the save-button option depend on CanAutoSave, and the save button's CSS class depends on
 * ShowSaveButton.
 */
using System;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
    public class ScratchPadPart : SilverPart
    {
        /// <summary>
        /// Auto-save is on by default.
        /// </summary>
        bool canAutoSave = true;
        string defaultText;
        /// <summary>
        /// TimeSpan(days, hours, minutes, seconds) with 0, 0, 0, 10 gives a default interval of ten
        /// seconds.
        /// </summary>
        TimeSpan autoSaveDuration = new TimeSpan(0,0,0,10);
        string richTextBoxCssClass;
        string saveButtonCssClass;
        /// <summary>
        /// This public field also backs ShowSaveButton. Writing the field directly skips the change
        /// notification the property raises.
        /// </summary>
        public bool showSaveButton = false;

        [WritableValue]
        [PropertyClassification(0, "Can Auto Save", new[] { "Behaviour" })]
        public bool CanAutoSave
        {
            get { return canAutoSave; }
            set
            {
                canAutoSave = value;
                OnPropertyChanged("CanAutoSave");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Default Text", new[] { "Data" })]
        [RichTextInputEditor(true)]
        public string DefaultText
        {
            get { return defaultText; }
            set
            {
                defaultText = value;
                OnPropertyChanged("DefaultText");
            }
        }

        [WritableValue]
        [PropertyClassification(1, "Auto Save Duration", new[] { "Behaviour" })]
        [PropertyHiddenByValue("CanAutoSave", true)]
        public TimeSpan AutoSaveDuration
        {
            get { return autoSaveDuration; }
            set
            {
                autoSaveDuration = value;
                OnPropertyChanged("AutoSaveDuration");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string ScratchPadId
        {
            get; set;
        }

        [WritableValue]
        [PropertyClassification(-5, "Rich TextBox Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string RichTextBoxCssClass
        {
            get
            {
                return richTextBoxCssClass;
            }
            set
            {
                this.richTextBoxCssClass = value;
                OnPropertyChanged("RichTextBoxCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Save Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ShowSaveButton", true)]
        public string SaveButtonCssClass
        {
            get
            {
                return saveButtonCssClass;
            }
            set
            {
                this.saveButtonCssClass = value;
                OnPropertyChanged("SaveButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Show Save Button", new[] { "Behaviour" })]
        [PropertyHiddenByValue("CanAutoSave", true)]
        public bool ShowSaveButton
        {
            get { return showSaveButton; }
            set
            {
                showSaveButton = value;
                OnPropertyChanged("ShowSaveButton");
            }
        }
    }
}
