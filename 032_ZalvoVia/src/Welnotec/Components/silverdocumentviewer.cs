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
	/// <summary>
	/// Form brick that shows a document or a file, picked either statically in the designer or at
	/// run time from form data, with optional page number and URL options.
	/// </summary>
	[ContentName("Document Viewer")]
	[ContentCategory(ContentCategoryAttribute.FORM_BRICKS)]
	[WritableContent]
	public class SilverDocumentViewer : ContentBase<object>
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
			set
			{
				// Editor visibility for the URL parameter name, default page number and additional
				// parameters all depends on this flag, so each of those is re-raised to make the
				// designer re-evaluate its hidden state.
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
			set
			{
				// Both ShowDefaultPageNumberEditor and ShowAdditionalUrlParametersEditor read this
				// flag, so they are re-raised here.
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
		/// True only when the source is not form data and additional parameters are switched on.
		/// </summary>
		[PropertyHidden]
		public bool ShowAdditionalUrlParametersEditor => !GetFromDataName && AddAdditionalUrlParameters;

		/// <summary>
		/// The default page number and additional parameters editors never show at the same time:
		/// with GetFromDataName false, exactly one of the two is visible.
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
			// Reads never return null, even if the field was never set.
			get { return this.urlParameterDataName ?? string.Empty; }
			set
			{
				// Null is stored as an empty string, so a later read always sees a non-null value.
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
			// Same null-to-empty rule as UrlParameterDataName; this property is hidden when
			// StaticInput is true.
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
				// Shown only for static input with the Document input type; FileData covers the
				// File type.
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
			set
			{
				// DocumentId, DataName and FileData all hide by this flag, so their change notices
				// make the designer show or hide them again.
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
			set
			{
				// IsDocumentType follows this value and decides whether DocumentId or FileData is
				// shown, so both are re-raised.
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

		private void UpdateUrlFragments(IDictionary<string, object> data)
		{
			if (!GetFromDataName)
			{
				// Without a data name, the fragment comes from design-time settings: page 3 with
				// no extra parameters gives "#page=3", and "zoom=50" with extra parameters on
				// gives "#zoom=50".
				urlFragments = !AddAdditionalUrlParameters ? $"#page={DefaultPageNumber}" : $"#{AdditionalUrlParameters}";
			}
			else if (!string.IsNullOrEmpty(UrlParameterDataName) && data != null && data.ContainsKey(UrlParameterDataName))
			{
				var dataVal = data[UrlParameterDataName];
				// The raw data value is put straight into the fragment, so a value of 7 gives
				// "#page=7".
				urlFragments = !AddAdditionalUrlParameters ? $"#page={dataVal}" : $"#{dataVal}";
			}
		}

		private string urlFragments = string.Empty;

		[PropertyHidden]
		public override bool RespectTabbing => false;
	}

	public enum DocumentViewerInputType
	{
		Document,
		File
	}
}
