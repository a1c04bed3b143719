using System.Collections;

namespace TorveNor.Utilities.validation.Rules
{

    /// <summary>
    /// ArrayInvalid is used to determine if an array object is legitimate.  This rule class will return true if the array is not null, has at least 1 element, and the object passed in is an array type
    /// </summary>
    public class ArrayEmptyRuleAttribute : RuleAttribute
    {
        private string errorMessage;
        private BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// The ArrayInvalid rule is used to when an array type object cannot be null or empty
        /// </summary>
        public ArrayEmptyRuleAttribute()
        {
            
        }


        /// <param name="errorMessage">Error message the user will receive if the array is null or empty</param>
        /// <summary>
        /// The ArrayInvalid rule is used to when an array type object cannot be null or empty
        /// </summary>
        public ArrayEmptyRuleAttribute(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        /// <param name="errorMessage">Error message the user will receive if the array is null or empty</param>
        /// <param name="level">The way the Rule should break if it cannot pass validation</param>
        /// <summary>
        /// The ArrayInvalid rule is used to when an array type object cannot be null or empty
        /// </summary>
        public ArrayEmptyRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <param name="level">The way the Rule should break if it cannot pass validation</param>
        /// <summary>
        /// The ArrayInvalid rule is used to when an array type object cannot be null or empty
        /// </summary>
        public ArrayEmptyRuleAttribute(BreakLevel level)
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
        /// Returns null when the value passes. Null and any ICollection with zero elements both
        /// fail; a non-null value that is not an ICollection throws instead of returning an issue.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (value != null && !(value is ICollection))
                throw new System.Exception(Translation.Translate("you can only use this rule "+
                                                                  "on array types: ")
                                                                  + name + " " +
                                                                  Translation.Translate("is not an array"));
            else
            {
                if (value == null || ((ICollection)value).Count == 0)
                {
                    // Only a null message falls back to the generated text; an empty string is
                    // used as given.
                    if (ErrorMessage == null)
                    {
                        return new ValidationIssue[] {new ValidationIssue(name,
                                                                           Translation.Translate("Array")+ " " +
                                                                           name + " " +
                                                                           Translation.Translate("cannot be null or empty"),
                                                                           this.Level)};
                    }
                    else
                    {
                        return new ValidationIssue[]{new ValidationIssue(name, this.ErrorMessage, this.Level)};
                    }

                }
                else
                {
                    return null;
                }
            }
        }
    }
}
