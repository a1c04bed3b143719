/*
 * Flow step that registers incoming files under a folder given by id. Run maps each FileReference
 * to a new FileReferenceEntity for that folder. It then moves each file into the flow data
 * directory tied to the folder, and only afterwards stores all the entities in one call. It always
 * ends with the single Done outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|file.svg")]
	[AutoRegisterStep("Add FileReferences To Folder", new string[] { "Process" })]
	public class AddFileReferenceToFolder : ISyncStep, IDataConsumer 
	{
		const string INPUT_COLLECTION = "FileReferences";
		const string INPUT_ID = "FolderId";
		const string OUTCOME_DONE = "Done";

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();

				OutcomeScenarioData scenario = new OutcomeScenarioData(AddFileReferenceToFolder.OUTCOME_DONE);

				outcomes.Add(scenario);

				return outcomes.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			// A value that is not an IEnumerable<FileReference> becomes null here. The step then
			// moves and stores nothing, but it still returns Done.
			IEnumerable<FileReference> recordList = data.Data[AddFileReferenceToFolder.INPUT_COLLECTION] as IEnumerable<FileReference>;

			List<FileReferenceEntity> entityReferences = new List<FileReferenceEntity>();

			// This is a direct cast, so a non-string folder id throws InvalidCastException. A null
			// id passes through and is written into every entity.
			string folderId = (string)data.Data[AddFileReferenceToFolder.INPUT_ID];

			if (recordList != null)
			{
				entityReferences.AddRange(recordList.Select(reference =>
				{
					// FileReferenceId is a new Guid for each entity. ReferenceId keeps the source
					// file id, which the move loop below uses to find and relocate the file.
					FileReferenceEntity entityReference = new FileReferenceEntity()
					{
						FileDateTime = reference.FileDateTime,
						EntityName = reference.FileName,
						FileReferenceId = Guid.NewGuid().ToString(),
						ReferenceId = reference.Id,
						Size = reference.Size,
						EntityFolderID = folderId
					};

					return entityReference;
				}));
			}

			foreach (FileReferenceEntity entity in entityReferences)
			{
				string filePath = FileReferenceService.GetFilePathFromIdOrName(entity.ReferenceId);

				string[] relativePath = FileReferenceService.GetRelativeDirForFile(entity.ReferenceId);

				// The FlowDataDir root is passed ahead of the file's relative directory parts to
				// build the target directory.
				string[] dirPath = StringUtils.MergeStringArrays(new string[] { FileReferenceService.FlowDataDir }, relativePath);

				FileReferenceService.Instance.MoveFileAndAssociateToEntity(filePath, dirPath, typeof(Folder), folderId, entity.ReferenceId);
			}

			// Storing happens only after every move has finished. If any move throws, none of this
			// run's entities are stored.
			ORM<FileReferenceEntity> orm = new ORM<FileReferenceEntity>();
			orm.Store(entityReferences.ToArray());
			return new ResultData(AddFileReferenceToFolder.OUTCOME_DONE);
		}

		public DataDescription[] InputData
		{
			get
			{
				// This step needs to accept an array of files
				DataDescription record = new DataDescription(new QuameVex(typeof(FileReference)), INPUT_COLLECTION, true);

				// This step needs to accept a folder id
				DataDescription id = new DataDescription(new QuameVex(typeof(string)), INPUT_ID);

				return new DataDescription[] { record, id };
			}
		}
	}
}
