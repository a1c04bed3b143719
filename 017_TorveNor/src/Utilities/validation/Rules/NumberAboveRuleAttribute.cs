/*
 * A rule that requires a value to be strictly greater than minimumLevel after converting it with
 * Convert.ToDecimal. Values that cannot be converted throw instead of producing an issue. Its
 * fields are protected, so subclasses can read the configured minimum, message and level.
 */
using System;
namespace TorveNor.Utilities.validation.Rules
{

	public class NumberAboveRuleAttribute : RuleAttribute
	{
		protected string errorMessage;
		protected decimal minimumLevel;
		protected BreakLevel level = BreakLevel.Fatal;
		public NumberAboveRuleAttribute(decimal minimumLevel)
		{
			this.minimumLevel = minimumLevel;
		}
		public NumberAboveRuleAttribute(int minimumLevel)
		{
			// An int widens to decimal without loss, so NumberAboveRule(5) and NumberAboveRule(5m)
			// behave the same.
			this.minimumLevel = (decimal)minimumLevel;
		}

		public NumberAboveRuleAttribute(int minimumLevel, string errorMessage)
		{
			this.minimumLevel = (decimal)minimumLevel;
			this.errorMessage = errorMessage;
		}

		public NumberAboveRuleAttribute(decimal minimumLevel, string errorMessage, BreakLevel level)
		{
			this.minimumLevel = minimumLevel;
			this.errorMessage = errorMessage;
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
			decimal decimalValue;
			try
			{
				// Convert.ToDecimal(null) returns 0, so a null value is compared as 0. Strings are
				// parsed using the current culture, and a non-numeric string such as "abc" ends up
				// in the catch.
				decimalValue = Convert.ToDecimal(value);
			}
			catch (Exception ex)
			{
				throw new LoggedException(Translation.Translate("type must be a number"), ex);
			}
			// The comparison is strict: with a minimum of 5, a value of 5 produces an issue, while
			// 5.01 passes.
			if (decimalValue <= this.minimumLevel)
			{
				if (this.ErrorMessage == null)
				{
					// The default text is not translated, and the same string is passed as both
					// the first and second arguments.
					string message = string.Format("Value must be greater than {0}", this.minimumLevel);
					return new ValidationIssue[] { new ValidationIssue(message, message, this.Level) };
				}
				else
				{
					// The custom message is used without translation, with the property name
					// first.
					return new ValidationIssue[] { new ValidationIssue(name, this.ErrorMessage, this.Level) };
				}
			}

			return null;
		}
	}
}
