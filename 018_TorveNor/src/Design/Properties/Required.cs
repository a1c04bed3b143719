/*
 * Validation rule attributes that flag a missing value. RunRule asks the subclass's IsRequired
 * whether the owning object needs the value. If so, it returns a single fatal issue for null,
 * whitespace-only strings and empty arrays. In all other cases it returns null.
 */
using System;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties
{
    public abstract class AbstractPropertyRequiredAttribute : RuleAttribute
    {
        private string breakMessage;
        /// <summary>
        /// Decided per owning object, so a subclass can make the requirement depend on other state.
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
                    return new ValidationIssue[] { new ValidationIssue(owningObject, breakMessage, null, BreakLevel.Fatal, name) };
                }

                // For example, "  " trims to "" and raises the issue.
                if (value is string && (String.IsNullOrEmpty(value as string) || String.IsNullOrEmpty((value as string).Trim())))
                {
                    return new ValidationIssue[] { new ValidationIssue(owningObject, breakMessage, null, BreakLevel.Fatal, name) };
                }

                if (value is Array)
                {
                    if (ArrayUtilities.IsEmpty(value as Array))
                    {
                        return new ValidationIssue[] { new ValidationIssue(owningObject, breakMessage, null, BreakLevel.Fatal, name) };
                    }
                }
            }
            // Null means no issues, also when the value is not required.
            return null;
        }
    }

    public class RequiredPropertyAttribute : AbstractPropertyRequiredAttribute
    {
        public RequiredPropertyAttribute(string breakMessage)
            : base(breakMessage)
        {
        }
        /// <summary>
        /// Always required, whatever the owner.
        /// </summary>
        public override bool IsRequired(object owner)
        {
            return true;
        }
    }
}
