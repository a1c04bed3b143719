using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Sets the first method called when using the matrix rule steps and a CallMethodStep.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class AutoRegisterMethodForMatrixRuleAttribute : System.Attribute
	{
	}
}
