/*
 * Validation rule attribute that flags only a null value. Empty strings and zero pass. It returns
 * one issue at the configured level, Fatal unless a constructor sets it, or null.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class NullRuleAttribute : RuleAttribute
    {
        string errorMessage;
        BreakLevel level = BreakLevel.Fatal;

        public NullRuleAttribute() { }

        public NullRuleAttribute(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }
        public NullRuleAttribute(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }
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
        
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // The text of the value is never checked, so "" and whitespace pass.
            if (value == null)
            {
                // A blank custom message falls back to the generated text. Either message goes in
                // the issue's first slot, passed through Translate, with an empty second slot.
                if (String.IsNullOrWhiteSpace(this.ErrorMessage))
                    return new ValidationIssue[]{ new ValidationIssue(
                            Translation.Translate("Property") + " " + name + " " + Translation.Translate("must be supplied"),
                            "",
                            this.Level)
                    };
                else
                    return new ValidationIssue[] { new ValidationIssue(
                        Translation.Translate(this.ErrorMessage),
                        "",
                        this.Level)
                    };
            }
            else
                return null;
        }
    }
}
