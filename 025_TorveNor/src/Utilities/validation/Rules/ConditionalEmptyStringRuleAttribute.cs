using System.Reflection;

namespace TorveNor.Utilities.validation.Rules
{

    /// <summary>
    /// The conditional empty string rule checks whether a parameter is empty depending on if a certain condition is met
    /// </summary>
    public class ConditionalEmptyStringRuleAttribute : RuleAttribute
    {
        private string errorMessage;
        private string fieldName;
        private BoolConditionalRuleType typeOfRule;
        private BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// Constructor for the Conditional Empty String Rule
        /// </summary>
        public ConditionalEmptyStringRuleAttribute()
        {
            
        }

        
        /// <param name="fieldName">The name of the property that will return a bool that determines whether to make sure the user has supplied all context forms</param>
        /// <param name="typeOfRule">Whether to make sure the user supplies all context forms if the bool is ture or if the user supplies all context forms if the bool is false</param>
        /// <summary>
        /// Constructor for the Conditional Empty String Rule
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(string fieldName, BoolConditionalRuleType typeOfRule)
        {
            this.fieldName = fieldName;
            this.typeOfRule = typeOfRule;
        }

        
        /// <param name="errorMessage">The error message that will be displayed if the string is empty</param>
        /// <summary>
        /// Constructor for the Conditional Empty String Rule
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        
        /// <param name="errorMessage">The error message that will be displayed if the string is empty</param>
        /// <param name="level">The way to break</param>
        /// <summary>
        /// Constructor for the Conditional Empty String Rule
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <param name="level">The way to break if the value fails</param>
        /// <summary>
        /// Constructor for the Conditional Empty String Rule
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(BreakLevel level)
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
        /// The value is checked only when the bool property named by fieldName matches typeOfRule.
        /// For example, with CheckIfTrue and the property returning false, any value passes.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // fieldName is set only by the two-argument constructor. With the other constructors
            // it stays null, and the rule is a plain empty-string check.
            PropertyInfo pi = this.fieldName == null ? null : owningObject.GetType().GetProperty(this.fieldName);
            if (pi == null && this.fieldName != null)
                throw new System.Exception(Translation.Translate("the method that gets the hide value is not valid")
                                                                 + 
                                                                 " : " + this.fieldName);
            else
            {
                // The property must return a non-null bool; a null or a non-bool value throws
                // rather than being treated as false.
                if (this.fieldName != null && (pi.GetValue(owningObject,null) == null || !(pi.GetValue(owningObject,null) is bool)))
                    throw new System.Exception(Translation.Translate("the property named") + " \"" + this.fieldName
                                               + "\" " + Translation.Translate("on component must return a bool"));
                else
                {
                    // The property getter runs up to three times here, so it should return the
                    // same value on each read.
                    if (this.fieldName == null || (( typeOfRule == BoolConditionalRuleType.CheckIfTrue) & 
                        ((bool)pi.GetValue(owningObject, null))) 
                        || 
                        (typeOfRule == BoolConditionalRuleType.CheckIfFalse && 
                        (!(bool)pi.GetValue(owningObject, null))))
                    {
                        // Emptiness is judged by ToString, so any non-string value whose text is
                        // non-empty passes. Whitespace-only strings also pass, unlike in
                        // EmptyStringRule.
                        if (value == null || value.ToString().Length == 0)
                        {
                            if (ErrorMessage == null)
                            {
                                return new ValidationIssue[]
                                           {
                                               new ValidationIssue(name,
                                                                   Translation.Translate("Property")+ " " + 
                                                                   name + " " +
                                                                   Translation.Translate("must be supplied"),
                                                                   this.Level)
                                           };
                            }
                            else
                            {
                                return new ValidationIssue[] { new ValidationIssue(name, this.ErrorMessage, this.Level) };
                            }
                        }
                        else return null;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }
    }
}
