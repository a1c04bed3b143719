/*
 * Turns an entity already present in the flow into its edit copy and passes it on under "Result".
 * InputData declares an "Item to Edit" input typed from the resolved data structure type. Run
 * reads that value as IORMEntity and calls GetEditCopy on it. No fetch happens here, and there is
 * no not-found outcome, because OutcomeScenarios declares only RESULT_PATH.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class GetEditCopyOfEntity<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer where T : DefinedDataStructure
    {
		public GetEditCopyOfEntity(string definitionId)
			: base(definitionId)
		{ }

		public GetEditCopyOfEntity()
			: base()
		{ }


		public DataDescription[] InputData
		{
			get
			{
				List<DataDescription> descriptions = new List<DataDescription>();
				if (this.DataStructure != null)
				{
					var type = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, false);
					if (type != null)
					{
						// When there is no structure, or its type cannot be resolved, the step
						// declares no inputs at all.
						descriptions.Add(new DataDescription((QuameVex) type, "Item to Edit", false, false, false));
					}
				}

				return descriptions.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			if (this.DataStructure == null)
			{
				throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
			}

			// as IORMEntity yields null for a missing or non-entity value, and nothing checks for
			// null before GetEditCopy is called, so the caller must supply an entity.
			IORMEntity entity = data.Data["Item to Edit"] as IORMEntity;

			var result = new Dictionary<string, object>();
			result["Result"] = entity.GetEditCopy();
			return new ResultData(RESULT_PATH, result);
		}

		public override string StepName
		{
			// The format keeps a trailing space, so a structure named Invoice gives "Get Edit Copy
			// Invoice ".
			get { return string.Format("Get Edit Copy {0} ", this.GetDataStructure(false) == null ? ("not found " + _definitionID) : this.GetDataStructure(false).DataTypeName); }
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				var type = this.DataStructure == null ? null : TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, false);

				if (type == null)
				{
					// Only RESULT_PATH even here, matching Run, whose only exits are that path and
					// the exception.
					return new OutcomeScenarioData[] 
					{
						new OutcomeScenarioData(RESULT_PATH)
					};
				}

				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData(RESULT_PATH, new DataDescription[] 
					{
						new DataDescription(new QuameVex(type), "Result", false, false, false)
					})
				};
			}
		}
	}
}
