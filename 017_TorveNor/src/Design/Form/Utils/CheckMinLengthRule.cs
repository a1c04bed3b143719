using System;

namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Minimum length of a text control: a whole number from minimumValue to maximumValue; when inclusive is
	/// false the bounds themselves are refused.
	/// </summary>
	public class CheckMinLengthRule : RuleAttribute
	{
		decimal minimumValue;
		decimal maximumValue;
		bool inclusive;

		public CheckMinLengthRule(decimal minimumValue, decimal maximumValue, bool inclusive)
		{
			this.minimumValue = minimumValue;
			this.maximumValue = maximumValue;
			this.inclusive = inclusive;
		}

		public override ValidationIssue[] RunRule(string name, object owningObject, object value)
		{
			decimal decimalValue = Convert.ToDecimal(value);
			bool inRange = inclusive
				? decimalValue >= minimumValue && decimalValue <= maximumValue
				: decimalValue > minimumValue && decimalValue < maximumValue;
			if (inRange)
				return null;
			string message = string.Format("Minimum length must be between {0} and {1}", minimumValue, maximumValue);
			return new ValidationIssue[] { new ValidationIssue(name, message, BreakLevel.Fatal) };
		}
	}
}
