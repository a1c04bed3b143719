using System.ComponentModel;

namespace NorbeTix.UI.Forms {
	/// <summary>
	/// Describes how a element should apply an enable / disable result to a given rule
	/// </summary>
	public enum FormEnableDisableBehavior {
		/// <summary>
		/// Zero is DisableIfFalse, so an unset value disables the element when the rule is false.
		/// </summary>
		[Description("Disable if rule evaluates FALSE")]
		DisableIfFalse = 0,
		[Description("Disable if rule evaluates TRUE")]
		DisableIfTrue = 1
	}
}
