/*
 * Declares a preview action with no logic of its own: it only names client-side handlers for two
 * front ends, and it passes ActionRefreshScope.None as its refresh scope.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{

    [DataContract]
    public sealed class ViewElementPreviewAction : BaseActionType
    {
        public ViewElementPreviewAction()
            : base("Show Preview", "Shows element's preview image", string.Empty, ActionRefreshScope.None)
        {
            // This handler is named by an assembly-qualified type string.
            this.SilverLightActionHandler = new SilverLightActionHandler("Silverdark.Components.Page.DesignerFolder.Actions.ShowElementPreviewActionHandler, silverdark.components.page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
            this.MvcActionHandler = new MvcActionHandler("ShowElementPreviewActionHandler", true);
        }
    }
}
