/*
 * Shows a list of files for download and serves their contents by id. ConsumeData, the ServerData
 * setter and the ClientData setter all funnel into SetValue. SetValue clears DownloadFileInfo and
 * rebuilds it as (id, file name, FileData or FileReference) tuples, whereas SetServerStateData
 * appends to it. The ClientData getter, GetFile, GetFileName, GetFileData, GetServerStateData and
 * the zip link text all read that one list. When StaticInput is on or FileOutputType is FileData,
 * entries are treated as FileData; otherwise they are treated as FileReference. BeforeSerializing
 * fills in the client-facing messages just before serialization, and the remaining members are
 * designer properties that raise OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Data.DataTypes;
using System.IO;
using System.Net.Http;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.FileReference;
using static TorveNor.ServiceLayer.Services.FileReference.FileReferenceService;
using TorveNor.Utilities;

namespace Welnotec.Components
{
    public class SilverMultiFileDownload : BaseFileDownloadControl, IComponentQuickEdit, IComponentReplacement, IControlDataToClientDataConverter, IGetFileDetails, IGetFileInfo, ISilverFormDataConsumer, IDataConsumer, IBeforeFormSessionSurfaceSerializing, ITranslate
	{   	
        private string zipName;
        private FileDownloadButtonType buttonType;
        private bool staticInput;
        private bool downloadZip;
        private string dataName;
        /// <summary>
        /// Holds the files picked in the designer; ConsumeData uses them when StaticInput is on.
        /// </summary>
        private FileData[] fileDatas;
        private FileReference[] fileReferences;
        private bool translate;
        private bool useFormFont;
        private string fileNameCssClass;
        private string buttonCssClass;
        private string linkCssClass;
        /// <summary>
        /// Default caption, returned by Text until a designer sets another value.
        /// </summary>
        private string text = "Download";
        /// <summary>
        /// Default label style (size 15, Arial), returned through GetLabelAttributes together with
        /// useFormFont.
        /// </summary>
        private LabelAttributes labelAttributes = new LabelAttributes() { FontSize = 15d, FontFamily = "Arial" };

        public SilverMultiFileDownload() : base()
        {          
            // The list is created here so that SetValue and every reader can use it without null
            // checks.
            DownloadFileInfo = new List<Tuple<string, string, object>>(); //id, filename, filedata or filereference
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Non-static input takes the value under DataName from data. Static input takes FileDatas.
        /// If neither gives a value, the current list is left untouched rather than cleared.
        /// </summary>
        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            object value = null;
            if(!StaticInput && data != null && !string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName)) //get the value based on data name
            {
                  value = data[DataName];
            }
            else if(StaticInput) //static input
            {
                value = FileDatas;    //FileData[]            
            }

            if(value != null) //we have a value, so set it
            {
                SetValue(value);
            }
        }

        private List<Tuple<string, string, object>> DownloadFileInfo { get; set; } //id, filename, filedata or filereference
        /// <summary>
        /// Every call starts by clearing the list, so each call replaces the whole set. A value
        /// whose type matches no branch, null included, leaves the list empty. Example:
        /// FileReference[] in FileData mode, or in static mode, adds nothing.
        /// </summary>
        private void SetValue(object value)
        {
            DownloadFileInfo.Clear();
            if (StaticInput || FileOutputType == OutputType.FileData)
            { //if static input, or if we're in regular outputtype mode, then value should be a fileData
                if(value is FileDataWithReferencePath[]) //if it's a fileDataWithReferencepath[]
                {
                    foreach (var file in (value as FileDataWithReferencePath[]))
                    {
                        // The item itself is stored. The result of ConvertToServerValue is not
                        // used here.
                        file.ConvertToServerValue();
                        DownloadFileInfo.Add(new Tuple<string, string, object>(file.Id, file.FileName, file));
                    }
                }
                else if(value is FileData[]) //if it's a fileData[]
                {
                    foreach (var file in (value as FileData[]))
                    {
                        // A missing Id is filled with a new GUID on the caller's FileData object,
                        // so that object is changed too.
                        if(file.Id == null)
                        {
                            file.Id = Guid.NewGuid().ToString();
                        }                      
                        
                        // When no stored path is found for the id, the contents are written as a
                        // temp file whose name is prefixed with the id. Example: Id "abc" with
                        // "report.pdf" becomes "abc_report.pdf", while "abc_report.pdf" is left as
                        // it is.
                        if(string.IsNullOrEmpty(FileReferenceService.GetFilePathFromIdOrName(file.Id))) //file reference doesn't exist, write it to system
                        {
                            var fileName = file.FileName.Contains(file.Id) ? file.FileName : file.Id + "_" + file.FileName;
                            FileReferenceService.Instance.WriteTempFile(new SystemUserContext(), fileName, DateTime.Now, file.Contents, false);
                        }
                        DownloadFileInfo.Add(new Tuple<string, string, object>(file.Id, file.FileName, file));
                    }
                }
            }
            else if(value is FileReference[]) //else if output type is FileReference, then the value should be FileReference[]
            {
                // In FileReference mode each entry is keyed by the reference's own Id.
                foreach (var file in (value as FileReference[]))
                {
                    DownloadFileInfo.Add(new Tuple<string, string, object>(file.Id, file.FileName, file));
                }
            }
        }

        [PropertyHidden]
        public IDictionary<string, object> ServerData 
        { 
            get
            {
                return null;
            }
            set
            {
                // As in ConsumeData, a missing DataName key leaves the list untouched.
                if (value != null && value.ContainsKey(DataName))
                {
                    var serverData = value[DataName];
                    if (serverData is FileDataWithReferencePath[]) //client was sent, filecontents and filereferencepath. update to just filedata
                    {
                        // The converted array is typed FileData[], so SetValue handles it in its
                        // FileData[] branch, including the temp-file check. A converted item that
                        // is not a FileData becomes a null element.
                        serverData = (serverData as FileDataWithReferencePath[]).Select(t => t.ConvertToServerValue() as FileData).ToArray(); //this sets the filecontents and _filereferencepath
                    }
                    SetValue(serverData);
                }
            }
        }

        private DataPair[] GetClientData()
        {
            // The client receives only id-to-file-name pairs, never the file contents.
            return DownloadFileInfo.Select(t => new DataPair(t.Item1, t.Item2)).ToArray();
        }

        [PropertyHidden]  
        public virtual DataPair[] ClientData 
        {
            get
            {
                return new DataPair[] { new DataPair(ComponentId, GetClientData()) };
            }
            set
            {
                if (value != null)
                {
                    // Only the pair named DataName is used. If there is none, the list is kept.
                    var newData = value.FirstOrDefault(t => t.Name == DataName);
                    if (newData != null)
                    {
                        object inputValue = null;
                        if (this.FileOutputType == OutputType.FileReference)
                        {
                            // Each element is cast to FileReference, and a different element type
                            // throws an InvalidCastException. A null OutputValue gives null here,
                            // and SetValue(null) then clears the list.
                            inputValue = ((object[])newData.OutputValue)?.Cast<FileReference>().ToArray();
                        }
                        else{
                            inputValue = ((object[])newData.OutputValue)?.Cast<FileDataWithReferencePath>().ToArray();
                        }
                        SetValue(inputValue);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the single-file control: one input named by dataName, typed to match the output
        /// mode, or null for static input or an empty DataName.
        /// </summary>
        public virtual DataDescription[] InputData 
        { 
            get
            {
                if (!this.StaticInput && !string.IsNullOrEmpty(this.DataName))
                {
                    if(this.FileOutputType != OutputType.FileReference)
                    {
                        return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileData)), this.dataName, true, false, true) };
                    } 
                    else
                    {
                        return new DataDescription[] { new DataDescription(new QuameVex(typeof(FileReference)), this.dataName, true, false, true) };
                    }
                }
                return null;
            }
        }
        
        public override ValidationIssue[] GetValidationIssues()
        {
            var validations = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            if(string.IsNullOrEmpty(this.DataName) && !this.StaticInput)
            {
                validations.Add(new ValidationIssue(this, "DataName is required", null, TorveNor.BreakLevel.Fatal, "DataName"));
            }
            // A zip download also needs a file name for the archive.
            if(this.DownloadZip && string.IsNullOrEmpty(this.ZipName))
            {
                validations.Add(new ValidationIssue(this, "Zip Name is required", null, TorveNor.BreakLevel.Fatal, "ZipName"));
            }
            return validations.ToArray();
        }

        /// <summary>
        /// An unknown id returns null. In FileData mode, an entry without contents also returns
        /// null.
        /// </summary>
        public Stream GetFile(string fileId)
        {
            var fileEntry = DownloadFileInfo.FirstOrDefault(t => t.Item1 == fileId);
            if (fileEntry != null)
            {
                var filePath = string.Empty;
                if (StaticInput || FileOutputType == OutputType.FileData)
                {
                    var fileData = fileEntry.Item3 as FileData;
                    if (fileData?.Contents != null)
                    {
                        // The stream wraps the stored byte array directly.
                        return new MemoryStream(fileData.Contents);
                    }
                }
                else
                {
                    // Only the part before the first underscore is used to find the stored file.
                    // Example: "abc_report.pdf" searches for "abc".
                    if (fileEntry.Item1.Contains("_"))
                    {
                        filePath = FileReferenceHandler.SearchDirectoryById(fileEntry.Item1.Substring(0, fileEntry.Item1.IndexOf("_")));
                    }
                    else
                    {
                        filePath = FileReferenceHandler.SearchDirectoryById(fileEntry.Item1);
                    }
                    // Opens a file handle that the caller must dispose.
                    return System.IO.File.OpenRead(filePath);
                }
            }
            return null;
        }

        public string GetFileName(string fileId)
        {
            // The id is expected to be in DownloadFileInfo. FirstOrDefault returns null for an
            // unknown id, and reading Item2 on it throws.
            return DownloadFileInfo.FirstOrDefault(t => t.Item1 == fileId).Item2;
        }

        /// <summary>
        /// The id must be listed in either mode. In FileReference mode the file is then fetched
        /// again through the service by that id, not taken from the stored reference.
        /// </summary>
        public FileData GetFileData(string fileId)
        {
            var fileEntry = DownloadFileInfo.FirstOrDefault(t => t.Item1 == fileId);
            if(fileEntry != null)
            {
                if (StaticInput || FileOutputType == OutputType.FileData)
                {
                    return fileEntry.Item3 as FileData;
                }
                else
                {
                    return FileReferenceService.Instance.GetFile(new SystemUserContext(), fileId).Data;
                }
            }
            return null;
        }

        /// <summary>
        /// Saves the full stored object under each id, unlike ClientData, which sends only names.
        /// SetServerStateData reads this same shape back.
        /// </summary>
        public DataPair[] GetServerStateData()
        {
            return new DataPair[]{
                new DataPair(ComponentId, DownloadFileInfo.Select(t => new DataPair(t.Item1, t.Item3)).ToArray()) //id, object with that id
            };
        }

        /// <summary>
        /// Appends without clearing, so loading saved state into a list that already has entries
        /// keeps those entries. The pair name becomes the id. Values of any other type are stored
        /// with an empty file name.
        /// </summary>
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (serverStateData.ContainsKey(ComponentId))
            {
                foreach (var pair in serverStateData[ComponentId] as DataPair[])
                {
                    var fileName = string.Empty;
                    if (pair.OutputValue is FileDataWithReferencePath)
                    {
                        fileName = (pair.OutputValue as FileDataWithReferencePath).FileName;
                    }
                    else if (pair.OutputValue is FileData)
                    {
                        fileName = (pair.OutputValue as FileData).FileName;
                    }
                    else if (pair.OutputValue is FileReference)
                    {
                        fileName = (pair.OutputValue as FileReference).FileName;
                    }
                    DownloadFileInfo.Add(new Tuple<string, string, object>(pair.Name, fileName, pair.OutputValue));
                }
            }
        }

        public virtual void SetQuickEditValue(string value)
        {
            DataName = value;
            ComponentName = value + " [" + QuickComponentName + "]";
        }

        public virtual bool CanGenerateLabel
        {
            get
            {
                return true;
            }
        }

        public virtual string EditorWatermark
        {
            get
            {
                return "Set Data Name";
            }
        }

        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[] { };
        }

        /// <summary>
        /// These texts are computed at serialization time, so they match the list as it stands at
        /// that moment.
        /// </summary>
        public void BeforeSerializing()
        {
            NoFileToDownlodMessage = GetNoFileToDownloadMessage();
            DownloadZipLinkText = GetDownloadZipLinkText();
            text = GetText();
        }

        private string GetText()
        {
            return this.Text;
        }

        private string GetTranslatedText(string text)
        {
            return TorveNor.Utilities.TranslationServiceHelper.GetMyTranslatedText(text, false);
        }

        private string GetNoFileToDownloadMessage()
        {
            return "No files to download";
        }

        private string GetDownloadZipLinkText()
        {
            // Zero or one file gives "Download as ZIP"; two or more give "Download All as ZIP".
            if (DownloadFileInfo.Count <= 1)
                return "Download as ZIP";
            return "Download All as ZIP";
        }

        /// <summary>
        /// Always returns true, even when the dictionary has no DataName key and nothing changes.
        /// </summary>
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ServerData = serverData;
            return true;
        }

        /// <summary>
        /// Always null, because the ServerData getter returns null.
        /// </summary>
        public IDictionary<string, object> GetServerData()
        {
            return this.ServerData;
        }

        [ClientOption]
        [WritableValue]
        [RequiredProperty("Text can not be null")]
        [TranslateValue]
        [PropertyClassification(5, "Text", new string[] { "Common Properties" })]
        [HtmlEncodeValue]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                base.OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [PropertyClassification(7, "Download Zip", new string[] { "Common Properties" })]
        [WritableValue]
        public bool DownloadZip
        {
            get
            {
                return downloadZip;
            }
            set
            {
                downloadZip = value;
                base.OnPropertyChanged("DownloadZip");
            }
        }

        [ClientOption]
        [PropertyHiddenByValue("DownloadZip", false, true)]
        [PropertyClassification(7, "Zip Name", new string[] { "Common Properties" })]
        [WritableValue]
        public string ZipName
        {
            get
            {
                return zipName;
            }
            set
            {
                zipName = value;
                base.OnPropertyChanged("ZipName");
            }
        }

        /// <summary>
        /// The value is kept in this class's own dataName field, which InputData reads directly.
        /// </summary>
        [ClientOption]
        [PropertyClassification(8, "Data Name", new string[] { "Common Properties" })]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, true)]
        [FormDataPickerEditor(false)]
        public override string DataName
        {
            get
            {
                return dataName;
            }
            set
            {
                dataName = value;
                base.OnPropertyChanged("DataName");
            }
        }

        [PropertyClassification(8, "File", new string[] { "Common Properties" })]
        [MultiFilePickerEditor]
        [WritableValue]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public FileData[] FileDatas
        {
            get
            {
                return fileDatas;
            }
            set
            {
                fileDatas = value;
                base.OnPropertyChanged("FileDatas");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public virtual LabelAttributes LabelAttributes
        {
            // The result depends on useFormFont as well as the stored attributes, and the field is
            // passed by reference to GetLabelAttributes.
            get
            {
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
        public virtual bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            // LabelAttributes changes are announced along with UseFormFont because the
            // LabelAttributes getter depends on this flag.
            set
            {
                this.ChangeProperty<bool>(ref useFormFont, value, new string[] { "UseFormFont", "LabelAttributes" });
            }
        }

        /// <summary>
        /// BeforeSerializing overwrites this every time, so a value set here by other code does not
        /// reach the client.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        [TranslateValue]
        [WritableValue]
        public string NoFileToDownlodMessage { get; set; }

        /// <summary>
        /// Overwritten in BeforeSerializing according to how many files are listed.
        /// </summary>
        [ClientOption]
        [PropertyHidden]
        [TranslateValue]
        [WritableValue]
        public string DownloadZipLinkText { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "FileName Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string FileNameCssClass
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

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "Button Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Button, false)]
        public virtual string ButtonCssClass
        {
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

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "Link Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ButtonType", FileDownloadButtonType.Link, false)]
        public virtual string LinkCssClass
        {
            get
            {
                return linkCssClass;
            }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", new string[] { "View" })]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                this.ChangeProperty<bool>(ref translate, value, new string[] { "Translate" });
            }
        }

        [PropertyHidden]
        public bool ShowKeyTriggers
        {
            // Always false, and there is no setter.
            get
            {
                return false;
            }
        }
    }
}
