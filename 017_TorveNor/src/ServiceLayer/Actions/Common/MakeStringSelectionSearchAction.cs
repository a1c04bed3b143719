/*
 * Search-capable string selection that also carries an AllowOther flag. Constructors without
 * allowOther leave the flag false. Those with it store the value after MakeSelectionSearchAction
 * has built the numbered choices. The typed service method is passed up as a plain Delegate, so
 * Process still calls it dynamically with context, entity id and selection id. The Add and Remove
 * subclasses only fix the button text and forward the rest. The class is partial, and nothing else
 * in this declaration changes processing or searching based on the flag.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	[KnownType(typeof(AddStringSearchAction))]
	[KnownType(typeof(RemoveStringSearchAction))]
	public partial class MakeStringSelectionSearchAction : MakeSelectionSearchAction
	{
		/// <summary>
		/// Only stored and exposed through AllowOther here; Process and Search are inherited
		/// unchanged.
		/// </summary>
		private bool allowOther;

		/// <summary>
		/// No category and no allowOther: the base chains with a null category, and the flag stays
		/// false.
		/// </summary>
		public MakeStringSelectionSearchAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, serviceParamMethod, searchMethod, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Category given, allowOther left false.
		/// </summary>
		public MakeStringSelectionSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, searchMethod, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Chains with a null category to the full constructor below, so the flag is always stored
		/// in one place.
		/// </summary>
		public MakeStringSelectionSearchAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: this(name, description, null, serviceParamMethod, searchMethod, title, label, processButtonText, currentSelection, itemsToChooseFrom, allowOther) { }

		/// <summary>
		/// The flag is set after the base constructor has already built the choices and handlers,
		/// which do not depend on it.
		/// </summary>
		public MakeStringSelectionSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string processButtonText, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, category, serviceParamMethod, searchMethod, title, label, processButtonText, currentSelection, itemsToChooseFrom)
		{
			this.allowOther = allowOther;
		}

		/// <summary>
		/// Serialized with the action so a handler can decide whether to accept text that does not
		/// match a search result.
		/// </summary>
		[DataMember]
		public bool AllowOther
		{
			get { return allowOther; }
			set { allowOther = value; }
		}
		
	}

	/// <summary>
	/// "Add" variant; each constructor matches a MakeStringSelectionSearchAction constructor with
	/// the button text filled in.
	/// </summary>
	[DataContract]
	public class AddStringSearchAction : MakeStringSelectionSearchAction
	{
		public AddStringSearchAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, serviceParamMethod, searchMethod, title, label, "Add", currentSelection, itemsToChooseFrom) { }
		public AddStringSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, searchMethod, title, label, "Add", currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Overloads that take allowOther pass it through so the flag is stored; the others leave
		/// it false.
		/// </summary>
		public AddStringSearchAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, serviceParamMethod, searchMethod, title, label, "Add", currentSelection, itemsToChooseFrom, allowOther) { }
		public AddStringSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, category, serviceParamMethod, searchMethod, title, label, "Add", currentSelection, itemsToChooseFrom, allowOther) { }
	}

	/// <summary>
	/// "Remove" variant; it mirrors the Add variant except for the button text.
	/// </summary>
	[DataContract]
	public class RemoveStringSearchAction : MakeStringSelectionSearchAction
	{
		public RemoveStringSearchAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, serviceParamMethod, searchMethod, title, label, "Remove", currentSelection, itemsToChooseFrom) { }
		public RemoveStringSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom)
			: base(name, description, category, serviceParamMethod, searchMethod, title, label, "Remove", currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Same allowOther forwarding as the Add variant.
		/// </summary>
		public RemoveStringSearchAction(string name, string description, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, serviceParamMethod, searchMethod, title, label, "Remove", currentSelection, itemsToChooseFrom, allowOther) { }
		public RemoveStringSearchAction(string name, string description, string category, InvokeServiceParamMethod<string> serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string currentSelection, string[] itemsToChooseFrom, bool allowOther)
			: base(name, description, category, serviceParamMethod, searchMethod, title, label, "Remove", currentSelection, itemsToChooseFrom, allowOther) { }
	}

}
