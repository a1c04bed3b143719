/*
 * Describes single-choice prompts that show a list of options and pass the one picked item to a
 * service delegate. MakeSelectionAction holds the display data and handlers and declares Process.
 * AbstractMakeSelectionAction<T> numbers the typed items as choices, records which number is
 * preselected, and in Process turns the chosen number back into its item.
 * MakeObjectSelectionAction fixes T to object and adds a SilverLight handler.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// Unlike the multi-selection base, this sets no SilverLight handler; MakeObjectSelectionAction
    /// adds one.
    /// </summary>
    [DataContract]
    public abstract class MakeSelectionAction : BaseActionType
    {
        protected MakeSelectionAction(string name, string description, MakeSelectionType selectionType, string title, string label, string processButtonText, ActionSelectionItem[] choices)
            : this(name, description, null, selectionType, title, label, processButtonText, choices) { }

        /// <summary>
        /// Field initializers create these before the constructor body assigns them to the handler
        /// properties.
        /// </summary>
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.MakeSelectionActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.Simpl");
        protected MakeSelectionAction(string name, string description, string category, MakeSelectionType selectionType, string title, string label, string processButtonText, ActionSelectionItem[] choices)
            : base(name, description, category)
        {
            this.SelectionType = selectionType;
            this.Title = title;
            this.Label = label;
            this.ProcessButtonText = processButtonText;
            this.Choices = choices;
            // define handlers
            CLIActionHandler = this.cliHandler;
            WebFormActionHandler = this.webHandler;
            MvcActionHandler = new MvcActionHandler("MakeSelectionActionHandler", true);
        }

        /// <summary>
        /// idOfSelection is one of the ids in Choices.
        /// </summary>
        public abstract void Process(AbstractUserContext context, string entityID, string idOfSelection);

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Label { get; set; }

        /// <summary>
        /// Id of the preselected choice, or null when no item matched.
        /// </summary>
        [DataMember]
        public string CurrentSelection { get; set; }

        [DataMember]
        public string ProcessButtonText { get; set; }

        /// <summary>
        /// Holds "CANCEL" for instances built through a constructor; callers may replace it through
        /// the property.
        /// </summary>
        private string _cancelActionName = "CANCEL";
        [DataMember]
        public string CancelActionName {
            get => _cancelActionName;
            set => _cancelActionName = value;
        }

        [DataMember]
        public ActionSelectionItem[] Choices { get; set; }

        [DataMember]
        public MakeSelectionType SelectionType { get; set; }
    }

    /// <summary>
    /// KnownType lets DataContract serialization accept these subclasses where this base is
    /// declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MakeObjectSelectionAction))]
    [KnownType(typeof(MakeStringSelectionAction))]
    [KnownType(typeof(MakeEnumSelectionAction))]
    public abstract class AbstractMakeSelectionAction<T> : MakeSelectionAction
    {
        protected InvokeServiceParamMethod<T> serviceParamMethod;
        protected AbstractMakeSelectionAction
            (string name, string description, InvokeServiceParamMethod<T> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, T currentSelection, T[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

        /// <summary>
        /// Maps choice ids to typed items for Process; it is not a DataMember.
        /// </summary>
        protected Dictionary<string, T> items = new Dictionary<string, T>();
        /// <summary>
        /// The base receives an empty choice array, which the loop's result replaces. Each item
        /// gets its index as id and its ToString as label, so a null entry throws
        /// NullReferenceException. Example: items {"x","y"} with currentSelection "y" give Choices
        /// ("0","x"), ("1","y") and CurrentSelection "1".
        /// </summary>
        protected AbstractMakeSelectionAction
            (string name, string description, string category, InvokeServiceParamMethod<T> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, T currentSelection, T[] itemsToChooseFrom)
            : base(name, description, category, selectionType, title, label, processButtonText, new ActionSelectionItem[] { })
        {
            this.serviceParamMethod = serviceParamMethod;
            List<ActionSelectionItem> itemChoices = new List<ActionSelectionItem>();

            int counter = 0;
            foreach (T item in itemsToChooseFrom)
            {
                itemChoices.Add(new ActionSelectionItem(counter.ToString(), item.ToString()));
                items[counter.ToString()] = item;
                // When several items match, the last one's id wins because each match overwrites
                // CurrentSelection. When none match, CurrentSelection stays null.
                if (Object.Equals(currentSelection, item))
                {
                    this.CurrentSelection = counter.ToString();
                }
                counter++;
            }

            this.Choices = itemChoices.ToArray();
        }

        /// <summary>
        /// Does nothing when no delegate was given. Otherwise the id is looked up, so "1" in the
        /// example above passes "y", and an id not in items throws KeyNotFoundException.
        /// </summary>
        public override void Process(AbstractUserContext context, string entityID, string idOfSelection)
        {
            if (serviceParamMethod != null)
            {
                serviceParamMethod(context, entityID, items[idOfSelection]);
            }
        }
    }

    [DataContract]
    [KnownType(typeof(AddObjectSelectionAction))]
    [KnownType(typeof(RemoveObjectSelectionAction))]
    public class MakeObjectSelectionAction : AbstractMakeSelectionAction<object>
    {

        public MakeObjectSelectionAction(string name, string description, InvokeServiceParamMethod<object> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, object currentSelection, object[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

        /// <summary>
        /// Adds the SilverLight handler on top of the CLI, web form and MVC handlers set by
        /// MakeSelectionAction.
        /// </summary>
        public MakeObjectSelectionAction(string name, string description, string category, InvokeServiceParamMethod<object> serviceParamMethod, MakeSelectionType selectionType, string title, string label, string processButtonText, object currentSelection, object[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MakeObjectSelectionActionHandler");
        }

    }
}
