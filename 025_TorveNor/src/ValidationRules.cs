/*
 * Validation attributes: a marker attribute, and an abstract rule whose RunRule checks a named
 * value of an object and returns issues.
 */
using System;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor
{
    public class ValidationRulesAttribute : System.Attribute
    {
        public ValidationRulesAttribute()
        {

        }
    }

    public abstract class RuleAttribute : System.Attribute
    {
        public abstract ValidationIssue[] RunRule(String name, Object owningObject, Object value);
    }
}
