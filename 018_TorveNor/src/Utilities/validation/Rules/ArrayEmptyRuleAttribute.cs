/*
 * Validation rule attribute that flags a collection that is null or has no items. It returns one
 * issue with the configured message and level, Fatal unless a constructor sets it, and returns
 * null when the collection has items. Other values are rejected by throwing, not reported.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Utilities.validation.Rules
{
    public class ArrayEmptyRuleAttribute : RuleAttribute
    {
        string errorMessage;
        BreakLevel level = BreakLevel.Fatal;

        public ArrayEmptyRuleAttribute() { }

        public ArrayEmptyRuleAttribute(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }
        public ArrayEmptyRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }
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
        
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // Any non-null value that is not an ICollection throws: a string fails this check,
            // while arrays and List<T> pass.
            if (value != null && !(value is System.Collections.ICollection)) throw new Exception(Translation.Translate("you can only use this rule on array types: ") + name + " " + Translation.Translate("is not an array"));

            if (value == null || ((System.Collections.ICollection)value).Count == 0)
            {
                // A null ErrorMessage yields generated text naming the property. An empty custom
                // message is used as given. The issue takes the property name first and the
                // message second.
                if (this.ErrorMessage == null)
                    return new ValidationIssue[]{ new ValidationIssue(
                            name,
                            Translation.Translate("Array") + " " + name + " " + Translation.Translate("cannot be null or empty"),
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
    }
}
