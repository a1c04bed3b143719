/*
 * Collects validation issues for an object from three places, in this order. First comes the
 * object's own IValidationSource check, then RuleAttribute rules on its public properties, then
 * providers registered for its exact runtime type name. The property scan uses reflection and is
 * cached per type in propertiesWithRules, so a type marked with ValidationRulesAttribute is
 * normally scanned only once. RunRulesOnObjectWithCache also stores the full result per object in
 * a lazily created dictionary, which Invalidate trims for one object and InvalidateAll discards.
 * CascadingValidityRuleAttribute applies the same engine recursively to a property's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Concurrent;
using TorveNor.Design;

namespace TorveNor
{
    /// <summary>
    /// Specifies that all the rules to be applied to fields in a class should be loaded from assembly.
    /// </summary>
    public class ValidationRulesAttribute : Attribute
    {
    }

    /// <summary>
    /// Base classs for validation rules.
    /// </summary>
    public abstract class RuleAttribute : Attribute
    {
        /// <summary>
        /// Receives the property name, the object that owns it and the property's current value.
        /// Returning null and returning an empty array both mean no issues.
        /// </summary>
        public abstract ValidationIssue[] RunRule(string name, Object owningObject, Object value);
    }

    /// <summary>
    /// Engine that can validate a decision flow sub-system (flows must be on there own).
    /// This engine uses attributes to describe rules of validity. They are placed over properties in a class. All properties
    /// can be marked with rules as well.
    /// </summary>
    public class ValidationEngine
    {
        /// <summary>
        /// Per-object result cache, keyed through the object's Equals and GetHashCode. It is null
        /// until the first cached run and null again after InvalidateAll. Callers copy the
        /// reference to a local and lock that instance, so an InvalidateAll during their work
        /// leaves the dictionary they hold untouched.
        /// </summary>
        static Dictionary<object, ValidationIssue[]> cachedIssues; 
        /// <summary>
        /// Maps each type to its readable properties that carry rules. Types without
        /// ValidationRulesAttribute are stored with an empty array, so later calls skip the
        /// attribute check.
        /// </summary>
        private static SyncDictionary<Type, PropertyAndRules[]> propertiesWithRules
            = new SyncDictionary<Type, PropertyAndRules[]>();

        internal class PropertyAndRules
        {
            internal PropertyInfo PropertyInfoData;
            internal RuleAttribute[] RuleData;
        }

        /// <summary>
        /// A null argument ends in the LoggedException from InternalRunRulesOnObject, because the
        /// IValidationSource test is false for null. The result is never null; an empty array means
        /// no issues.
        /// </summary>
        public static ValidationIssue[] RunRulesOnObject(Object o)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (o is IValidationSource)
            {
                // An exception from the object's own check becomes an issue carrying its message
                // and full text, so attribute rules and providers still run.
                try
                {
                    ValidationIssue[] vi = ((IValidationSource)o).GetValidationIssues();
                    if (vi != null && vi.Length > 0)
                        issues.AddRange(vi);
                }
                catch (Exception e)
                {
                    issues.Add(
                        new ValidationIssue(o, "error on validation: " + e.Message,
                                                        e.ToString()));
                }
            }

            ValidationIssue[] ownIssues = InternalRunRulesOnObject(o);
            if (ownIssues != null && ownIssues.Length > 0)
                issues.AddRange(ownIssues);

            // The lookup uses the exact runtime type's full name, so providers registered for a
            // base type or an interface are not found for a derived object.
            IValidationProvider[] providers = ValidationProviderRegistration.GetValidationProvidersForType(o.GetType());
            if (providers != null)
            {
                foreach (IValidationProvider provider in providers)
                {
                    // Exceptions from a provider are not caught here; they reach the caller and
                    // end the whole run.
                    ValidationIssue[] issue = provider.GetValidationIssues(o);
                    if (issue != null && issue.Length > 0)
                    {
                        issues.AddRange(issue);
                    }
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Any issue counts, whatever its level: an object whose only issue is a Warning or Ignored
        /// one is still reported as invalid.
        /// </summary>
        public static bool IsValid(Object o)
        {
            ValidationIssue[] issues = RunRulesOnObject(o);
            if (issues != null && issues.Length > 0)
                return false;
            return true;
        }

        public static void Invalidate(object o)
        {
            var cachedIssuesLocal = ValidationEngine.cachedIssues;
            if (cachedIssuesLocal != null)
            {
                lock (cachedIssuesLocal)
                {
                    if (cachedIssuesLocal.ContainsKey(o))
                    {
                        cachedIssuesLocal.Remove(o);
                    }
                }
            }
        }

        /// <summary>
        /// The first call for an object runs the full validation while holding the cache lock and
        /// stores the result. Later calls return that same array instance until Invalidate or
        /// InvalidateAll.
        /// </summary>
        public static ValidationIssue[] RunRulesOnObjectWithCache(object o)
        {
            var cachedIssuesLocal = ValidationEngine.cachedIssues;
            if (cachedIssuesLocal == null)
            {
                cachedIssuesLocal = new Dictionary<object, ValidationIssue[]>();
                ValidationEngine.cachedIssues = cachedIssuesLocal;
            }
            lock (cachedIssuesLocal)
            {
                ValidationIssue[] issues = null;
                if (cachedIssuesLocal.TryGetValue(o, out issues))
                {
                    return issues;
                }
                issues = RunRulesOnObject(o);
                cachedIssuesLocal[o] = issues ?? new ValidationIssue[0];
                return issues;
            }
        }

        /// <summary>
        /// Returns an empty array the first time it meets a type without ValidationRulesAttribute.
        /// It returns null on later calls for such a type, or for any type with no rule-bearing
        /// properties, and otherwise the issues found.
        /// </summary>
        internal static ValidationIssue[] InternalRunRulesOnObject(Object o)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (o == null)
                throw new LoggedException(Translation.Translate("object to run rules on must be supplied"));

            // Proceeds only if the type is already cached or carries ValidationRulesAttribute,
            // declared or inherited. Otherwise it caches an empty list, so the next call takes the
            // cached path and returns null at the length check.
            if (!(propertiesWithRules.ContainsKey(o.GetType()) ||
                !ArrayUtilities.IsEmpty(o.GetType().GetCustomAttributes(typeof(ValidationRulesAttribute), true))))
            {
                propertiesWithRules[o.GetType()] = new PropertyAndRules[0];
                return new ValidationIssue[0];
            }

            PropertyAndRules[] propsAndRules =
                (propertiesWithRules.ContainsKey(o.GetType()) ?
                propertiesWithRules[o.GetType()] : null);
              
            if (propsAndRules == null)
            {
                PropertyInfo[] props = o.GetType().GetProperties();

                List<PropertyAndRules> hold = new List<PropertyAndRules>();
                foreach (PropertyInfo prop in props)
                {
                    try
                    {
                        object[] attributes = prop.GetCustomAttributes(typeof(RuleAttribute), true);
                        if (prop.CanRead && attributes != null && attributes.Length > 0)
                        {
                            // there are rules.
                            PropertyAndRules p = new PropertyAndRules();            
                            p.PropertyInfoData = prop;
                            p.RuleData = (RuleAttribute[])attributes;

                            hold.Add(p);
                        }
                    }
                    catch (Exception e)
                    {
                        // These issues reach the result only on the scanning call, and only if
                        // some other property holds rules. The cache keeps just the successful
                        // entries, and an empty list returns null at the length check.
                        issues.Add(new ValidationIssue(Translation.Translate("could not load attributes for") + " " + prop.Name,
                                            e.ToString(), BreakLevel.Fatal) { ReferenceProperty = prop.Name });
                    }
                }

                propsAndRules = hold.ToArray();
                // Storing in the shared cache is best-effort: if it throws, this call still uses
                // propsAndRules and the next call rescans the type.
                try
                {
                    propertiesWithRules[o.GetType()] = hold.ToArray();
                }
                catch
                {
                }
            }

            if (propsAndRules.Length == 0)
            {
                return null;
            }

            // run rules.
            foreach (PropertyAndRules value in propsAndRules)
            {
                foreach (RuleAttribute ruleValue in value.RuleData)
                {
                    try
                    {
                        // The getter runs once per rule, so a property with three rules is read
                        // three times. A throwing getter or rule is caught below and reported as a
                        // fatal issue for that property.
                        ValidationIssue[] outIssues = ruleValue.RunRule(value.PropertyInfoData.Name, o, value.PropertyInfoData.GetValue(o, null));
                        if (outIssues != null && outIssues.Length > 0)
                        {
                            // Every returned issue gets the property name as its
                            // ReferenceProperty, replacing whatever the rule set.
                            foreach(ValidationIssue outIssue in outIssues)
                                outIssue.ReferenceProperty = value.PropertyInfoData.Name;
                            issues.AddRange(outIssues);
                        }
                    }
                    catch (Exception e)
                    {
                        issues.Add(new ValidationIssue(o, "error on validation of " + value.PropertyInfoData.Name + ": " + e.Message,
                                            e.ToString(), BreakLevel.Fatal, value.PropertyInfoData.Name));
                    }
                }
            }

            return issues.ToArray();
        }

        public static void InvalidateAll()
        {
            cachedIssues = null;
        }
    }

    /// <summary>
    /// A rule that will iterate its rules through another objects set of rules. 
    /// </summary>
    public class CascadingValidityRuleAttribute : RuleAttribute
    {
        /// <summary>
        /// A null value passes. An array yields at most one generic Fatal issue, added at the first
        /// invalid element: [valid, invalid, invalid] gives one issue, and an all-valid array gives
        /// an empty result. A null element makes the engine throw, which the outer engine reports
        /// as a fatal issue on the property. Any other value, including a non-array collection, is
        /// validated as a single object; if it is invalid, it is validated a second time to return
        /// its issues.
        /// </summary>
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            if (value == null)
                return null;

            if (value is Array)
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();

                Array validateElements = (value as Array);
                foreach (Object validateElement in validateElements)
                {
                    if (!ValidationEngine.IsValid(validateElement))
                    {
                        issues.Add(new ValidationIssue("Array item not valid", "Array item not valid", BreakLevel.Fatal));
                        break;
                    }
                }

                return issues.ToArray();
            }
            else
            {
                if (ValidationEngine.IsValid(value))
                    return null;

                return ValidationEngine.RunRulesOnObject(value);
            }
        }


    }
}
