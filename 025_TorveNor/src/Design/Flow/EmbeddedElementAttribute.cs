using System;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// An Attribute to display the class that has this used as an edit control.
	/// Must also define a component editor in the Editors folder to use this.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class EmbeddedElementAttribute : System.Attribute
	{
	}
}
