/*
 * Loads one entity of the configured data structure by its id and passes it on under "Result", or
 * takes NOT_FOUND_PATH when Fetch returns null. The generic base supplies DataStructure, and Run
 * resolves its DataTypeFullName to the type handed to DynamicORM.Fetch together with the id.
 * InputData declares the single string "Id" input that Run reads. OutcomeScenarios types the
 * "Result" output only when the type resolves at design time. EditCopy swaps the fetched entity
 * for its edit copy before it is stored.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class GetByIdDefinedEntityStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer where T : DefinedDataStructure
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

		public GetByIdDefinedEntityStep(string definitionId)
			: base(definitionId)
		{ }

		public GetByIdDefinedEntityStep()
			: base()
		{ }


		public DataDescription[] InputData
		{
			get
			{
				return new List<DataDescription>()
				{
					new DataDescription((QuameVex) typeof(string), "Id", false, false, false)
				}.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			if (this.DataStructure == null)
			{
				throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
			}

			// as string yields null when the value is not a string, and that null is passed to
			// Fetch as the id.
			string entityId = data.Data["Id"] as string;
			var type = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, true);

			DynamicORM worker = new DynamicORM();

			// Unlike the folder steps, the id goes straight to a four-argument Fetch overload
			// rather than through a where condition set.
			IORMEntity entity = worker.Fetch(type, entityId, false, !this.fastFetch);
			if (entity != null)
			{
				var result = new Dictionary<string, object>();

				if (this.editCopy)
				{
					// Reassigning entity means the originally fetched instance is not output when
					// EditCopy is set.
					entity = entity.GetEditCopy();
				}

				result["Result"] = entity;
				return new ResultData(RESULT_PATH, result);
			}

			return new ResultData(NOT_FOUND_PATH);
		}

		public override string StepName
		{
			get { return string.Format("Get {0} By Id", this.GetDataStructure(false) == null ? ("not found " + _definitionID) : this.GetDataStructure(false).DataTypeName); }
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// A null DataStructure and an unresolvable type fall into the same branch, so both
				// paths are still declared, just without data descriptions.
				var type = this.DataStructure == null ? null : TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, false);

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
