namespace TorveNor.Utilities.validation.Rules
{

    /// <summary>
    /// The NullRule is used to make sure an object is not null
    /// </summary>
    public class NullRuleAttribute : RuleAttribute
    {
        private string errorMessage;
        private BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// This rule is used to make sure an object passed in is not null
        /// </summary>
        public NullRuleAttribute() { }

        /// <param name="errorMessage">The error message that will be displayed if the object is null</param>
        /// <summary>
        /// This rule is used to make sure an object passed in is not null
        /// </summary>
        public NullRuleAttribute(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        /// <param name="errorMessage">The error message that will be displayed if the object is null</param>
        /// <param name="level">The way to break the rule if it the object passed in is null</param>
        /// <summary>
        /// This rule is used to make sure an object passed in is not null
        /// </summary>
        public NullRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <param name="level">The way to break the rule if it the object passed in is null</param>
        /// <summary>
        /// This rule is used to make sure an object passed in is not null
        /// </summary>
        public NullRuleAttribute(BreakLevel level)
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
        /// Only null fails. An empty string or an empty collection passes.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (value == null)
            {
                // A blank custom message counts as absent, and a custom message is passed through
                // Translation.Translate before use.
                if (string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    return new ValidationIssue[]
                               {new ValidationIssue(	Translation.Translate("Property") + " " +  name + " " +
                                                        Translation.Translate("must be supplied") , 
                                                        "", this.Level)};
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
