/*
 * Defines a dialog action titled Show Global Debugger whose MVC handler is show_global_debugger.
 * The parameterless constructor opens it as a dialog in the Global Debugger category.
 */
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.Design
{
    [DataContract]
    public sealed class ShowGlobalDebuggerAction : BaseActionType
    {
        public const string CATEGORY = "Global Debugger";
        
        public ShowGlobalDebuggerAction()
            : this(true, CATEGORY)
        {}

        public ShowGlobalDebuggerAction(bool isDialog, string category)
            : base("Show Global Debugger", string.Empty, category)
        {
            // The isDialog flag is passed on to the MVC handler, and the description is empty.
            this.MvcActionHandler = new MvcActionHandler("show_global_debugger", isDialog);
        }
    }
}
