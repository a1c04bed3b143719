using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// An attribute to exclude a method as the first method called when using the <see cref="AutoRegisterMethodForMatrixRuleAttribute"/> 
	/// for <see cref="StepImplementations.CallMethodStep"/> and other matrix rule steps.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExcludeMethodAsDefaultAttribute : System.Attribute
	{
	}
}
