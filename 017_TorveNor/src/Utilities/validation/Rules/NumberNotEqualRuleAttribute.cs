/*
 * Validation rule attribute that rejects a number equal to one forbidden value, reusing the
 * constructors, message and level of its NumberAboveRuleAttribute base while overriding the check.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NumberNotEqualRuleAttribute : NumberAboveRuleAttribute
    {
        /// <summary>
        /// Optional text used as the issue's first field; when null, a translated Value cannot be
        /// text followed by the forbidden value is used.
        /// </summary>
        private string reason;

        public NumberNotEqualRuleAttribute(decimal value)
            : base(value)
        {
        }

        public NumberNotEqualRuleAttribute(int value)
            : base(value)
        {
        }

        public NumberNotEqualRuleAttribute(int value, string errorMessage)
            : base(value, errorMessage)
        {
        }

        public NumberNotEqualRuleAttribute(decimal value, string errorMessage, BreakLevel level)
            : base(value, errorMessage, level)
        { }

        public NumberNotEqualRuleAttribute(decimal value, string reason, string errorMessage, BreakLevel level)
            : this(value, errorMessage, level)
        {
            this.reason = reason;
        }

        /// <summary>
        /// Chains through the int and message constructor, then stores the reason and level
        /// directly.
        /// </summary>
        public NumberNotEqualRuleAttribute(int value, string reason, string errorMessage, BreakLevel level)
            : this(value, errorMessage)
        {
            this.reason = reason;
            this.level = level;
        }

        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            decimal num;
            try
            {
                num = Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new LoggedException(Translation.Translate("type must be a number"), ex);
            }
            // Comparison is exact decimal equality, so with forbidden value 0 an input of 0.0
            // fails and 0.01 passes.
            if (num == minimumLevel)
            {
                // "Value cannot be"
                string issueReason = reason ?? Translation.Translate("Value cannot be") + " " + minimumLevel;
                // Without a custom message the second field names the property, giving for example
                // Property Age must be different than 0 with the fixed words translated.
                if (ErrorMessage == null)
                {
                    // "Property", "must be different than"
                    return new ValidationIssue[1] { new ValidationIssue(issueReason, Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be different than") + " " + minimumLevel, Level) };
                }
                else
                {
                    return new ValidationIssue[1] { new ValidationIssue(issueReason, ErrorMessage, Level) };
                }
            }
            // Null signals that the value is allowed.
            return null;
        }
    }
}
