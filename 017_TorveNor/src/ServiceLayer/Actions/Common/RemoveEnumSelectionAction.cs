/*
 * Enum selection action with the "Remove" button text. Its single constructor takes a category and
 * forwards everything to MakeEnumSelectionAction, which lists every value of enumType.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class RemoveEnumSelectionAction : MakeEnumSelectionAction
	{
		public RemoveEnumSelectionAction(string name, string description, string category, Type enumType, InvokeServiceParamMethod<Enum> serviceParamMethod, MakeSelectionType selectionType, string title, string label, Enum currentSelection)
			: base(name, description, category, enumType, serviceParamMethod, selectionType, title, label, "Remove", currentSelection) { }
	}
}
