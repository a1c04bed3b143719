/*
 * Validation rule that reports one fatal issue when a property that the subclass marks as required
 * is empty. Empty here means a null value, a string that is blank or only whitespace, or an array
 * that ArrayUtilities.IsEmpty reports as empty. Subclasses decide through IsRequired, based on the
 * owning object. RunRule returns null, not an empty array, when there is nothing to report.
 */
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Properties
{
    public abstract class AbstractPropertyRequiredAttribute :  RuleAttribute
    {
        /// <summary>
        /// Message used for every issue this rule raises, whichever empty case triggered it.
        /// </summary>
        private string breakMessage;

        /// <summary>
        /// Called once per RunRule with the object that owns the property, so the requirement can
        /// depend on that object's other state.
        /// </summary>
        public abstract bool IsRequired(object owner);

        protected AbstractPropertyRequiredAttribute(string breakMessage)
        {
            this.breakMessage = breakMessage;
        }

        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (IsRequired(owningObject))
            {
                if (value == null)
                {
                    ValidationIssue issue = new ValidationIssue(owningObject, this.breakMessage, null, BreakLevel.Fatal, name);
                    return new ValidationIssue[] { issue };
                }
                else if (value is string)
                {
                    // The Trim check makes whitespace-only text count as missing, e.g. "   " trims
                    // to "" and breaks the rule.
                    if (string.IsNullOrEmpty((value as string)) || string.IsNullOrEmpty((value as string).Trim()))
                    {
                        ValidationIssue issue = new ValidationIssue(owningObject, this.breakMessage, null, BreakLevel.Fatal, name);
                        return new ValidationIssue[] { issue };
                    }
                }
                else if (value is Array && ArrayUtilities.IsEmpty(value as Array))
                {
                    ValidationIssue issue = new ValidationIssue(owningObject, this.breakMessage, null, BreakLevel.Fatal, name);
                    return new ValidationIssue[] { issue };
                }
            }

            // Reached when the property is not required or holds a usable value; any other
            // non-null type, such as an int 0, always passes.
            return null;
        }
    }
}
