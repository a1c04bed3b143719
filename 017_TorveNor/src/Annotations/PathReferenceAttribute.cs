using System;

namespace TorveNor.Annotations
{
	/// <summary>
	/// Marks a parameter that holds a path to a file or folder of the web application. Like the
	/// other annotations it only tags code for editor tooling and changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public class PathReferenceAttribute : Attribute
	{
	}
}
