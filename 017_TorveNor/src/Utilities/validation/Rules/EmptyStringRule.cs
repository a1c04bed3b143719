/*
 * A rule that flags null values and values whose ToString() is empty or whitespace-only. It
 * returns a one-element issue array with a translated message and the configured break level
 * (Fatal by default), or null when the value passes. A custom message is translated before use,
 * and a blank custom message counts as none, so the default text built around the property name is
 * used instead.
 */
namespace TorveNor.Utilities.validation.Rules
{
    /// <summary>
    /// This rule checks if the passed in value is an empty string.
    /// </summary>
    public class EmptyStringRule : RuleAttribute
    {
        private string errorMessage;
        private BreakLevel level = BreakLevel.Fatal;
        /// <summary>
        /// Creates string rule with default message.
        /// </summary>
        public EmptyStringRule()
        {
        }

        /// <summary>
        /// Creates string rule with specified error mesasge.
        /// </summary>
        public EmptyStringRule(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        /// <summary>
        /// Creates string rule with specified error message and break level.
        /// </summary>
        public EmptyStringRule(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <summary>
        /// Creates string rule with default message.
        /// </summary>
        public EmptyStringRule(BreakLevel level)
        {
            this.level = level;
        }

        /// <summary>
        /// gets the break level of this attribute.
        /// </summary>
        public BreakLevel Level
        {
            get
            {
                return level;
            }
        }

        /// <summary>
        /// gets the error message of this attribute.
        /// null means no error message was specified, default messages will be used.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// This rule checks if the passed in value is an empty string.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // Goes through ToString(), so non-string values are judged by their text. For example,
            // the number 0 gives "0" and passes, while an object whose ToString() returns " "
            // fails.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                // A whitespace-only custom message is treated as if none had been given.
                if (string.IsNullOrWhiteSpace(this.ErrorMessage))
                {
                    string message = Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be supplied");
                    // The message goes first and the second argument is "", the reverse of
                    // ArrayEmptyRuleAttribute, which passes the name first.
                    return new ValidationIssue[] { new ValidationIssue(message, "", this.Level) };
                }
                else
                {
                    // Unlike the array and conditional rules, this rule translates the custom
                    // message.
                    string message = Translation.Translate(this.ErrorMessage);
                    return new ValidationIssue[] { new ValidationIssue(message, "", this.Level) };
                }
            }

            // Null means the rule found no problem.
            return null;
        }
    }
}
