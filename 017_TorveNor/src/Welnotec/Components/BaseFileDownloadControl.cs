/*
 * Abstract base for file download components, holding designer settings that are also sent to the
 * client: file output type, file reference mode, button type and static input. ButtonType reports
 * Link in place of Default. On a change it also announces the background-colour property names.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public abstract class BaseFileDownloadControl : ContentBase<object>
    {
        OutputType fileOutputType = OutputType.FileData;
        [ClientOption]
        [PropertyClassification(9, "File OutputType", "Common Properties")]
        [WritableValue()]
        public OutputType FileOutputType
        {
            get => this.fileOutputType;
            set
            {
                this.fileOutputType = value;
                // Calls base.OnPropertyChanged, so an OnPropertyChanged override in a derived
                // class does not receive this notice, unlike the notices raised by the ButtonType
                // setter.
                base.OnPropertyChanged("FileOutputType");
            }
        }

        FileReferenceOutputType fileReferenceOutputType= FileReferenceOutputType.Selectable;
        [ClientOption]
        [PropertyClassification(10, "File", "Common Properties")]
        [WritableValue()]
        [PropertyHiddenByValue("FileOutputType", OutputType.FileReference, false)]
        public FileReferenceOutputType FileReferenceOutputType
        {
            get => this.fileReferenceOutputType;
            set
            {
                this.fileReferenceOutputType = value;
                base.OnPropertyChanged("FileReferenceOutputType");
            }
        }

        FileDownloadButtonType buttonType;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Select Button Type", "Common Properties")]
        public FileDownloadButtonType ButtonType
        {
            // An unset or Default field reads as Link, so readers of this property never see
            // Default.
            get
            {
                if (this.buttonType == FileDownloadButtonType.Default)
                {
                    return FileDownloadButtonType.Link;
                }
                else
                {
                    return this.buttonType;
                }
            }
            set
            {
                // The check is against the stored field, not the getter. With Default stored,
                // setting Link counts as a change: Link is stored and all four notices are raised.
                if (this.buttonType != value)
                {
                    this.buttonType = value;
                    this.OnPropertyChanged("ButtonType");
                    // The background colour names are announced too, so listeners re-read them
                    // whenever the button type changes.
                    this.OnPropertyChanged("OverrideBackgroundColor");
                    this.OnPropertyChanged("BackgroundColor");
                    this.OnPropertyChanged("ShowBackgroundColor");
                }
            }
        }

        private bool staticInput;

        /// <summary>
        /// Indicates if a control's value is preloaded into the component and can only contain this static value or is preloaded initially
        /// and dynamically updated to the current value for the control
        /// </summary>
        [PropertyClassification(7, "Static Input", "Common Properties")]
        [WritableValue()]
        [ClientOption()]
        public bool StaticInput
        {
            get { return this.staticInput; }
            set
            {
                this.staticInput = value;
                base.OnPropertyChanged("StaticInput");
            }
        }

    }
}
