using System;

namespace TorveNor.Utilities.validation.Rules
{

    /// <summary>
    /// The number below rule is used to make sure that an objects' property's value is not greater than or equal to some number.  This rule class also valdidates whether the object's property is a number
    /// </summary>
    public class NumberBelowRuleAttribute : RuleAttribute
    {
        private string errorMessage;
        private decimal maximumLevel;
        private BreakLevel level = BreakLevel.Fatal;

        /// <param name="maximumLevel">The max level of the property</param>
        /// <summary>
        /// Constructor for the number below rule
        /// </summary>
        public NumberBelowRuleAttribute(decimal maximumLevel)
        {
            this.maximumLevel = maximumLevel;
        }

        /// <param name="maximumLevel">The max level of the property</param>
        /// <summary>
        /// Constructor for the number below rule
        /// </summary>
        public NumberBelowRuleAttribute(int maximumLevel)
        {
            this.maximumLevel = maximumLevel;
        }

        /// <param name="maximumLevel">The max level of the property</param>
        /// <param name="errorMessage">The error message the user will see if the property being tested is greator than or equal to the max property</param>
        /// <summary>
        /// Constructor for the number below rule
        /// </summary>
        public NumberBelowRuleAttribute(decimal maximumLevel, string errorMessage)
        {
            this.maximumLevel = maximumLevel;
            this.errorMessage = errorMessage;
        }

        /// <param name="maximumLevel">The max level of the property</param>
        /// <param name="errorMessage">The error message the user will see if the property being tested is greator than or equal to the max property</param>
        /// <param name="level">How to break the rule</param>
        /// <summary>
        /// Constructor for the number below rule
        /// </summary>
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

        /// <summary>
        /// The maximum is exclusive, so a value equal to it fails. For example, with a maximum of
        /// 100, a value of 100 fails and 99.99 passes.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            Decimal doubleValue;
            try
            {
                // A null value converts to 0 and is compared as a number.
                doubleValue = System.Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new Exception(Translation.Translate("type must be a number"),ex);
            }
            if (doubleValue >= maximumLevel)
            {
                if (ErrorMessage == null)
                {
                    // This default text is not passed through Translation.Translate, unlike the
                    // other rules.
                    return new ValidationIssue[] { new ValidationIssue(string.Format("Provide a valid value for {0}",name), "Property value has exceeded the permissible limit", this.Level) };
                }
                else
                {
                    return new ValidationIssue[] { new ValidationIssue(name, this.ErrorMessage, this.Level) };
                }
            }
            else
                return null;
        }
    }
}
