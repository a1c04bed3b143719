/*
 * Two extension helpers over issue sequences. GetWorstBreakLevel ranks Fatal above Warning and
 * otherwise returns Ignored, including for an empty sequence. ChangeReferenceProperty sets the
 * property on each issue in place and returns the same sequence. For a lazily built sequence,
 * enumerating it again may produce fresh issues without the change.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorveNor
{
    internal static class ValidationUtilities
    {
        internal static BreakLevel GetWorstBreakLevel(this IEnumerable<ValidationIssue> issues)
        {
            // Materialises the sequence once, so the two Any scans do not enumerate a lazy source
            // twice.
            ValidationIssue[] issueArray = issues as ValidationIssue[] ?? issues.ToArray();

            if (issueArray.Any(item => item.Level == BreakLevel.Fatal))
            {
                return BreakLevel.Fatal;
            }

            if (issueArray.Any(item => item.Level == BreakLevel.Warning))
            {
                return BreakLevel.Warning;
            }

            return BreakLevel.Ignored;
        }

        internal static IEnumerable<ValidationIssue> ChangeReferenceProperty(this IEnumerable<ValidationIssue> issues, string newReferenceProperty)
        {
            if (issues == null)
                return null;

            foreach (ValidationIssue issue in issues)
            {
                issue.ReferenceProperty = newReferenceProperty;
            }
            return issues;
        }
    }
}
