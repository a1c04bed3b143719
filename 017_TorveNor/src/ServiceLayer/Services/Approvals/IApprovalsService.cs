/*
 * Obsolete WCF contract for approval data rules. CreateApprovalDataRule takes a folder, a name, a
 * template id and input data, and returns a string. SetApprovalChainRuleInputData takes several
 * rule ids and one input array.
 */
using System;
using System.ServiceModel;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [ServiceContract]
    public interface IApprovalsService : IInitializableService, IInitializable, IAuthenticatedService
    {
        [OperationContract]
        string CreateApprovalDataRule(AbstractUserContext context, string folderId, string ruleName, string ruleTemplateId, FlowInputDataDescription[] inputData);

        [OperationContract]
        void SetApprovalChainRuleInputData(AbstractUserContext context, string[] ruleIds, FlowInputDataDescription[] inputData);
    }
}
