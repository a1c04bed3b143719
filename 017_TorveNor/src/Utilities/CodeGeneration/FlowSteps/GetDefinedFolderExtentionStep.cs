/*
 * Reads a folder's extension data by folder id as a synchronous flow step bound to one
 * folder-extension data structure. OutcomeScenarios declares a single "Result" output typed as the
 * structure's data type, or no outcome when that type cannot be found. Run returns the folder's
 * extension data when the extension type matches, and null otherwise.
 */
using System.Collections.Generic;
using System.Linq;


using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Form;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	public class GetDefinedFolderExtentionStep : BaseDefinedFolderExtensionStep, IDataConsumer, ISyncStep
	{
		public GetDefinedFolderExtentionStep(string definitionId) : base(definitionId)
		{ }

		public GetDefinedFolderExtentionStep()
		{ }

		public override string StepName
		{
			get
			{
				return string.Format("Get {0}", DataStructure == null ? "not found " + this._definitionID : DataStructure.DataTypeName);
			}
		}
		
		public DataDescription[] InputData
		{ 
			get
			{
				var inputs = new List<DataDescription>();
				inputs.Add(new DataDescription(new QuameVex(typeof(string)), "Id"));
			
				return inputs.ToArray();
			}
		}
		
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				if(this.DataStructure != null)
				{
					// Unlike the folder-creating step, this lookup passes false as the second
					// argument.
					var extensionDataType = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, false);
					if(extensionDataType != null)
						return new OutcomeScenarioData[] { new OutcomeScenarioData(RESULT_PATH, new DataDescription(new QuameVex(extensionDataType), "Result", false, true, false))};
				}
				// With no resolvable type, no outcome path is declared for the step.
				return new OutcomeScenarioData[0];
			}
		}

		public ResultData Run(StepStartData data)
		{
			if(this.DataStructure == null)
				throw new LoggedException("Cannot find FolderExtension DataStructure " + this._definitionID);
				
			string folderID = data.Data["Id"] as string;
			// Null, empty or whitespace ids are rejected before any lookup takes place.
			if (string.IsNullOrWhiteSpace(folderID))
				throw new LoggedException("no id specified");
			Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderID);
			
			if (folder == null)
				throw new LoggedException("could not find folder with id " + folderID);
			
			var outputs = new Dictionary<string, object>();
			// The FullName comparison assumes GetExtensionType returns a type; the edit step
			// checks that for null, but this one does not.
			if (folder.GetExtensionType().FullName == this.DataStructure.DataTypeFullName)
			{
				outputs["Result"] = folder.ExtensionData;
			}
			else
			{
				// A folder of another extension type gives a null Result rather than an error, so
				// callers must handle null.
				outputs["Result"] = null;
			}


			return new ResultData(RESULT_PATH, outputs);
		}
	}
}
