/*
 * Describes one outcome scenario by exit point name, with an optional validation issue and its
 * output data descriptions, and supports ordering by name and value equality.
 */
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design
{
    [DataContract]
    public class OutcomeScenarioWithIssue : IComparable
    {
        [DataMember]
        public string ExitPointName { get; set; }

        [DataMember]
        public ValidationIssue Issue { get; set; }

        [DataMember]
        public DataDescriptionWithIssue[] OutputData { get; set; }

        public int CompareTo(object obj)
        {
            // An object of another type makes this cast throw.
            OutcomeScenarioWithIssue right = (OutcomeScenarioWithIssue)obj;
            if (this.ExitPointName == null || right.ExitPointName == null)
            {
                return 0;
            }
            // Ordinal comparison orders by character code, so uppercase names sort before
            // lowercase ones.
            return string.Compare(this.ExitPointName, right.ExitPointName, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            OutcomeScenarioWithIssue right = obj as OutcomeScenarioWithIssue;

            if (right == null)
            {
                return false;
            }

            // Names are compared case-sensitively before the issue and output data are checked.
            if (this.ExitPointName != right.ExitPointName)
            {
                return false;
            }

            if (!Equals(this.Issue, right.Issue))
            {
                return false;
            }

            return ArrayUtilities.AreArraysEqualWithSorting(this.OutputData, right.OutputData, true, true);
        }

        public override string ToString()
        {
            string issue = Issue != null ? Issue.ToString() : "no issue";
            return ExitPointName + " - " + issue;
        }
    }
}
