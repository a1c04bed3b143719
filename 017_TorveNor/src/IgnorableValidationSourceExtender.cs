/*
 * Applies a source's ignored-validation settings to a batch of issues. The issues are materialised
 * once and grouped by their internal sourceId, and each group is handed with its key to the object
 * returned by GetIgnoredValidations. A fresh array copy is returned.
 */
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor
{
    public static class IgnorableValidationSourceExtender
    {
        public static ValidationIssue[] ProcessValidationIssues(this IIgnorableValidationSource validationSource, IEnumerable<ValidationIssue> issues)
        {
            var ignoredList = validationSource.GetIgnoredValidations();

            // Reuses the argument when it is already an array, so a lazy sequence is enumerated
            // only once and both the grouping and the returned copy see the same issue objects.
            ValidationIssue[] processedIssues =
                (issues as ValidationIssue[] ??
                    issues.ToArray());

            foreach (var issueGroup in processedIssues.GroupBy(issue => issue.sourceId))
            {
                ignoredList.ProcessValidationIssues(issueGroup.Key, issueGroup);
            }

            return processedIssues.ToArray();
        }
    }
}
