/*
 * Defines confirmation-dialog actions: a base class holding a title, label, button captions and a
 * callback, plus three subclasses that preset the captions. Every constructor path goes through
 * SetDefaultParams, which stores the callback and text and attaches the CLI, web form, MVC and
 * Silverlight handlers. The text, captions and flags are data members and are serialized with the
 * action, while the callback is not. Process runs the callback with the given user context and
 * entity ID, and does nothing when no callback was supplied.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// The KnownType entries let DataContractSerializer accept the three subclasses wherever a
    /// ConfirmAction is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(YesNoAction))]
    [KnownType(typeof(OkCancelAction))]
    [KnownType(typeof(OkAction))]
    public class ConfirmAction : BaseActionType
    {

        #region FIELDS

        /// <summary>
        /// Not a data member, so the callback is not carried when the action is serialized.
        /// </summary>
        InvokeServiceMethod invokeServiceMethod;
        string title;
        string label;
        string confirmButtonLabel;
        string nonConfirmButtonLabel;

        #endregion

        #region CONSTRUCTORS    

        /// <summary>
        /// Two-button form without a category; chains to the category overload, passing null.
        /// </summary>
        public ConfirmAction(string name, string description, InvokeServiceMethod invokeServiceMethod, string title, string label, string confirmButtonLabel, string nonConfirmButtonLabel)
            : this(name, description, (string)null, invokeServiceMethod, title, label, confirmButtonLabel, nonConfirmButtonLabel)
        {
        }
        /// <summary>
        /// Field initializers run before any constructor body, so these handler instances already
        /// exist when SetDefaultParams assigns them.
        /// </summary>
        private readonly TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler cliHandler = new TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler("Decisions.CLI.Host.Actions.Common.ConfirmActionHandler");
        private readonly TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler webHandler = new TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.ConfirmActionHandler");
        private readonly TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler mvcHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("ConfirmActionHandler", true);

        /// <summary>
        /// Two-button form: OkOnly is false and both captions come from the caller.
        /// </summary>
        public ConfirmAction(string name, string description, string category, InvokeServiceMethod invokeServiceMethod, string title, string label, string confirmButtonLabel, string nonConfirmButtonLabel)
            : base(name, description, category)
        {
            SetDefaultParams(invokeServiceMethod, title, label);

            this.confirmButtonLabel = confirmButtonLabel;
            this.nonConfirmButtonLabel = nonConfirmButtonLabel;
            this.OkOnly = false;
        }

        /// <summary>
        /// One-button form: OkOnly is true and both button captions stay null.
        /// </summary>
        public ConfirmAction(string name, string description, string category, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, category)
        {
            OkOnly = true;

            SetDefaultParams(invokeServiceMethod, title, label);
        }
        /// <summary>
        /// Takes a parameterless callback. It chains to the one-button constructor with a null
        /// service method, then replaces that with the SimpleInvoke adapter, so Process still
        /// reaches the callback.
        /// </summary>
        public ConfirmAction(string name, string category, string title, string label, SimpleDelegate simpleInvoke)
            : this(name, "", category, null, title, label)
        {
            this._simpleInvoke = simpleInvoke;
            this.invokeServiceMethod = SimpleInvoke;
        }
        /// <summary>
        /// Adapter matching the InvokeServiceMethod signature; the user context and entity ID are
        /// discarded.
        /// </summary>
        private void SimpleInvoke(AbstractUserContext usercontext, string entityid)
        {
            this._simpleInvoke();
        }

        /// <summary>
        /// One-button form without a category.
        /// </summary>
        public ConfirmAction(string name, string description, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : this(name, description, (string)null, invokeServiceMethod, title, label)
        { }


        /// <summary>
        /// Shared by all constructors: assigns the callback and text, then sets the four handler
        /// properties.
        /// </summary>
        void SetDefaultParams(InvokeServiceMethod invokeServiceMethod, string title, string label)
        {
            this.invokeServiceMethod = invokeServiceMethod;
            this.title = title;
            this.label = label;

            this.CLIActionHandler = cliHandler;
            this.WebFormActionHandler = webHandler;
            this.MvcActionHandler = mvcHandler;
            // Unlike the other three, the Silverlight handler is set from the name that
            // GetDefaultTypeAssemblyQualifiedName builds for ConfirmActionHandler.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ConfirmActionHandler");
        }
        #endregion

        #region PROPERTIES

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
        /// True for actions built through the one-button constructors, where no captions are given,
        /// and false for the two-button ones.
        /// </summary>
        [DataMember]
        public bool OkOnly { get; set; }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Invokes the stored callback with the caller's context and entity ID. When no callback
        /// was supplied, for example a null service method, it returns without doing anything.
        /// </summary>
        public void Process(AbstractUserContext context,string entityID)
        {
            if (invokeServiceMethod != null)
            {
                invokeServiceMethod(context,entityID);
            }
        }
        /// <summary>
        /// Set only by the SimpleDelegate constructor and read only through SimpleInvoke, which
        /// that constructor alone installs.
        /// </summary>
        private readonly SimpleDelegate _simpleInvoke;

        /// <summary>
        /// No constructor here sets this, so it stays null unless it is assigned afterwards.
        /// </summary>
        [DataMember]
        public string GroupActionConfirmationMessage { get; set; }

        #endregion
    }


    /// <summary>
    /// Presets the captions "Yes" and "No" on the two-button path.
    /// </summary>
    [DataContract]
    public class YesNoAction : ConfirmAction
    {
        public YesNoAction(string name, string description, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, invokeServiceMethod, title, label, "Yes", "No")
        { }

        /// <summary>
        /// Unlike the other two constructors, this one goes through the one-button path, so OkOnly
        /// is true and no Yes/No captions are set.
        /// </summary>
        public YesNoAction(string name, string category, string title, string label, SimpleDelegate simpleInvoke)
            : base(name, category, title, label, simpleInvoke)
        { }
        public YesNoAction(string name, string description, string category, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, category, invokeServiceMethod, title, label, "Yes", "No")
        { }
    }

    /// <summary>
    /// Presets the captions "Ok" and "Cancel"; OkOnly is false.
    /// </summary>
    [DataContract]
    public class OkCancelAction : ConfirmAction
    {
        public OkCancelAction(string name, string description, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, invokeServiceMethod, title, label, "Ok", "Cancel")
        {
        }

        public OkCancelAction(string name, string description, string category, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, category, invokeServiceMethod, title, label, "Ok", "Cancel")
        {
        }
    }

    /// <summary>
    /// Uses the one-button constructors, so OkOnly is true and both captions are null.
    /// </summary>
    [DataContract]
    public class OkAction : ConfirmAction
    {
        public OkAction(string name, string description, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, invokeServiceMethod, title, label)
        {
        }

        public OkAction(string name, string description, string category, InvokeServiceMethod invokeServiceMethod, string title, string label)
            : base(name, description, category, invokeServiceMethod, title, label)
        {
        }
    }
}
