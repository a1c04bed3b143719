/*
 * Updates the name, description and extension data of an existing folder as a synchronous flow
 * step bound to one folder-extension data structure. Run first gathers fatal issues from the
 * extension-data rules and from a missing FolderID, and throws them together. It then loads the
 * folder, requires that it has an extension type, and saves the new values only when that type's
 * full name matches the step's data structure. A folder of a different extension type is left
 * unchanged, with the same RESULT_PATH result.
 */
using System;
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
	[Writable]
	public class EditDefinedFolderExtentionStep : BaseDefinedFolderExtensionStep, IDataConsumer, ISyncStep
	{
		public EditDefinedFolderExtentionStep(string definitionId) : base(definitionId)
		{ }

		public EditDefinedFolderExtentionStep()
		{ }

		public override string StepName
		{
			get
			{
				return string.Format("Edit {0}", DataStructure == null ? "not found " + this._definitionID : DataStructure.DataTypeName);
			}
		}

		public DataDescription[] InputData
		{ 
			get
			{
				var inputs = new List<DataDescription>();
				if(this.DataStructure != null)
				{
					// Inputs appear only when the structure's type resolves; otherwise the step
					// shows an empty input list.
					var extensionDataType = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, false);
					if(extensionDataType != null)
					{
						inputs.Add(new DataDescription(new QuameVex(typeof(string)), "FolderID"));
						inputs.Add(new DataDescription(new QuameVex(typeof(string)), "FolderName"));
						inputs.Add(new DataDescription(new QuameVex(typeof(string)), "FolderDescription"));
						inputs.Add(new DataDescription(new QuameVex(extensionDataType), "ExtensionData"));						
					}
				}
				return inputs.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			if(this.DataStructure == null)
				throw new LoggedException("Cannot find FolderExtension DataStructure " + this._definitionID);
				
			var extensionData = data.Data["ExtensionData"] as AbstractEntityExtensionData;
			var validationIssues = ValidationEngine.RunRulesOnObject(extensionData).ToList();
			string folderID = string.Empty;
			string folderName = string.Empty;
			string folderDescription = string.Empty;
			
			// FolderID is the only required input; a missing key or an empty value is added as a
			// Fatal issue.
			if(!data.Data.ContainsKey("FolderID") || string.IsNullOrEmpty(data.Data["FolderID"] as string))
				validationIssues.Add(new ValidationIssue(this, "FolderID cannot be left empty", "", BreakLevel.Fatal, "FolderID"));
			// FolderName and FolderDescription keep their empty-string defaults when absent, and
			// those empty values are written to the folder below.
			if(data.Data.ContainsKey("FolderName"))
				folderName = data.Data["FolderName"] as string;
			if(data.Data.ContainsKey("FolderDescription"))
				folderDescription = data.Data["FolderDescription"] as string;

			
			// Only Fatal issues abort, joined into one BusinessRuleException message separated by
			// a comma and a newline.
			if(validationIssues.Any(w => w.Level == BreakLevel.Fatal))
			{
				var errors = validationIssues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray();
				
				throw new BusinessRuleException(String.Join("," +Environment.NewLine, errors));
			}

			folderID = data.Data["FolderID"] as string;
			Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderID);
			
			if (folder == null)
				throw new LoggedException("could not find folder with id " + folderID);
			// This check comes before the FullName comparison below, which would otherwise
			// dereference a null type.
			if (folder.GetExtensionType() == null)
				throw new LoggedException(string.Format("could not find ExtensionData for folder {0}", folder.EntityName));

			// A mismatched extension type skips the update without an error, so the step succeeds
			// while changing nothing.
			if (folder.GetExtensionType().FullName == this.DataStructure.DataTypeFullName)
			{
			
				folder.EntityName = folderName;

				folder.EntityDescription = folderDescription;

				// The extension data is replaced as a whole by the input object, which is null
				// when the input was not an AbstractEntityExtensionData.
				folder.ExtensionData = extensionData;
				
				FolderService.Instance.Save(UserContextHolder.GetCurrent(), folder);
			}


			return new ResultData(RESULT_PATH);
		}
	}
}
