/*
 * WCF contract for toolbox help text. Help is updated by id, and display data is read either by
 * element registration id or by a flow session's step id. FetchAllHelp takes no user context and
 * returns nothing. This contract does not inherit IAuthenticatedService.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.Design.ToolboxFilter
{
    [ServiceContract]
    public interface IToolboxHelpService
    {
        [OperationContract]
        void UpdateHelpText(AbstractUserContext user, string id, string helpText);
        [OperationContract]
        ToolboxHelpDisplayData GetByElementRegistrationId(AbstractUserContext user, string id);
        [OperationContract]
        ToolboxHelpDisplayData GetByFlowStepId(AbstractUserContext user, string flowSessionId, string stepId);
        [OperationContract]
        void FetchAllHelp();
    }
}
