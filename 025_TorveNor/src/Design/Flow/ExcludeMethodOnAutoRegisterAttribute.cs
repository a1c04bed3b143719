using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Goes with the <see cref="AutoRegisterMethodsAsRuleStepsAttribute"/> when you want to exclude a method 
	/// from being automatically registered as a call method step on the class.  This method required the 
	/// first parameter of the method to be the class itself.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExcludeMethodOnAutoRegisterAttribute : System.Attribute
	{
	}
}
