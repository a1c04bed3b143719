/*
 * Works out the outcome scenarios a rule exposes, each an outcome name with its output data
 * descriptions. GetOutcomeScenarios is the entry point: multiple-value-output rules with
 * descriptions go to the helpers, and other rules get one "Done" outcome with a single "Result"
 * output. A single extractable Boolean output with missing output instead yields one outcome per
 * RuleOutputPath name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
	public class RuleOutcomeHelper
	{
		public const string DONE_OUTCOME_NAME = "Done";
		public const string MISSING_DATA_OUTCOME_NAME = "Missing Data";

		public static OutcomeScenarioData[] GetOutcomeScenarios(Rule rule)
		{
			// A multiple-value-output rule with empty or null descriptions falls through to the
			// single "Result" path below.
			if (rule.RuleType == RuleType.MultipleDataRuleValueOutput && ArrayUtilities.IsNotEmpty(rule.MultipleOutputDataDescriptions))
			{
				return GetMultipleDataOutcomeScenarios(rule);
			}

			var dataDescriptions = new List<DataDescription>();
			if (rule.RuleType == RuleType.MultipleDataRule)
			{
				// The multiple-data type name serves as both definition id and name, and the
				// result is never a list.
				dataDescriptions.Add(new DataDescription(new DecisionsDefinedType() { DefinitionId = rule.GetMultipleDataTypeName(), Name = rule.GetMultipleDataTypeName() }, "Result", false));
			}
			else
			{
				dataDescriptions.Add(new DataDescription(rule.OverrideOutputType, "Result", rule.IsList));
			}

			return new[] { new OutcomeScenarioData(DONE_OUTCOME_NAME, dataDescriptions.ToArray()) };
		}

		private static OutcomeScenarioData[] GetMultipleDataOutcomeScenarios(Rule rule)
		{
			if (rule.CanExtractSingleOutputValue())
			{
				return GetOutcomeScenariosForSingleOutput(rule);
			}

			// Null descriptions give "Done" with no outputs.
			return new[] { new OutcomeScenarioData(DONE_OUTCOME_NAME, rule.MultipleOutputDataDescriptions ?? new DataDescription[0]) };
		}

		private static OutcomeScenarioData[] GetOutcomeScenariosForSingleOutput(Rule rule)
		{
			if (ShouldHaveOutcomesAsOutputPath(rule))
			{
				// Each outcome is named after a RuleOutputPath enum member and carries the logical
				// output description.
				return Enum
					.GetNames(typeof(RuleOutputPath))
					.Select(outputPath => new OutcomeScenarioData(outputPath, new[] { RuleUtilities.GetLogicalOutputDataDescription() }))
					.ToArray();
			}

			var dataDescription = rule.MultipleOutputDataDescriptions[0].CloneData();
			dataDescription.Name = "Result";
			return new[] { new OutcomeScenarioData(DONE_OUTCOME_NAME, new[] { dataDescription }) };
		}

		internal static bool ShouldHaveOutcomesAsOutputPath(Rule rule)
		{
			// The && short-circuits, so index 0 is read only after both earlier checks pass.
			return rule.CanExtractSingleOutputValue() && rule.HasMissingOutput && rule.MultipleOutputDataDescriptions[0].Type.GetNativeType() == typeof(Boolean);
		}
	}
}
