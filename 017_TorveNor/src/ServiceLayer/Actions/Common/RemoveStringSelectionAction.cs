/*
 * String selection action with the "Remove" button text. Its four constructors combine an optional
 * category with an optional allowOther flag and forward the rest to MakeStringSelectionAction.
 * That class's Process can then send ids outside the list straight to the service method when the
 * flag is true. Without the flag, the base leaves it false, so only listed ids take the normal
 * path.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class RemoveStringSelectionAction : MakeStringSelectionAction
	{
		const string REMOVE_BUTTON_TEXT = "Remove";
		
		public RemoveStringSelectionAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom) { }
		public RemoveStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// With allowOther true, a typed-in value that does not match any listed id still reaches
		/// serviceParamMethod.
		/// </summary>
		public RemoveStringSelectionAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom, allowOther) { }
		/// <summary>
		/// The fullest form: it takes a category and the allowOther flag, and matches the
		/// corresponding Add constructor except for the button text.
		/// </summary>
		public RemoveStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom, allowOther) { }
	}
}
