/*
 * Helpers for shared flows. One resolves a flow's registration for the current user and hands
 * shared-flow registration to its shared-folder action behavior. Another finds a flow's optional
 * setup flow. The last queues a message that runs the setup flow against a shared registration.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Web;

namespace TorveNor.Design.EntityActions.Shared
{
    public class SharedFlowUtils
    {
        public static AbstractRegisterSharedFlow RegisterSharedFlowByBehavior(string flowId, string folderId, string[] validInStates)
        {
            ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);
            // A missing registration throws instead of returning null.
            if(registration == null){
                throw new ElementRegistrationNotFoundException(flowId, "specified element registration was not found");
            }

            // The as-cast yields null for any other behavior type, which is reported through a
            // LoggedException.
            AbstractSharedFolderActionBehavior behavior = registration.GetBehaviorType() as AbstractSharedFolderActionBehavior;
            if(behavior == null)
                throw new LoggedException(nameof(AbstractSharedFolderActionBehavior) + " behavior is expected");

            return behavior.RegisterSharedFlow(flowId, folderId, validInStates);
        }
        public static string GetSharedFlowSetupFlowId(string flowId)
        {
            Design.Flow.Flow flow = FlowEngine.GetFlow(flowId);
            // Both the setup-flow extra-data key and a registration with the id flow.Id + ".edit"
            // are required. Example: flow "orders" with the key set and "orders.edit" registered
            // returns "orders.edit", and otherwise null.
            return flow.GetExtraData(ConfigurableFlowSharedDataEditor.USE_SETUP_FLOW_KEY) != null
                    && new ORM<ElementRegistration>().Fetch(flow.Id + ".edit") != null
                ? flow.Id + ".edit"
                : null;
        }

        public static void RunSetupFlow(AbstractUserContext userContext, string setupFlowId, string sharedRegistrationId)
        {
            // Sends the shared registration id under the shared-registration input key as the only
            // input pair.
            RunFlowMessage.SendMe(setupFlowId, new[] { new DataPair(SharedFlowConsts.SHARED_REGISTRATION_INPUT_ID, sharedRegistrationId) });
        }
    }
}
