/*
 * Declares a WCF service contract for editing expected folder states and their steps, listing
 * shared flows and other registered elements, and obtaining string context ids for registering a
 * shared flow, creating a user action or creating a transition flow. It extends
 * IBaseEntityService<ExpectedFolderState>, IBaseEntityActivationService and IAuthenticatedService,
 * so implementations carry those members as well. Every operation takes an AbstractUserContext
 * first. States travel as ExpectedFolderStateDto and steps as StateStepDto.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.Design.DataStructure.CaseEditor
{
    [ServiceContractAttribute]
    public interface ICaseEditorService : IBaseEntityService<ExpectedFolderState>, IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        ExpectedFolderStateDto CreateOrUpdate(AbstractUserContext user, ExpectedFolderStateDto state);

        [OperationContract]
        ExpectedFolderStateDto[] GetStatesByExtentionFolderId(AbstractUserContext user, string extensionFolderId);

        [OperationContract]
        void DeleteState(AbstractUserContext user, string extensionFolderId, string stateId);

        /// <summary>
        /// Takes and returns whole arrays of state DTOs, so several states go through in one call.
        /// </summary>
        [OperationContract]
        ExpectedFolderStateDto[] SaveStates(AbstractUserContext context, ExpectedFolderStateDto[] states);

        [OperationContract]
        StateStepDto UpdateStep(AbstractUserContext context, StateStepDto step);

        [OperationContract]
        StateStepDto[] UpdateSteps(AbstractUserContext context, StateStepDto[] steps);

        [OperationContract]
        void DeleteStep(AbstractUserContext userContext, string stepId);

        [OperationContract]
        SharedFlowDto[] GetAllSharedFlows(AbstractUserContext userContext);

        [OperationContract]
        ElementRegistrationDto[] GetOtherItems(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Returns a string context id rather than a DTO, built from a folder id, a state name and
        /// the id of the flow.
        /// </summary>
        [OperationContract]
        string GetContextToRegisterSharedFlow(AbstractUserContext userContext, string folderId, string stateName, string flowId);

        [OperationContract]
        string GetContextToCreateUserAction(AbstractUserContext userContext, string folderId, string stateName);

        [OperationContract]
        string GetContextToCreateTransitionFlow(AbstractUserContext userContext, string folderId, string stateName);

        [OperationContract]
        ExpectedFolderStateDto[] GetChangedStates(AbstractUserContext context, string extensionFolderId, string[] ids);
    }
}
