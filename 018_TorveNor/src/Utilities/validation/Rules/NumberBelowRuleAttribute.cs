/*
 * Validation rule attribute that requires a number strictly less than a maximum. The value is
 * converted to decimal and compared, giving one issue at the configured level or null. Only the
 * int constructor can be used in attribute syntax, since decimal is not a valid attribute
 * parameter type.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NumberBelowRuleAttribute : RuleAttribute
    {
        private string errorMessage;
        private decimal maximumLevel;
        private BreakLevel level = BreakLevel.Fatal;

        public NumberBelowRuleAttribute(decimal maximumLevel)
        {
            this.maximumLevel = maximumLevel;
        }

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

        public BreakLevel Level
        {
            get { return this.level; }
        }
        public string ErrorMessage
        {
            get { return this.errorMessage; }
        }

        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            decimal valueDecimal;
            try
            {
                // Null converts to 0, so a missing value passes any positive maximum.
                valueDecimal = Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new Exception(Translation.Translate("type must be a number"), ex);
            }
            // Equality fails: with a maximum of 100, a value of 100 gives an issue while 99.9
            // passes.
            if (valueDecimal >= this.maximumLevel)
            {
                // The default issue puts "Provide a valid value for" plus the name in the first
                // slot and fixed, untranslated text in the second. A custom message keeps the name
                // first.
                if (this.ErrorMessage == null)
                    return new ValidationIssue[]{ new ValidationIssue(
                            string.Format("Provide a valid value for {0}", name),
                            "Property value has exceeded the permissible limit",
                            this.Level)
                    };
                else
                    return new ValidationIssue[] { new ValidationIssue(
                        name,
                        this.ErrorMessage,
                        this.Level)
                    };
            }
            else
                return null;
        }
    }
}
