/*
 * String editor whose Convert turns any non-null value into a Guid from its string form. Its
 * validation adds a fatal issue when that string does not parse.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Validation;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class GUIDEditorAttribute : StringEditorAttribute
    {
        public override object Convert(Type targetType, object value)
        {
            // Guid.Parse throws FormatException on text that is not a Guid, and null maps to
            // Guid.Empty.
            if (value != null)
                return Guid.Parse(value+"");
            else
                return Guid.Empty;
        }

        public override ValidationIssue[] GetValidationIssues(object value, DataDescription data)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues(value, data) ?? new ValidationIssue[0]);

            Guid guid;
            // null + "" is an empty string, so a null value always fails this check and gets the
            // issue.
            if (!Guid.TryParse(value + "", out guid))
                issues.Add(new ValidationIssue(this, "Not a valid Guid.", "", BreakLevel.Fatal, data.Name));
        
            return issues.ToArray();
        }
    }
}
