/*
 * Input modes a form behavior can report: multiple, single or none.
 */
using System;

namespace TorveNor.ComponentData
{
	public enum FormBehaviorInputType
	{
		Multiple,
		Single,
		None
	}
}
