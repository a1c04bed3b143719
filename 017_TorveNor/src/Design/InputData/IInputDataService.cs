/*
 * Declares a WCF service contract for stored input data used by flows and rules. Each operation
 * requires an authenticated user context. Data is passed either directly as data pairs or staged
 * through an editing context string. The add operations return a string.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
namespace TorveNor.Design.InputData
{
    [ServiceContract]
    public interface IInputDataService : IAuthenticatedService
    {   
        [OperationContract]
        DataPair[] GetInputData(AbstractUserContext userContext, string inputDataId);

        [OperationContract]
        void SaveInputData(AbstractUserContext userContext, string elementRegistrationId, DataPair[] data);

        [OperationContract]
        string AddFlowInputData(AbstractUserContext userContext, string flowId, string name, DataPair[] data);

        [OperationContract]
        string AddRuleInputData(AbstractUserContext userContext, string ruleId, string name, DataPair[] data);

        /// <summary>
        /// The edit operations and the save-edited operations work through an editing context
        /// string instead of data pairs. The add-edited variants create new flow or rule input data
        /// from that context.
        /// </summary>
        [OperationContract]
        void EditInputData(AbstractUserContext userContext, string inputDataId, string editingContext);

        [OperationContract]
        void SaveEditedInputData(AbstractUserContext userContext, string inputDataId, string editingContext);

        [OperationContract]
        string AddEditedFlowInputData(AbstractUserContext userContext, string flowId, string name, string editingContext);

        [OperationContract]
        string AddEditedRuleInputData(AbstractUserContext userContext, string ruleId, string name, string editingContext);
    }
}
