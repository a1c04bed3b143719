/*
 * Describes a confirmation dialog tied to a folder ID, optionally with a page name and two window
 * flags. The constructors store the dialog text, button captions and folder ID, then
 * CreateHandlers attaches the Silverlight, web form and MVC handlers; no CLI handler is set.
 * Process runs the server-side callback for the given user context and entity ID.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class ConfirmGoToFolderAction : BaseActionType
    {

        #region FIELDS

        /// <summary>
        /// Not a data member, so the callback is not serialized with the action.
        /// </summary>
        InvokeServiceMethod invokeServiceMethod;
        string title;
        string label;
        string confirmButtonLabel;
        string nonConfirmButtonLabel;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Form without a category; chains with a null category, so PageName stays null and both
        /// window flags stay false.
        /// </summary>
        public ConfirmGoToFolderAction(string name, string description, string folderId, InvokeServiceMethod confirmDelegate, string title, string label, string confirmButtonLabel, string nonConfirmButtonLabel)
            : this(name, description, null, folderId, confirmDelegate, title, label, confirmButtonLabel, nonConfirmButtonLabel)
        {

        }
        /// <summary>
        /// Base form: with no page name given, PageName stays null and InNewWindow and
        /// ShowAlternativeView stay false.
        /// </summary>
        public ConfirmGoToFolderAction(string name, string description, string category, string folderId, InvokeServiceMethod confirmDelegate, string title, string label, string confirmButtonLabel, string nonConfirmButtonLabel)
            : base(name, description, category)
        {
            invokeServiceMethod = confirmDelegate;

            this.title = title;
            this.label = label;
            this.confirmButtonLabel = confirmButtonLabel;
            this.nonConfirmButtonLabel = nonConfirmButtonLabel;
            this.FolderId = folderId;
            CreateHandlers();
        }

        /// <summary>
        /// Same steps as the shorter constructor plus the page name and the two window flags, all
        /// set before the handlers are created.
        /// </summary>
        public ConfirmGoToFolderAction(string name, string description, string category, string folderId, string pageName, bool inNewWindow, bool showAlternativeView, InvokeServiceMethod confirmDelegate, string title, string label, string confirmButtonLabel, string nonConfirmButtonLabel)
            : base(name, description, category)
        {
            invokeServiceMethod = confirmDelegate;

            this.title = title;
            this.label = label;
            this.confirmButtonLabel = confirmButtonLabel;
            this.nonConfirmButtonLabel = nonConfirmButtonLabel;
            this.FolderId = folderId;
            PageName = pageName;
            InNewWindow = inNewWindow;
            ShowAlternativeView = showAlternativeView;
            CreateHandlers();
        }
        /// <summary>
        /// Unlike ConfirmAction, each instance builds new handler objects here, and
        /// CLIActionHandler is left unassigned.
        /// </summary>
        private void CreateHandlers()
        {

            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ConfirmGoToFolderActionHandler");
            this.WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.ConfirmGoToFolderActionHandler");
            this.MvcActionHandler = new MvcActionHandler("ConfirmGoToFolderActionHandler", true);

        }
        #endregion

        #region PROPERTIES
        [DataMember]
        public bool InNewWindow { get; set; }
        [DataMember]
        public bool ShowAlternativeView { get; set; }
        [DataMember]
        public string PageName { get; set; }
        [DataMember]
        public string ConfirmButtonLabel
        {
            get { return confirmButtonLabel; }
            set { confirmButtonLabel = value; }
        }

        [DataMember]
        public string NonConfirmButtonLabel
        {
            get { return nonConfirmButtonLabel; }
            set { nonConfirmButtonLabel = value; }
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
        /// Folder the action refers to; every constructor sets it from folderId.
        /// </summary>
        [DataMember]
        public string FolderId { get; set; }
        
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Requires a non-null confirmDelegate: the callback is invoked directly, so a null one
        /// throws NullReferenceException.
        /// </summary>
        public void Process(AbstractUserContext context, string entityID)
        {
            invokeServiceMethod(context, entityID);
        }

        #endregion
    }
}
