/*
 * Keeps a persisted list of validation issues that were marked as ignored; the array is the stored
 * writable value. Add and Remove build a new array and treat a null array as empty.
 * ProcessValidationIssues compares the entries stored for one source against a new set of issues.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design
{
    [Writable]
    public class IgnoredValidationList : Design.ConfigurationStorage.IReadComplete
    {
        [WritableValue]
        ValidationIssue[] ignoredIssues;


        public IgnoredValidationList()
        {
        }

        public void AddIgnoredIssue(ValidationIssue issue)
        {
            this.ignoredIssues = (this.ignoredIssues ?? new ValidationIssue[0]).Concat(new[] { issue }).ToArray();
        }

        public void RemoveIgnoredIssue(ValidationIssue issue)
        {
            this.ignoredIssues = (this.ignoredIssues ?? new ValidationIssue[0]).Where(v => !v.Matches(issue)).ToArray();
        }

        public void ReadComplete()
        {
        }

        /// <summary>
        /// Stored entries for sourceId survive only when a new issue matches them; that new issue
        /// then takes their place and is flagged IsIgnored. Entries from other sources are kept
        /// unchanged. Example: if A and B are stored for source s and the new issues are A2 (which
        /// matches A) and C, the list keeps A2, drops B, and only A2 is flagged.
        /// </summary>
        public void ProcessValidationIssues(string sourceId, IEnumerable<ValidationIssue> issues)
        {
            // A null source id is compared as empty.
            sourceId = sourceId ?? string.Empty;
            var previouslyIgnoredIssues = new List<ValidationIssue>();
            var updatedIgnoredIssues = new List<ValidationIssue>();
            foreach (var ignoredIssue in this.ignoredIssues ?? new ValidationIssue[0])
            {
                if (ignoredIssue.sourceId == sourceId)
                    previouslyIgnoredIssues.Add(ignoredIssue);
                else
                    updatedIgnoredIssues.Add(ignoredIssue);
            }

            foreach (var issue in issues ?? new ValidationIssue[0])
            {
                if (previouslyIgnoredIssues.FirstOrDefault(i => i.Matches(issue)) != null)
                {
                    updatedIgnoredIssues.Add(issue);
                    issue.IsIgnored = true;
                }
            }
            // Distinct with the match comparer keeps only the first of several issues that match
            // one another.
            this.ignoredIssues = updatedIgnoredIssues.Distinct(ValidationIssue.MATCH_COMPARER).ToArray();
        }
    }
}
