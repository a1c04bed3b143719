/*
 * Holds no data or callback of its own. The constructor only attaches Silverlight and MVC handlers
 * named for contact editing and sets MobileSupportedAction to false.
 */
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer.Actions.Handlers;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class EditContactAction : BaseActionType
    {
        public EditContactAction(string name, string description, string category) : base(name, description, category)
        {
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditContactActionHandler");
            MvcActionHandler = new MvcActionHandler("EditContactActionHandler", true);
            MobileSupportedAction = false;
        }
    }
}
