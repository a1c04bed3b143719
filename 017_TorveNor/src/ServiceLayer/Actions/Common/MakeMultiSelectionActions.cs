/*
 * Describes prompts that let a user pick several items from a list and pass the picks back to a
 * service delegate. MakeMultiSelectionAction holds what the handlers display (title, label, button
 * text, choices and preselected ids) and declares Process. AbstractMakeMultiSelectionAction<T>
 * turns typed items into string-keyed choices, remembers which item each key stands for, and in
 * Process maps the chosen keys back to items for the delegate. The object and string classes only
 * fix T, the enum class also builds its list from an enum type, and the Add and Remove subclasses
 * only fix the button text.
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
    /// Base for every multi-selection prompt here. It holds the display data and registers the CLI,
    /// web form, SilverLight and MVC handlers. Subclasses implement Process, which receives the ids
    /// the user picked.
    /// </summary>
    [DataContract]
    public abstract class MakeMultiSelectionAction : BaseActionType
    {
        /// <summary>
        /// Chains to the full constructor with a null category.
        /// </summary>
        protected MakeMultiSelectionAction(string name, string description, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, ActionSelectionItem[] choices)
            : this(name, description, null, selectionType, title, label, processButtonText, choices) { }

        /// <summary>
        /// Field initializers create these before the constructor body hands them to the handler
        /// properties.
        /// </summary>
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.MakeMultiSelectionActionHandler");
        private readonly WebFormActionHandler webHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.MakeMultiSelectionActionHandler");
        protected MakeMultiSelectionAction(string name, string description, string category, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, ActionSelectionItem[] choices)
            : base(name, description, category)
        {
            this.Title = title;
            this.Label = label;
            this.SelectionType = selectionType;
            this.ProcessButtonText = processButtonText;
            // choices may be null here: the generic subclass passes null and fills Choices after
            // its own loop.
            this.Choices = choices;
            // define handlers
            CLIActionHandler = this.cliHandler;
            WebFormActionHandler = this.webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("MakeMultiSelectionActionHandler");
            MvcActionHandler = new MvcActionHandler("MakeMultiSelectionActionHandler", true);
        }

        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public string ProcessButtonText { get; set; }

        [DataMember]
        public MakeMultiSelectionType SelectionType { get; set; }

        [DataMember]
        public ActionSelectionItem[] Choices { get; set; }

        /// <summary>
        /// idsOfSelection holds ActionSelectionItem ids, the same strings that appear in Choices.
        /// </summary>
        public abstract void Process(AbstractUserContext context, string entityID, string[] idsOfSelection);

        /// <summary>
        /// Ids of the preselected choices, not the items themselves; the generic constructor fills
        /// it.
        /// </summary>
        [DataMember]
        public string[] CurrentSelection { get; set; }
    }

    /// <summary>
    /// KnownType lets DataContract serialization accept these concrete subclasses where this base
    /// type is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MakeMultiStringSelectionAction))]
    [KnownType(typeof(MakeMultiEnumSelectionAction))]
    [KnownType(typeof(MakeMultiObjectSelectionAction))]
    public abstract class AbstractMakeMultiSelectionAction<T> : MakeMultiSelectionAction
    {
        /// <summary>
        /// Receives the picked items from Process, in the order of the chosen ids.
        /// </summary>
        protected InvokeServiceParamMethod<T[]> serviceParamMethod;
        protected AbstractMakeMultiSelectionAction(string name, string description, InvokeServiceParamMethod<T[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, T[] currentSelection, T[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }

        /// <summary>
        /// Maps each choice id to the typed item it stands for, and Process resolves ids through
        /// it. It is filled by the constructor and not marked DataMember, so it lives only in the
        /// constructed object.
        /// </summary>
        protected Dictionary<string, T> items = new Dictionary<string, T>();

        /// <summary>
        /// Both arrays must be non-null, or ArgumentNullException is thrown. An item that is itself
        /// an ActionSelectionItem keeps its own Id and is shown as is. Any other item gets its
        /// position as id and its ToString as label. Example: items {"a","b","c"} with
        /// currentSelection {"c"} give Choices ("0","a"), ("1","b"), ("2","c") and CurrentSelection
        /// {"2"}.
        /// </summary>
        protected AbstractMakeMultiSelectionAction(string name, string description, string category, InvokeServiceParamMethod<T[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, T[] currentSelection, T[] itemsToChooseFrom)
            : base(name, description, category, selectionType, title, label, processButtonText, null)
        {
            if (itemsToChooseFrom == null)
                throw new ArgumentNullException("itemsToChooseFrom");
            if (currentSelection == null)
                throw new ArgumentNullException("currentSelection");

            List<ActionSelectionItem> itemChoices = new List<ActionSelectionItem>();
            this.serviceParamMethod = serviceParamMethod;

            List<string> currentSelectionIds = new List<string>();

            // counter advances for every item, ActionSelectionItems included, so a generated id
            // always equals the item's index in itemsToChooseFrom.
            int counter = 0;
            foreach (T item in itemsToChooseFrom)
            {
                ActionSelectionItem sel = item as ActionSelectionItem;
                if (sel != null)
                {
                    itemChoices.Add(sel);
                    // A repeated Id overwrites the earlier dictionary entry while both stay in
                    // Choices, so that id resolves to the later item.
                    items[sel.Id] = item;

                    // Contains uses the type's default equality, so an equal but distinct object
                    // in currentSelection also counts as selected.
                    if (currentSelection.Contains(item))
                    {
                        currentSelectionIds.Add(sel.Id);
                    }
                }
                else
                {
                    // A null entry reaches this branch and throws NullReferenceException at
                    // ToString.
                    itemChoices.Add(new ActionSelectionItem(counter.ToString(), item.ToString()));
                    items[counter.ToString()] = item;
                    if (currentSelection.Contains(item))
                    {
                        currentSelectionIds.Add(counter.ToString());
                    }
                }

                counter++;
            }

            // Replaces the null choices passed to the base constructor.
            this.Choices = itemChoices.ToArray();
            this.CurrentSelection = currentSelectionIds.ToArray();

        }

        /// <summary>
        /// Maps each chosen id back through this.items, keeping the given order. With the example
        /// above, {"2","0"} passes {"c","a"}. An id with no entry throws KeyNotFoundException. The
        /// local list named items is separate from the this.items field.
        /// </summary>
        public override void Process(AbstractUserContext context, string entityID, string[] idsOfSelection)
        {
            List<T> items = new List<T>();
            foreach (string id in idsOfSelection)
                items.Add(this.items[id]);
            serviceParamMethod(context, entityID, items.ToArray());
        }
    }
    
    /// <summary>
    /// Fixes T to object; items that are ActionSelectionItems keep their own ids, and all others
    /// are numbered.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AddObjectMultiSelectionAction))]
    [KnownType(typeof(RemoveObjectMultiSelectionAction))]
    public class MakeMultiObjectSelectionAction : AbstractMakeMultiSelectionAction<object>
    {

        public MakeMultiObjectSelectionAction(string name, string description, string category, InvokeServiceParamMethod<object[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, object[] currentSelection, object[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom)
        {
        }
    }

    

    /// <summary>
    /// Uses "Add" as the button text; everything else comes from the object selection base.
    /// </summary>
    [DataContract]
    public class AddObjectMultiSelectionAction : MakeMultiObjectSelectionAction
    {

        public AddObjectMultiSelectionAction(string name, string description, InvokeServiceParamMethod<object[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, object[] currentSelection, object[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, currentSelection, itemsToChooseFrom) { }

        public AddObjectMultiSelectionAction(string name, string description, string category, InvokeServiceParamMethod<object[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, object[] currentSelection, object[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom)
        {
        }
    }

    /// <summary>
    /// Same as the Add variant, but with "Remove" as the button text.
    /// </summary>
    [DataContract]
    public class RemoveObjectMultiSelectionAction : MakeMultiObjectSelectionAction
    {

        public RemoveObjectMultiSelectionAction(string name, string description, InvokeServiceParamMethod<object[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, object[] currentSelection, object[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, currentSelection, itemsToChooseFrom) { }

        public RemoveObjectMultiSelectionAction(string name, string description, string category, InvokeServiceParamMethod<object[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, object[] currentSelection, object[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom)
        {
        }
    }

    /// <summary>
    /// Fixes T to string, so each label is the string itself and each id is its index.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AddStringMultiSelectionAction))]
    [KnownType(typeof(RemoveStringMultiSelectionAction))]
    public class MakeMultiStringSelectionAction : AbstractMakeMultiSelectionAction<string>
    {
        public MakeMultiStringSelectionAction(string name, string description, InvokeServiceParamMethod<string[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, string[] currentSelection, string[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom) { }


        public MakeMultiStringSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, string[] currentSelection, string[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, itemsToChooseFrom)
        {
        }
    }

    /// <summary>
    /// Uses "Add" as the button text.
    /// </summary>
    [DataContract]
    public class AddStringMultiSelectionAction : MakeMultiStringSelectionAction
    {

        public AddStringMultiSelectionAction(string name, string description, InvokeServiceParamMethod<string[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string[] currentSelection, string[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, currentSelection, itemsToChooseFrom) { }

        public AddStringMultiSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string[] currentSelection, string[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, "Add", currentSelection, itemsToChooseFrom)
        {
        }
    }

    /// <summary>
    /// Uses "Remove" as the button text.
    /// </summary>
    [DataContract]
    public class RemoveStringMultiSelectionAction : MakeMultiStringSelectionAction
    {

        public RemoveStringMultiSelectionAction(string name, string description, InvokeServiceParamMethod<string[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string[] currentSelection, string[] itemsToChooseFrom)
            : this(name, description, null, serviceParamMethod, selectionType, title, label, currentSelection, itemsToChooseFrom) { }

        public RemoveStringMultiSelectionAction(string name, string description, string category, InvokeServiceParamMethod<string[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string[] currentSelection, string[] itemsToChooseFrom)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, "Remove", currentSelection, itemsToChooseFrom)
        {
        }
    }

    /// <summary>
    /// Fixes T to Enum and takes an enum Type instead of a list of items.
    /// </summary>
    [DataContract]
    [KnownType(typeof(AddEnumMultiSelectionAction))]
    [KnownType(typeof(RemoveEnumMultiSelectionAction))]
    public class MakeMultiEnumSelectionAction : AbstractMakeMultiSelectionAction<Enum>
    {

        public MakeMultiEnumSelectionAction
            (string name, string description, Type enumType, InvokeServiceParamMethod<Enum[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, Enum[] currentSelection)
            : this(name, description, null, enumType, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection) { }

        /// <summary>
        /// Builds the list from Enum.GetValues(enumType) cast to Enum, so labels are the value
        /// names and ids are positions in that array. A Type that is not an enum makes GetValues
        /// throw ArgumentException. Entries of currentSelection match by enum type and value.
        /// </summary>
        public MakeMultiEnumSelectionAction
            (string name, string description, string category, Type enumType, InvokeServiceParamMethod<Enum[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, Enum[] currentSelection)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, currentSelection, Enum.GetValues(enumType).Cast<Enum>().ToArray())
        {
        }
    }

    /// <summary>
    /// Passes "Add" as the button text to the enum base.
    /// </summary>
    [DataContract]
    public class AddEnumMultiSelectionAction : MakeMultiEnumSelectionAction
    {

        public AddEnumMultiSelectionAction(string name, string description, Type enumType, InvokeServiceParamMethod<Enum[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, Enum[] currentSelection)
            : this(name, description, null, enumType, serviceParamMethod, selectionType, title, label, currentSelection) { }

        public AddEnumMultiSelectionAction(string name, string description, string category, Type enumType, InvokeServiceParamMethod<Enum[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, Enum[] currentSelection)
            : base(name, description, category, enumType, serviceParamMethod, selectionType, title, label, "Add", currentSelection)
        {
        }
    }

    /// <summary>
    /// Passes "Remove" as the button text to the enum base.
    /// </summary>
    [DataContract]
    public class RemoveEnumMultiSelectionAction : MakeMultiEnumSelectionAction
    {

        public RemoveEnumMultiSelectionAction(string name, string description, Type enumType, InvokeServiceParamMethod<Enum[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, Enum[] currentSelection)
            : this(name, description, null, enumType, serviceParamMethod, selectionType, title, label, currentSelection) { }



        public RemoveEnumMultiSelectionAction(string name, string description, string category, Type enumType, InvokeServiceParamMethod<Enum[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, Enum[] currentSelection)
            : base(name, description, category, enumType, serviceParamMethod, selectionType, title, label, "Remove", currentSelection)
        {
        }
    }
}
