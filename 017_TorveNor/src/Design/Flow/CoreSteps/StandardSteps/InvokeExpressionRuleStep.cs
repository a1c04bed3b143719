/*
 * Rule step that holds one expression string, saved through the WritableValue field, and shows it
 * as its verb text and in ToString.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[Writable]
	public class InvokeExpressionRuleStep : AbstractRuleStep
	{

		[WritableValue]
		private string expression;

		public InvokeExpressionRuleStep()
		{
		}

		public InvokeExpressionRuleStep(string expression)
		{
			this.expression = expression;
		}

		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			// Falls back to a placeholder when no expression was given, as after the parameterless
			// constructor.
			return expression ?? "[no expression]";
		}

		public override bool Run(RuleStepExecutionData data)
		{
			throw new NotSupportedException();
		}

		public override string ToString()
		{
			// Unlike GetVerbInfo, this returns null as-is when no expression is set.
			return expression;
		}
	}
}
