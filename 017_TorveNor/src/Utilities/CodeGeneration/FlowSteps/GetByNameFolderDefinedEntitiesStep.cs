/*
 * Finds an entity of the configured data structure by its entity_name alone, with no folder
 * restriction, and passes the first match on under "Result". Run reads the "Entity Name" input
 * declared by InputData and resolves the type from DataStructure. It then calls DynamicORM.Fetch
 * with a single name condition. FastFetch is inverted into a Fetch flag, and EditCopy replaces the
 * match with its edit copy. OutcomeScenarios declares both paths in every case, typing "Result"
 * only when the type resolves.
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
	public class GetByNameFolderDefinedEntitiesStep : BaseDefinedFolderEntityStep, ISyncStep, IDataConsumer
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

		public GetByNameFolderDefinedEntitiesStep(string definitionId)
			: base(definitionId)
		{ }

		public GetByNameFolderDefinedEntitiesStep()
			: base()
		{ }


		public DataDescription[] InputData
		{
			get
			{
				return (new List<DataDescription>()
				{
					new DataDescription((QuameVex) typeof(string), "Entity Name", false, false, false)
				}).ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			if (this.DataStructure == null)
			{
				throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
			}

			// as string yields null when the value is not a string, and that null is used as the
			// match value.
			string entityName = data.Data["Entity Name"] as string;
			var type = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, true);

			DynamicORM worker = new DynamicORM();

			// The name condition goes bare into the array, not wrapped in an AndWhereSet as in the
			// folder steps.
			IORMEntity[] entities = worker.Fetch(type, new WhereCondition[] 
			{
				new FieldWhereCondition("entity_name", QueryMatchType.Equals, entityName),
			},
			false, !this.fastFetch, false);

			if (entities != null && entities.Length > 0)
			{
				var result = new Dictionary<string, object>();

				if (this.editCopy)
				{
					// Duplicate names anywhere in the table still give one result: entities[0], in
					// whatever order Fetch returns.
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

		public override string StepName
		{
			// With a structure named Invoice this reads "Get Invoice By Name".
			get { return string.Format("Get {0} By Name", this.GetDataStructure(false) == null ? ("not found " + this._definitionID) : this.GetDataStructure(false).DataTypeName); }
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// Like the sibling steps, this checks DataStructure for null before reading it.
				var dataStructure = this.DataStructure;
				// Reading DataStructure once into a local keeps the null test and the type lookup
				// on the same instance.
				var type = dataStructure == null ? null : TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, false);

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
		}
	}
}
