using System;

namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Tells whether the child components of a control are stored with it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class PersistChildrenAttribute : Attribute
	{
		public PersistChildrenAttribute(bool persist)
		{
			this.Persist = persist;
		}

		public bool Persist { get; private set; }
	}
}
