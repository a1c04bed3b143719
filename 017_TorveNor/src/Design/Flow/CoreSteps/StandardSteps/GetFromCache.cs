/*
 * A cache step that reads the value stored under the step's key in its cache and returns it as
 * "Value" on the single "Result" outcome.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[ShapeImageAndColorProvider(null, "flow step images|system.svg")]
	[AutoRegisterStep("Get From Cache", "System", "Caching")]
	public class GetFromCache : AbstractCacheStep
	{
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// When TypeName resolves to a type, the outcome declares "Value" with that type;
				// otherwise it has no data description, although Run still returns "Value".
				Type type = TypeUtilities.FindTypeByFullName(TypeName, throwExceptionOnNullTypeName: false);
				if (type != null)
				{
					return new OutcomeScenarioData[]
					{
						new OutcomeScenarioData("Result", new DataDescription(new QuameVex(type), "Value"))
					};
				}
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Result")
				};
			}
		}

		public override ResultData Run(StepStartData data)
		{
			object result = GetCache(data).Get(GetKey(data));
			return new ResultData("Result", new Dictionary<string, object> { { "Value", result } });
		}
	}
}
