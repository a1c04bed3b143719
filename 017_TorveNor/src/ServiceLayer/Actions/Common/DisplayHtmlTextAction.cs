/*
 * Action whose Process runs a server callback and returns the result as a string; only an MVC
 * handler is attached.
 */
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class DisplayHtmlTextAction : BaseActionType
    {
        /// <summary>
        /// Not serialized; the callback exists only on the instance that was constructed.
        /// </summary>
        readonly InvokeServiceMethodWithAnyReturn invokeServiceMethod;

        public DisplayHtmlTextAction(string name, string description, InvokeServiceMethodWithAnyReturn invokeServiceMethod)
            : this(name, description, null, invokeServiceMethod)
        { }

        public DisplayHtmlTextAction(string name, string description, string category, InvokeServiceMethodWithAnyReturn invokeServiceMethod)
            : base(name, description, category)
        {
            this.invokeServiceMethod = invokeServiceMethod;
            MvcActionHandler = new MvcActionHandler("DisplayHtmlTextActionHandler", true);
        }

        /// <summary>
        /// Converts the result with ToString, so a null callback, or a null result, throws
        /// NullReferenceException.
        /// </summary>
        public string Process(AbstractUserContext context, string entityID)
        {
            return invokeServiceMethod(context, entityID).ToString();
        }
    }
}
