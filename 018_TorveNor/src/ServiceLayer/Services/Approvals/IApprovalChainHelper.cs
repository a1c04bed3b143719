/*
 * Declares one method that takes approval chain rule identifiers alongside flow input data
 * descriptions.
 */
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    public interface IApprovalChainHelper 
    {
        void SetApprovalChainRuleInputData(string[] ruleIds, FlowInputDataDescription[] data);                       
    }
}
