using System.ComponentModel;

namespace NorbeTix.UI.Forms {
	/// <summary>
	/// Describes how a element should apply a hide / show result to a given rule
	/// </summary>
	public enum FormHideShowBehavior {
		/// <summary>
		/// Zero is HideIfTrue, the opposite sense of the enable/disable default, where zero acts on
		/// false.
		/// </summary>
		[Description("Hide if rule evaluates TRUE")]
		HideIfTrue = 0,
		[Description("Hide if rule evaluates FALSE")]
		HideIfFalse = 1
	}
}
