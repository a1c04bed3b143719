/*
 * Selection over a fixed list of strings that can optionally accept a value not in the list. It
 * extends AbstractMakeSelectionAction<string> and chooses the CLI, WebForm and SilverLight handler
 * descriptors. When allowOther is true, Process sends unknown ids directly to the service method
 * instead of the base processing. The Add and Remove string variants are its known serialized
 * subtypes.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	[KnownType(typeof(AddStringSelectionAction))]
	[KnownType(typeof(RemoveStringSelectionAction))]
	public class MakeStringSelectionAction : AbstractMakeSelectionAction<string>
	{
		/// <summary>
		/// Defaults to false unless one of the allowOther constructors or the AllowOther setter
		/// changes it.
		/// </summary>
		private bool allowOther;

		public MakeStringSelectionAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom)
			: this(name, description, null, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Created per instance by field initializers before any constructor body runs, then
		/// assigned to the handler properties below.
		/// </summary>
		readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.MakeStringSelectionActionHandler");
		readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.MakeStringSelectionActionHandler");
		/// <summary>
		/// Constructor without allowOther; the flag stays false, so every id goes through base
		/// processing.
		/// </summary>
		public MakeStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom)
		{
			this.CLIActionHandler = this.cliHandler;
			this.WebFormActionHandler = this.webHandler;
			this.SilverLightActionHandler = Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MakeStringSelectionActionHandler");
		}

		/// <summary>
		/// Chains with a null category to the allowOther constructor below.
		/// </summary>
		public MakeStringSelectionAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: this(name, description, null, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom, allowOther) { }

		/// <summary>
		/// Sets the flag before any later call to Process, which depends on it.
		/// </summary>
		public MakeStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom)
		{
			this.allowOther = allowOther;
			this.CLIActionHandler = this.cliHandler;
			this.SilverLightActionHandler = Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MakeStringSelectionActionHandler");
		}

		/// <summary>
		/// Serialized with the action, so a handler can see whether free-typed values are allowed.
		/// </summary>
		[DataMember]
		public bool AllowOther
		{
			get { return allowOther; }
			set { allowOther = value; }
		}

		/// <summary>
		/// An id found in the items map is a known choice and goes through the base processing; when
		/// AllowOther is true, any other id is passed raw to the service method as a typed-in value.
		/// </summary>
		public override void Process(AbstractUserContext context, string entityID, string idOfSelection)
		{
			// Unknown ids reach the service method directly only when AllowOther is true.
			if (this.items.ContainsKey(idOfSelection) || !this.allowOther)
			{
				base.Process(context, entityID, idOfSelection);
			}
			else
			{
				// selection is a user-entered value.
				this.serviceParamMethod(context, entityID, idOfSelection);
			}
		}
		
	}

}
