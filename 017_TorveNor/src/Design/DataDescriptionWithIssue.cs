/*
 * Pairs a data description with an optional validation issue, copying the five descriptive values
 * of an existing description through the base constructor. Equality adds the issue to the base
 * comparison, and the text form shows the name with its issue, using "n/a" for a missing name.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design
{
    /// <summary>
    /// Wrapper for data description that allows attaching validation issues
    /// </summary>
    [DataContract]
    public class DataDescriptionWithIssue : DataDescription
    {
        [DataMember]
        public ValidationIssue Issue { get; set; }

        public DataDescriptionWithIssue(DataDescription dataDescription) :
            base(dataDescription.Type, dataDescription.Name, dataDescription.IsList, dataDescription.CanBeNull, dataDescription.IsReadOnly)
        {
        }

        public DataDescriptionWithIssue(DataDescription dataDescription, ValidationIssue issue)
            : this(dataDescription)
        {
            Issue = issue;
        }

        public override bool Equals(object obj)
        {
            var right = obj as DataDescriptionWithIssue;

            if (right == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            // The static object.Equals treats two null issues as equal and a single null as
            // unequal, so descriptions without issues still match each other.
            return Equals(Issue, right.Issue);
        }

        public override string ToString()
        {
            string issue = Issue != null ? Issue.ToString() : "no issue";
            return (Name ?? "n/a") + " - " + issue;
        }
    }
}
