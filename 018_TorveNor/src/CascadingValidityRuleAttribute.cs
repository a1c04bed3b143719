using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;

namespace TorveNor
{
    /// <summary>
    /// <para>This attribute validates the property it's on, and then continues to drill down into 
    /// child properties of the decorated property to discover if they also have Validation rules.</para>
    /// 
    /// <para>The first returned rules will be related to the decorated property, and the subsequent rules 
    /// will be provided by the property's value, if it is an IValidationSource, or otherwise by discovering the
    /// property's supported rules for the visit.</para>
    /// 
    /// <para>Care must be made to prevent infinite loops by avoiding infinitely nested properties.  If
    /// a child in the cascade does not have rules, no recursion will occur.</para>
    /// </summary>
    public class CascadingValidityRuleAttribute : RuleAttribute
    {
        /// <summary>
        /// Returns null when the value is valid or null, and only ValidationIssue instances
        /// otherwise.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (value == null)
                return null;

            // For arrays, a single generic issue is reported at the first invalid item, so
            // item-level issues and later items are not reported.
            if (value is Array)
            {
                List<ValidationIssue> aIssues = new List<ValidationIssue>();
                
                // A null array element reaches IsValid, which throws; RunRulesOnObject turns that
                // into a fatal issue for this property.
                foreach (object itemInArray in (value as Array))
                {
                    if (!ValidationEngine.IsValid(itemInArray))
                    {
                        aIssues.Add(new ValidationIssue("Array item not valid", "Array item not valid", BreakLevel.Fatal));
                        break;
                    }
                }

                return aIssues.ToArray();
            }
            else
            {
                // Validates twice when invalid, first to test and then to collect issues, so
                // nested rules run twice and a cycle of cascading properties recurses without end.
                if (ValidationEngine.IsValid(value))
                    return null;

                return ValidationEngine.RunRulesOnObject(value);
            }
        }
    }
}
