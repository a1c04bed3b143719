/*
 * Selection action that offers a fixed list of choices and can also search for more. The
 * constructor turns itemsToChooseFrom into ActionSelectionItem entries whose ids are positions in
 * that array, remembers which position equals currentSelection, and attaches CLI, WebForm,
 * SilverLight and MVC handler descriptors. Process passes the chosen id back through a loosely
 * typed delegate. Search calls the search delegate and numbers its results the same way. The Add
 * and Remove object variants only fix the button text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	[KnownType(typeof(MakeStringSelectionSearchAction))]
	[KnownType(typeof(AddObjectSearchAction))]
	[KnownType(typeof(RemoveObjectSearchAction))]
	public class MakeSelectionSearchAction : BaseActionType
	{
		/// <summary>
		/// Kept as a plain Delegate so subclasses can pass any delegate type. Process calls it with
		/// exactly three arguments (context, entity id, selection id), so its signature must accept
		/// those.
		/// </summary>
		protected Delegate serviceParamMethod;
		/// <summary>
		/// Called by Search; it must return a non-null array, because the results are enumerated
		/// without a check.
		/// </summary>
		readonly SearchMethodInvoke searchMethod;
		string title;
		string label;
		/// <summary>
		/// Holds the position index of the matching choice as a string, not the item's text.
		/// </summary>
		string currentSelectionID;
        string processButtonText;

		public MakeSelectionSearchAction(string name, string description, Delegate serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string processButtonText, object currentSelection, object[] itemsToChooseFrom)
			: this(name, description, null, serviceParamMethod, searchMethod, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

		/// <summary>
		/// Field initializers run before the base constructor, so each instance gets its own
		/// handler descriptor before the constructor body assigns it.
		/// </summary>
		readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.MakeSelectionSearchActionHandler");
		readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.MakeSelectionSearchActionHandler");
        public MakeSelectionSearchAction(string name, string description, string category, Delegate serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, string processButtonText, object currentSelection, object[] itemsToChooseFrom)
			: base(name, description, category)
		{
			this.serviceParamMethod = serviceParamMethod;
			this.searchMethod = searchMethod;
			this.title = title;
			this.label = label;
            this.processButtonText = processButtonText;
			// Worked example: items {"a","b","c"} with currentSelection "b" give choices
			// ("0","a"), ("1","b"), ("2","c") and currentSelectionID "1". If no item matches, the
			// id stays null. If several items match, the last one wins. itemsToChooseFrom must not
			// be null, and each item must not be null, because ToString is called on it.
			int i = 0;
			foreach (object item in itemsToChooseFrom)
			{
				this.choices.Add(new ActionSelectionItem(i.ToString(), item.ToString()));
				// Uses object.Equals, so value equality is respected for strings and boxed values,
				// and a null currentSelection matches only a null item.
				if (object.Equals(currentSelection, item))
					this.currentSelectionID = i.ToString();
				i++;
			}
			this.CLIActionHandler = this.cliHandler;
			this.WebFormActionHandler = this.webHandler;
			this.SilverLightActionHandler = Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MakeSelectionSearchActionHandler");
            this.MvcActionHandler = new MvcActionHandler("MakeSelectionSearchActionHandler", true);
		}
		
		[DataMember]
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		[DataMember]
		public string Label
		{
			get { return label; }
			set { label = value; }
		}



		/// <summary>
		/// Setter ignores assigned values; the value comes only from matching in the constructor.
		/// </summary>
		[DataMember]
		public string CurrentSelection
		{
			get { return currentSelectionID; }
			set { }
		}

		/// <summary>
		/// Backing list for Choices; the getter returns a copy, so changes to the returned array do
		/// not affect the list.
		/// </summary>
		List<ActionSelectionItem> choices = new List<ActionSelectionItem>();
		[DataMember]
		public ActionSelectionItem[] Choices
		{
			get { return this.choices.ToArray(); }
			// Replaces the whole list with a copy of the array. A null array throws here.
			set { choices = new List<ActionSelectionItem>(value); }
		}

        [DataMember]
        public string ProcessButtonText
		{
            get { return this.processButtonText; }
		    set { }

		}

       
		/// <summary>
		/// DynamicInvoke binds arguments at run time. A mismatched delegate signature fails only
		/// when this runs, and exceptions thrown inside the delegate arrive wrapped in
		/// TargetInvocationException.
		/// </summary>
		public virtual void Process(AbstractUserContext context, string entityID, string idOfSelection)
		{
			serviceParamMethod.DynamicInvoke(context, entityID, idOfSelection);
		}
		/// <summary>
		/// Ids given to search results are their positions in this results array ("0", "1", ...).
		/// They are independent of the ids in Choices, so the same id can name different items in
		/// the two lists.
		/// </summary>
		public ActionSelectionItem[] Search(AbstractUserContext context, string entityID, string searchText)
		{
			object[] results = searchMethod(context, entityID, searchText);
			List<ActionSelectionItem> selectionItems = new List<ActionSelectionItem>();
			int i = 0;
			foreach (object result in results)
			{
				var item = new ActionSelectionItem(i.ToString(), result.ToString());
				selectionItems.Add(item);
				i++;
			}
			return selectionItems.ToArray();
		}
		

	}

    /// <summary>
    /// Object search action whose process button reads "Add"; all other arguments are forwarded
    /// unchanged.
    /// </summary>
    [DataContract]
    public class AddObjectSearchAction : MakeSelectionSearchAction
    {
        public AddObjectSearchAction(string name, string description, Delegate serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, object currentSelection, object[] itemsToChooseFrom)
            : base(name, description, serviceParamMethod, searchMethod, title, label, "Add", currentSelection, itemsToChooseFrom) { }
		public AddObjectSearchAction(string name, string description, string category, Delegate serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, object currentSelection, object[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, searchMethod, title, label, "Add", currentSelection, itemsToChooseFrom) { }
    }

    /// <summary>
    /// Object search action whose process button reads "Remove"; all other arguments are forwarded
    /// unchanged.
    /// </summary>
    [DataContract]
    public class RemoveObjectSearchAction : MakeSelectionSearchAction
    {
        public RemoveObjectSearchAction(string name, string description, Delegate serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, object currentSelection, object[] itemsToChooseFrom) 
            : base(name, description, serviceParamMethod, searchMethod, title, label, "Remove", currentSelection, itemsToChooseFrom) { }
		public RemoveObjectSearchAction(string name, string description, string category, Delegate serviceParamMethod, SearchMethodInvoke searchMethod, string title, string label, object currentSelection, object[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, searchMethod, title, label, "Remove", currentSelection, itemsToChooseFrom){    }
    }



}
