/*
 * Declares a portal URL action whose only addition to PortalUrlAction is pointing Silverlight and
 * MVC clients at handlers named CopyPortalUrlToClipboardActionHandler; the base constructor stores
 * the relative URL.
 */
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Portal;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;
using System.CodeDom.Compiler;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
    public class CopyPortalUrlToClipboardAction : PortalUrlAction
    {
        public CopyPortalUrlToClipboardAction(string name, string description, string category, string relativeUrl)
            : base(name, description, category, relativeUrl) 
        {
            this.SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CopyPortalUrlToClipboardActionHandler");
			this.MvcActionHandler = new MvcActionHandler("CopyPortalUrlToClipboardActionHandler", false);
		}
	}
}
