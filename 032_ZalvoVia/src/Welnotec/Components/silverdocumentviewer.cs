/*
 * Defines a form component that shows a document, chosen either from configured static input (a
 * document id or a file) or from form data under DataName. It can also add a URL fragment built
 * from a page number or from extra parameters, taken either from configuration or from form data.
 * Incoming data from ConsumeData, from the ServerData setter or from SetServerStateData all goes
 * through SetValue, which picks a file provider by input type; UpdateUrlFragments rebuilds the
 * fragment. ClientData sends the provider id and fragment under ComponentId, while GetFile and
 * GetFileName read from the current provider. Several setters raise notifications for dependent
 * properties so the designer re-evaluates which editors are hidden.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using TorveNor.Utilities;
using System.Collections.Generic;

namespace Welnotec.Components
{
	[ContentName("Document Viewer")]
	[ContentCategory(ContentCategoryAttribute.FORM_BRICKS)]
	[WritableContent]
	public class SilverDocumentViewer : ContentBase<object>, NorbeTix.UI.Core.FormDesignerModel.ISilverFormDataConsumer, TorveNor.Design.Flow.Mapping.IDataConsumer, IGetFileInfo, IControlDataToClientDataConverter, ITranslate
	{
		private bool translate = true;
		string dataName = null;
		private string urlParameterDataName;
		private bool getFromDataName;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(12, "Get From Data Name", new string[]
		{
			"Common Properties"
		})]
		public bool GetFromDataName
		{
			get
			{
				return this.getFromDataName;
			}
			// Besides its own notification, the setter notifies UrlParameterDataName and both
			// Show* flags, because their visibility or value is derived from this flag.
			set
			{
				this.getFromDataName = value;
				this.OnPropertyChanged("GetFromDataName");
				OnPropertyChanged("UrlParameterDataName");
				OnPropertyChanged("ShowDefaultPageNumberEditor");
				OnPropertyChanged("ShowAdditionalUrlParametersEditor");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(12, "Add Additional Url Parameters", new string[]
		{
			"Common Properties"
		})]
		public bool AddAdditionalUrlParameters
		{
			get
			{
				return this.addAdditionalUrlParameters;
			}
			// Notifies both Show* flags as well, since each is computed from this value.
			set
			{
				this.addAdditionalUrlParameters = value;
				this.OnPropertyChanged("AddAdditionalUrlParameters");
				OnPropertyChanged("ShowDefaultPageNumberEditor");
				OnPropertyChanged("ShowAdditionalUrlParametersEditor");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(13, "Additional Url Parameters", new string[]
		{
			"Common Properties"
		})]
		[PropertyHiddenByValue("ShowAdditionalUrlParametersEditor", true, false)]
		public string AdditionalUrlParameters
		{
			get
			{
				return this.additionalUrlParameters;
			}
			set
			{
				this.additionalUrlParameters = value;
				this.OnPropertyChanged("AdditionalUrlParameters");
			}
		}

		/// <summary>
		/// True only for a fixed fragment with extra parameters; when GetFromDataName is true, both
		/// Show* flags are false.
		/// </summary>
		[PropertyHidden]
		public bool ShowAdditionalUrlParametersEditor => !GetFromDataName && AddAdditionalUrlParameters;

		/// <summary>
		/// True only for a fixed fragment without extra parameters, which is the case where
		/// "#page=N" is built from DefaultPageNumber.
		/// </summary>
		[PropertyHidden]
		public bool ShowDefaultPageNumberEditor => !GetFromDataName && !AddAdditionalUrlParameters;


		[ClientOption]
		[WritableValue]
		[PropertyClassification(13, "Default Page Number", new string[]
		{
			"Common Properties"
		})]
		[PropertyHiddenByValue("ShowDefaultPageNumberEditor", true, false)]
		public int DefaultPageNumber
		{
			get
			{
				return this.defaultPageNumber;
			}
			set
			{
				this.defaultPageNumber = value;
				this.OnPropertyChanged("DefaultPageNumber");
			}
		}



		[ClientOption]
		[WritableValue]
		[PropertyClassification(13, "Url Parameter Data Name", new string[]
		{
			"Common Properties"
		})]
		[PropertyHiddenByValue("GetFromDataName", true, false)]
		[PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public string UrlParameterDataName
		{
			// Null is turned into an empty string on both read and write, so callers and the
			// validation below only need to test for empty.
			get { return this.urlParameterDataName ?? string.Empty; }
			set
			{
				this.urlParameterDataName = value ?? string.Empty;
				this.OnPropertyChanged("UrlParameterDataName");
			}
		}


		[ClientOption]
		[WritableValue]
		[PropertyClassification(11, "Data Name", new string[]
		{
			"Common Properties"
		})]
		[PropertyHiddenByValue("StaticInput", true, true)]
		[PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public override string DataName
		{
			// Same null-to-empty rule as UrlParameterDataName; InputData and ConsumeData skip the
			// lookup when this is empty.
			get { return this.dataName ?? string.Empty; }
			set
			{
				this.dataName = value ?? string.Empty;
				this.OnPropertyChanged("DataName");
			}
		}

		private string documentId = null;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(11, "Document Id", new string[]
		{
			"Common Properties"
		})]
		[PropertyHiddenByValue("StaticInput", true, false)]
		[PropertyHiddenByValue("IsDocumentType", false, true)]
		public string DocumentId
		{
			get
			{
				return this.documentId;
			}
			set
			{
				this.documentId = value;
				this.OnPropertyChanged("DocumentId");
			}
		}

		private FileData fileData;
		[PropertyClassification(11, "File", new string[]
		{
			"Common Properties"
		})]
		[FilePickerEditor(FileType.ImageType)]
		[WritableValue]
		[PropertyHiddenByValue("StaticInput", true, false)]
		[PropertyHiddenByValue("IsDocumentType", false, false)]
		public FileData FileData
		{
			get
			{
				return fileData;
			}
			set
			{
				this.fileData = value;
				this.OnPropertyChanged("FileData");
			}
		}

		private bool staticInput = false;
		[WritableValue]
		[PropertyClassification(10, "Static Input", new string[]
		{
			"Common Properties"
		})]
		public bool StaticInput
		{
			get { return this.staticInput; }
			// Also notifies DocumentId, DataName and FileData, whose editor visibility depends on
			// StaticInput.
			set
			{
				this.staticInput = value;
				this.OnPropertyChanged("StaticInput");
				this.OnPropertyChanged("DocumentId");
				this.OnPropertyChanged("DataName");
				this.OnPropertyChanged("FileData");

			}
		}

		private DocumentViewerInputType documentViewerInputType = DocumentViewerInputType.Document;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(9, "InputType", new string[]
		{
			"Common Properties"
		})]
		public DocumentViewerInputType DocumentViewerType
		{
			get
			{
				return this.documentViewerInputType;
			}
			// Notifies DocumentId and FileData because IsDocumentType, which drives their
			// visibility, is derived from this value.
			set
			{
				this.documentViewerInputType = value;
				this.OnPropertyChanged("DocumentViewerType");
				this.OnPropertyChanged("DocumentId");
				this.OnPropertyChanged("FileData");
			}
		}

		[PropertyHidden]
		[ClientOption]
		[WritableValue]
		public string NoDocumentMessage { get; set; }

		[WritableValue]
		[PropertyClassification(16, "Translate Text", new string[]
		{
			"View"
		})]
		public bool Translate
		{
			get
			{
				return this.translate;
			}
			set
			{
				this.translate = value;
				this.OnPropertyChanged("Translate");
			}
		}

		/// <summary>
		/// Read by the PropertyHiddenByValue attributes on DocumentId and FileData to switch
		/// between the two editors.
		/// </summary>
		[PropertyHidden]
		public bool IsDocumentType => this.DocumentViewerType == DocumentViewerInputType.Document;

		
		[PropertyHidden]
		public override bool ShowKeyTriggers => false;

		private int defaultPageNumber;
		private bool addAdditionalUrlParameters;
		private string additionalUrlParameters;

		public string GetTranslatedText(string text)
		{
			return  TranslationServiceHelper.GetMyTranslatedText(text, false);
		}

		/// <summary>
		/// Example: with a fixed fragment, no extra parameters and DefaultPageNumber 3, the result
		/// is "#page=3"; with extra parameters "zoom=50", it is "#zoom=50". When GetFromDataName is
		/// set and the data holds 7, the result is "#page=7". If the key is absent or data is null,
		/// urlFragments keeps its previous value.
		/// </summary>
		private void UpdateUrlFragments(IDictionary<string, object> data)
		{
			if (!GetFromDataName)
			{
				urlFragments = !AddAdditionalUrlParameters ? $"#page={DefaultPageNumber}" : $"#{AdditionalUrlParameters}";
			}
			else if (!string.IsNullOrEmpty(UrlParameterDataName) && data != null && data.ContainsKey(UrlParameterDataName))
			{
				var dataVal = data[UrlParameterDataName];
				urlFragments = !AddAdditionalUrlParameters ? $"#page={dataVal}" : $"#{dataVal}";
			}
		}

		/// <summary>
		/// Starts empty so the client receives an empty fragment before any data has arrived.
		/// </summary>
		private string urlFragments = string.Empty;

		[PropertyHidden]
		public override bool RespectTabbing => false;

		/// <summary>
		/// Provides the document or file being shown; null while there is none.
		/// </summary>
		private IFileDataProvider documentViewerPart;

		[PropertyHidden]
		public object ConsumeDataReturnValue { get; set; }

		/// <summary>
		/// Static input ignores the incoming data and uses the configured id or file. Otherwise,
		/// the value under DataName is used; if that key is missing, the current provider is left
		/// as it is. The fragment is updated in every case.
		/// </summary>
		public void ConsumeData(IDictionary<string, object> data)
		{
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

			UpdateUrlFragments(data);
		}

		/// <summary>
		/// Sets the document id, file data or file reference to show, depending on the input type;
		/// in File mode the provider is chosen by the runtime type of the value.
		/// </summary>
		private void SetValue(object data)
		{
			// Cleared first so that an empty id or a value of an unexpected type leaves no
			// provider, rather than keeping the previous document.
			documentViewerPart = null;
			if (DocumentViewerType == DocumentViewerInputType.Document)
			{
				var docId = data as string;
				if (!string.IsNullOrEmpty(docId))
					documentViewerPart = new DocumentDataProvider(docId);
			}
			else if (data is FileData file)
				documentViewerPart = new FileDataDataProvider(file);
			else if (data is TorveNor.ServiceLayer.Services.FileReference.FileReference fileReference)
				documentViewerPart = new FileReferenceDataProvider(fileReference);
		}

		/// <summary>
		/// The data the component receives: the document id (string) or the file (FileData) under
		/// DataName, and the page number (int) or extra URL parameters (string) under
		/// UrlParameterDataName.
		/// </summary>
		public TorveNor.Design.Flow.Mapping.DataDescription[] InputData
		{
			get
			{
				// The first entry is added only for non-static input with a DataName and is typed
				// string in Document mode, FileData otherwise. The second entry is added only when
				// the fragment comes from data and is typed string with extra parameters, int for
				// a page number.
				var result = new List<TorveNor.Design.Flow.Mapping.DataDescription>();

				if (!string.IsNullOrEmpty(DataName) && !staticInput)
				{
					TorveNor.Design.Flow.Mapping.DecisionsType dataDescription = (TorveNor.Design.Flow.Mapping.QuameVex)(DocumentViewerType == DocumentViewerInputType.Document ? typeof(string) : typeof(FileData));
					result.Add(new TorveNor.Design.Flow.Mapping.DataDescription(dataDescription, DataName, false, false, true));
				}

				if (GetFromDataName && !string.IsNullOrEmpty(UrlParameterDataName))
				{
					TorveNor.Design.Flow.Mapping.DecisionsType dataDescription = (TorveNor.Design.Flow.Mapping.QuameVex)(AddAdditionalUrlParameters ? typeof(string) : typeof(int));
					result.Add(new TorveNor.Design.Flow.Mapping.DataDescription(dataDescription, UrlParameterDataName, false, false, true));
				}
				return result.ToArray();
			}
		}

		[PropertyHidden]
		public IDictionary<string, object> ServerData
		{
			// The getter always builds a new empty dictionary, so GetServerData never returns
			// state.
			get => new Dictionary<string, object>();
			set
			{
				// Null is ignored; unlike ConsumeData, this path does not check StaticInput before
				// reading DataName.
				if (value != null)
				{
					if (!string.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
						SetValue(value[DataName]);

					UpdateUrlFragments(value);
				}
			}
		}

		/// <summary>
		/// The id is null when there is no provider, and urlFragments is sent as currently built.
		/// </summary>
		private TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetClientData()
		{
			return new[]
			{
				new TorveNor.ServiceLayer.Services.ContextData.DataPair("documentId", documentViewerPart?.Id),
				new TorveNor.ServiceLayer.Services.ContextData.DataPair("urlFragments", urlFragments)
			};
		}

		[PropertyHidden]
		public TorveNor.ServiceLayer.Services.ContextData.DataPair[] ClientData
		{
			// The pairs are nested under ComponentId; data arriving from the client is discarded
			// by the setter.
			get => new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(ComponentId, GetClientData()) };
			set
			{
				//we dont care about client data coming off the client
			}
		}

		/// <summary>
		/// Issues are raised for a missing DataName on non-static input, a missing DocumentId on
		/// static Document input, and a missing UrlParameterDataName when the fragment comes from
		/// data; all are Fatal.
		/// </summary>
		public override ValidationIssue[] GetValidationIssues()
		{
			// A null result from the base is treated as no issues.
			var result = new List<ValidationIssue>((base.GetValidationIssues() ?? new ValidationIssue[0]));
			if (!StaticInput && string.IsNullOrEmpty(DataName))
				result.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));

			if (StaticInput && documentViewerInputType == DocumentViewerInputType.Document && string.IsNullOrEmpty(DocumentId))
				result.Add(new ValidationIssue(this, "Document Id is required", null, BreakLevel.Fatal, "DocumentId"));

			if (GetFromDataName && string.IsNullOrEmpty(UrlParameterDataName))
				result.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "UrlParameterDataName"));
			return result.ToArray();
		}

		/// <summary>
		/// The fileId argument is not used; the stream always comes from the current provider, and
		/// the result is null when there is none.
		/// </summary>
		public System.IO.Stream GetFile(string fileId)
		{
			return documentViewerPart?.GetFile();
		}

		public string GetFileName(string fileId)
		{
			return documentViewerPart?.FileName;
		}

		public TorveNor.ServiceLayer.Services.ContextData.DataPair[] GetServerStateData()
		{
			// Saved server state holds the provider's data object in File mode and its id in
			// Document mode, so SetServerStateData can pass it back through SetValue.
			if (DocumentViewerType == DocumentViewerInputType.File)
				return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(ComponentId, documentViewerPart?.Data) };
			return new[] { new TorveNor.ServiceLayer.Services.ContextData.DataPair(ComponentId, documentViewerPart?.Id) };
		}

		public void SetServerStateData(IDictionary<string, object> serverStateData)
		{
			// When the key is absent, the current provider is kept.
			if (serverStateData.ContainsKey(ComponentId))
				SetValue(serverStateData[ComponentId]);
		}

		public bool SetServerData(IDictionary<string, object> serverData)
		{
			// Goes through the ServerData setter, so the same SetValue and fragment logic applies;
			// the method returns true in every case.
			ServerData = serverData;
			return true;
		}

		public IDictionary<string, object> GetServerData()
		{
			return ServerData;
		}
	}

	/// <summary>
	/// Document mode resolves a string id through DocumentDataProvider; File mode accepts FileData
	/// or FileReference values.
	/// </summary>
	public enum DocumentViewerInputType
	{
		Document,
		File
	}
}
