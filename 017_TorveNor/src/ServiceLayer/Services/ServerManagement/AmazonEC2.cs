/*
 * Defines two data-contract actions for starting and stopping a server instance. Each constructor
 * hands its name, description and category to the base type and sets the handler name from a fixed
 * handler key.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    public class StartInstanceAction : BaseActionType
    {
        public StartInstanceAction(string name, string description, string category) : base(name, description, category)
        {
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("StartInstanceActionHandler");
        }

        /// <summary>
        /// The constructor leaves this null, so callers assign the target instance before the
        /// action is serialized.
        /// </summary>
        [DataMember]
        public ServerInstance ServerInstance { get; set; }
    }

    [DataContract]
    public class StopInstanceAction : BaseActionType
    {
        public StopInstanceAction(string name, string description, string category) : base(name, description, category)
        {
            // Uses a different handler key from StartInstanceAction.
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("StopInstanceActionHandler");
        }

        [DataMember]
        public ServerInstance ServerInstance { get; set; }
    }
}
