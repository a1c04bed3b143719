/*
 * Holds the design-time settings of a component that offers several files for download: the button
 * text, whether it shows as a button or a link, whether the files are bundled into a zip with a
 * chosen name, CSS classes, and label font settings. Most setters store the value and then raise a
 * property-changed notification carrying the property's own name, while UseFormFont and Translate
 * go through ChangeProperty instead. Files come either from the FileDatas array picked in the
 * designer or from form data named by DataName, chosen by StaticInput. Attributes keyed on
 * StaticInput, DownloadZip, ButtonType, FileOutputType and UseFormFont decide which properties the
 * designer shows. Properties marked ClientOption are the ones exposed as client options.
 */
using System;
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Storage;
using TorveNor.ServiceLayer.Services.FormData;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ObjectStore;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using DecisisonFrameworkClases.FileManager;
using TorveNor.ServiceLayer.Services.Content.ResourceContentType;
using TorveNor.ServiceLayer.Services.Context;

namespace Welnotec.Components
{
    /// <summary>
    /// Button to download multiple files.
    /// </summary>
    public class SilverMultiFileDownload : ContentBase<object>
    {
        /// <summary>
        /// Starts as "Download". The Text property is marked required, so an empty caption is
        /// rejected by the designer rather than replaced here.
        /// </summary>
        private string text = "Download";
        private string zipName;
        /// <summary>
        /// Left at the enum's default of zero until a value is assigned. The ButtonType getter
        /// reads that zero as Button.
        /// </summary>
        private FileDownloadButtonType buttonType;
        /// <summary>
        /// Files are not zipped unless DownloadZip is turned on. ZipName is only shown in the
        /// designer once this is true.
        /// </summary>
        private bool downloadZip = false;
        private FileReferenceOutputType fileReferenceOutputType = FileReferenceOutputType.Original;
        /// <summary>
        /// Defaults to FullPath. FileReferenceOutputType is only shown when this is set to
        /// Provider.
        /// </summary>
        private OutputType fileOutputType = OutputType.FullPath;
        private bool staticInput;
        private bool translate = true;
        private string dataName;
        /// <summary>
        /// The files picked in the designer. They apply when StaticInput selects manual input
        /// instead of form data.
        /// </summary>
        private FileData[] fileDatas;
        private FileReference[] fileReferences;
        private bool useFormFont = false;
        /// <summary>
        /// Default label font of size 15 Arial. The getter does not return this field directly but
        /// hands it by reference to GetLabelAttributes together with useFormFont.
        /// </summary>
        private LabelAttributes labelAttributes = new LabelAttributes { FontSize = 15, FontFamily = "Arial" };
        
        private string fileNameCssClass;
        private string buttonCssClass;
        private string linkCssClass;

        /// <summary>
        /// Gets or sets the text of the download button in the form.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(5, "Text", new string[]{ "Common Properties" })]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                // Raised on every assignment, even when the text is unchanged.
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Gets or sets the button type.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Select Button Type", new string[]{ "Common Properties" })]
        public FileDownloadButtonType ButtonType
        {
            get
            {
                // An unset field is zero, which is reported as Button. For example, a component
                // created without ever assigning ButtonType reads back as Button, so CSS settings
                // keyed on Button apply by default.
                if (buttonType == 0)
                    return FileDownloadButtonType.Button;
                return buttonType;
            }
            set
            {
                // Unlike most other setters, this one returns early without notifying when the
                // value is unchanged. Setting Link twice raises only one ButtonType notification.
                if (buttonType == value)
                    return;
                buttonType = value;
                OnPropertyChanged("ButtonType");
            }
        }   

        /// <summary>
        /// Gets or sets the file output type.
        /// </summary>
        [ClientOption]
        [PropertyClassification(9, "File OutputType", new string[]{ "Common Properties" })]
        [WritableValue]
        public OutputType FileOutputType
        {
            get
            {
                return fileOutputType;
            }
            set
            {
                fileOutputType = value;
                OnPropertyChanged("FileOutputType");
            }
        }

        /// <summary>
        /// Gets or sets the file reference output.
        /// </summary>
        [ClientOption]
        [PropertyClassification(10, "File", new string[]{ "Common Properties" })]
        [WritableValue]
        [PropertyHiddenByValue("FileOutputType", OutputType.Provider, false)]
        public FileReferenceOutputType FileReferenceOutputType
        {
            // Stored and notified regardless of FileOutputType. The FileOutputType value only
            // affects whether the designer shows this property.
            get { return fileReferenceOutputType; }
            set
            {
                fileReferenceOutputType = value;
                OnPropertyChanged("FileReferenceOutputType");
            }
        }

        /// <summary>
        /// Gets or sets flag that zip file or not
        /// </summary>
        [ClientOption]
        [PropertyClassification(7, "Download Zip", new string[] { "Common Properties" })]
        [WritableValue]
        public bool DownloadZip
        {
            get { return downloadZip; }
            set
            {
                downloadZip = value;
                OnPropertyChanged("DownloadZip");
            }
        }

        /// <summary>
        /// Zip file name
        /// </summary>
        [ClientOption]
        [PropertyClassification(7,"Zip Name",new string[]{ "Common Properties" })]
        [WritableValue]
        [PropertyHiddenByValue("DownloadZip",false,true)]
        public string ZipName
        {
            // Null until assigned, because the field has no initializer.
            get
            {
                return zipName;
            }
            set
            {
                zipName = value;
                OnPropertyChanged("ZipName");
            }
        }

        /// <summary>
        /// Gets or sets the ability to manually supply the files or to obtain them during runtime with the Form Data.
        /// </summary>
        [PropertyClassification(7,"Static Input",new string[]{ "Common Properties" })]
        [WritableValue]
        [ClientOption]
        public bool StaticInput
        {
            get
            {
                // False by default, so DataName and form data are the file source until this is
                // turned on.
                return staticInput;
            }
            set
            {
                staticInput = value;
                OnPropertyChanged("StaticInput");
            }
        }
    
        /// <summary>
        /// Gets or sets the name of the File to use.
        /// </summary>
        [ClientOption]
        [PropertyClassification(8,"Data Name",new string[]{ "Common Properties" })]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput",true,true)]
        [FormDataPickerEditor]
        public override string DataName
        {
            get
            {
                // Overrides the base DataName. The FormDataPickerEditor attribute lets the
                // designer pick this name from the form data.
                return dataName;
            }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        /// <summary>
        /// Gets or sets the files.
        /// </summary>
        [PropertyClassification(8,"File",new string[]{ "Common Properties" })]
        [MultiFilePickerEditor]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput",true,false)]
        public FileData[] FileDatas
        {
            get
            {
                return fileDatas;
            }
            set
            {
                fileDatas = value;
                // Notifies with the new array. Elements changed inside the same array raise no
                // notification.
                OnPropertyChanged("FileDatas");     
            }
        }

        /// <summary>
        /// Gets/sets the Label Attributes of the download component.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // GetLabelAttributes receives the flag and the field by reference, so the helper
                // can replace the stored attributes. Reading this property may therefore change
                // what the field holds.
                return GetLabelAttributes(useFormFont, ref labelAttributes);
            }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Both names are passed because the LabelAttributes getter depends on useFormFont,
                // and the designer shows or hides LabelAttributes by the UseFormFont value.
                ChangeProperty(ref useFormFont, value, new[] { "UseFormFont", "LabelAttributes" });
            }
        }

        /// <summary>
        /// Auto-property, so assigning it raises no property-changed notification. It is hidden in
        /// the designer but still sent as a client option.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public String NoFileToDownlodMessage { get; set; }

        /// <summary>
        /// Like NoFileToDownlodMessage, this is a hidden client option with no change notification.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        [WritableValue]
        public String DownloadZipLinkText { get; set; }

        /// <summary>
        /// Css Class for File Name.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "FileName Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string FileNameCssClass
        {
            get
            {
                return fileNameCssClass;
            }
            set
            {
                fileNameCssClass = value;
                OnPropertyChanged("FileNameCssClass");
            }
        }

        /// <summary>
        /// Css Class for Button
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "Button Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, false)]
        public string ButtonCssClass
        {
            // This class is shown in the designer by the ButtonType value Button. Because an unset
            // ButtonType reads as Button, it applies by default.
            get
            {
                return buttonCssClass;
            }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        /// <summary>
        /// Css Class for Link
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "Link Css Class", new[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Link, false)]
        public string LinkCssClass
        {
            get
            {
                // Counterpart of ButtonCssClass. It is shown in the designer by the ButtonType
                // value Link.
                return linkCssClass;
            }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }

        /// <summary>
        /// Defaults to true, so the text is marked for translation unless this is switched off. It
        /// carries no ClientOption attribute.
        /// </summary>
        [WritableValue]
        [PropertyClassification(16, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get { return translate; }
            // Uses ChangeProperty with the single name "Translate", unlike UseFormFont, which
            // notifies two names.
            set { ChangeProperty(ref translate, value, "Translate"); }
        }

        /// <summary>
        /// Always false and hidden in the designer, so this component offers no key triggers.
        /// </summary>
        [PropertyHidden]
        public override bool ShowKeyTriggers => false;
    }
}
