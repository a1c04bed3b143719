/*
 * A validation rule that reports an issue when the value is null or a collection with no elements,
 * and throws when the value is not a collection. It returns null when the check passes and a
 * one-element array otherwise. The message is built from translated text around the property name
 * unless a custom one was given, and the break level defaults to Fatal.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TorveNor.Utilities.validation.Rules
{
    /// <summary>
    /// Indicates that an array cannot be empty.
    /// This validation only works a compiled sections traversing logic
    /// </summary>
    public class ArrayEmptyRuleAttribute : RuleAttribute
    {
        private String errorMessage;
        /// <summary>
        /// Stays Fatal unless one of the constructors that take a BreakLevel is used.
        /// </summary>
        private BreakLevel level = BreakLevel.Fatal;
        /// <summary>
        /// Creates arrays rule with default message.
        /// </summary>
        public ArrayEmptyRuleAttribute()
        {
        }

        /// <summary>
        /// Creates array rule with specified error mesasge.
        /// </summary>
        public ArrayEmptyRuleAttribute(String errorMessage)
        {
            this.errorMessage = errorMessage;
        }

        /// <summary>
        /// Creates array rule with specified error message and break level.
        /// </summary>
        public ArrayEmptyRuleAttribute(String errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }

        /// <summary>
        /// Creates array rule with default message.
        /// </summary>
        public ArrayEmptyRuleAttribute(BreakLevel level)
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
        /// This rule checks if the passed in value is empty.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // Anything implementing the non-generic ICollection passes this check, such as arrays,
            // List<T> and Hashtable. A string, or a type that implements only ICollection<T>,
            // throws.
            if (value != null && !(value is ICollection))
            {
                throw new LoggedException(Translation.Translate("you can only use this rule on array types: ") +
                    name + " " + Translation.Translate("is not an array"));
            }
            // Null counts as empty. For example, new int[0] produces an issue, while new int[1]
            // passes.
            if (value == null || ((ICollection)value).Count == 0)
            {
                if (this.ErrorMessage == null)
                {
                    // The property name is passed as the first argument.
                    return new ValidationIssue[]{new ValidationIssue(name,
                    Translation.Translate("Array")+" " + name + " " + Translation.Translate("cannot be null or empty"), this.Level)};
                }
                else
                {
                    // The custom message is used without translation.
                    return new ValidationIssue[]{new ValidationIssue(name,
                                                 this.ErrorMessage, this.Level)};
                }
            }

            // Null means the rule found no problem.
            return null;
        }
    }
}
