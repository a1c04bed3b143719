/*
 * String selection action fixed to the "Add" button text. Its four constructors cover each
 * combination of an optional category and an optional allowOther flag, and they forward everything
 * else unchanged to MakeStringSelectionAction. Without allowOther, the base leaves the flag false,
 * so only listed ids are processed normally.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class AddStringSelectionAction : MakeStringSelectionAction
	{
		public AddStringSelectionAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom) { }
		public AddStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Passing allowOther as true lets MakeStringSelectionAction.Process hand an id outside the
		/// listed items straight to serviceParamMethod as typed text.
		/// </summary>
		public AddStringSelectionAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom, allowOther) { }
		/// <summary>
		/// Takes both a category and the allowOther flag; this is the fullest form of the "Add"
		/// variant.
		/// </summary>
		public AddStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom, allowOther) { }
	}
}
