/*
 * Fetches every entity of the configured data structure whose entity_folder_id equals a folder id
 * supplied as flow input, and passes them on as one array under "Results". The base class supplies
 * DataStructure, and Run resolves its DataTypeFullName to the type handed to DynamicORM.Fetch.
 * InputData, OutcomeScenarios and StepName describe the step to the designer from the same
 * structure. FastFetch is inverted into a Fetch flag, and EditCopy makes Run replace each fetched
 * entity by its edit copy. A null or empty fetch result takes NOT_FOUND_PATH instead of producing
 * an empty array.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class GetAllByEntityFolderIdFolderDefinedEntitiesStep : BaseDefinedFolderEntityStep, ISyncStep, IDataConsumer
    {
		/// <summary>
		/// Key under which Run stores the entity array and under which OutcomeScenarios declares
		/// it, so the two must stay equal.
		/// </summary>
		protected const string OUTPUT_DATA_NAME = "Results";

		[WritableValue]
		private bool fastFetch = false;
		[PropertyClassification(70, "Fast Fetch", new string[] { "Entity Fetch Definition" })]
		public bool FastFetch
		{
			get { return this.fastFetch; }
			set { this.fastFetch = value; }
		}

		[WritableValue]
		private bool editCopy = false;
		[PropertyClassification(71, "Fetch Edit Copy Of Entity", new string[] { "Entity Fetch Definition" })]
		public bool EditCopy
		{
			get { return this.editCopy; }
			set { this.editCopy = value; }
		}

		public GetAllByEntityFolderIdFolderDefinedEntitiesStep(string definitionId)
			: base(definitionId)
		{ }

		public GetAllByEntityFolderIdFolderDefinedEntitiesStep()
			: base()
		{ }


		public ResultData Run(StepStartData data)
		{
			if (this.DataStructure == null)
			{
				throw new LoggedException("Cannot find Entity DataStructure");
			}

			// as string yields null when the value is not a string, and that null goes into the
			// where condition unchanged.
			string entityFolderId = data.Data["Entity Folder Id"] as string;
			var type = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, true);

			DynamicORM worker = new DynamicORM();

			AndWhereSet andWS = new AndWhereSet();
			// One AndWhereSet holding a single folder condition, with the folder id compared
			// through a KeyFieldConverter rather than as a plain string.
			andWS.WhereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, entityFolderId) { FieldConverter = new KeyFieldConverter() });

			IORMEntity[] entities = worker.Fetch(type, new WhereCondition[] { andWS }, false, !this.fastFetch, false);

			if (entities != null && entities.Length > 0)
			{
				var result = new Dictionary<string, object>();

				if (this.editCopy)
				{
					// Each entity gets its own edit copy, so the output array keeps the length and
					// order of entities.
					result[OUTPUT_DATA_NAME] = entities.Select(s => s.GetEditCopy()).ToArray();
				}
				else
				{
					result[OUTPUT_DATA_NAME] = entities;
				}

				return new ResultData(RESULT_PATH, result);
			}

			// Reached both for a null array and for a zero-length one.
			return new ResultData(NOT_FOUND_PATH);
		}

		public override string StepName
		{
			// With a structure named Invoice this reads "Get All Invoice By Folder Id", and with
			// none and definition id abc it reads "Get All not found abc By Folder Id".
			get { return string.Format("Get All {0} By Folder Id", this.GetDataStructure(false) == null ? ("not found " + _definitionID) : this.GetDataStructure(false).DataTypeName); }
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				if (this.DataStructure != null)
				{
					var type = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, false);

					if (type == null)
					{
						return new OutcomeScenarioData[] 
					{
						new OutcomeScenarioData(RESULT_PATH),
						new OutcomeScenarioData(NOT_FOUND_PATH)
					};
					}

					// The Results description differs from the single-result steps in its third
					// argument, which is true here.
					return new OutcomeScenarioData[]
					{
						new OutcomeScenarioData(RESULT_PATH, new DataDescription[] 
						{
							new DataDescription(new QuameVex(type), OUTPUT_DATA_NAME, true, false, false)
						}),
						new OutcomeScenarioData(NOT_FOUND_PATH)
					};
				}

				// Without a data structure no outcome paths are declared at all, unlike the
				// unresolved-type branch above, which still declares both.
				return new OutcomeScenarioData[0];
			}
		}

		public DataDescription[] InputData
		{
			get
			{
				return new List<DataDescription>()
				{
					new DataDescription((QuameVex) typeof(string), "Entity Folder Id", false, false, false) 	{ EditorAttribute = new FolderPickerEditorAttribute() },
				}.ToArray();
			}
		}
	}
}
