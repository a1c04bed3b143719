/*
 * Keeps entity caches in step with ORM changes. On a delete, insert, update or merge it updates
 * the local caches and queues a PeerCacheData notice for the cluster with the key, type name and,
 * for folder entities, folder id. Types marked DoNotUpdatePeerCache, and other change types, are
 * skipped.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    public class UpdateCacheAuditListener : IAuditListener
    {

        public void EntityChanged(AbstractUserContext userContext, IORMEntity entity, ChangeType type)
        {
            // The entity must be non-null, since GetType is called before any check.
            ORMEntityAttribute attr = ORMEntityAttribute.Of(entity.GetType());

            if (attr.DoNotUpdatePeerCache)
                return;

            if (type == ChangeType.Deleted || type == ChangeType.Inserted ||
                type == ChangeType.Updated || type == ChangeType.Merge)
            {
                // Only deletes remove cache entries; inserts, updates and merges all use
                // UpdateType.Update.
                if (type == ChangeType.Deleted)
                {
                    EntityCacheHelper.UpdateAllCaches(entity.GetType(), entity.GetPrimaryKeyValue(false), UpdateType.Delete, entity, null);
                }
                else
                {
                    EntityCacheHelper.UpdateAllCaches(entity.GetType(), entity.GetPrimaryKeyValue(false), UpdateType.Update, entity, null);
                }

                PeerCacheData pcData = new PeerCacheData();
                pcData.CacheId = entity.GetPrimaryKeyValue(false);
                // Peers are told to assume removal only for deletions.
                pcData.AssumeRemove = (type == ChangeType.Deleted);
                pcData.TypeName = entity.GetType().FullName;

                if (entity is AbstractFolderEntity)
                {
                    AbstractFolderEntity folder = entity as AbstractFolderEntity;
                    // Only folder entities carry a folder id; for others FolderId is left unset.
                    pcData.FolderId = folder.EntityFolderID;
                }

                NotifyClusterHelper.AddChangeToList(pcData, false, false);
            }

        }
    }
}
