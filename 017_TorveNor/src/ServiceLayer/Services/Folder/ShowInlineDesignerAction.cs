/*
 * Defines an action titled "Customize Current Page" with an empty description, no category and no
 * refresh. Its client handler type name comes from SilverLightActionHandler for
 * "ShowInlineDesignerActionHandler", and it sets PortalActionSection.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[DataContract]
	public class ShowInlineDesignerAction : BaseActionType
	{
		public ShowInlineDesignerAction() : 
			base("Customize Current Page", String.Empty, null, ActionRefreshScope.None)
		{
			this.SilverLightActionHandler = Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ShowInlineDesignerActionHandler");
			PortalActionSection = true;
		}
	}
}
