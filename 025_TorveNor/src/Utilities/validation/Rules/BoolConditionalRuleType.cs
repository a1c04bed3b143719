namespace TorveNor.Utilities.validation.Rules
{
	/// <summary>
	/// Defines the type of value checks a bool rule can execute
	/// </summary>
	public enum BoolConditionalRuleType
	{
		/// <summary>
		/// Indicates that this validation rule is to check if the specified boolean value is true.
		/// </summary>
		CheckIfTrue,
		/// <summary>
		/// Indicates that this validation rule is to check if the specified boolean value is false.
		/// </summary>
		CheckIfFalse
	}
}
