/*
 * Selection action whose choices are every value of a given enum type. It is the serialized base
 * for the Add and Remove enum variants, listed as known types. Apart from feeding the enum values
 * to AbstractMakeSelectionAction<Enum>, it only sets the SilverLight handler name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	[KnownType(typeof(AddEnumSelectionAction))]
	[KnownType(typeof(RemoveEnumSelectionAction))]
	public class MakeEnumSelectionAction : AbstractMakeSelectionAction<Enum>
	{
		/// <summary>
		/// Chains to the category-taking constructor with a null category, so both paths share the
		/// same choice building and handler setup.
		/// </summary>
		public MakeEnumSelectionAction(string name, string description, Type enumType, InvokeServiceParamMethod<Enum> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, Enum currentSelection)
			: this(name, description, null, enumType, serviceParamMethod, selectionType, title, label, processButtonText,currentSelection){ }


		/// <summary>
		/// Enum.GetValues throws when enumType is not an enum type, and each returned value is
		/// taken as a boxed Enum of that type.
		/// </summary>
		public MakeEnumSelectionAction(string name, string description, string category, Type enumType, InvokeServiceParamMethod<Enum> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, Enum currentSelection)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, Enum.GetValues(enumType).Cast<Enum>().ToArray())
		{
			// This runs after the base constructor, so this assignment overrides any SilverLight
			// handler set by the base class.
			this.SilverLightActionHandler = Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MakeEnumSelectionActionHandler");
		}

	}
}
