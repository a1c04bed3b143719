/*
 * Shows a set of files as a gallery on a form, takes them in from a named input and, in selection
 * mode, hands the files the user picked out on chosen outcome paths. Incoming arrays reach
 * SetValue through ConsumeData, ServerData or SetServerStateData, which wraps each item as a file
 * provider according to ImageGalleryType. AddFiles appends uploaded files, while RemoveFile and
 * the ClientData setter drop them; that setter also records the selected ids. GetValue turns those
 * ids into a typed array that ProduceData and ServerData publish under DataName. The setters keep
 * the required, optional and not-used outcome lists disjoint, and OutcomeScenarios and validation
 * are built from those lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Schema;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.Xml;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Properties.Attributes;
namespace Welnotec.Components
{
	public class SilverImageGallery : ContentBase<object>, IGetFileInfo, IControlDataToClientDataConverter, ISilverFormDataProducer, IDataProducer, ISilverFormDataConsumer, IDataConsumer, ISilverFormAsyncDataProducer, IRuntimeValidationProvider
	{


		public SilverImageGallery()
		{
			intialize();
		}

		/// <summary>
		/// Called from the constructor, so every new instance gets a distinct random ComponentId,
		/// which also keys its client data and server state data.
		/// </summary>
		public void intialize()
		{
			ComponentId = Guid.NewGuid().ToString();
			ComponentName = "Image Gallery";
			RequestedWidth = 750;
			RequestedHeight = 465;
		}

		/// <summary>
		/// Only Read and Save touch this value; they persist it under "Type".
		/// </summary>
		DecisionsType type;

		#region Read/Save

		string[] requiredOnOutputs;
		string[] optionalOnOutputs;
		string[] outcomePaths;
		string[] paths;
		string inputDataName;
		string dataName;
		GalleryMode imageGalleryMode;
		ImageGalleryOutputType imageGalleryType;
		bool previewInDialog;

		/// <summary>
		/// Beyond what the base reads, only the two outcome lists and the type are restored here,
		/// and the key names must match those written by Save.
		/// </summary>
		public override void Read(ReadStream stream)
		{
			base.Read(stream);
			requiredOnOutputs = stream.GetValue<string[]>("RequiredOnOutputs");
			optionalOnOutputs = stream.GetValue<string[]>("OptionalOnOutputs");
			type = stream.GetValue<DecisionsType>("Type");
		}

		public override void Save(WriteStream stream)
		{
			base.Save(stream);
			stream.Add("RequiredOnOutputs", requiredOnOutputs);
			stream.Add("OptionalOnOutputs", optionalOnOutputs);
			stream.Add("Type", type);
		}

		#endregion

		#region runtime validation

		public ValidationIssue[] GetRuntimeValidationIssues()
		{
			return new ValidationIssue[0];
		}

		#endregion

		#region Properties

		[WritableValue]
		[ClientOption]
		[PropertyClassification(2, "OutputType", new string[]
		{
				"Common Properties"
		})]
		public ImageGalleryOutputType ImageGalleryType
		{
			get { return imageGalleryType; }
			// OutcomeScenarios is raised too because the output data type it builds depends on
			// this value.
			set
			{
				imageGalleryType = value;
				OnPropertyChanged("ImageGalleryType");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[WritableValue]
		[ClientOption]
		[PropertyClassification(2, "Preview In Dialog", new string[]
			{
				"Common Properties"
			})]
		public bool PreviewInDialog
		{
			get { return previewInDialog; }
			set
			{
				previewInDialog = value;
				OnPropertyChanged("PreviewInDialog");
			}
		}

		[WritableValue]
		[PropertyClassification(1, "Data Name", new string[]
		{
		"Input Data"
		})]
		[PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public string InputDataName
		{
			get { return inputDataName; }
			set
			{
				this.ChangeProperty(ref inputDataName, value, "InputDataName", "InputData");
			}
		}

		[WritableValue]
		[ClientOption]
		[PropertyHiddenByValue("ImageGalleryMode", GalleryMode.ViewOnly, true)]
		[FormDataPickerEditor(false)]
		[PropertyClassification(1, "Data Name", new string[]
		{
		"Output Data"
		})]
		public override string DataName
		{
			get { return dataName; }
			set
			{
				this.ChangeProperty(ref dataName, value, "DataName", "OutcomeScenarios");
			}
		}

		[WritableValue]
		[ClientOption]
		[NullRule]
		[PropertyClassification(0, "Gallery Mode", new string[]
		{
			"Output Data"
		})]
		public GalleryMode ImageGalleryMode
		{
			get { return imageGalleryMode; }
			set
			{
				this.ChangeProperty(ref imageGalleryMode, value, "ImageGalleryMode", "OutcomeScenarios");
			}
		}

		[PropertyHidden()]
		[PropertyClassification(3, "Required Outcome Scenarios", new string[]
		{
			"Output Data"
		})]
		[StringList("OutcomePaths", "no outcome paths")]
		[PropertyHiddenByValue("ImageGalleryMode", GalleryMode.ViewOnly, true)]
		public string[] RequiredOnOutputs
		{
			get { return requiredOnOutputs; }
			set
			{
				// Returning early on an equal array stops the setters of RequiredOnOutputs and
				// OptionalOnOutputs, which call each other, from recursing endlessly.
				if (ArrayUtilities.AreEqual(requiredOnOutputs, value))
					return;

				requiredOnOutputs = value;

				OnPropertyChanged("RequiredOnOutputs");

				// Drops every newly required path from the optional list, so a path sits in at
				// most one list. Example: optional {A,B} and new required {B} leave optional {A};
				// that setter then finds nothing to drop from required.
				List<string> tempOptionalOnOutputs = new List<string>(optionalOnOutputs ?? new string[0]);
				foreach (string required in requiredOnOutputs ?? new string[0])
				{
					if (tempOptionalOnOutputs.Contains(required))
					{
						tempOptionalOnOutputs.Remove(required);
					}
				}

				// Comparing counts reassigns the optional list only when something was actually
				// removed.
				if ((optionalOnOutputs ?? new string[0]).Length != tempOptionalOnOutputs.Count)
					OptionalOnOutputs = tempOptionalOnOutputs.ToArray();

				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyHidden()]
		[PropertyClassification(4, "Optional Outcome Scenarios", new string[]
		{
			"Output Data"
		})]
		[StringList("OutcomePaths", "no outcome paths")]
		[PropertyHiddenByValue("ImageGalleryMode", GalleryMode.ViewOnly, true)]
		public string[] OptionalOnOutputs
		{
			get { return optionalOnOutputs; }
			set
			{
				if (ArrayUtilities.AreEqual(optionalOnOutputs, value))
					return;

				optionalOnOutputs = value;

				OnPropertyChanged("OptionalOnOutputs");
				OnPropertyChanged("UseAdditionalOutputProperties");


				// Mirror of the required setter: the list assigned last wins, so required paths
				// now marked optional leave the required list.
				List<string> tempRequiredOnOutputs = new List<string>(requiredOnOutputs ?? new string[0]);
				foreach (string optional in optionalOnOutputs ?? new string[0])
				{
					if (tempRequiredOnOutputs.Contains(optional))
					{
						tempRequiredOnOutputs.Remove(optional);
					}
				}

				if ((requiredOnOutputs ?? new string[0]).Length != tempRequiredOnOutputs.Count)
					RequiredOnOutputs = tempRequiredOnOutputs.ToArray();

				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyHidden()]
		[PropertyClassification(5, "Not Used Outcome Scenarios", new string[]
		{
			"Output Data"
		})]
		[StringList("OutcomePaths", "no outcome paths")]
		[PropertyHiddenByValue("ImageGalleryMode", GalleryMode.ViewOnly, true)]
		public string[] NotUsedOnOutputs
		{
			get
			{
				// Not-used paths are derived rather than stored. Example: outcome paths {Ok,
				// Cancel, Back}, required {Ok} and optional {Back} give {Cancel}.
				var usedPaths=((optionalOnOutputs ?? new string[0]).Concat(requiredOnOutputs ?? new string[0])).ToArray();

				return ((OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p))).ToArray();
			}
			set
			{
				// Setting removes the given paths from both lists; paths missing from the value
				// are not added to any list.
				List<string> tempRequiredOnOutputs = new List<string>(requiredOnOutputs ?? new string[0]);
				List<string> tempOptionalOnOutputs = new List<string>(optionalOnOutputs ?? new string[0]);
				foreach (string optional in value ?? new string[0])
				{
					if (tempRequiredOnOutputs.Contains(optional))
					{
						tempRequiredOnOutputs.Remove(optional);
					}

					if (tempOptionalOnOutputs.Contains(optional))
					{
						tempOptionalOnOutputs.Remove(optional);
					}
				}

				if ((requiredOnOutputs ?? new string[0]).Length != tempRequiredOnOutputs.Count)
					RequiredOnOutputs = tempRequiredOnOutputs.ToArray();

				if ((optionalOnOutputs ?? new string[0]).Length != tempOptionalOnOutputs.Count)
					OptionalOnOutputs = tempOptionalOnOutputs.ToArray();

				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomeScenarios");
			}
		}

		[PropertyClassification(106, "Outcome Scenarios", new string[] { "Outcome Scenarios" })]
		[OutcomeScenariosEditor()]
		[PropertyHiddenByValue("ImageGalleryMode", GalleryMode.ViewOnly, true)]
		public OutcomeScenario[] OutcomePathsWithOutcomeType
		{
			get
			{
				// Rebuilt from the current lists on each read and cached in outcomeScenarios.
				return outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(this.OutcomePaths, this.RequiredOnOutputs, this.OptionalOnOutputs);
			}
			set
			{
				outcomeScenarios = value;
				// Each list setter removes overlaps with the other list, so a path given two
				// outcome types ends up in the list assigned later.
				this.RequiredOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
				this.OptionalOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
				this.NotUsedOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.NotUsed).Select(os => os.OutcomePath).ToArray();

				OnPropertyChanged("RequiredOnOutputs");
				OnPropertyChanged("NotUsedOnOutputs");
				OnPropertyChanged("OutcomePathsWithOutcomeType");
			}
		}

		[PropertyHidden()]
		public string[] Paths
		{
			get
			{
				// An unset value reads as an empty array, which FillOutcomePaths relies on when it
				// compares lengths.
				if (paths == null)
					return new string[0];

				return paths;
			}
			set
			{
				paths = value;
				OnPropertyChanged("Paths");
			}
		}

		[PropertyHidden()]
		public string[] OutcomePaths
		{
			get
			{
				// Every read refreshes from the form surface first, so it may raise property
				// changes; without a form surface it returns the last filled value, which may be
				// null.
				FillOutcomePaths();
				return outcomePaths;
			}
		}

		TorveNor.ServiceLayer.OutcomeScenario[] outcomeScenarios;
		string[] selectedFileIds;

		public override string[] GetDataNames()
		{
			return new List<string>(base.GetDataNames()) { this.InputDataName }.ToArray();
		}

		[PropertyHidden()]
		[ClientOption]
		public string[] OutcomeDataNames
		{
			get
			{
				// Flattens the output data of every scenario and keeps each data name once.
				return OutcomeScenarios.Select(s => s.OutputData).ExpandLists().Select(d => d.Name).Distinct().ToArray();
			}
		}

		[PropertyHidden()]
		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
				// Scenarios exist only when a DataName is set and the mode is AllowSelection; any
				// other case yields an empty array.
				if (!string.IsNullOrWhiteSpace(DataName) && imageGalleryMode == GalleryMode.AllowSelection)
				{
					DecisionsType dataType = null;
					switch (ImageGalleryType)
					{
						case ImageGalleryOutputType.FileData:
							dataType = (QuameVex)typeof(FileData);
							break;
						case ImageGalleryOutputType.FileReference:
							dataType = (QuameVex)typeof(FileReference);
							break;
						case ImageGalleryOutputType.Document:
							dataType = (QuameVex)typeof(TorveNor.ServiceLayer.Services.Document.Document);
							break;
					}
					if (dataType != null)
					{
						foreach (var path in this.RequiredOnOutputs ?? new string[0])
						{
							scenarios.Add(new OutcomeScenarioData(path, new DataDescription(dataType, DataName, true, false, false)));
						}
						// Except skips optional paths that are also required, so each path yields
						// a single scenario.
						foreach (var path in (this.OptionalOnOutputs ?? new string[0]).Except(this.RequiredOnOutputs ?? new string[0]))
						{
							scenarios.Add(new OutcomeScenarioData(path, new DataDescription(dataType, DataName, true, true, false)));
						}
					}
				}
				return scenarios.ToArray();
			}
		}

		/// <summary>
		/// Copies the surface's outbound scenario names into outcomePaths. When their count differs
		/// from the stored paths, RefreshOutcomePath runs while paths still holds the old names,
		/// and only then are the new names stored and OutcomePaths raised. Paths is assigned
		/// through the field, so no "Paths" notification fires.
		/// </summary>
		public void FillOutcomePaths()
		{
			if (base.Surface != null)
			{
				TorveNor.ComponentData.FormSurface silverFormSurface = this.Surface as FormSurface;
				if (silverFormSurface != null)
				{
					outcomePaths = silverFormSurface.OutboundScenarioNames;
					bool refreshProperties = true;
					if (this.Paths.Length != silverFormSurface.OutboundScenarioNames.Length)
					{
						RefreshOutcomePath();
						refreshProperties = false;
						paths = silverFormSurface.OutboundScenarioNames;
					}
					if (outcomePaths.Length >= 0 && refreshProperties == false)
					{
						base.OnPropertyChanged("OutcomePaths");
					}
				}
			}
		}

		private void RefreshOutcomePath()
		{
			// The helper runs only when the stored paths outnumber the current outcome paths, for
			// example 3 stored against 2 now.
			if (this.Paths.Length <= outcomePaths.Length)
				return;

			FormDataProducerHelpers.RefreshOutcomePath(this);
		}

		#endregion

		#region Input Mapping

		public DataDescription[] InputData
		{
			get
			{
				if (!string.IsNullOrEmpty(this.InputDataName))
				{
					// The input type follows ImageGalleryType, and any value other than
					// FileReference or FileData falls through to Document. With no input name the
					// property is null.
					if (this.ImageGalleryType == ImageGalleryOutputType.FileReference)
						return new DataDescription[] { new DataDescription((QuameVex)typeof(FileReference), this.inputDataName, true, false, true) };
					else if (this.ImageGalleryType == ImageGalleryOutputType.FileData)
					{

						return new DataDescription[] { new DataDescription((QuameVex)typeof(FileData), this.inputDataName, true, false, true) };

					}
					else
						return new DataDescription[] { new DataDescription((QuameVex)typeof(TorveNor.ServiceLayer.Services.Document.Document), this.inputDataName, true, false, true) };

				}
				return null;
			}
		}

		#region fields

		/// <summary>
		/// The gallery's current files, each wrapped as a provider with Id, FileName, Data and
		/// GetFile. All file state the component reads or writes goes through this list.
		/// </summary>
		List<IFileDataProvider> files = new List<IFileDataProvider>();

		#endregion

		public void ConsumeData(IDictionary<string, object> data)
		{
			// A value that is not an array becomes null, so SetValue clears the list and adds
			// nothing.
			if (!string.IsNullOrEmpty(this.InputDataName) && data.ContainsKey(this.inputDataName))
				this.SetValue(data[this.inputDataName] as Array, true);
		}

		public Dictionary<string, object> ProduceData(string outcomePath)
		{
			Dictionary<string, object> outputData = new Dictionary<string, object>();

			// Data is produced only when a DataName is set and the path appears in the required or
			// optional list. The value may be null when nothing is selected.
			if (!string.IsNullOrWhiteSpace(this.DataName) && ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1) || (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1)))
			{
				var values = this.GetValue();

				outputData.Add(this.DataName, values);
			}

			return outputData;
		}

		private void SetValue(Array filesInfo, bool recreate = true)
		{
			// Passing true replaces the current files; AddFiles passes false to append.
			if (recreate)
				files.Clear();

			foreach (var value in filesInfo ?? new object[0])
			{
				// Items that do not match the current gallery type are skipped.
				switch (this.ImageGalleryType)
				{
					case ImageGalleryOutputType.FileReference:
						if (value is FileReference)
							files.Add(new FileReferenceDataProvider(value as FileReference));
						break;
					case ImageGalleryOutputType.FileData:
						var file = value as FileData;
						if (file != null)
						{
							// A missing id gets a new GUID so that client selection and removal
							// can match the provider by id. The incoming object itself is
							// modified.
							if (file.Id == null)
								file.Id = Guid.NewGuid().ToString();
							files.Add(new FileDataDataProvider(file));
						}
						break;
					case ImageGalleryOutputType.Document:
						var docFile = value as TorveNor.ServiceLayer.Services.Document.Document;
						if (docFile != null)
						{
							if (docFile.DocumentID == null)
								docFile.DocumentID = Guid.NewGuid().ToString();
							files.Add(new DocumentDataProvider(value as TorveNor.ServiceLayer.Services.Document.Document));
						}
						break;

				}
			}
		}

		#endregion

		#region Output Mapping

		public DataPair[] AddFiles(string[] fileIds)
		{
			ArrayList fileDataCollection = new ArrayList();
			// fileIds must not be null. Each id is looked up under the current user context, and
			// ids with no file reference are skipped.
			foreach (var fileId in fileIds)
			{
				FileReference fileReference = FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), fileId);
				if (fileReference != null)
				{
					// With no Document case, nothing is collected for the Document type.
					switch (ImageGalleryType)
					{
						case ImageGalleryOutputType.FileData:
							fileDataCollection.Add(fileReference.Data);
							break;
						case ImageGalleryOutputType.FileReference:
							fileDataCollection.Add(fileReference);
							break;
					}
				}
			}

			// Appends to the current files and returns id and name pairs for the whole list, not
			// only the new files.
			this.SetValue(fileDataCollection.ToArray(), false);

			return this.GetClientData();
		}

		public void RemoveFile(string fileId)
		{
			// Removes every provider with that id; an unknown id changes nothing.
			files.RemoveAll(t => t.Id == fileId);
		}

		private Array GetValue()
		{
			// Only files whose ids the ClientData setter recorded as selected are returned; with
			// nothing selected the method returns null.
			var files = (from f in this.files
						 where (selectedFileIds ?? new string[0]).Contains(f.Id)
						 select f.Data).ToArray();

			if (files.Length == 0)
				return null;

			// The typed array takes the runtime type of the first element, so it is FileData[]
			// rather than object[]. Every element must be assignable to that type for Array.Copy
			// to succeed.
			Array instance = Array.CreateInstance(files[0].GetType(), files.Length);
			Array.Copy(files, instance, files.Length);
			return instance;
		}

		[PropertyHidden]
		public IDictionary<string, object> ServerData
		{
			get
			{
				IDictionary<string, object> output = new Dictionary<string, object>();
				// The key is added only when a DataName exists, so an unnamed gallery yields an
				// empty dictionary.
				if (!string.IsNullOrEmpty(this.DataName))
					output[this.DataName] = this.GetValue();
				return output;
			}
			set 
			{
				// When the input key is absent, the current files stay as they are.
				if (!string.IsNullOrEmpty(this.InputDataName) && value.ContainsKey(this.InputDataName))
					this.SetValue(value[this.InputDataName] as Array, true);
			}
		}


		private DataPair[] GetClientData()
		{
			// Each file becomes an id and file-name pair for the client.
			return files?.Select(t => new DataPair(t.Id, t.FileName)).ToArray();
		}

		[PropertyHidden()]
		public DataPair[] ClientData
		{
			get
			{
				// The whole file list goes under one pair keyed by ComponentId.
				return new DataPair[] { new DataPair(this.ComponentId, GetClientData()) };
			}
			set
			{
				if (value == null)
					return;

				// The client returns one entry named "__files__" plus ComponentId with the ids
				// still shown, and one entry under DataName with the selected ids. Files whose ids
				// are not listed are dropped, so an empty list removes every file.
				var fileIdsPair = value.FirstOrDefault(t => t.Name == "__files__" + this.ComponentId);
				if (fileIdsPair != null && fileIdsPair.OutputValue != null)
				{
					string[] fileIds = ((object[])fileIdsPair.OutputValue)?.Cast<string>()?.ToArray();
					if (fileIds == null)
						fileIds = new string[0];

					files.RemoveAll(t => !fileIds.Contains(t.Id));
				}

				// The selection is replaced only when the DataName entry carries a value;
				// otherwise the previous selection is kept.
				var selectedFiles = value.FirstOrDefault(t => t.Name == this.DataName);

				if (selectedFiles != null && selectedFiles.OutputValue != null)
					this.selectedFileIds = ((object[])selectedFiles.OutputValue)?.Cast<string>()?.ToArray() ?? new string[0];
			}
		}

		public DataPair[] GetServerStateData()
		{
			if (this.ImageGalleryType == ImageGalleryOutputType.FileData)
			{
				// Data is cast to the type for ImageGalleryType, and items of any other type
				// become null entries.
				return new DataPair[] { new DataPair(this.ComponentId, files.Select(file => file.Data as FileData).ToArray()) };
			}
			else if (this.ImageGalleryType == ImageGalleryOutputType.FileReference)
			{
				return new DataPair[] { new DataPair(this.ComponentId, files.Select(file => file.Data as FileReference).ToArray()) };
			}
			else
			{
				return new DataPair[] { new DataPair(this.ComponentId,
					files.Select(file => file.Data as TorveNor.ServiceLayer.Services.Document.Document).ToArray()) };
			}
		}

		public void SetServerStateData(IDictionary<string, object> serverStateData)
		{
			// State is keyed by ComponentId and replaces the current files when present.
			if (serverStateData.ContainsKey(ComponentId))
			{
				var data = serverStateData[ComponentId] as Array;
				SetValue(data, true);
			}
		}




		#endregion

		#region ISilverFormAsyncDataProducer Members

		/// <summary>
		/// No asynchronous data is produced for any path.
		/// </summary>
		public Dictionary<string, object> ProduceAsyncData(string outcomePath)
		{
			return null;
		}

		#endregion

		public override TorveNor.ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

			// DataName is needed only outside ViewOnly, while an input name is always required.
			if (string.IsNullOrEmpty(DataName) && this.ImageGalleryMode != GalleryMode.ViewOnly)
			{
				issues.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));
			}
			if (string.IsNullOrEmpty(this.InputDataName))
			{
				issues.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "InputDataName"));
			}
			if (this.ImageGalleryMode != GalleryMode.ViewOnly)
			{
				// Reading OutcomePaths calls FillOutcomePaths first. An empty set of paths is
				// fatal; otherwise at least one path must be required or optional.
				if(ArrayUtilities.IsEmpty(OutcomePaths))
				{
					issues.Add(new ValidationIssue(OutcomePaths, "No Outcome paths to select", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
				}
				else if (ArrayUtilities.IsEmpty(RequiredOnOutputs) && ArrayUtilities.IsEmpty(OptionalOnOutputs))
				{
					issues.Add(new ValidationIssue(RequiredOnOutputs, "You have to select at least one path as Required or Optional.", null, BreakLevel.Fatal, "OutcomePathsWithOutcomeType"));
				}
			}

			return issues.ToArray();
		}

		public System.IO.Stream GetFile(string fileId)
		{
			// Returns null when no file has that id.
			var file = files.FirstOrDefault(t => t.Id == fileId);
			if (file != null)
				return file.GetFile();
			return null;
		}

		public string GetFileName(string fileId)
		{
			var file = files.FirstOrDefault(t => t.Id == fileId);
			if (file != null)
				return file.FileName;
			return null;
		}


		public bool SetServerData(IDictionary<string, object> serverData)
		{
			// Goes through the ServerData setter, which needs the input key present, and returns
			// true whatever it did.
			this.ServerData = serverData;
			return true;
		}

		public IDictionary<string, object> GetServerData()
		{
			return this.ServerData;
		}

		public object ConsumeDataReturnValue { get; set; }
	}
}
