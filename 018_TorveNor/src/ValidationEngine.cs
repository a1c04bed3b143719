using System;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.Utilities.Reflection;

namespace TorveNor
{
    /// <summary>
    /// Runs an object's own checks, the rule attributes on its readable properties and any
    /// registered providers, concatenating their issues in that order.
    /// </summary>
    public class ValidationEngine
    {

        internal class PropertyAndRules
        {
            /// <summary>
            /// The property whose value is handed to each rule in RuleData.
            /// </summary>
            internal PropertyInfo PropertyInfoData; 
            internal RuleAttribute[] RuleData;
        }
        /// <summary>
        /// Per-type cache of rule-bearing properties, filled on first validation of a type; an
        /// empty array marks a type with nothing to run.
        /// </summary>
        private static SyncDictionary<Type, PropertyAndRules[]> propertiesWithRules = new SyncDictionary<Type, PropertyAndRules[]>();

        /// <summary>
        /// This is the main method that is exposed from the validation engine.
        /// 
        /// <para>The validation engine can provide an object with a list of errors which should hold the object from being executed or validated.</para>
        /// 
        /// <para>The returned list of issues may be a combination of issues from sources that are:</para>
        /// <list type="number">
        /// <item>
        /// <term>IValidationSource</term>
        /// <description>The given object may directly implement the IValidationSource interface, which will provide issues through the GetValidationIssues object.</description>
        /// </item>
        /// <item>
        /// <term>ValidationAttribute</term>
        /// <description>All of the ValidationAttributes that the type of object is decorated with will be run, providing issues from each.</description>
        /// </item>
        /// <item>
        /// <term>IValidationProvider</term>
        /// <description>Any Validation providers that have been registered that apply to the supplied type of object will be run,
        /// providing issues from each.</description>
        /// </item>
        /// </list>
        /// <para>
        /// For the category of ValidationAttribute, the engine will examine the provided object as well as each property of the instance, 
        /// and attempt to run all ValidationAttribute rules for the object type, as well as the property types.
        /// 
        /// For each rule that is flagged, returned issues may be appended to after having its ReferenceProperty property set.
        /// This allows the provided rule issue to have context to where the issue came from.
        /// </para>
        /// </summary>
        /// <param name="o">The object to run validation rules on</param>
        /// <returns>An array of all of the issues that were returned from executing the rules.</returns>
        public static ValidationIssue[] RunRulesOnObject(object o)
        {
            List<ValidationIssue> allIssues = new List<ValidationIssue>();

            // check if we can get the rules from the object itself
            if (o is IValidationSource)
            {
                // A throwing IValidationSource becomes one issue carrying the exception text, so
                // attribute rules and providers still run.
                try
                {
                    ValidationIssue[] validationIssues = (o as IValidationSource).GetValidationIssues();
                    if (validationIssues != null && validationIssues.Length > 0)
                        allIssues.AddRange(validationIssues);
                }
                catch (Exception ex)
                {
                    allIssues.Add(new ValidationIssue(o, "error on validation: " + ex.Message, ex.ToString()));
                }
            }

            // Runs without catching, so a null object throws here, after any IValidationSource
            // issues were collected.
            ValidationIssue[] ruleIssues = InternalRunRulesOnObject(o);

            if (ruleIssues != null && ruleIssues.Length > 0)
                allIssues.AddRange(ruleIssues);

            // Providers are looked up by the exact runtime type's full name, so providers
            // registered for a base type or interface do not apply.
            IValidationProvider[] providers = ValidationProviderRegistration.GetValidationProvidersForType(o.GetType());
            
            if (providers != null)
            {
                foreach (IValidationProvider provider in providers)
                {
                    // Provider exceptions are not caught and abort the whole run, unlike the
                    // source and attribute paths.
                    ValidationIssue[] providerIssues = provider.GetValidationIssues(o);

                    if (providerIssues != null && providerIssues.Length > 0)
                        allIssues.AddRange(providerIssues);
                }
            }

            return allIssues.ToArray();
        }

        public static bool IsValid(object o)
        {
            // Runs the full pipeline uncached; any issue at all, whatever its BreakLevel, makes
            // the object invalid.
            ValidationIssue[] issues = ValidationEngine.RunRulesOnObject(o);
            
            if (issues != null && issues.Length > 0)
                return false;

            return true;
        }

        /// <summary>
        /// Keyed by the object's Equals and GetHashCode, so objects that compare equal share one
        /// cached result.
        /// </summary>
        static Dictionary<object, ValidationIssue[]> cachedIssues = null;

        public static void Invalidate(object o)
        {
            // Local copy so that InvalidateAll nulling the field mid-call cannot cause a null
            // reference.
            Dictionary<object, ValidationIssue[]> cache = cachedIssues;
            if (cache != null)
            {
                lock (cache)
                    if (cache.ContainsKey(o))
                        cache.Remove(o); 
            }
        }

        /// <summary>
        /// Use this method to run the validation engine which is typically expensive and has the same reference (so it can not re-run caught results)
        /// </summary>
        /// <param name="o">The object that the property that contains the validator rules lives upon.</param>
        /// <returns>A list of validation issues that rising out of running the rules once.</returns>
        public static ValidationIssue[] RunRulesOnObjectWithCache(object o)
        {
            // Creating the cache is not locked, so two first callers may each build one and one
            // set of entries is lost; that costs only a re-run.
            Dictionary<object, ValidationIssue[]> cache = cachedIssues;
            if (cache == null)
            {
                cache = new Dictionary<object, ValidationIssue[]>();
                cachedIssues = cache;
            }

            lock (cache)
            {
                ValidationIssue[] result = null;
                // A cached result is returned as is, even if the object changed since; call
                // Invalidate or InvalidateAll after edits.
                if (cache.TryGetValue(o, out result))
                {
                    return result;
                }

                result = RunRulesOnObject(o);
                // An empty array is stored for null results, but the uncached result itself is
                // what the first caller receives.
                cache[o] = result ?? new ValidationIssue[0];
                return result;
            }
        }

        /// <summary>
        /// Inspects the given object's properties to see if they have rules, then returns an array of issues from them.
        /// This method does not perform type recursion.
        /// </summary>
        /// <param name="o">The instance of the Object to run all rules on</param>
        /// <returns>All of the Validation Issue that were returned by all of the rules.</returns>
        internal static ValidationIssue[] InternalRunRulesOnObject(object o)
        {
            List<ValidationIssue> allIssues = new List<ValidationIssue>();
            if (o == null)
                throw new Exception(TorveNor.Utilities.Translation.Translate("object to run rules on must be supplied"));

            // A type with no ValidationRulesAttribute, inherited or direct, is cached as having no
            // rules and skipped without scanning its properties.
            if (!propertiesWithRules.ContainsKey(o.GetType()) && ArrayUtilities.IsEmpty(o.GetType().GetCustomAttributes(typeof(ValidationRulesAttribute), true)))
            {
                propertiesWithRules[o.GetType()] = new PropertyAndRules[0];
                return new ValidationIssue[0];
            }

            PropertyAndRules[] props = propertiesWithRules.ContainsKey(o.GetType()) ? propertiesWithRules[o.GetType()] : null;
            // Runs at most once, because props is set inside the loop body.
            while (props == null)
            {
                PropertyInfo[] allProps = o.GetType().GetProperties();
                List<PropertyAndRules> rules = new List<PropertyAndRules>();
                // check all of the proeprties for validators
                foreach (PropertyInfo prop in allProps)
                {
                    try
                    {
                        object[] customAttributes = prop.GetCustomAttributes(typeof(RuleAttribute), true);
                        // Write-only properties are skipped because their value cannot be read to
                        // pass to the rule.
                        if (prop.CanRead && customAttributes != null && customAttributes.Length > 0)
                        {
                            PropertyAndRules pr = new PropertyAndRules()
                            {
                                PropertyInfoData = prop,
                                RuleData = (RuleAttribute[])customAttributes
                            };
                            rules.Add(pr);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An attribute that fails to load is reported as a fatal issue, and that
                        // property is then left out of the cache.
                        ValidationIssue issue = new ValidationIssue(Translation.Translate("could not load attributes for") + ' ' + prop.Name, ex.ToString(), BreakLevel.Fatal);
                        issue.ReferenceProperty = prop.Name;
                        allIssues.Add(issue);
                    }
                }

                props = rules.ToArray();
               
                // Cache write failures are swallowed; the scan will simply be redone on the next
                // call.
                try{ propertiesWithRules[o.GetType()]  = rules.ToArray(); }catch{}
            }
           

            // Returns null, not an empty array, when no property has rules; callers check for
            // both.
            if (props.Length == 0)
                return null;

            foreach (PropertyAndRules pair in props)
            {
                foreach (RuleAttribute ruleatt in pair.RuleData)
                {
                    try
                    {
                        ValidationIssue[] issues = ruleatt.RunRule(pair.PropertyInfoData.Name, o, pair.PropertyInfoData.GetValue(o, null));
                        if (issues != null && issues.Length > 0)
                        {                            
                            // interject the naming from this property onto the returned issue
                            foreach (ValidationIssue issue in issues)
                            {
                                // Overwrites any ReferenceProperty the rule set, so every issue
                                // names the property it came from.
                                issue.ReferenceProperty = pair.PropertyInfoData.Name;
                            }

                            allIssues.AddRange(issues);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A throwing rule or getter adds one fatal issue and the remaining rules
                        // still run.
                        allIssues.Add(new ValidationIssue(o, "error on validation of " + pair.PropertyInfoData.Name + ": " + ex.Message,
                            ex.ToString(), BreakLevel.Fatal, pair.PropertyInfoData.Name));
                    }
                }
            }
            
            return allIssues.ToArray();
        }

        public static void InvalidateAll()
        {
            // Dropping the reference discards every cached result at once; the next cached call
            // builds a new dictionary.
            cachedIssues = null;
        }

    }// end class

}
