/*
 * Runs a server callback on demand and returns its result as text, attaching CLI, web form,
 * Silverlight and MVC handlers. The callback is held only by the server-side instance, and Process
 * converts whatever object it returns with ToString.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class DisplayMethodReturnAction : BaseActionType
    {
        readonly InvokeServiceMethodWithAnyReturn invokeServiceMethod;

        public DisplayMethodReturnAction(string name, string description, InvokeServiceMethodWithAnyReturn invokeServiceMethod)
            : this(name, description, null, invokeServiceMethod)
        { }

        /// <summary>
        /// Instance field initializers, created before the constructor body assigns them to the
        /// base handler properties.
        /// </summary>
        private readonly TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler cliHandler = new TorveNor.ServiceLayer.Actions.Handlers.CLIActionHandler("Decisions.CLI.Host.Actions.Common.DisplayMethodReturnAction");
        private readonly TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler webHandler = new TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.DisplayMethodReturnActionHandler");

        public DisplayMethodReturnAction(string name, string description, string category, InvokeServiceMethodWithAnyReturn invokeServiceMethod)
            : base(name, description, category)
        {
            this.invokeServiceMethod = invokeServiceMethod;
            base.CLIActionHandler = cliHandler;
            WebFormActionHandler = webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DisplayMethodReturnActionHandler");
            MvcActionHandler = new MvcActionHandler("DisplayMethodReturnActionHandler", true);
        }

        /// <summary>
        /// Example: a callback returning the integer 5 yields "5". A null result makes ToString
        /// throw NullReferenceException.
        /// </summary>
        public string Process(AbstractUserContext context, string entityID)
        {
            return invokeServiceMethod(context, entityID).ToString();
        }
    }
}
