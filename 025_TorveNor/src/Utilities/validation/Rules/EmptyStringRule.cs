using TorveNor;

namespace TorveNor.Utilities.validation.Rules
{
    /// <summary>
    /// The empty string rule is used to determine if a string value is empty
    /// </summary>
    public class EmptyStringRule : RuleAttribute
    {
        private string errorMessage;
        private BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// The string empty rule is used to determine if a string value is empty
        /// </summary>
        public EmptyStringRule() { }

        /// <param name="errorMessage">The error message that will be displayed if the string is empty</param>
        /// <summary>
        /// The string empty rule is used to determine if a string value is empty
        /// </summary>
        public EmptyStringRule(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        /// <param name="errorMessage">The error message that will be displayed if the string is empty</param>
        /// <param name="level">The way to break if the string is empty</param>
        /// <summary>
        /// The string empty rule is used to determine if a string value is empty
        /// </summary>
        public EmptyStringRule(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <param name="level">The way to break if the string is empty</param>
        /// <summary>
        /// The string empty rule is used to determine if a string value is empty
        /// </summary>
        public EmptyStringRule(BreakLevel level)
        {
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

        /// <summary>
        /// Null, empty and whitespace-only text fail. The issue carries the message in its first
        /// argument and an empty second argument, the reverse of the order used by most other
        /// rules.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                // An empty or whitespace message falls back to the generated text, and a custom
                // message is passed through Translation.Translate.
                if (string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    return new ValidationIssue[]
                               {new ValidationIssue(	Translation.Translate("Property") + " " +  name + " " +
                                                        Translation.Translate("must be supplied"),
                                                        ""
                                                        , this.Level)};
                }
                else
                {
                    return new ValidationIssue[] { new ValidationIssue(Translation.Translate(this.ErrorMessage), "", this.Level) };
                }
            }
            else
            {
                return null;
            }
        }
    }
}
