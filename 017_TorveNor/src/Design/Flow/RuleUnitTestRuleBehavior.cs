/*
 * Builds the data declaration for a rule unit test. It loads the rule named by the part of the
 * rule id before the first dot, adds that rule's non-constant inputs that are not already
 * declared, then merges its output descriptions over the list.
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


namespace TorveNor.Design.Flow
{
	public class RuleUnitTestRuleBehavior : AbstractUnitTestEvaluationRuleBehavior
	{

		#region IElementEditor Members

		public override string Name
		{
			get
			{
				return "Rule Unit Test Rule";
			}
		}

		public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
            List<DataDescription> inputs = new List<DataDescription>(inputData ?? new DataDescription[] { });
			if (r.Id == null || !r.Id.Contains("."))
			{
				return inputs.ToArray();
			}
            string ruleID = r.Id.Split('.')[0];
            Rule refRule = RuleEngine.LoadRuleByID(ruleID);
			if (refRule == null)
			{
				// This returns inputData itself, so a null input stays null here, while a dotless
				// id returns an empty array.
				return inputData;
			}
            string[] allNames = (inputData ?? new DataDescription[] { }).Select(i => i.Name).ToArray();
            inputs.AddRange(refRule.GetFlowInputs()
                .Where(dd => !allNames.Contains(dd.Name) && !Flow.IsConstantName(dd.Name)));
            
			var outputs = RuleUtilities.GetRuleOutputDataDescriptions(refRule, "RuleRunResult");
			foreach (var output in outputs)
			{
				// Outputs win on name clashes: a matching entry is overwritten in place, and other
				// outputs are appended.
				var index = inputs.FindIndex(p => p.Name == output.Name);
				if (index != -1)
				{
					inputs[index] = output;
				}
				else
				{
					inputs.Add(output);
				}
			}
			return inputs.ToArray();
		}
		#endregion
	}
}
