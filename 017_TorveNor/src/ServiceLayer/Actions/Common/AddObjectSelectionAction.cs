/*
 * Object selection action fixed to the "Add" button text. The two constructors differ only in
 * whether a category is supplied. Every other argument, including currentSelection and the items
 * to choose from, goes unchanged to MakeObjectSelectionAction, which handles all choice building
 * and processing.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class AddObjectSelectionAction : MakeObjectSelectionAction
	{
		public AddObjectSelectionAction(string name, string description, InvokeServiceParamMethod<object> serviceParamMethod, MakeSelectionType selectionType, string title, string label, object currentSelection, object[] itemsToChooseFrom)
			: base(name, description, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom) { }
		/// <summary>
		/// Category-aware form; the constructor above reaches the same base with its own category
		/// handling.
		/// </summary>
		public AddObjectSelectionAction(string name, string description, string category, InvokeServiceParamMethod<object> serviceParamMethod, MakeSelectionType selectionType, string title, string label, object currentSelection, object[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom) { }
	}
}
