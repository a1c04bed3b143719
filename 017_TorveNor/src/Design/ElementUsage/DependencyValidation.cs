/*
 * Compares the inputs and outcomes a designed element declares against the copy stored in an
 * element usage, and turns each difference into a result entry with a severity.
 * CompareDataDescriptions and CompareOutcomes pass the usage side first and the current side
 * second to ArrayUtilities.GetDifferences, then drop plain Moved entries. ValidateInputs and
 * ValidateOutcomes walk those differences, attach an issue per name, then append current entries
 * that had no difference. ValidateOutcomes reuses ValidateInputs for the output data of a modified
 * outcome.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.ElementUsage
{
    internal static class DependencyValidation
    {
        internal const string INPUT_REMOVED_REASON = "Input was removed";
        internal const string INPUT_ADDED_REASON = "Input was added";
        internal const string INPUT_MODIFIED_REASON = "Input was modified";
        /// <summary>
        /// Items pair up by Name and count as modified when EqualsWithoutReadonlyCheck fails. A
        /// null array counts as empty. A change of position alone yields nothing, because Moved
        /// differences are filtered out.
        /// </summary>
        internal static IEnumerable<Difference<DataDescription>> CompareDataDescriptions(DataDescription[] inputData, DataDescription[] usageInputData)
        {
            return ArrayUtilities.GetDifferences(usageInputData ?? Array.Empty<DataDescription>(),
                                    inputData ?? Array.Empty<DataDescription>(),
                                    (first, second) => first.Name == second.Name,
                                    (first, second) => !first.EqualsWithoutReadonlyCheck(second))
                    .Where(p => p.Type != DifferenceType.Moved);
        }
        /// <summary>
        /// Returns one entry per name. Changed names carry an issue and unchanged current inputs
        /// carry none. Removed inputs are only a Warning, while added or modified ones are Fatal.
        /// </summary>
        internal static DataDescriptionWithIssue[] ValidateInputs(DataDescription[] inputData, DataDescription[] usageInputData)
        {
            List<DataDescriptionWithIssue> result = new();

            foreach(Difference<DataDescription> inputDifference in CompareDataDescriptions(inputData, usageInputData))
            {
                // Prefers the current-side item, so a modified input reports its new definition. A
                // removed input only has the usage-side item.
                DataDescription input = (inputDifference.Second ?? inputDifference.First);
                if (input == null)
                    continue;

                ValidationIssue issue = null;
                switch (inputDifference.Type)
                {
                    case DifferenceType.Removed:
                        issue = new(INPUT_REMOVED_REASON) { Level = BreakLevel.Warning };
                        break;
                    case DifferenceType.Added:
                        issue = new(INPUT_ADDED_REASON) { Level = BreakLevel.Fatal };
                        break;
                    case DifferenceType.Modified:
                    case DifferenceType.MovedAndModified:
                        issue = new(INPUT_MODIFIED_REASON) { Level = BreakLevel.Fatal };
                        break;
                }

                // Keeps the first entry per name, so a name that appears in several differences is
                // reported once.
                if(result.All(vd => vd.Name != input.Name))
                    result.Add(new(input, issue));
            }

            // Adds current inputs with no difference and no issue. Names already reported are
            // skipped. Example: current {A, B}, usage {A}, where B comes back as Added: B gets a
            // Fatal issue and A is appended here without one.
            foreach (DataDescription input in inputData ?? Array.Empty<DataDescription>())
            {
                if (result.All(vd => vd.Name != input.Name))
                    result.Add(new(input));
            }
            return result.ToArray();
        }


        internal const string OUTCOME_REMOVED_REASON = "Outcome was removed";
        internal const string OUTCOME_ADDED_REASON = "Outcome was added";
        internal const string OUTCOME_MODIFIED_REASON = "Outcome was modified";

        /// <summary>
        /// Outcomes pair up by ExitPointName. An outcome counts as modified when its OutputData
        /// yields any non-Moved difference.
        /// </summary>
        internal static IEnumerable<Difference<OutcomeScenarioData>> CompareOutcomes(OutcomeScenarioData[] outcomes, OutcomeScenarioData[] usageOutcomes)
        {
            return ArrayUtilities.GetDifferences(usageOutcomes ?? Array.Empty<OutcomeScenarioData>(),
                                    outcomes ?? Array.Empty<OutcomeScenarioData>(),
                                    (first, second) => first.ExitPointName == second.ExitPointName,
                                    (first, second) => CompareDataDescriptions(first.OutputData, second.OutputData).Any())
                    .Where(p => p.Type != DifferenceType.Moved);
        }

        /// <summary>
        /// Unlike inputs, a removed outcome is Fatal and an added one only a Warning.
        /// </summary>
        internal static OutcomeScenarioWithIssue[] ValidateOutcomes(OutcomeScenarioData[] outcomes, OutcomeScenarioData[] usageOutcomes)
        {
            List<OutcomeScenarioWithIssue> result = new();

            foreach (Difference<OutcomeScenarioData> oo in CompareOutcomes(outcomes, usageOutcomes))
            {
                OutcomeScenarioData outcome = (oo.Second ?? oo.First);
                if (outcome == null)
                    continue;

                ValidationIssue issue = null;
                DataDescriptionWithIssue[] outputDataWithIssues = null;
                switch (oo.Type)
                {
                    case DifferenceType.Removed:
                        issue = new(OUTCOME_REMOVED_REASON) { Level = BreakLevel.Fatal };
                        break;
                    case DifferenceType.Added:
                        issue = new(OUTCOME_ADDED_REASON) { Level = BreakLevel.Warning };
                        break;
                    case DifferenceType.Modified:
                    case DifferenceType.MovedAndModified:
                        // Current outputs go in as inputData and usage outputs as usage data, the
                        // same order the comparison uses, so each output gets its own input-style
                        // issue.
                        outputDataWithIssues = ValidateInputs(oo.Second?.OutputData, oo.First?.OutputData);
                        issue = new(OUTCOME_MODIFIED_REASON) { Level = BreakLevel.Fatal };
                        break;
                }

                if (result.All(vo => vo.ExitPointName != outcome.ExitPointName))
                    result.Add(new()
                    {
                        OutputData = outputDataWithIssues ?? outcome.OutputData?.Select(o => new DataDescriptionWithIssue(o)).ToArray(),
                        ExitPointName = outcome.ExitPointName,
                        Issue = issue
                    });
            }

            // Appends unchanged current outcomes with no issue, keyed by ExitPointName.
            foreach (OutcomeScenarioData outcome in outcomes ?? Array.Empty<OutcomeScenarioData>())
            {
                if (result.All(r => r.ExitPointName != outcome.ExitPointName))
                    result.Add(new()
                    {
                        OutputData = outcome.OutputData?.Select(o => new DataDescriptionWithIssue(o)).ToArray(),
                        ExitPointName = outcome.ExitPointName
                    });
            }
            return result.ToArray();
        }
    }
}
