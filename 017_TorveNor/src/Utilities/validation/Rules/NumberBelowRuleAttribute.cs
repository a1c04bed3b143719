/*
 * Validation rule attribute that rejects a numeric value equal to or greater than a configured
 * maximum, returning one issue at the configured break level, which defaults to Fatal.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NumberBelowRuleAttribute : RuleAttribute
    {
        public NumberBelowRuleAttribute(decimal maximumLevel)
        {
            this.maximumLevel = maximumLevel;
        }
        /// <summary>
        /// An int maximum is widened to decimal, so all comparisons happen in decimal.
        /// </summary>
        public NumberBelowRuleAttribute(int maximumLevel)
        {
            this.maximumLevel = maximumLevel;
        }
        public NumberBelowRuleAttribute(decimal maximumLevel, string errorMessage)
        {
            this.maximumLevel = maximumLevel;
            this.errorMessage = errorMessage;
        }
        public NumberBelowRuleAttribute(decimal maximumLevel, string errorMessage, BreakLevel level)
        {
            this.maximumLevel = maximumLevel;
            this.errorMessage = errorMessage;
            this.level = level;
        }

        private BreakLevel level = BreakLevel.Fatal;
        private string errorMessage;
        private decimal maximumLevel;


        public BreakLevel Level
        {
            get
            {
                return level;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            decimal num;
            try
            {
                // A value that Convert.ToDecimal cannot handle is reported by throwing, not as a
                // validation issue.
                num = Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new LoggedException(Translation.Translate("type must be a number"), ex);
            }
            // The bound is exclusive: with maximum 10, the value 9.99 passes and 10 fails.
            if (num >= maximumLevel)
            {
                if (ErrorMessage == null)
                {
                    // Without a custom message the generated text fills both issue fields; with
                    // one, the property name and the custom message are used.
                    string msg = string.Format("Value nust be less than {0}", maximumLevel);
                    return new ValidationIssue[1] { new ValidationIssue(msg, msg, Level) };
                }
                else
                {
                    return new ValidationIssue[1] { new ValidationIssue(name, ErrorMessage, Level) };
                }
            }
            // Null, not an empty array, means the value passed.
            return null;
        }
    }
}
