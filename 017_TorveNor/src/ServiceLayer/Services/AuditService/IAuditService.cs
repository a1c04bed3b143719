/*
 * Declares the audit contract. Listeners implementing IAuditListener register with IAuditService,
 * which accepts entity change notifications and audit posts, each marked with a ChangeType.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    public enum ChangeType
    {
        Inserted,
        Updated,
        Deleted,
        Viewed,
        Activity,
        Merge
    }

    public interface IAuditListener
    {
        void EntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type);
    }

    public interface IAuditService
    {
        void NotifyEntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type);

        void RegisterListener(IAuditListener listener);
        void UnRegisterListener(IAuditListener listener);

        void PostAudit(AbstractUserContext userContext, IORMEntity entity, ChangeType type, string notes);
        /// <summary>
        /// Takes the entity's id, type name and entity name as strings, for callers that have no
        /// IORMEntity instance.
        /// </summary>
        void PostAuditById(AbstractUserContext userContext, string Id, string typeName, string entityName, ChangeType type, string notes);
    }

    public enum AuditingProcess
    {
        InTransaction,
        Queued
    }
}
