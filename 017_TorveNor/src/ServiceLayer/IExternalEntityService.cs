/*
 * WCF contract for entities of type T, which must be an IExternalPlatformEntity. Every operation
 * has a matching Can method that takes only the user context. A caller can therefore check that
 * fetch all, fetch by id or ids, exists, validate, store or delete is available before calling it.
 * The fetch operations take an includeDeleted flag, which is false when it is omitted.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    [System.ServiceModel.ServiceContract]
    public interface IExternalEntityService<T> where T : IExternalPlatformEntity
    {
        [System.ServiceModel.OperationContract]
        bool CanFetchAll(AbstractUserContext userContext);
        [System.ServiceModel.OperationContract]
        T[] FetchAll(AbstractUserContext userContext, bool includeDeleted = false);

        [System.ServiceModel.OperationContract]
        bool CanFetchById(AbstractUserContext userContext);

        [System.ServiceModel.OperationContract]
        T FetchById(AbstractUserContext userContext, string id, bool includeDeleted = false);
        
        
        [System.ServiceModel.OperationContract]
        bool CanFetchByIds(AbstractUserContext userContext);

        /// <summary>
        /// The parameter is named id but takes an array of ids.
        /// </summary>
        [System.ServiceModel.OperationContract]
        T[] FetchByIds(AbstractUserContext userContext, string[] id, bool includeDeleted = false);

        [System.ServiceModel.OperationContract]
        bool CanCallExists(AbstractUserContext userContext);

        [System.ServiceModel.OperationContract]
        bool Exists(AbstractUserContext userContext, string id);

        [System.ServiceModel.OperationContract]
        bool CanValidate(AbstractUserContext userContext);
        
        /// <summary>
        /// Returns the ValidationIssue entries for the given value.
        /// </summary>
        [System.ServiceModel.OperationContract]
        ValidationIssue[] Validate(AbstractUserContext userContext, T value);

        [System.ServiceModel.OperationContract]
        bool CanStore(AbstractUserContext userContext);

        [System.ServiceModel.OperationContract]
        void Store(AbstractUserContext userContext, T value);

        [System.ServiceModel.OperationContract]
        bool CanDelete(AbstractUserContext userContext);

        /// <summary>
        /// Takes the whole entity rather than an id, unlike Exists and FetchById.
        /// </summary>
        [System.ServiceModel.OperationContract]
        void Delete(AbstractUserContext userContext, T value);
    }
}
