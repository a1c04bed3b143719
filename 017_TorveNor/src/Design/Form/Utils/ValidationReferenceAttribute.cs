using System;

namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Names the rule that checks one field of a control and the range the field must lie in.
	/// Inclusive tells whether MinValue and MaxValue themselves are allowed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class ValidationReferenceAttribute : Attribute
	{
		public ValidationReferenceAttribute(Type ruleType)
		{
			this.RuleType = ruleType;
		}

		public Type RuleType { get; private set; }

		public string FieldName { get; set; }

		public string MinValue { get; set; }

		public string MaxValue { get; set; }

		public bool Inclusive { get; set; }
	}
}
