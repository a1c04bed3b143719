/*
 * Resolves the document this viewer shows, which is a document id, a FileData or a FileReference,
 * either from static designer settings or from incoming form data. It wraps that document in an
 * IFileDataProvider held in documentViewerPart, and builds a URL fragment for the page number or
 * extra parameters. ConsumeData and the ServerData setter both go through SetValue and
 * UpdateUrlFragments. After that, ClientData sends the provider's Id and the fragment to the
 * client, GetFile and GetFileName serve the file from the same provider, and GetServerStateData
 * with SetServerStateData round-trips the value under ComponentId. InputData and
 * GetValidationIssues read the same settings to declare expected inputs and required fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;

namespace Welnotec.Components
{
    public class SilverDocumentViewer : ContentBase<object>, ISilverFormDataConsumer, IDataConsumer, IGetFileInfo, IControlDataToClientDataConverter, ITranslate
    {
        /// <summary>
        /// Starts empty, so ClientData sends an empty fragment until ConsumeData or the ServerData
        /// setter first computes one.
        /// </summary>
        private string urlFragments = string.Empty;
        private string dataName;
        private string urlParameterDataName;
        private string documentId;
        private string noDocumentMessage = "No Document To Display";
        private FileData fileData;
        private bool staticInput;
        private bool getFromDataName;
        private DocumentViewerInputType documentViewerInputType;
        private int defaultPageNumber;
        private bool addAdditionalUrlParameters;
        private string additionalUrlParameters;
        private bool translate;

        /// <summary>
        /// Current provider for the resolved document, or null when nothing usable was given; every
        /// reader uses ?. so a null provider yields a null id, stream, file name or state value.
        /// </summary>
        private IFileDataProvider documentViewerPart;


        [ClientOption]
        [WritableValue]
        [PropertyClassification(12, "Get From Data Name", new string[] { "Common Properties" })]
        public bool GetFromDataName
        {
            get => getFromDataName;
            set
            {
                // Besides its own notice, the setter raises notices for the properties whose
                // visibility depends on it, so the designer re-evaluates which editors to show.
                getFromDataName = value;
                OnPropertyChanged("GetFromDataName");
                OnPropertyChanged("UrlParameterDataName");
                OnPropertyChanged("ShowDefaultPageNumberEditor");
                OnPropertyChanged("ShowAdditionalUrlParametersEditor");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(12, "Add Additional Url Parameters", new string[] { "Common Properties" })]
        public bool AddAdditionalUrlParameters
        {
            get => addAdditionalUrlParameters;
            set
            {
                addAdditionalUrlParameters = value;
                OnPropertyChanged("AddAdditionalUrlParameters");
                OnPropertyChanged("ShowDefaultPageNumberEditor");
                OnPropertyChanged("ShowAdditionalUrlParametersEditor");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(13, "Additional Url Parameters", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("ShowAdditionalUrlParametersEditor", true, false)]
        public string AdditionalUrlParameters
        {
            get => additionalUrlParameters;
            set
            {
                additionalUrlParameters = value;
                OnPropertyChanged("AdditionalUrlParameters");
            }
        }

        [PropertyHidden]
        public bool ShowAdditionalUrlParametersEditor => !GetFromDataName && AddAdditionalUrlParameters;
        [PropertyHidden]
        public bool ShowDefaultPageNumberEditor => !GetFromDataName && !AddAdditionalUrlParameters;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(13, "Default Page Number", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("ShowDefaultPageNumberEditor", true, false)]
        public int DefaultPageNumber
        {
            get => defaultPageNumber;
            set
            {
                defaultPageNumber = value;
                OnPropertyChanged("DefaultPageNumber");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(13, "Url Parameter Data Name", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("GetFromDataName", true, false)]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public string UrlParameterDataName
        {
            // Null is stored and returned as empty, so the IsNullOrEmpty checks and dictionary
            // lookups never receive a null key.
            get => (urlParameterDataName ?? string.Empty);
            set { urlParameterDataName = value ?? string.Empty; OnPropertyChanged("UrlParameterDataName"); }
        }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Data Name", new string[] { "Common Properties" })]
        [PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        [PropertyHiddenByValue("StaticInput", true, true)]
        public override string DataName
        {
            // Same null-to-empty rule as UrlParameterDataName, since DataName is used as a
            // dictionary key in ConsumeData and ServerData.
            get { return (dataName ?? string.Empty);  }
            set { dataName = value ?? string.Empty; OnPropertyChanged("DataName"); }
        }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Document Id", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyHiddenByValue("IsDocumentType", false, true)]
        public string DocumentId
        {
            get { return documentId; }
            set { documentId = value; OnPropertyChanged("DocumentId"); }
        }

        [WritableValue]
        [PropertyClassification(11, "File", new[] { "Common Properties" })]
        [FilePickerEditor(FileType.AllTypes)]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyHiddenByValue("IsDocumentType", false, false)]
        public FileData FileData
        {
            get => fileData;
            set { fileData = value; OnPropertyChanged("FileData"); }
        }

        [WritableValue]
        [PropertyClassification(10, "Static Input", new[] { "Common Properties" })]
        public bool StaticInput
        {
            get => staticInput;
            // StaticInput decides whether DocumentId, FileData or DataName is visible, so each of
            // them gets a change notice to refresh the designer.
            set { staticInput = value; OnPropertyChanged("StaticInput"); OnPropertyChanged("DocumentId"); OnPropertyChanged("DataName"); OnPropertyChanged("FileData"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(9, "InputType", new[] { "Common Properties" })]
        public DocumentViewerInputType DocumentViewerType
        {
            get => documentViewerInputType;
            // The input type decides whether DocumentId or FileData is shown, so both are
            // re-notified along with the type itself.
            set { documentViewerInputType = value; OnPropertyChanged("DocumentViewerType"); OnPropertyChanged("DocumentId"); OnPropertyChanged("FileData"); }
        }
        
        [PropertyHidden]
        [WritableValue]
        [TranslateValue]
        [ClientOption]
        public string NoDocumentMessage
        {
            get { return noDocumentMessage; }
            // Unlike the other setters, this one raises no change notice.
            set { noDocumentMessage = value; }
        }
        [WritableValue]
        [PropertyClassification(16, "Translate Text", new[] { "View" })]
        public bool Translate
        {
            get => translate;
            set { translate = value; OnPropertyChanged("Translate"); }
        }

        [PropertyHidden]
        public bool IsDocumentType => DocumentViewerType == DocumentViewerInputType.Document;
        [PropertyHidden]
        public override bool ShowKeyTriggers => false;
        [PropertyHidden]
        public override bool RespectTabbing => false;

        public void ConsumeData(IDictionary<string, object> data)
        {
            // In static mode the incoming data is ignored for the document: Document type uses the
            // documentId field and the other types use FileData.
            if (StaticInput)
            {
                if (documentViewerInputType == DocumentViewerInputType.Document)
                    SetValue(documentId);
                else
                    SetValue(FileData);
            }
            else if (!string.IsNullOrEmpty(DataName) && data != null && data.ContainsKey(DataName))
            {
                SetValue(data[DataName]);
            }

            // Runs in both branches, so the fragment follows the current settings even when the
            // document value did not change.
            UpdateUrlFragments(data);
        }

        private void UpdateUrlFragments(IDictionary<string, object> data)
        {
            if (!GetFromDataName)
            {
                // Example: DefaultPageNumber 3 gives "#page=3"; with extra parameters enabled and
                // AdditionalUrlParameters "zoom=50" it gives "#zoom=50".
                urlFragments = !AddAdditionalUrlParameters ? $"#page={DefaultPageNumber}" : $"#{AdditionalUrlParameters}";
            }
            else if (!string.IsNullOrEmpty(UrlParameterDataName) && data != null && data.ContainsKey(UrlParameterDataName))
            {
                var dataVal = data[UrlParameterDataName];
                // The raw data value is interpolated, e.g. 5 gives "#page=5", or "toolbar=0" gives
                // "#toolbar=0" when extra parameters are enabled.
                urlFragments = !AddAdditionalUrlParameters ? $"#page={dataVal}" : $"#{dataVal}";
            }
        }

        /// <summary>
        /// Function to set Id, filedata or file reference depending on input type
        /// </summary>
        /// <param name="data"></param>
        private void SetValue(object data)
        {
            // Cleared first so that an empty id or a value of an unmatched type leaves no provider
            // rather than the previous one.
            documentViewerPart = null;
            switch (DocumentViewerType)
            {
                case DocumentViewerInputType.Document:
                {
                    var docId = data as string;
                    // An empty or non-string value returns with documentViewerPart still null.
                    if (string.IsNullOrEmpty(docId))
                        return;
                    documentViewerPart = new DocumentDataProvider(docId);
                    break;
                }
                case DocumentViewerInputType.FileData:
                case DocumentViewerInputType.FileReference:
                {
                    // The provider is chosen by the runtime type of the value, not by which of the
                    // two modes is selected, so either mode accepts either type; any other type
                    // leaves the provider null.
                    if (data is FileData fileData)
                        documentViewerPart = new FileDataDataProvider(fileData);
                    else if (data is FileReference fileReference)
                        documentViewerPart = new FileReferenceDataProvider(fileReference);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Fuction called during compilation and it detects the type of Data the component recevies.
        /// </summary>
        public DataDescription[] InputData
        {
            // Declares at most two inputs: the document value and the URL parameter value, each
            // only when its name is set and its mode is active.
            get
            {
                var result = new List<DataDescription>();

                // Static input reads no form data, so nothing is declared for DataName; the
                // declared type defaults to string for Document mode.
                if (!string.IsNullOrEmpty(DataName) && !staticInput)
                {
                    DecisionsType dataDescription = (QuameVex)typeof(string);
                    if (DocumentViewerType == DocumentViewerInputType.FileReference)
                        dataDescription = (QuameVex)typeof(FileReference);
                    else if (DocumentViewerType == DocumentViewerInputType.FileData)
                        dataDescription = (QuameVex)typeof(FileData);
                    result.Add(new DataDescription(dataDescription, DataName, false, false, true));
                }

                if (GetFromDataName && !string.IsNullOrEmpty(UrlParameterDataName))
                {
                    // Declared as int for a page number and as string for free-form parameters,
                    // matching the two formats built in UpdateUrlFragments.
                    DecisionsType dataDescription = (QuameVex)(AddAdditionalUrlParameters ? typeof(string) : typeof(int));
                    result.Add(new DataDescription(dataDescription, UrlParameterDataName, false, false, true));
                }
                return result.ToArray();
            }
        }

        [PropertyHidden]
        public IDictionary<string, object> ServerData
        {
            // The getter builds a new empty dictionary on each read, so GetServerData never
            // returns the values that were set.
            get => new Dictionary<string, object>();
            set
            {
                if (value != null)
                {
                    // Unlike ConsumeData, StaticInput is not checked here, so a value under
                    // DataName replaces the static one.
                    if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                    {
                        SetValue(value[DataName]);
                    }

                    UpdateUrlFragments(value);
                }
            }
        }

        private DataPair[] GetClientData()
        {
            List<DataPair> data = new List<DataPair>();
            // A null provider sends a null documentId to the client.
            data.Add(new DataPair("documentId", documentViewerPart?.Id));
            data.Add(new DataPair("urlFragments", urlFragments));
            return data.ToArray();
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            // The client pairs are nested under ComponentId, so each component instance gets its
            // own entry.
            get => new[] { new DataPair(ComponentId, GetClientData()) };
            set
            {
                //we dont care about client data coming off the client
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // A null result from the base is treated as no issues before the checks below are
            // appended.
            var result = new List<ValidationIssue>((base.GetValidationIssues() ?? new ValidationIssue[0]));
            if (!StaticInput && string.IsNullOrEmpty(DataName))
                result.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));

            // A document id is required only for static input in Document mode; static FileData
            // has no check here.
            if (StaticInput && documentViewerInputType == DocumentViewerInputType.Document && string.IsNullOrEmpty(DocumentId))
                result.Add(new ValidationIssue(this, "Document Id is required", null, BreakLevel.Fatal, "DocumentId"));

            if (GetFromDataName && string.IsNullOrEmpty(UrlParameterDataName))
                result.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "UrlParameterDataName"));
            return result.ToArray();
        }

        public Stream GetFile(string fileId)
        {
            // fileId is not used; the file always comes from the current provider.
            return documentViewerPart?.GetFile();
        }

        public string GetFileName(string fileId)
        {
            return documentViewerPart?.FileName;
        }


        public string GetTranslatedText(string text)
        {
            return  TranslationServiceHelper.GetMyTranslatedText(text, false);
        }

        public DataPair[] GetServerStateData()
        {
            // State is stored per mode: the provider's Data for FileData and FileReference,
            // otherwise its Id; SetServerStateData passes the stored value back through SetValue,
            // which accepts each of these forms.
            if (DocumentViewerType == DocumentViewerInputType.FileData)
            {
                var fileData = documentViewerPart?.Data as FileData;
                return new[] { new DataPair(ComponentId,  fileData) };
            }
            if (DocumentViewerType == DocumentViewerInputType.FileReference)
            {
                var fileReference = documentViewerPart?.Data as FileReference;
                return new[] { new DataPair(ComponentId, fileReference) };
            }
            return new[] { new DataPair(ComponentId, documentViewerPart?.Id) };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // When ComponentId is absent, the current provider is left unchanged.
            if(serverStateData.ContainsKey(ComponentId))
            {
                SetValue(serverStateData[ComponentId]);
            }
        }

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // Routes through the ServerData setter, so the same lookup and fragment update apply,
            // and the result is always true.
            ServerData = serverData;
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }
    }
}
