using System;

namespace TorveNor.Annotations
{
	/// <summary>
	/// Marks a value that is never null. Like the other annotations it only tags code for editor
	/// tooling and changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
	public sealed class NotNullAttribute : Attribute
	{
	}
}
