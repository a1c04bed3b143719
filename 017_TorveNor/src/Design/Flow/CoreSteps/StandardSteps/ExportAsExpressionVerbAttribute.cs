/*
 * Attaches a verb string, read back through Verb, to a method; AttributeUsage allows it on methods
 * only.
 */
using System;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ExportAsExpressionVerbAttribute : Attribute
	{
		public string Verb { get; private set; }
		public ExportAsExpressionVerbAttribute(string verb)
		{
			this.Verb = verb;
		}
	}
}
