/*
 * A rule that flags only null values. Empty strings, zero and empty collections all pass. When the
 * value is null it returns one issue with a translated message and the configured break level,
 * Fatal by default. A blank custom message falls back to the default text built around the
 * property name.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    /// <summary>
    /// This rule validates that the property its applied to is not null.
    /// </summary>
    public class NullRuleAttribute : RuleAttribute
    {
        private string errorMessage;
        private BreakLevel level = BreakLevel.Fatal;
        /// <summary>
        /// Creates string rule with default message.
        /// </summary>
        public NullRuleAttribute()
        {
        }

        /// <summary>
        /// Creates string rule with specified error mesasge.
        /// </summary>
        public NullRuleAttribute(string errorMessage)
        {
            // Stored as given and translated only when an issue is created.
            this.errorMessage = errorMessage;
        }

        /// <summary>
        /// Creates string rule with specified error message and break level.
        /// </summary>
        public NullRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <summary>
        /// Creates string rule with default message.
        /// </summary>
        public NullRuleAttribute(BreakLevel level)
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
        /// This rule checks if the value passed in is null.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (value == null)
            {
                // Null, "" and whitespace-only custom messages all fall back to the default text,
                // the same outcome EmptyStringRule gets from IsNullOrWhiteSpace.
                if (this.ErrorMessage == null || this.ErrorMessage.Trim() == String.Empty)
                {
                    string message = Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be supplied");
                    // The message goes first and the second argument is "", the same order
                    // EmptyStringRule uses.
                    return new ValidationIssue[] { new ValidationIssue(message, "", this.Level) };
                }
                else
                {
                    // The custom message is translated before use.
                    string message = Translation.Translate(this.ErrorMessage);
                    return new ValidationIssue[] { new ValidationIssue(message, "", this.Level) };
                }
            }

            // Null means the value is present.
            return null;
        }
    }
}
