/*
 * Rejects a number equal to one fixed value, reusing the parent rule's constructors and fields,
 * with the stored minimumLevel acting as the forbidden value.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NumberNotEqualRuleAttribute : NumberAboveRuleAttribute
    {
        private string reason;

        public NumberNotEqualRuleAttribute(decimal value) : base(value) { }
        public NumberNotEqualRuleAttribute(int value) : base(value) { }
        public NumberNotEqualRuleAttribute(int value, string errorMessage) : base(value, errorMessage) { }
        public NumberNotEqualRuleAttribute(decimal value, string errorMessage, BreakLevel level) : base(value, errorMessage, level) { }

        public NumberNotEqualRuleAttribute(decimal value, string reason, string errorMessage, BreakLevel level) : this(value, errorMessage, level)
        {
            this.reason = reason;
        }

        /// <summary>
        /// The int-and-message base constructor takes no level, so level is set here after
        /// chaining.
        /// </summary>
        public NumberNotEqualRuleAttribute(int value, string reason, string errorMessage, BreakLevel level) : this(value, errorMessage)
        {
            this.reason = reason;
            this.level = level;
        }

        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            Decimal doubleValue;
            try
            {
                // Numeric types and numeric strings convert; null becomes 0; anything else is
                // rethrown with a translated message and the original as inner exception.
                doubleValue = Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new Exception(Translation.Translate("type must be a number"), ex);
            }
            // Only exact equality fails: with value 0, an input of "0" or 0.0 gives an issue,
            // while 0.5 or -1 returns null.
            if (doubleValue == minimumLevel)
            {
                // The constructor's reason, or else a translated "Value cannot be" plus the
                // number, fills the issue's first argument in both branches.
                var computedReason = reason ?? $"{Translation.Translate("Value cannot be")} {minimumLevel}";

                if (ErrorMessage == null)
                {
                    return new[]
                    {
                        new ValidationIssue(computedReason,
                            $"{Translation.Translate("Property")} {name} {Translation.Translate("must be different than")} {minimumLevel}",
                            this.Level)
                    };
                }
                else
                {
                    return new[] { new ValidationIssue(computedReason, this.ErrorMessage, this.Level) };
                }
            }
            else
            {
                return null;
            }
        }
    }
}
