using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Actions.Common
{
    /// <summary>
    /// Represents an action to be invoked on a platform entity. After the action
    /// is invoked, the platform entity is persisted. 
    /// </summary>
    [DataContract]
    public class SimpleAction : BaseActionType
    {
        [DataMember]
        public String Message { get; set; }

        private readonly SimpleDelegate _simpleInvoke;
        public SimpleAction(string name, string description, InvokeServiceMethod invokeServiceMethod)
            : this(name, description, null, invokeServiceMethod)
        {
        }

        /// <summary>
        /// Wraps a parameterless delegate; the user context and entity id are dropped.
        /// </summary>
        public SimpleAction(string name, string category, SimpleDelegate simpleInvoke)
            : this(name, "", category, null)
        {
            this._simpleInvoke = simpleInvoke;
            // Replaces the null handler set by the chained constructor, so Process never calls a
            // null delegate on this path.
            this.invokeServiceMethod = InvokeSimple;
        }
        private void InvokeSimple(AbstractUserContext usercontext, string entityid)
        {
            _simpleInvoke();
        }

        /// <summary>
        /// Can be used to create a custom action. THis action is does not open up any client UI, and just
        /// will invoke a script on a remote server. 
        /// </summary>
        /// <param name="name">name of the action</param>
        /// <param name="description">description of the action</param>
        /// <param name="invokeServiceMethod">the method to call when invoking this action</param>
        private readonly InvokeServiceMethod invokeServiceMethod;
        private readonly CLIActionHandler cliHandler = new CLIActionHandler("Decisions.CLI.Host.Actions.Common.SimpleActionHandler");
        /// <summary>
        /// Registers CLI, Silverlight, web form and MVC handlers, so this action can run from any
        /// of those clients.
        /// </summary>
        public SimpleAction(string name, string description, string category, InvokeServiceMethod invokeServiceMethod)
            : base(name, description, category)
        {
            this.invokeServiceMethod = invokeServiceMethod;
            this.CLIActionHandler = cliHandler;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SimpleActionHandler");

            this.WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.SimpleActionHandler");
            this.MvcActionHandler = new MvcActionHandler("SimpleActionHandler");
        }

        /// <summary>
        /// Throws NullReferenceException if the action was built with a null invokeServiceMethod.
        /// </summary>
        public void Process(AbstractUserContext context, string entityID)
        {
            this.invokeServiceMethod(context, entityID);
        }
    }


}
