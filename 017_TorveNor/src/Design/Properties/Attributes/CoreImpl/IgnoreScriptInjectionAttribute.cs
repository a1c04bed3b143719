/*
 * Marker attribute with no members, allowed only on properties and declared as inherited.
 */
namespace TorveNor.Design.Properties.Attributes.CoreImpl
{
	using System;

	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class IgnoreScriptInjectionAttribute : Attribute
	{
	}
}
