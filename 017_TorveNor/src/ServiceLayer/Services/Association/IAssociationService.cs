using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Association
{
    /// <summary>
    /// The service is for adding and managing entity associations
    /// </summary>
    [ServiceContract()]
    public interface IAssociationService : IAuthenticatedService
    {
        /// <summary>
        /// You can add a new type 
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="type"></param>
        [OperationContract()]
        void AddAssociationType(AbstractUserContext userContext, AssociationType type);

        /// <summary>
        /// Creates a "AssociationType" if it does NOT exists 
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="type"></param>
        [OperationContract()]
        void EnsureAssociationType(AbstractUserContext userContext, AssociationType type);

        /// <summary>
        /// if NOT exists, it will create [association types] between two association types (of different entities)
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="firstType"></param>
        /// <param name="secondType"></param>
        [OperationContract()]
        void EnsureTypesAreRelated(AbstractUserContext userContext, AssociationType firstType, AssociationType secondType);        


        /// <summary>
        /// Fetches one association type by its ID.
        /// </summary>
        [OperationContract()]
        AssociationType GetAssociationTypeById(AbstractUserContext userContext, String typeId);

        /// <summary>
        /// Returns every association type, with no filter.
        /// </summary>
        [OperationContract()]
        AssociationType[] GetAllAssociationTypes(AbstractUserContext userContext);

        /// <summary>
        /// Gets the association type between the given entity type and extension type on both ends of the association.
        /// When there is no extension type, pass an empty string.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="fromTypeName"></param>
        /// <param name="fromExtensionTypeName"></param>
        /// <param name="toTypeName"></param>
        /// <param name="toExtensionTypeName"></param>
        /// <returns></returns>
        [OperationContract()]
        AssociationType GetAssociationType(AbstractUserContext userContext, string fromTypeName, string fromExtensionTypeName, string toTypeName, string toExtensionTypeName);

        /// <summary>
        /// Returns the association types that start from the given entity type and extension type.
        /// As with GetAssociationType, the extension type is passed as a string.
        /// </summary>
        [OperationContract()]
        AssociationType[] GetAssociationTypesFrom(AbstractUserContext userContext, string fromTypeName, string fromExtensionTypeName);

        /// <summary>
        /// Adds an association whose data is carried in the Association object itself.
        /// </summary>
        [OperationContract()]
        void AddAssociation(AbstractUserContext userContext, Association association);

        /// <summary>
        /// Fetches one association by its ID. Compare GetAssociation below, which finds it by both
        /// ends and the type.
        /// </summary>
        [OperationContract()]
        Association GetAssociationById(AbstractUserContext userContext, string associationId);

        /// <summary>
        /// An association is identified by its from entity, its to entity and its type ID together.
        /// </summary>
        [OperationContract()]
        Association GetAssociation(AbstractUserContext userContext, string fromEntityId, string toEntityId, string typeId);

        /// <summary>
        /// Returns the associations that start at the given entity.
        /// </summary>
        [OperationContract()]
        Association[] GetAssociationsFromEntity(AbstractUserContext userContext, string fromEntityId);

        /// <summary>
        /// Narrows GetAssociationsFromEntity to one type, matched by type name rather than type ID.
        /// </summary>
        [OperationContract()]
        Association[] GetAssociationsFromEntityAndTypeName(AbstractUserContext userContext, string fromEntityId, string typeName);

        /// <summary>
        /// Deletes an association by its ID. DeleteAssociation below deletes by both ends and the
        /// type instead.
        /// </summary>
        [OperationContract()]
        void DeleteAssociationById(AbstractUserContext userContext, string associationId);

        /// <summary>
        /// Uses the same three keys as GetAssociation: the from entity, the to entity and the type
        /// ID.
        /// </summary>
        [OperationContract()]
        void DeleteAssociation(AbstractUserContext userContext,string fromEntityId, string toEntityId, string typeId);

        /// <summary>
        /// Removes a folder link by the ID of the folder entity association.
        /// </summary>
        [OperationContract()]
        void DeleteFolderLinkAssociation(AbstractUserContext userContext, string folderEntityAssociationId);

        /// <summary>
        /// The role name and the inverse role name label the two directions of the link, from the
        /// folder to the entity and back.
        /// </summary>
        [OperationContract()]
        void AddFolderLinkAssociation(AbstractUserContext userContext, string roleName, string inverseRoleName, string fromFolderId, string toEntityId);

        /// <summary>
        /// Takes the same pair of role names as AddFolderLinkAssociation, but links two entities
        /// rather than a folder and an entity.
        /// </summary>
        [OperationContract()]
        void AddEntityAssociation(AbstractUserContext userContext, string roleName, string inverseRoleName, string fromEntityId, string toEntityId);

        /// <summary>
        /// Like AddEntityAssociation, but also takes a name for each direction of the link.
        /// </summary>
        [OperationContract()]
        void AddEntityAssociationWithName(AbstractUserContext userContext, string roleName, string inverseRoleName, string fromEntityId, string toEntityId, string entityName, string inverseEntityName);

        /// <summary>
        /// Looks up an association type by a role name, the same kind of value that the Add
        /// operations above take.
        /// </summary>
        [OperationContract()]
        AssociationType GetAssociationTypeByName(AbstractUserContext userContext, string roleName);
    }
}
