/*
 * A WCF contract built around string context ids. Callers get a connection or object context id,
 * then test, read, store, create or delete through that id. UnRegisterContext takes any such
 * context id.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface IDatabaseIntegrationService
    {
        [OperationContract]
        string GetDatabaseSettingsContextId(AbstractUserContext userContext);

        [OperationContract]
        string GetDatabaseSettingsContextIdByObjectId(AbstractUserContext userContext, string objectId);

        /// <summary>
        /// Returns a string here. TestConnectionByConnectionString returns a bool and needs no
        /// context id.
        /// </summary>
        [OperationContract]
        string TestConnection(AbstractUserContext userContext, string connectionContextId);

        [OperationContract]
        EntityHeaderData[] GetDependentDefinitions(AbstractUserContext userContext, string connectionContextId);

        [OperationContract]
        void ReloadConnectionInfo(AbstractUserContext userContext, string objectContextId);

        /// <summary>
        /// Keeps the spelling ObectId. A WCF operation name defaults to the method name, so
        /// renaming this changes what clients call.
        /// </summary>
        [OperationContract]
        string GetDatabaseObjectContextIdByObectId(AbstractUserContext userContext, string connectionContextId, string objectId);

        /// <summary>
        /// Object context ids need a connection context id. This variant picks the object by folder
        /// and DatabaseObjectType rather than by object id.
        /// </summary>
        [OperationContract]
        string GetDatabaseObjectContextId(AbstractUserContext userContext, string connectionContextId, string folderId, DatabaseObjectType objectType);

        [OperationContract]
        string GetConnectionStringByContextId(AbstractUserContext userContext, string connectionContextId);

        [OperationContract]
        DatabaseData GetConnectionByContextId(AbstractUserContext userContext, string connectionContextId);

        [OperationContract]
        void UnRegisterContext(AbstractUserContext userContext, string contextId);

        [OperationContract]
        void StoreDatabaseObjectFromContext(AbstractUserContext userContext, string contextId);

        /// <summary>
        /// Returns a string id. CreateConnection and DeleteConnection below both take a contextId
        /// string.
        /// </summary>
        [OperationContract]
        string GetCreateConnectionContextId(AbstractUserContext userContext);

        [OperationContract]
        void CreateConnection(AbstractUserContext userContext, string contextId);

        [OperationContract]
        void DeleteConnection(AbstractUserContext userContext, string contextId);

        [OperationContract]
        bool TestConnectionByConnectionString(AbstractUserContext userContext, DataBaseTypeEnum dataBaseType, string connectionString);
    }
}
