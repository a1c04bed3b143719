/*
 * Two visibility rule kinds, fixed at values 0 and 1, each with a readable Description label.
 */
using System.ComponentModel;

namespace NorbeTix.UI.Forms {
	public enum FormVisibilityRuleType { 
		[Description("Enable / Disable")]
		EnableDisable = 0, 
		[Description("Hide / Show")]
		HideShow = 1
	}
}
