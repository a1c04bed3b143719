using System;
using System.Collections.Generic;



namespace TorveNor
{
	/// <summary>
	/// A rule that checks all objects of an array for errors
	/// </summary>
	public class CascadingValidityRuleAttribute : RuleAttribute
	{
		/// <summary>
		/// Run the rule against the object
		/// </summary>
		/// <param name="name">The name to run the rule on</param>
		/// <param name="owningObject">The object the rule is associated with</param>
		/// <param name="value">The value at the reference location</param> 
		/// <returns>null if no issues, else a validation issue which describes the issue that has occurred</returns>
		public override ValidationIssue[] RunRule(String name, object owningObject, object value)
		{
			
			// A null value counts as valid, so optional members pass.
			if(value == null)
				return null;
			
			else if(value is Array)
			{
				List<ValidationIssue> issues = new List<ValidationIssue>();
				// go through the values and check.
				foreach(object o in (value as Array))
				{
					// Only the first invalid element is reported, as one generic issue, and the
					// loop stops.
					if(!ValidationEngine.IsValid(o))
					{
						issues.Add(new ValidationIssue("Array item not valid","Array item not valid", BreakLevel.Fatal));
						break;
					}
				}
			
				return issues.ToArray();
			}
			else
			{
				if(ValidationEngine.IsValid(value))
					return null;

				// For a single value the rules run twice: once to check validity and once to
				// return the issues.
				return ValidationEngine.RunRulesOnObject(value);
			}

		}
	}
}
