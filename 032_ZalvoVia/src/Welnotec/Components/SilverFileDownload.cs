/*
 * A designer component for a file download shown as a link or a button. StaticInput picks the file
 * source: FileContent holds a fixed file, while DataName names the data to read. FileOutputType
 * chooses the output form, and FileReferenceOutputType is tied by its PropertyHiddenByValue
 * attribute to the FileReference output type. A background colour applies only when the button
 * type is Button and the override is on; ShowBackgroundColor combines these two flags. ButtonType
 * and OverrideBackgroundColor notify the dependent colour properties so that their visibility can
 * be re-evaluated.
 */
using System;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Serialization;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties.Attributes;
using System.IO;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Extensions;

namespace Welnotec.Components
{
    public class SilverFileDownload : ContentBase<object>
    {
        private string text = "Download File";
        /// <summary>
        /// Starts as Link. The getter also maps a stored Unknown to Link.
        /// </summary>
        private FileDownloadButtonType buttonType = FileDownloadButtonType.Link;

        private bool staticInput = false;
        private string dataName;
        /// <summary>
        /// Backing store for FileContent, the fixed file used when StaticInput is on.
        /// </summary>
        private FileData fileContent;
        private string directDownloadUrl;
        /// <summary>
        /// Starts as InlineBase64, which matters only when the file output type is FileReference.
        /// </summary>
        private FileReferenceOutputType fileReferenceOutputType = FileReferenceOutputType.InlineBase64;
        private FileReference fileReference;

        private bool translate = true;

        private DesignerColor backgroundColor = null;

        private bool overrideBackgroundColor = false;

        private bool useFormFont = false;

        LabelAttributes labelAttributes;

        /// <summary>
        /// The output type starts as DataDefinition.
        /// </summary>
        private OutputType fileOutputType = OutputType.DataDefinition;

        string cssClass;

        LabelAlignment alignment = LabelAlignment.Left;
        /// <summary>
        /// The vertical default here is Top.
        /// </summary>
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Top;

        [ClientOption]
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(5, "Text", "Common Properties")]
        public string Text
        {
            get { return text; }
            set { text = value; this.OnPropertyChanged("Text"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Select Button Type", "Common Properties")]
        public FileDownloadButtonType ButtonType
        {
            // Example: a stored Unknown reads back as Link. The field itself stays Unknown until
            // it is set.
            get { if (buttonType == FileDownloadButtonType.Unknown) return FileDownloadButtonType.Link; else return buttonType; }
            set
            {
                // Compares against the raw field, not the getter. So with Unknown stored, setting
                // Link still passes and fires the notifications, while setting the same value
                // again returns with no notifications.
                if (buttonType == value) return;
                buttonType = value;
                OnPropertyChanged("ButtonType");
                // Override, colour and ShowBackgroundColor all depend on ButtonType, through
                // attributes or the ShowBackgroundColor getter, so each is notified after the
                // change.
                OnPropertyChanged("OverrideBackgroundColor");
                OnPropertyChanged("BackgroundColor");
                OnPropertyChanged("ShowBackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(50, "Override Background Color", "View")]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, false)]
        public bool OverrideBackgroundColor { get { return this.overrideBackgroundColor; } set { this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor", "ShowBackgroundColor"); } }

        [WritableValue]
        [PropertyClassification(60, "Background Color", "View")]
        [PropertyHiddenByValue("ShowBackgroundColor", true, false)]
        public DesignerColor BackgroundColor { get { return backgroundColor; } set { this.ChangeProperty(ref this.backgroundColor, value, "BackgroundColor"); } }


        [PropertyHidden]
        public bool ShowBackgroundColor
        {
            // True only when the override is on and the type reads as Button. An override with
            // Link, or with a stored Unknown that reads as Link, gives false.
            get { return this.OverrideBackgroundColor && this.ButtonType == FileDownloadButtonType.Button; }
        }

        [ClientOption]
        [PropertyClassification(9, "File OutputType", "Common Properties")]
        [WritableValue]
        public OutputType FileOutputType
        {
            get { return fileOutputType; }
            set
            {
                fileOutputType = value;
                this.OnPropertyChanged("FileOutputType");
            }
        }

        [ClientOption]
        [PropertyClassification(7, "Static Input", "Common Properties")]
        [WritableValue]
        public bool StaticInput
        {
            get { return staticInput; }
            set
            {
                staticInput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        [ClientOption]
        [PropertyClassification(8, "Data Name", "Common Properties")]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, true)]
        public override string DataName
        {
            // Overrides the base DataName with this class's own backing field, so the value is
            // stored here.
            get { return dataName; }
            set
            {
                dataName = value;
                this.OnPropertyChanged("DataName");
            }
        }

        [PropertyClassification(8, "File", "Common Properties")]
        [FilePickerEditor]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public FileData FileContent
        {
            get { return fileContent; }
            set
            {
                fileContent = value;
                this.OnPropertyChanged("FileContent");
            }
        }

        [ClientOption]
        [PropertyClassification(10, "File", "Common Properties")]
        [WritableValue]
        [PropertyHiddenByValue("FileOutputType", OutputType.FileReference, false)]
        public FileReferenceOutputType FileReferenceOutputType
        {
            get { return fileReferenceOutputType; }
            set
            {
                fileReferenceOutputType = value;
                this.OnPropertyChanged("FileReferenceOutputType");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The result is decided by GetLabelAttributes from useFormFont together with the
                // stored field.
                return this.GetLabelAttributes(useFormFont, ref labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set
            {
                // LabelAttributes is named because its getter reads useFormFont.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", "View")]
        public bool Translate
        {
            get { return this.translate; }
            set { this.ChangeProperty(ref this.translate, value, "Translate"); }
        }

        [WritableValue]
        [PropertyClassification(30, "Horizontal Alignment", "View")]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, true)]
        public LabelAlignment LabelAlignment
        {
            get { return alignment; }
            set
            {
                // This property and LabelVerticalAlignment carry PropertyHiddenByValue attributes
                // keyed on ButtonType being Button.
                this.ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", "View")]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, true)]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get { return labelVerticalAlignment; }
            set
            {
                this.ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        /// <summary>
        /// Always false and hidden.
        /// </summary>
        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

    }
}
