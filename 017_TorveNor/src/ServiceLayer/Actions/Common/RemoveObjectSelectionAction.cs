/*
 * Object selection action with the "Remove" button text. Its single category-taking constructor
 * forwards all other arguments unchanged to MakeObjectSelectionAction.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class RemoveObjectSelectionAction : MakeObjectSelectionAction
	{
		public RemoveObjectSelectionAction(string name, string description, string category, InvokeServiceParamMethod<object> serviceParamMethod, MakeSelectionType selectionType, string title, string label, object currentSelection, object[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom) { }
	}
}
