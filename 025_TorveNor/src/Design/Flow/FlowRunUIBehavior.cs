/*
 * UI behavior when a flow runs; every value except Default carries a Description attribute with
 * display text.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow
{
	public enum FlowRunUIBehavior
	{
		Default,
		[Description("Expect Form")]
		ExpectForm,
		[Description("Show Message")]
		ShowMessage,
		[Description("Show Notification")]
		ShowNotification,
		[Description("Run Silently")]
		RunSilently
	}
}
