/*
 * A rule that requires a non-empty value only when a named bool property on the owning object is
 * in the state chosen by typeOfRule. Without a field name the value is always checked. The
 * property is read by reflection on every run, and a missing or non-bool property throws.
 * Emptiness means null or a ToString() of length zero, so whitespace-only values pass. The message
 * defaults to translated text naming the property, and the break level defaults to Fatal.
 */
using System;
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Utilities.validation.Rules
{
    /// <summary>
    /// This rule checks if the result of a related field check is empty.
    /// There are two avilable checks for this rule and they are specified
    /// in the typeOfRule Property: RunIfTrue, and RunIfFalse
    /// </summary>
    public class ConditionalEmptyStringRuleAttribute : RuleAttribute
    {
        private String errorMessage;
        private string fieldName;
        /// <summary>
        /// Read only when fieldName is set, and the only constructor that sets fieldName also sets
        /// this field.
        /// </summary>
        private BoolConditionalRuleType typeOfRule;
        private BreakLevel level = BreakLevel.Fatal;
        /// <summary>
        /// Creates string rule with default message.
        /// </summary>
        public ConditionalEmptyStringRuleAttribute()
        {
        }

        /// <summary>
        /// Creates string rule that depends on the given bool property and rule type.
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(string fieldName, BoolConditionalRuleType typeOfRule)
        {
            this.fieldName = fieldName;
            this.typeOfRule = typeOfRule;
        }

        /// <summary>
        /// Creates string rule with specified error mesasge.
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(String errorMessage)
        {
            this.errorMessage = errorMessage;
        }
        
        /// <summary>
        /// Creates string rule with specified error message and break level.
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(String errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }
        /// <summary>
        /// Creates string rule with default message.
        /// </summary>
        public ConditionalEmptyStringRuleAttribute(BreakLevel level)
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
        /// This rule checks if a field is empty based on a conditional
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // Stays false when there is no fieldName. In that case the condition below checks the
            // value anyway.
            Boolean hideValue = false;
            if (fieldName != null)
            {
                // Looks up a public property by exact, case-sensitive name. If owningObject is
                // null, this throws NullReferenceException.
                PropertyInfo pInfo = owningObject.GetType().GetProperty(fieldName);
                
                if (pInfo == null)
                {
                    throw new LoggedException(Translation.Translate("the method that gets the hide value is not valid") + " : " + this.fieldName);
                }
                // A property of type bool? holding true passes, because it boxes to a plain bool.
                // A null bool?, or an int such as 1, throws. The getter may run up to three times
                // in this method.
                if (pInfo.GetValue(owningObject, null) == null || !(pInfo.GetValue(owningObject, null) is Boolean))
                {
                    throw new LoggedException(Translation.Translate("the property named") + " \"" + fieldName + "\" " + Translation.Translate("on component must return a bool"));
                }
                hideValue = (Boolean)pInfo.GetValue(owningObject, null);
            }

            // With CheckIfTrue and the property true, the value is checked; with CheckIfTrue and
            // the property false, the method returns null. Any other typeOfRule value never checks
            // when a field name is set.
            if (fieldName == null || (typeOfRule == BoolConditionalRuleType.CheckIfTrue && hideValue) || ((typeOfRule == BoolConditionalRuleType.CheckIfFalse && !hideValue)))
            {
                // Only a zero-length ToString() counts as empty, so "  " passes this rule while
                // EmptyStringRule rejects it.
                if (value == null || value.ToString().Length == 0)
                {
                    if (this.ErrorMessage == null)
                    {
                        return new ValidationIssue[] {new ValidationIssue(name,
                        Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be supplied"), this.Level)};
                    }
                    else
                    {
                        // The custom message is used without translation, and the property name
                        // goes first.
                        return new ValidationIssue[] {new ValidationIssue(name,
                            this.ErrorMessage, this.Level)};
                    }
                }
                // The value was checked and is not empty.
                return null;
            }
            // The condition was not met, so the value was not checked at all.
            return null;
        }
    }
}
