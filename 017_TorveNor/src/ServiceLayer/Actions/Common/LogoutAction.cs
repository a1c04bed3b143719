/*
 * Declares a logout action that points Silverlight and MVC clients at handlers named
 * LogoutActionHandler and sets its Order to -1.
 */
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.CodeDom.Compiler;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class LogoutAction : BaseActionType
    {
        public LogoutAction(string name, string description, string category)
            : base(name, description, category)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("LogoutActionHandler");
			this.MvcActionHandler = new MvcActionHandler("LogoutActionHandler", false);

			this.Order = -1;
        }
	}
}
