/*
 * Flags date format strings that contain an uppercase Y or a doubled uppercase D and returns one
 * warning-level issue for them. Empty strings and non-string values give null, which means no
 * issue.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public class DateFormatWarningAttribute : RuleAttribute
    {
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            string strVal = value as string;

            if (!string.IsNullOrEmpty(strVal))
            {
                // Matching is case-sensitive, so 'yyyy-MM-dd' passes while 'YYYY' or 'DD' triggers
                // the warning.
                if (strVal.Contains("Y") || strVal.Contains("DD"))
                {
                    return new[]
                    { 
                        new ValidationIssue(
                            "Possible bad format string", 
                            "Use 'yyyy', not 'YYYY' for Year and 'dd' not 'DD' for Day", 
                            BreakLevel.Warning)
                    };
                }
            }
            return null;
        }
    }
}
