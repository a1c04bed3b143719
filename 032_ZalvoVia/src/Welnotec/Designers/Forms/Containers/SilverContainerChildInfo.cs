/*
 * Wraps a child object with its runtime type and, for form components, its ComponentId;
 * ToClientData gives a copy without the object.
 */
using System;
using TorveNor;
using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Forms.Containers
{
	public class SilverContainerChildInfo
	{
		public SilverContainerChildInfo(object child)
		{
			Child = child;
			ChildType = child == null ? null : child.GetType();

			// Any exception from reading ComponentId leaves it null.
			try
			{
				ComponentId = Child != null && Child is SilverFormComponentBase ? (Child as SilverFormComponentBase).ComponentId : null;
			}
			catch { }
		}

		public Type ChildType { get; set; }

		public string ComponentId { get; set; }
		public object Child { get; set; }

		public virtual SilverContainerChildInfo ToClientData()
		{
			return new SilverContainerChildInfo(Child) { Child = null };
		}
	}
}
