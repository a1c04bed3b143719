using System.Linq;

namespace NorbeTix.UI.Forms {
	/// <summary>
	/// Describes what type of input a custom rule requires
	/// </summary>
	public enum FormCustomRuleInputType {
		/// <summary>
		/// The rule takes an input of datum from the flow
		/// </summary>
		InputData = 0, 
		/// <summary>
		/// The rule takes an input of the whole form data (Entire data set passed from flow)
		/// </summary>
		Form = 1,
		/// <summary>
		/// The rule takes an input of the postback button which triggered the flow event.
		/// </summary>
		LastPostbackButton = 2,
		/// <summary>
		/// The rule takes an input of all possible postback buttons which would result in the flow event.
		/// </summary>
		PostbackButtonsList = 3
	}
}
