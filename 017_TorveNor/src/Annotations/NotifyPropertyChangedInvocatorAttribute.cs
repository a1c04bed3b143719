using System;

namespace TorveNor.Annotations
{
	/// <summary>
	/// Marks the method of a class implementing INotifyPropertyChanged that raises PropertyChanged
	/// for the property whose name it is given. Like the other annotations it only tags code for
	/// editor tooling and changes nothing at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
	}
}
