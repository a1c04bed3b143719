/*
 * Validation rule attribute that requires a number strictly greater than a minimum. The value is
 * converted to decimal and compared, giving one issue at the configured level or null. Its fields
 * are protected because NumberNotEqualRuleAttribute reuses them, treating minimumLevel as the
 * forbidden value.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NumberAboveRuleAttribute : RuleAttribute
    {
        protected string errorMessage;
        protected decimal minimumLevel;
        protected BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// decimal is not a valid attribute parameter type, so this overload is callable only from
        /// code. [NumberAboveRule(0)] binds to the int overload.
        /// </summary>
        public NumberAboveRuleAttribute(decimal minimumLevel)
        {

            this.minimumLevel = minimumLevel;
        }

        public NumberAboveRuleAttribute(int minimumLevel)
        {       
            this.minimumLevel = minimumLevel;
        }

        public NumberAboveRuleAttribute(int minimumLevel, string errorMessage)
        {
            this.minimumLevel = minimumLevel;
            this.errorMessage = errorMessage;
        }

        public NumberAboveRuleAttribute(decimal minimumLevel, string errorMessage, BreakLevel level)
        {
            this.minimumLevel = minimumLevel;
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
                // Convert.ToDecimal turns null into 0 and parses numeric strings, so a missing
                // value is checked as 0.
                valueDecimal = Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new Exception(Translation.Translate("type must be a number"), ex);
            }
            // Equality fails: with a minimum of 0, a value of 0 gives an issue while 0.01 passes.
            if (valueDecimal <= this.minimumLevel)
            {
                // The generated message states the minimum. A custom message replaces it, with the
                // name still first.
                if (this.ErrorMessage == null)
                    return new ValidationIssue[]{ new ValidationIssue(
                            name,
                            Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be greater than") + " " + this.minimumLevel,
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
