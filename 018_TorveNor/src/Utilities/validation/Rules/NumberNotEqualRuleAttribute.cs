/*
 * Validation rule attribute that rejects one exact number. It inherits NumberAboveRuleAttribute's
 * fields and uses minimumLevel as the forbidden value, overriding RunRule with an equality test.
 * An optional reason replaces the issue's first slot.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NumberNotEqualRuleAttribute : NumberAboveRuleAttribute
    {
        /// <summary>
        /// When set, this is used as the issue's first slot in place of the generated "Value cannot
        /// be" text.
        /// </summary>
        private string reason;

        public NumberNotEqualRuleAttribute(decimal value)
            : base(value)
        { }

        public NumberNotEqualRuleAttribute(int value)
            : base(value)
        { }

        public NumberNotEqualRuleAttribute(int value, string errorMessage)
            : base(value, errorMessage)
        { }

        public NumberNotEqualRuleAttribute(decimal value, string errorMessage, BreakLevel level)
            : base(value, errorMessage, level)
        { }

        public NumberNotEqualRuleAttribute(decimal value, string reason, string errorMessage, BreakLevel level)
            : this(value, errorMessage, level)
        {
            this.reason = reason;
        }

        /// <summary>
        /// No int base constructor takes a level, so the level is assigned directly after chaining.
        /// </summary>
        public NumberNotEqualRuleAttribute(int value, string reason, string errorMessage, BreakLevel level)
            : this(value, errorMessage)
        {
            this.reason = reason;
            this.level = level;
        }

        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            decimal valueDecimal;
            try
            {
                // Null converts to 0, so with a forbidden value of 0 a missing value gives an
                // issue.
                valueDecimal = Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new Exception(Translation.Translate("type must be a number"), ex);
            }
            // Decimal equality ignores scale, so 5 and 5.0 both match a forbidden 5.
            if (valueDecimal == this.minimumLevel)
            {
                // Without a reason and with a forbidden value of 0, the first slot reads "Value
                // cannot be 0".
                string msg = this.reason ?? (Translation.Translate("Value cannot be") + " " + this.minimumLevel);

                // Without a custom message a generated description is used, with the configured Level.
                if (this.ErrorMessage == null)
                    return new ValidationIssue[]{ new ValidationIssue(
                            msg,
                           Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be different than") + " " + this.minimumLevel,
                           this.Level)
                    };
                else
                    return new ValidationIssue[] { new ValidationIssue(
                        msg,
                        this.ErrorMessage,
                        this.Level)
                    };
            }
            else
                return null;
        }
    }
}
