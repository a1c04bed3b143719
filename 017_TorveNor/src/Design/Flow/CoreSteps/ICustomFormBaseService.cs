/*
 * WCF contract for custom forms; every operation takes a user context and a flow tracking id, to
 * read a step's data, cancel the flow, or complete a step on an outcome path with result data.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Execution;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ServiceContract]
    public interface ICustomFormBaseService
    {
        [OperationContract]
        DataPair[] GetStepData(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId);
        [OperationContract]
        void CancelFlow(AbstractUserContext userContext, string flowTrackingId);
        [OperationContract]
        FlowExecutionStateInstruction CompleteStep(AbstractUserContext userContext, String flowTrackingId, String stepTrackingId, String outcomePath, DataPair[] resultData);
    }
}
