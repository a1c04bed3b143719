/*
 * What the UI shows when a flow ends; Description attributes hold display text.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
	public enum FlowEndedUIBehavior
	{
		[Description("Show Notification")]
		ShowNotification,
		[Description("Show Message")]
		ShowMessage,
		None
	}
}
