using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;

namespace Modules.Tests
{
	/// <summary>
	/// Runs a module's step as the flow engine runs one: the step's Run with the flow data named by
	/// its inputs.
	/// </summary>
	internal static class ModuleStep
	{
		internal static object Run(ISyncStep step, params (string Name, object Value)[] inputs)
		{
			return Outcome(step, inputs)["Output"];
		}

		internal static ResultData Outcome(ISyncStep step, params (string Name, object Value)[] inputs)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach ((string name, object value) in inputs)
				data[name] = value;
			return step.Run(new StepStartData(data, "flow", "step"));
		}

		internal static InvokeMethodStep Method(System.Type type, string name)
		{
			return new InvokeMethodStep(type.FullName, name, null);
		}
	}
}
