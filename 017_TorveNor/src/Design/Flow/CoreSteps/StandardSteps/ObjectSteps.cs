/*
 * Exposes object equality and null checks as Data steps, each registered for matrix rules and as a
 * rule step.
 */
using System;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[EmbeddedElement]
	[AutoRegisterMethodsOnClass(true, "Data")]
	[AutoRegisterMethodsAsRuleSteps(true, "Data")]
	public class ObjectSteps
	{
		[AutoRegisterMethodForMatrixRule]
		[AutoRegisterMethodAsRuleStep("Equals")]
		[ShapeImageAndColorProvider(null, "flow step images|object_are_equal.svg")]
		public bool ObjectsAreEqual(object value1, object value2)
		{
			if (value1 == null && value2 == null)
				return true;

			if ((value1 == null) != (value2 == null))
				return false;

			// Both values are non-null here, so the result depends on value1's Equals override; a
			// boxed int 1 compared with a boxed long 1 returns false.
			return value1.Equals(value2);
		}

		[AutoRegisterMethodForMatrixRule]
		[AutoRegisterMethodAsRuleStep("Is Null")]
		[ShapeImageAndColorProvider(null, "flow step images|object_is_null.svg")]
		public bool ObjectIsNull(object value)
		{
			return value == null;
		}
	}
}
