/*
 * Declares the WCF service contract for design patterns, built on the shared entity, activation
 * and authentication contracts for DeclaredInterface. Its operations create an element
 * registration in a folder, list interface DTOs for a folder, attach or detach a pattern on a
 * registration, and run or check a create-from-pattern action.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [ServiceContract]
    public interface IDesignPatternService : IBaseEntityService<DeclaredInterface>, IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        NewRegistrationResult CreateElementRegistration(AbstractUserContext userContext, String designPatternId, String folderId, ElementType elementType, String newName);

        [OperationContract]
        DeclaredInterfaceDto[] GetAllDto(AbstractUserContext userContext, String folderId);

        /// <summary>
        /// Takes both a registration id and a pattern id, while UnApplyDesignPattern below needs
        /// only the registration id.
        /// </summary>
        [OperationContract]
        void ApplyDesignPattern(AbstractUserContext userContext, string registrationId, string patternId);

        [OperationContract]
        void UnApplyDesignPattern(AbstractUserContext userContext, string registrationId);

        [OperationContract]
        void ProcessCreateFromDesignPatternAction(AbstractUserContext userContext, String actionUniqueName, String elementName);

        /// <summary>
        /// Takes the same arguments as ProcessCreateFromDesignPatternAction, but returns
        /// ValidationIssue values where that operation returns nothing.
        /// </summary>
        [OperationContract]
        ValidationIssue[] GetCreateFromDesignPatternIssues(AbstractUserContext userContext, String actionUniqueName, String elementName);

        [OperationContract]
        ValidationIssue[] GetElementRegistrationIssues(AbstractUserContext userContext, String elementName);
    }
}
