/*
 * Deletes a folder by its "Id" input as a synchronous flow step, but only when the folder's
 * extension type full name equals this step's data structure type. A folder of any other extension
 * type is left untouched and the step still returns RESULT_PATH, while an unknown id throws a
 * LoggedException.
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
	[Writable]
	public class DeleteDefinedFolderExtensionStep : BaseDefinedFolderExtensionStep, IDataConsumer, ISyncStep
	{
		public DeleteDefinedFolderExtensionStep(string definitionId) : base(definitionId)
		{ }

		public DeleteDefinedFolderExtensionStep()
		{ }

		public override string StepName
		{
			get
			{
				return string.Format("Delete {0}", DataStructure == null ? "not found " + this._definitionID : DataStructure.DataTypeName);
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

		public ResultData Run(StepStartData data)
		{
			// The "as" cast yields null for a non-string value, and the lookup below then decides
			// what happens.
			string folderID = data.Data["Id"] as string;
			Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderID);
			
			if (folder == null)
				throw new LoggedException("could not find folder with id " + folderID);

			// A type mismatch silently skips the delete, so callers cannot tell from the result
			// whether anything was removed.
			if (folder.GetExtensionType().FullName == this.DataStructure.DataTypeFullName)
			{
				FolderService.Instance.DeleteFolder(UserContextHolder.GetCurrent(), folderID, false);
			}


			return new ResultData(RESULT_PATH);
		}
	}
}
