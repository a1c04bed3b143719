/*
 * Obsolete WCF contract for approval-chain entities, built on the generic entity service. It
 * builds level rules from a CreateLevelRuleDto and reads a rule back as text. CreateContextForDto
 * puts an ApprovalChainEntityDto into an editing context and returns that context's id string,
 * which GetFromContext takes to return the DTO.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    [Obsolete("Approval Chain concept is not supported since 7.5 version and will be removed in future versions")]
    [ServiceContract]
    public interface IApprovalChainEntityService : IBaseEntityService<ApprovalChainEntity>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService, IInitializable
    {
        [OperationContract]
        string CreateLevelRule(AbstractUserContext userContext, CreateLevelRuleDto dto);

        [OperationContract]
        string GetRuleAsText(AbstractUserContext userContext, string ruleId);

        [OperationContract]
        string CreateContextForDto(AbstractUserContext userContext, ApprovalChainEntityDto dto);

        [OperationContract]
        ApprovalChainEntityDto GetFromContext(AbstractUserContext userContext, string editingContext);
    }
}
