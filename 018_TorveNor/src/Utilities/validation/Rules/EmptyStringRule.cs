/*
 * Validation rule attribute that flags a value that is null or whose text is empty or whitespace.
 * It returns one issue at the configured level, Fatal unless a constructor sets it, and null
 * otherwise.
 */
using System;

namespace TorveNor.Utilities.validation.Rules
{
    public class EmptyStringRule : RuleAttribute
    {
        string errorMessage;
        BreakLevel level = BreakLevel.Fatal;

        public EmptyStringRule() { }

        public EmptyStringRule(string errorMessage)
        {
            this.errorMessage = errorMessage;
        }
        public EmptyStringRule(string errorMessage, BreakLevel level)
        {
            this.errorMessage = errorMessage;
            this.level = level;
        }
        public EmptyStringRule(BreakLevel level)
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
            // Non-string values are judged by ToString(), so any object with non-blank text
            // passes.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
            {
                // A blank custom message falls back to the generated text. The message goes in the
                // issue's first slot and the second is left empty, the reverse of the rules that
                // pass the property name first.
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
