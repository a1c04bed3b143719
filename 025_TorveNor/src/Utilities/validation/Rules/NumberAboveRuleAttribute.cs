using System;

namespace TorveNor.Utilities.validation.Rules
{
    /// <summary>
    /// Used to check if a number value is above a threshold
    /// </summary>
    public class NumberAboveRuleAttribute : RuleAttribute
    {
        protected string errorMessage;
        protected decimal minimumLevel;
        protected BreakLevel level = BreakLevel.Fatal;

        /// <param name="minimumLevel">The minimum value an object's property can be</param>
        /// <summary>
        /// Constructor for the number above rule
        /// </summary>
        public NumberAboveRuleAttribute(decimal minimumLevel)
        {
            this.minimumLevel = minimumLevel;
        }

        /// <param name="minimumLevel">The minimum value an object's property can be</param>
        /// <summary>
        /// Constructor for the number above rule
        /// </summary>
        public NumberAboveRuleAttribute(int minimumLevel)
        {
            this.minimumLevel = minimumLevel;
        }


        /// <param name="minimumLevel">The minimum value an object's property can be</param>
        /// <param name="errorMessage">The message to show if the number is less than the minimum number</param>
        /// <summary>
        /// Constructor for the number above rule
        /// </summary>
        public NumberAboveRuleAttribute(int minimumLevel, string errorMessage)
        {
            this.minimumLevel = minimumLevel;
            this.errorMessage = errorMessage;
        }


        /// <param name="minimumLevel">The minimum value an object's property can be</param>
        /// <param name="errorMessage">The message to show if the number is less than the minimum number</param>
        /// <param name="level">How to break if the number is too small</param>
        /// <summary>
        /// Constructor for the number above rule
        /// </summary>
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

        /// <summary>
        /// The boundary is exclusive, so a value equal to the minimum fails. For example, with a
        /// minimum of 0, a value of 0 fails and 0.01 passes.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            Decimal doubleValue;
            try
            {
                // Convert.ToDecimal turns null into 0, so a null value is compared as 0 rather
                // than rejected. Unconvertible values are rethrown with a translated message.
                doubleValue = System.Convert.ToDecimal(value);
            }
            catch (Exception ex)
            {
                throw new Exception(Translation.Translate("type must be a number"),ex);
            }
            if (doubleValue <= minimumLevel)
            {
                // Only a null message falls back to the generated text, which includes the minimum
                // value.
                if (ErrorMessage == null)
                {
                    return new ValidationIssue[]
                                    {new ValidationIssue(name, 
                                                         Translation.Translate("Property") + " " + 
                                                         name + " " + 
                                                         Translation.Translate("must be greater than") + " " +
                                                         minimumLevel.ToString(), this.Level)};
                }
                else
                {
                    return new ValidationIssue[] { new ValidationIssue(name, this.ErrorMessage, this.Level) };
                }
            }
            else
            {
                return null;
            }
        }
    }


}
