/*
 * Lets a list of strings be edited. The action carries a title, label and current list to the
 * client, and Process hands the edited list to a server callback together with the user context
 * and entity ID. The constructors attach web form, CLI and Silverlight handlers but no MVC
 * handler.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class EditListAction : BaseActionType
    {
        #region FIELDS

        /// <summary>
        /// Protected so subclasses that override Process can reuse it; it is not serialized.
        /// </summary>
        protected InvokeServiceParamMethod<string[]> serviceParamMethod;
        string title;
        string label;
        /// <summary>
        /// Holds the caller's array reference, not a copy, so later changes to that array also show
        /// through CurrentList.
        /// </summary>
        string[] currentList;

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Form without a category; chains with a null category.
        /// </summary>
        public EditListAction(string name, string description, InvokeServiceParamMethod<string[]> serviceParamMethod,
            string title, string label, string[] currentList)
            : this(name, description, null, serviceParamMethod, title, label, currentList)
        { }

        private readonly TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler cliHandler = new TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler("Decisions.CLI.Host.Actions.Common.EditListActionHandler");
        private readonly TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler webHandler = new TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.EditListActionHandler");

        public EditListAction(string name, string description, string category, InvokeServiceParamMethod<string[]> serviceParamMethod,
            string title, string label, string[] currentList)
            : base(name, description, category)
        {
            this.serviceParamMethod = serviceParamMethod;
            this.title = title;
            this.label = label;
            this.currentList = currentList;

            WebFormActionHandler = webHandler;
            CLIActionHandler = cliHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditListActionHandler");
        }

        #endregion

        #region PROPERTIES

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

        [DataMember]
        public string[] CurrentList
        {
            get { return currentList; }
            set { currentList = value; }
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Virtual for subclasses. Invokes the callback with no null check, so the action must be
        /// built with a non-null serviceParamMethod; the list is passed on as received.
        /// </summary>
        public virtual void Process(AbstractUserContext userContext, string entityID, string[] list)
        {
            serviceParamMethod(userContext, entityID, list);
        }

        #endregion
    }
}
