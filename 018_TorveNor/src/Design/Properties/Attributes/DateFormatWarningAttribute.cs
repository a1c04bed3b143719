/*
 * Validation rule that warns when a format string contains an uppercase Y or the pair DD, for
 * example "YYYY-MM-dd" warns and "yyyy-MM-dd" does not.
 */
using System;
using System.Linq;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Properties.Attributes
{
    public class DateFormatWarningAttribute : RuleAttribute
    {
        public override TorveNor.Design.Properties.ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            string format = value as string;
            if (!String.IsNullOrEmpty(format))
            {
                if (format.Contains("Y") || format.Contains("DD"))
                { 
                    return new ValidationIssue[] {new ValidationIssue("Possible bad format string", "Use 'yyyy', not 'YYYY' for Year and 'dd' not 'DD' for Day", BreakLevel.Warning)};
                }
            }
            // Null means there is no issue, including for null or empty input.
            return null;
        }
    }
}
