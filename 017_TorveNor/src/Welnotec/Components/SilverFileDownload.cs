/*
 * Shows a downloadable file on a form, taken either from a file picked at design time (static
 * input) or from incoming form data under the configured data name. ConsumeData, ServerData,
 * ClientData and SetServerStateData all funnel into SetValue, which records the current file as an
 * (id, name, payload) tuple in SelectedFile. GetFile, GetFileName and GetFileData then serve that
 * one file, ignoring the id they are given. FileOutputType decides whether payloads are handled as
 * in-memory file data or as file references. Most of the remaining members are designer properties
 * that raise change notifications when set.
 */
#pragma warning disable CS1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Data.DataTypes;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace Welnotec.Components
{
    public class SilverFileDownload : BaseFileDownloadControl, IComponentQuickEdit, IComponentReplacement, IGetFileInfo, IGetFileDetails, IControlDataToClientDataConverter, ISilverFormDataConsumer, IDataConsumer, ISilverFormEventsProvider, IFormComponent, ITranslate
    {
        /// <summary>
        /// Key into the incoming data dictionary; used only when static input is off.
        /// </summary>
        private string dataName;
        /// <summary>
        /// Designer-picked file, used in place of form data when static input is on.
        /// </summary>
        private FileData fileContent;
        private string directDownloadUrl;
        private FileReference fileReference;
        private bool translate;
        private string text = "Download File";
        private FileReferenceOutputType fileReferenceOutputType = FileReferenceOutputType.Selectable;
        private DesignerColor backgroundColor;
        private bool overrideBackgroundColor;
        private bool useFormFont;
        private LabelAlignment alignment = LabelAlignment.Left;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Top;
        private LabelAttributes labelAttributes;
        private string cssClass;

        public SilverFileDownload()
        {
            this.Initialize();
        }

        /// <summary>
        ///   Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // A fresh id per instance; ClientData and the server state pairs are keyed by it, and
            // SetServerStateData looks the entry up under it.
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "File Download";
            this.RequestedWidth = 100;
            this.RequestedHeight = 20;
        }

        #region ISilverFormDataConsumer Members

        public object ConsumeDataReturnValue { get; set; }

        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            // Every call overwrites the selection: a null data dictionary, an empty DataName or a
            // missing key leaves this null, which clears SelectedFile.
            object fileValue = null;
           
            if (!StaticInput)
            {
                if (data != null && !string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
                {
                    fileValue = data[this.DataName];
                }
            }
            else
            {
                fileValue = this.FileContent;
            }
            this.SetValue(fileValue);
        }
        private void SetValue(object value)
        {
            // A null value clears the selection instead of keeping the previous file.
            if(value == null)
            {
                SelectedFile = null;
                return;
            }
            if (StaticInput || FileOutputType == OutputType.FileData)
            {
                // Tested before the plain FileData case, so a value matching both patterns is
                // converted to its server form and is not written to a temp file.
                if(value is FileDataWithReferencePath serverValue)
                {
                    serverValue.ConvertToServerValue();
                    this.SelectedFile = new Tuple<string, string, object>(serverValue.Id, serverValue.FileName, serverValue);
                }
                else if (value is FileData fileData)
                {

                    // A FileData without an id is given a new Guid; this changes the caller's
                    // object, so later lookups by that id find the same file.
                    if(fileData.Id == null)
                    {
                        fileData.Id = Guid.NewGuid().ToString();
                    }
                    // Writes a temp copy only when no path is found for the id. Example: Id "abc"
                    // and FileName "report.pdf" give "abc_report.pdf"; a name already containing
                    // "abc" is used as it is.
                    if (string.IsNullOrEmpty(FileReferenceService.GetFilePathFromIdOrName(fileData.Id))){
                        string filenameWithId = fileData.FileName.Contains(fileData.Id) ? fileData.FileName : fileData.Id + "_" + fileData.FileName;
                        FileReferenceService.Instance.WriteTempFile(new SystemUserContext(), filenameWithId, DateTime.Now, fileData.Contents, false);
                    }
                    this.SelectedFile = new Tuple<string, string, object>(fileData.Id, fileData.FileName, fileData);
                }
            }
            else
            {
                // In file-reference mode only FileReference values are accepted; any other
                // non-null value leaves the previous selection in place.
                if (value is FileReference fileReference)
                    SelectedFile = new Tuple<string, string, object>(fileReference.Id, fileReference.FileName, fileReference);
            }
        }

        /// <summary>
        /// Item1 is the file id, Item2 the display name and Item3 the payload (FileData,
        /// FileDataWithReferencePath or FileReference).
        /// </summary>
        Tuple<string, string, object> SelectedFile { get; set; }

        #endregion
        #region IGetFileInfo

        /// <summary>
        /// fileId is not used; the stream is for the selected file. The caller owns the returned
        /// stream and must dispose it.
        /// </summary>
        public Stream GetFile(string fileId)
        {
            if (SelectedFile != null)
            {
                if (StaticInput || FileOutputType == OutputType.FileData)
                {
                    FileData fileData = SelectedFile.Item3 as FileData;
                    // A FileData without contents, or a payload that is not FileData, yields null.
                    if (fileData?.Contents != null)
                        return new MemoryStream(fileData.Contents);
                }
                else
                {
                    // In reference mode the file is opened from disk, using the path that the
                    // handler finds for the selected id.
                    return File.OpenRead(FileReferenceHandler.SearchDirectoryById(SelectedFile.Item1));
                }
            }
            return null;
        }

        /// <summary>
        /// fileId is not used; returns null when nothing is selected.
        /// </summary>
        public string GetFileName(string fileId)
        {
            return SelectedFile?.Item2;
        }

        /// <summary>
        /// fileId is not used; the data is that of the file last set on this control, or null
        /// when none is set.
        /// </summary>
        public FileData GetFileData(string fileId)
        {
            if (SelectedFile?.Item3 is FileData fileData)
                return fileData;
            if (SelectedFile?.Item3 is FileReference fileReference)
                return fileReference.Data;
            return null;
        }
        #endregion
        #region IDataConsumer Members

        public virtual DataDescription[] InputData
        {
            get
            {
                // No input is declared for static input or an empty DataName. Otherwise there is
                // one entry, typed as FileReference or FileData according to the output mode.
                if(!StaticInput && !string.IsNullOrEmpty(DataName) )
                {
                    if(FileOutputType == OutputType.FileReference)
                    return new DataDescription[] { new DataDescription((QuameVex)typeof(FileReference), this.dataName, false, false, true) };
                    else
                    return new DataDescription[] { new DataDescription((QuameVex)typeof(FileData), this.dataName, false, false, true) };
                }
                return null;
            }
        }

        #endregion

        #region IIssueProducer Members

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // A null result from the base class counts as no issues.
            issues.AddRange(base.GetValidationIssues() ?? new ValidationIssue[0]);

            // Only form-bound controls need a data name; with static input the designer-picked
            // file is used instead.
            if(!StaticInput && string.IsNullOrEmpty(this.DataName))
            {
                issues.Add(new ValidationIssue( this, "Data Name Is Required", null, BreakLevel.Fatal,"DataName"));
            }

            return issues.ToArray();
        }

        #endregion

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            get
            {
                // Always null, so GetServerData also returns null.
                return null;
            }
            set
            {
                // ContainsKey is called with DataName, so a null DataName is skipped before the
                // lookup.
                if (value != null && DataName != null && value.ContainsKey(DataName))
                {
                    
                    object serverFileValue = value[this.DataName];
                    // Converted here in any output mode, whereas SetValue converts only in static
                    // or FileData mode.
                    if (serverFileValue is FileDataWithReferencePath)
                        (serverFileValue as FileDataWithReferencePath).ConvertToServerValue();
                    this.SetValue(serverFileValue);
     
                }
            }
        }

        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            get
            {
                // Sends only the id and name, not the contents. Both are null when nothing is
                // selected.
                return new DataPair[] {
                    new DataPair(this.ComponentId, new DataPair(this.SelectedFile?.Item1, this.SelectedFile?.Item2))
                };
            }
            set
            {
                if (value != null)
                {

                    // Matches on DataName, while the getter keys its pair by ComponentId. If no
                    // pair matches, the current selection is kept.
                    DataPair pair = value.FirstOrDefault(t => t.Name == DataName);

                    if (pair != null)
                    {
                        SetValue(pair.OutputValue);
                    }


                }
            }
        }

        /// <summary>
        /// Like ClientData, but carries the payload instead of the name, so SetServerStateData can
        /// rebuild the full tuple.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new DataPair[] {
                    new DataPair(this.ComponentId, new DataPair(this.SelectedFile?.Item1, this.SelectedFile?.Item3))
                };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // serverStateData must not be null, and its entry under ComponentId must be a DataPair
            // whose Name is the file id and whose OutputValue is the payload.
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                DataPair fileInfoPair = serverStateData[ComponentId] as DataPair;
                // The name is worked out again from the payload because GetServerStateData does
                // not store it.
                string fileName = GetFileName(fileInfoPair.OutputValue);
                this.SelectedFile = new Tuple<string, string, object>(fileInfoPair.Name, fileName, fileInfoPair.OutputValue);

            }
        }
        /// <summary>
        /// Returns an empty string for null or unrecognised payloads. The public GetFileName
        /// returns null when there is no selection.
        /// </summary>
        private string GetFileName(object value)
        {
            string filename = string.Empty;
            // FileDataWithReferencePath is tested first, so a value matching more than one pattern
            // takes the name from this branch.
            if (value is FileDataWithReferencePath withRefPath)
            {
                filename =withRefPath.FileName;
            }
            else if (value is FileData fileData)
            {
                filename = fileData.FileName;
            }
            else if (value is FileReference fileRef)
            {
                filename = fileRef.FileName;
            }
            return filename;
        }
        #region TextBox Set

        public virtual void SetQuickEditValue(string value)
        {
            this.DataName = value;
            // Example: the value "Invoice" gives the DataName "Invoice" and the component name
            // "Invoice [" followed by QuickComponentName and "]".
            this.ComponentName = value + " [" + this.QuickComponentName + "]";
        }

        public virtual bool CanGenerateLabel
        {
            get { return true; }
        }

        public virtual string EditorWatermark
        {
            get { return "Set Data Name"; }
        }
        #endregion

        #region IComponentReplacement

        string[] IComponentReplacement.GetMergeProperties()
        {
            // An empty array: no property names are offered for merging.
            return new string[0];
        }

        /// <summary>
        /// Stores the data through the ServerData setter and returns true whatever the input.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }
        #endregion

        [ClientOption]
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [PropertyClassification(5, "Text", new String[] { "Common Properties" })]
        [TranslateValue]
        [HtmlEncodeValue]
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(50, "Override Background Color", new string[] { "View" })]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button)]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // Also names BackgroundColor and ShowBackgroundColor, because ShowBackgroundColor
                // is computed from this value and BackgroundColor is shown or hidden by it.
                this.ChangeProperty(ref overrideBackgroundColor, value, 
                    nameof(OverrideBackgroundColor), 
                    nameof(BackgroundColor), 
                    nameof(ShowBackgroundColor));
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(60, "Background Color", new[] { "View" })]
        [PropertyHiddenByValue("ShowBackgroundColor", true)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                this.ChangeProperty(ref backgroundColor, value, 
                    nameof(BackgroundColor));
            }
        }

        [PropertyHidden]
        public bool ShowBackgroundColor
        {
            // True only when the override is on and the button type is Button.
            get { return this.OverrideBackgroundColor && this.ButtonType == FileDownloadButtonType.Button; }
        }
        

        [ClientOption]
        [PropertyClassification(8, "Data Name", new[] { "Common Properties" })]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, true)]
        public override string DataName
        {
            get
            {
                return this.dataName;
            }
            set
            {
                this.dataName = value;
                this.OnPropertyChanged("DataName");
            }
        }
        

        [PropertyClassification(8, "File", new[] { "Common Properties" })]
        [FilePickerEditor(FileType.AllTypes)]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput",  true, false)]
        public FileData FileContent
        {
            get
            {
                return this.fileContent;
            }
            set
            {
                this.fileContent = value;
                this.OnPropertyChanged("FileContent");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue( "UseFormFont", true, true )]
        public  virtual LabelAttributes LabelAttributes
        {
            get
            {
                // The field is passed by ref, so the helper can store a value into it as well as
                // return one, depending on useFormFont.
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification( 15, "Use Form Font", new[] { "View" } )]
        public virtual bool UseFormFont
        {
            get { return this.useFormFont; }
            set 
            { 
                // LabelAttributes is named too, because its getter depends on useFormFont.
                this.ChangeProperty(ref this.useFormFont, value, nameof( this.UseFormFont ), nameof( LabelAttributes ) );
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList")]
        public virtual string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", new[] { "View" })]
        public bool Translate
        {
            get { return translate; }
            set { this.ChangeProperty(ref translate, value, nameof(Translate)); }
        }

        #region ISilverFormDataProvider Members

        [PropertyHidden]
        public bool ShowKeyTriggers
        {
            get { return false; }
        }
        #endregion
        #region ISilverFormEventsProvider Members

        public FormTriggerType[] ProvidedEvents
        {
            // A one-element array holding the enum's default value.
            get { return new FormTriggerType[1]; }
        }

        #endregion

        [ClientOption]
        [WritableValue]
        [PropertyClassification(30, "Horizontal Alignment", new[] { "View" })]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, true)]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return alignment;
            }
            set
            {
                this.ChangeProperty(ref alignment, value, 
                    nameof(LabelAlignment));
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", new[] { "View" })]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, true)]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return labelVerticalAlignment;
            }
            set
            {
                this.ChangeProperty(ref labelVerticalAlignment, value, 
                    nameof(LabelVerticalAlignment));
            }
        }

        private bool staticInput = false;
    }
}
