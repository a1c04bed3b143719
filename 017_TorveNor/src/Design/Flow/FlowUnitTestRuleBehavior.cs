/*
 * Works out the data a flow unit test rule declares. It finds the flow under test from the rule
 * id, then merges that flow's inputs, its extra data descriptions and its outcome outputs into the
 * rule's own declared inputs.
 */
using System;
using NorbeTix.UI;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.Flow.Service.Debugging;


namespace TorveNor.Design.Flow
{
	public class FlowUnitTestRuleBehavior : AbstractUnitTestEvaluationRuleBehavior
	{
		#region IElementEditor Members

		public override string Name
		{
			get
			{
				return "Flow Unit Test Rule";
			}
		}

		public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
            List<DataDescription> inputs = new List<DataDescription>(inputData ?? new DataDescription[] { });
            string[] allNames;
			// The id must look like flowId.suffix. Without a dot, the declared inputs come back
			// unchanged, or as an empty array when none were given.
			if (r.Id == null || !r.Id.Contains("."))
			{
				return inputs.ToArray();
			}
            string flowId = r.Id.Split('.')[0];
            Flow refFlow = FlowEngine.LoadFlowByID(flowId);
			if (refFlow == null)
			{
				// Unlike the branch above, this returns inputData itself, so a null input stays
				// null.
				return inputData;
			}
			allNames = (inputData ?? new DataDescription[] { }).Select(i => i.Name).ToArray();
            inputs.AddRange(refFlow.GetFlowInputs()
                .Where(dd => !allNames.Contains(dd.Name) && !Flow.IsConstantName(dd.Name)));

			//including any additional data descriptions that the flow might want.
            foreach (DataDescription dd in FlowUtilities.GetAllFlowDataDescriptions(refFlow))
            {
                // Name checks run against the growing list, so an entry already added from the
                // flow inputs is not added twice.
                if (dd.Name != "Flow Data" && dd.Name != "System Constants" 
                    && inputs.FirstOrDefault(i => i.Name == dd.Name) == null)
                {
                    inputs.Add(dd);
                }
            }
            inputs.Add(new DataDescription(typeof(string), "Outcome_PathName"));

			OutcomeScenarioData[] outputs = refFlow.OutcomeScenarios;
			for (var i = 0; i < outputs.Length; i++)
			{
				var outcome = outputs[i];
				Array.ForEach(outcome.OutputData ?? new DataDescription[] { }
                    , o =>
				{
					// Each outcome output is named from its exit point and its own name, and it
					// keeps its type and list flag.
					inputs.Add(new DataDescription(o.Type, EvaluationRuleHelper.GetFlowOutcomeDataName(outcome.ExitPointName, o.Name), o.IsList));
				});
			}

			return inputs.ToArray();
		}
		#endregion
	}

}
