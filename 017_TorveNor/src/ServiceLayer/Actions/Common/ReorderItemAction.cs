/*
 * Carries a list of item key-value pairs for reordering to the client, and runs a caller-supplied
 * service delegate when the client sends back the reordered list through Process.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class ReorderItemAction : BaseActionType
    {
        /// <summary>
        /// Delegate supplied by the creator; not null-checked, so Process fails if none was given.
        /// </summary>
        private InvokeServiceParamMethod<ReorderItemKeyValuePair[]> serviceMethod;

        [DataMember]
        public ReorderItemKeyValuePair[] ReorderItemData { get; set; }
        
        public ReorderItemAction(string name, string description, string category, ReorderItemKeyValuePair[] itemKeyValuePairs, InvokeServiceParamMethod<ReorderItemKeyValuePair[]> invokeReorderItemKeyValuePairMethod)
            : base(name, description, category)
        {
            serviceMethod = invokeReorderItemKeyValuePairMethod;
            this.ReorderItemData = itemKeyValuePairs;
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("ReorderItemActionHandler");
            MvcActionHandler = new MvcActionHandler("ReorderItemActionHandler", true);
        }

        /// <summary>
        /// Passes the user context, entity ID and client-supplied order straight to the stored
        /// delegate; ReorderItemData, the initial order, is not consulted here.
        /// </summary>
        public void Process(AbstractUserContext userContext, string entityID, ReorderItemKeyValuePair[] reorderItemKeyValuePairs)
        {
            serviceMethod.Invoke(userContext, entityID, reorderItemKeyValuePairs);
        }
    }
}
