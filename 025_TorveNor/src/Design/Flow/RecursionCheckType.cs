/*
 * Chooses whose recursion settings apply: the top flow's, this flow's, or none at all.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
	public enum RecursionCheckType
	{
		[Description("Use Top Flow Settings")]
		TopFlow,
		[Description("Use This Flows Settings")]
		ThisFlow,
		[Description("Off")]
		Off
	}
}
