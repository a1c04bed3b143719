/*
 * A cache step that stores its "Value" input in its cache under the step's key and then finishes
 * on "Done".
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[ShapeImageAndColorProvider(null, "flow step images|system.svg")]
	[AutoRegisterStep("Put In Cache", "System", "Caching")]
	public class PutInCache : AbstractCacheStep
	{
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done")
				};
			}
		}

		public override ResultData Run(StepStartData data)
		{
			// The "Value" entry is the input that InputData declares once TypeName resolves to a
			// type.
			GetCache(data).Put(GetKey(data), data.Data["Value"]);
			return new ResultData("Done");
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Copies the base inputs and appends "Value", typed by the resolved type; when no
				// type resolves, only the base inputs are offered.
				List<DataDescription> inputDataDescriptions = new List<DataDescription>(base.InputData);
				Type type = TypeUtilities.FindTypeByFullName(TypeName, throwExceptionOnNullTypeName: false);
				if (type != null)
				{
					inputDataDescriptions.Add(new DataDescription(new QuameVex(type), "Value"));
				}
				return inputDataDescriptions.ToArray();
			}
		}
	}
}
