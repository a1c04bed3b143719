/*
 * Files incoming FileReferences under the running flow's own persistent folder instead of a folder
 * passed as input. Run loads the flow tracking data and rejects flows that are not persistent. It
 * maps each reference to a new FileReferenceEntity under the persistent folder and stores them
 * together. Unlike the folder-id step, it moves no files, and it returns Done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[ValidationRules]
	[ShapeImageAndColorProvider(null, "flow step images|file.svg")]
	[AutoRegisterStep("Add FileReferences To Process", new string[] { "Process" })]
	public class AddFileReferenceToPersistentFolder : ISyncStep, IDataConsumer
	{
		const string INPUT_COLLECTION = "FileReferences";
		const string OUTCOME_DONE = "Done";

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();

				OutcomeScenarioData scenario = new OutcomeScenarioData(AddFileReferenceToPersistentFolder.OUTCOME_DONE);

				outcomes.Add(scenario);

				return outcomes.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			AbstractFlowTrackingData flow = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
			// A flow that is not persistent has no folder to attach to. The step throws
			// NotSupportedException before it reads its input.
			if (!flow.IsPersistent)
			{
				throw new NotSupportedException("cannot add a folder without a persistence folder");
			}
			string folderID = flow.PersistentFolderId;


			// Input that is not an IEnumerable<FileReference> leaves the list empty. An empty
			// array is then stored and Done is still returned.
			IEnumerable<FileReference> recordList = data.Data[AddFileReferenceToPersistentFolder.INPUT_COLLECTION] as IEnumerable<FileReference>;

			List<FileReferenceEntity> entityReferences = new List<FileReferenceEntity>();

			

			if (recordList != null)
			{
				entityReferences.AddRange(recordList.Select(reference =>
				{
					// Each entity gets a new Guid as its own id and keeps the source file id in
					// ReferenceId.
					FileReferenceEntity entityReference = new FileReferenceEntity()
					{
						FileDateTime = reference.FileDateTime,
						EntityName = reference.FileName,
						FileReferenceId = Guid.NewGuid().ToString(),
						ReferenceId = reference.Id,
						Size = reference.Size,
						EntityFolderID = folderID
					};

					return entityReference;
				}));
			}

			ORM<FileReferenceEntity> orm = new ORM<FileReferenceEntity>();
			orm.Store(entityReferences.ToArray());
			return new ResultData(AddFileReferenceToPersistentFolder.OUTCOME_DONE);
		}

		public DataDescription[] InputData
		{
			get
			{
				// This step needs to accept an array of files
				DataDescription record = new DataDescription(new QuameVex(typeof(FileReference)), INPUT_COLLECTION, true);

				return new DataDescription[] { record };
			}
		}
	}
}
