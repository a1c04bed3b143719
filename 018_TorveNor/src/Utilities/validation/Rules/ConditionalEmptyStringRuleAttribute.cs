/*
 * Validation rule attribute that reports an empty value, optionally only when a named bool
 * property on the owning object has the wanted state. With no field name the check always runs.
 * With one, the property is found by reflection and must return a bool, or RunRule throws. The
 * field-name constructor cannot also set a message or level, and the message constructors leave
 * the rule unconditional.
 */
using System;
using System.Reflection;

namespace TorveNor.Utilities.validation.Rules
{
    public class ConditionalEmptyStringRuleAttribute : RuleAttribute //this class will do a validation test when the named bool property on the component matches the rule type
    {
        string errorMessage;
        string fieldName;
        BoolConditionalRuleType typeOfRule;
        BreakLevel level = BreakLevel.Fatal;

        /// <summary>
        /// With no fieldName set, the rule is a plain empty-string check.
        /// </summary>
        public ConditionalEmptyStringRuleAttribute() { }

        public ConditionalEmptyStringRuleAttribute(string fieldName, BoolConditionalRuleType typeOfRule)
        {
            this.fieldName = fieldName;
            this.typeOfRule = typeOfRule;
        }
        
        public ConditionalEmptyStringRuleAttribute(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }
        public ConditionalEmptyStringRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }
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
        
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            //this is to get reflection on the specified field to test
            PropertyInfo methodValInfo = this.fieldName == null ? null : owningObject.GetType().GetProperty(this.fieldName);
            
            if (methodValInfo == null && this.fieldName != null) throw new Exception(Translation.Translate("the method that gets the hide value is not valid") + " : " + this.fieldName);
            // A property that returns null or a non-bool throws instead of skipping the check.
            if (this.fieldName != null && (methodValInfo.GetValue(owningObject, null) == null || !(methodValInfo.GetValue(owningObject, null) is bool))) 
                throw new Exception(Translation.Translate("the property named") + " \"" + this.fieldName + "\" " + Translation.Translate("on component must return a bool"));

            // Stays false when there is no field name, and that case is handled separately below.
            bool methodVal = this.fieldName != null && (bool)methodValInfo.GetValue(owningObject, null);

            // For example, with CheckIfTrue on a property IsCompany that returns true, an empty
            // value gives an issue; when IsCompany returns false, the rule returns null.
            if (this.fieldName == null || (this.typeOfRule == BoolConditionalRuleType.CheckIfTrue && methodVal) || (this.typeOfRule == BoolConditionalRuleType.CheckIfFalse && !methodVal))
            {
                // Only zero-length text counts as empty, so whitespace such as "  " passes.
                if (value == null || value.ToString().Length == 0)
                {
                    if (this.ErrorMessage == null)
                        return new ValidationIssue[]{ new ValidationIssue(
                            name,
                            Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be supplied"),
                            this.Level)
                    };
                    else
                        return new ValidationIssue[]{ new ValidationIssue(
                            name,
                            this.ErrorMessage,
                            this.Level)
                    };
                }
                else
                    return null;
            }
            else
                return null;
        }
    }
}
