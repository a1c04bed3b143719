/*
 * Enum selection action whose process button reads "Add". Both constructors forward every argument
 * unchanged to MakeEnumSelectionAction, which builds the choices from all values of enumType. The
 * first constructor passes no category, and the base chain then supplies null for it.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class AddEnumSelectionAction : MakeEnumSelectionAction
	{
		public AddEnumSelectionAction(string name, string description, Type enumType, InvokeServiceParamMethod<Enum> serviceParamMethod, MakeSelectionType selectionType, string title, string label, Enum currentSelection)
			: base(name, description, enumType, serviceParamMethod, selectionType, title, label, "Add", currentSelection) { }
		/// <summary>
		/// Same as the constructor above, except that the caller's category is kept instead of
		/// null.
		/// </summary>
		public AddEnumSelectionAction(string name, string description, string category, Type enumType, InvokeServiceParamMethod<Enum> serviceParamMethod, MakeSelectionType selectionType, string title, string label, Enum currentSelection)
			: base(name, description, category, enumType, serviceParamMethod, selectionType, title, label, "Add", currentSelection) { }

	}
}
