using TorveNor.Data.ORMapper;
using TorveNor.Utilities.validation;
using System;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Rule that validates that an ElementRegistration exists with a given ID.
    /// </summary>
    public class ElementRegistrationExistsRuleAttribute : RuleAttribute
    {
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        /// <summary>
        /// Rule that validates that the value is a valid <see cref="ElementRegistration"/> ID.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            // Only non-null string values are checked. Nulls and values of any other type pass
            // without raising an issue.
            if (value != null && value is String && !orm.Exists(value as string))
            {
                return new ValidationIssue[] { new ValidationIssue(owningObject, "Not Found") };
            }

            return new ValidationIssue[0];
        }
    }
}
