/*
 * Looks up an entity of the configured data structure whose entity_name and entity_folder_id both
 * match the flow inputs, and passes the first match on under "Result". Run reads the two string
 * inputs declared by InputData and builds one AndWhereSet holding both conditions. It sends that
 * set to DynamicORM.Fetch with the type resolved from DataStructure. FastFetch is inverted into a
 * Fetch flag, and EditCopy decides whether the match or its edit copy is stored. OutcomeScenarios
 * declares both paths when a structure exists, typing "Result" only when its type resolves.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class GetByNameAndIdFolderDefinedEntitiesStep : BaseDefinedFolderEntityStep, ISyncStep, IDataConsumer
    {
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

		public GetByNameAndIdFolderDefinedEntitiesStep(string definitionId)
			: base(definitionId)
		{ }

		public GetByNameAndIdFolderDefinedEntitiesStep()
			: base()
		{ }


		public DataDescription[] InputData
		{
			get
			{
				return new List<DataDescription>()
				{
					new DataDescription((QuameVex) typeof(string), "Entity Folder Id", false, false, false) 	{ EditorAttribute = new FolderPickerEditorAttribute() },
					new DataDescription((QuameVex)typeof(string), "Entity Name", false, false, false)
				}.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			if (this.DataStructure == null)
			{
				throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
			}

			string entityFolderId = data.Data["Entity Folder Id"] as string;
			// Either input comes through as null when its value is not a string, and the null is
			// matched as given.
			string entityName = data.Data["Entity Name"] as string;
			var type = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, true);

			DynamicORM worker = new DynamicORM();

			AndWhereSet andWS = new AndWhereSet();
			// Only the folder condition carries a KeyFieldConverter, so the name is compared as
			// given. Both conditions sit in one AndWhereSet, so an entity must satisfy both.
			andWS.WhereConditions.Add(new FieldWhereCondition("entity_name", QueryMatchType.Equals, entityName));
			andWS.WhereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, entityFolderId) { FieldConverter = new KeyFieldConverter() });

			IORMEntity[] entities = worker.Fetch(type, new WhereCondition[] { andWS }, false, !this.fastFetch, false);

			if (entities != null && entities.Length > 0)
			{
				var result = new Dictionary<string, object>();

				// Reads the EditCopy property, which returns the same editCopy field the sibling
				// steps read directly.
				if (this.EditCopy)
				{
					// When several entities share the name in that folder, only entities[0] is
					// passed on, and which one that is follows the order Fetch returns.
					result["Result"] = entities[0].GetEditCopy();
				}
				else
				{
					result["Result"] = entities[0];
				}

				return new ResultData(RESULT_PATH, result);
			}

			return new ResultData(NOT_FOUND_PATH);
		}

		/// <summary>
		/// With a structure named Invoice this reads "Get Invoice By Name and Folder Id".
		/// </summary>
		public override string StepName
		{
			// Like the sibling steps, this falls back to "not found" plus the definition id.
			get { return string.Format("Get {0} By Name and Folder Id", this.DataStructure == null ? "not found " + this._definitionID : this.DataStructure.DataTypeName); }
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

					return new OutcomeScenarioData[]
					{
						new OutcomeScenarioData(RESULT_PATH, new DataDescription[] 
						{
							new DataDescription(new QuameVex(type), "Result", false, false, false)
						}),
						new OutcomeScenarioData(NOT_FOUND_PATH)
					};
				}

				// Without a data structure no outcome paths are declared at all, unlike the
				// unresolved-type branch above.
				return new OutcomeScenarioData[0];
			}
		}

	}
}
