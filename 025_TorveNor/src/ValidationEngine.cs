using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor
{
	/// <summary>
	/// Runs validation rules on objects and collects the validation issues found.
	/// </summary>
	public class ValidationEngine
	{
		/// <summary>
		/// Cached issues are put here in a dictionary keyed on the source (object being validated).
		/// This should be used when you want to re-evaluate something's valididity multiple times,
		/// such as for rendering a list of validation issues when each row in the list calls isValid
		/// on the underlying object.  
		/// </summary>
		private static Dictionary<object, ValidationIssue[]> cachedIssues;

		/// <summary>
		/// Run through all the rules on an object and return all Validation Issues
		/// </summary>
		/// <param name="o">The object to run through the rules</param>
		/// <returns>An array of validation issues</returns>
		public static ValidationIssue[] RunRulesOnObject(object o)
		{
			// Issues are gathered from three sources in a fixed order: the object's own
			// GetValidationIssues, property rule attributes, then registered providers.
			List<ValidationIssue> issues = new List<ValidationIssue>();
		
			/* Implemented using the ValidationRulesAttribute */
			if(o is IValidationSource)
			{
				// A throwing GetValidationIssues becomes a single issue on the object instead of
				// ending validation, so the other two sources still run.
				try
				{
					ValidationIssue [] vi = ((IValidationSource)o).GetValidationIssues();
					
					if(vi != null && vi.Length > 0)
						issues.AddRange(vi);
				}
				catch (Exception ex)
				{
					issues.Add(new ValidationIssue(o, "error on validation: " + ex.Message, ex.ToString()));
				}
			}

			/* Implemented using the PropertyRuleAttribute */
			ValidationIssue [] valIssues = InternalRunRulesOnObject(o);
			// InternalRunRulesOnObject returns null when the type has no readable rule properties,
			// so null must be tolerated here.
			if(valIssues != null && valIssues.Length > 0)
				issues.AddRange(valIssues);
			
			/* implemented using the RulesProvider rule lookup table */
			IValidationProvider[] providers = ValidationProviderRegistration.GetValidationProvidersForType(o.GetType());
			// Provider exceptions are not caught, so one failing provider aborts the whole run.
			if (providers!=null)
			{
				foreach (IValidationProvider provider in providers)
				{
					ValidationIssue[] providerIssues = provider.GetValidationIssues(o);
					if (providerIssues!=null && providerIssues.Length>0)
					{
						issues.AddRange(providerIssues);
					}
				}
			}
			// An empty array, never null, means no issues were found.
			return issues.ToArray();
		}

		/// <summary>
		/// Runs validation on the object and indicates whether it is valid.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static bool IsValid(object o)
		{
			ValidationIssue [] issues = RunRulesOnObject(o);
			// Any issue at any level, including non-fatal ones, makes the object invalid.
			if(issues != null && issues.Length > 0)
				return false;
			
			return true;
		}

		/// <summary>
		/// Invalidate the cache of issues for the object in question
		/// </summary>
		/// <param name="o"></param>
		public static void Invalidate(object o)
		{
			// The field is read once into a local because InvalidateAll can set it to null at any
			// moment.
			Dictionary<object, ValidationIssue[]> cache = cachedIssues;
			if (cache != null) {
				lock (cache) {
					if (cache.ContainsKey(o))
						cache.Remove(o);
				}
			}
		}


		/// <summary>
		/// Retrive a list of all validation issues for the object specified - 
		/// This is cached, so subsequent calls will not incur the cost of re-evaluating the object
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static ValidationIssue[] RunRulesOnObjectWithCache(object o)
		{
			// Two threads can both see null and each create a dictionary; the last one assigned
			// wins and entries made in the other are dropped.
			Dictionary<object, ValidationIssue[]> cache = cachedIssues;
			if (cache == null)
			{
				cache = new Dictionary<object, ValidationIssue[]>();
				cachedIssues = cache;
			}
			lock (cache)
			{
				ValidationIssue [] issues = null;
				// Keys use the object's own Equals and GetHashCode, so two equal objects share one
				// cached result.
				if (cache.TryGetValue(o, out issues))
				{
					return issues;
				}
				
				issues = RunRulesOnObject(o);

				// A null result is stored as an empty array so that later hits return an array,
				// while this first call returns the raw result.
				cache[o] = issues ?? new ValidationIssue[0];
				return issues;
			}
		}

		#region static helpers
		//Helper class
		internal class PropertyAndRules {
			internal PropertyInfo PropertyInfoData;
			internal RuleAttribute[] RuleData;
		}
		//Cache of types and their properties that have rules
		private static SyncDictionary<Type, PropertyAndRules[]> propertiesWithRules = new SyncDictionary<Type, PropertyAndRules[]>();
		/// <summary>
		/// Iterate over issues to find any possible issues in an object
		/// </summary>
		/// <param name="o">Object to validate</param>
		/// <returns>Array of validation issues or null if there are no issues</returns>
		internal static ValidationIssue[] InternalRunRulesOnObject(object o) {
			// Issues from attribute loading failures and from rule runs share this list.
			List<ValidationIssue> issues = new List<ValidationIssue>();
			//Validate parms
			if (o == null)
				throw new Exception(Translation.Translate("object to run rules on must be supplied"));
			//Check cache for object type first
			if (propertiesWithRules.ContainsKey(o.GetType()) == false)
				//check to see if the class has any rules attached, if it does not, no point in going through all the properties
				if (ArrayUtilities.IsEmpty(o.GetType().GetCustomAttributes(typeof(ValidationRulesAttribute), true)))
				{
					// A type without ValidationRulesAttribute is cached with an empty entry, so
					// later calls skip the property scan.
					propertiesWithRules[o.GetType()] = new PropertyAndRules[0];
					return new ValidationIssue[0];
				}

			// The first check fails for types not yet cached, so a type with the class attribute
			// reaches the reflection scan once.
			PropertyAndRules[] props = propertiesWithRules.ContainsKey(o.GetType()) ? propertiesWithRules[o.GetType()] : null;
			if (props == null) {
				PropertyInfo [] propertiesOnObject = o.GetType().GetProperties();
				List<PropertyAndRules> rules = new List<PropertyAndRules>();

				for (int i = 0; i < propertiesOnObject.Length; ++i) {
					PropertyInfo propertyInfo = null;

					try{
						propertyInfo = propertiesOnObject[i];
						// The cast below works because GetCustomAttributes with a type filter
						// returns an array of that type.
						object [] ruleAttributes = propertyInfo.GetCustomAttributes(typeof(RuleAttribute), true);
						// Write-only properties are skipped because the rules need to read the
						// value.
						if (propertyInfo.CanRead && ruleAttributes != null && ruleAttributes.Length>0)
						{
							// There is a property with rules
							PropertyAndRules propAndRules = new PropertyAndRules();
							
							propAndRules.PropertyInfoData = propertyInfo;
							propAndRules.RuleData = (RuleAttribute[])ruleAttributes;
							
							rules.Add(propAndRules);
						}
					}
					catch (Exception e) 
					{
						// A property whose attributes cannot be loaded is reported as a fatal
						// issue and left out of the cache, so it is never checked.
						issues.Add(new ValidationIssue(Translation.Translate("could not load attributes for") + " " + propertyInfo.Name, e.ToString(),
							BreakLevel.Fatal) { ReferenceProperty = propertyInfo.Name } );
					}
				}
				props = rules.ToArray();
				try {
					// A concurrent store for the same type may throw; the failure is ignored since
					// the local copy is still used.
					propertiesWithRules[o.GetType()] = rules.ToArray();
				} catch {}
			}

			// Null, not an empty array, is returned when the type has no rule properties.
			if (props.Length == 0)
				return null;
			
			foreach (PropertyAndRules pr in props) {
				foreach (RuleAttribute ruleAtt in pr.RuleData){
					try{
						ValidationIssue[] rulesOnProperty = ruleAtt.RunRule(pr.PropertyInfoData.Name, o, pr.PropertyInfoData.GetValue(o, null));
						if(rulesOnProperty != null && rulesOnProperty.Length > 0)
						{
							foreach (var validationIssue in rulesOnProperty)
							{
								// Each issue is tagged with the property name, overwriting any
								// name the rule set.
								validationIssue.ReferenceProperty = pr.PropertyInfoData.Name;
							}
							issues.AddRange(rulesOnProperty);
							
						}
					} catch (Exception e) {
						// A throwing rule or getter becomes a fatal issue for that property and
						// the remaining rules keep running.
						issues.Add(new ValidationIssue(o, "error on validation of "+pr.PropertyInfoData.Name+": " + e.Message, e.ToString(), BreakLevel.Fatal, pr.PropertyInfoData.Name));
					}

				}
			}
			

			return issues.ToArray();
		}
		/// <summary>
		/// Clears out the cached issues.
		/// </summary>
		public static void InvalidateAll() 
		{
			// Dropping the dictionary clears all entries at once; the next cached call makes a new
			// one.
			cachedIssues = null;
		}
		#endregion
	}

	
}
