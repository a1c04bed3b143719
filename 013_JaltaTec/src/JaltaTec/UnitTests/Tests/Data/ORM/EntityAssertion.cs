/*
 * Assertion helpers for ORM entity tests that check logical delete and undelete state, existence
 * in the database, and a full delete and undelete round trip. AssertDelete and AssertUndelete
 * check the Deleted flag where the entity has one, check that DynamicORM no longer marks its key
 * as being deleted, and recurse into cascade children. AssertDeleteUndelete performs Delete and
 * Undelete on an entity and runs those checks after each step.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    public static class EntityAssertion
    {
        /// <summary>
        /// Checks the entity and, for cascade entities, each non-null child from
        /// GetEntitiesToDelete, depth first.
        /// </summary>
        public static void AssertDelete(IORMEntity entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            var entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity);
            if (entity as ILogicalDeleteEntity is ILogicalDeleteEntity logicalDeleteEntity)
            {
                FrameworkUnitTestAssertion.Assert(logicalDeleteEntity.Deleted, "Entity {0} is not deleted", entityId);
            }

            // The being-deleted mark is expected to be gone once Delete has returned.
            FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(entityId), "Entity must not being deleted anymore");

            if (entity as ICascadeDeleteEntity is ICascadeDeleteEntity cascadeDeleteEntity)
            {
                // Null children are skipped instead of reaching the null check at the top and
                // throwing.
                cascadeDeleteEntity.GetEntitiesToDelete().ToList().ForEach(entityToDelete =>
                {
                    if (entityToDelete != null)
                        AssertDelete(entityToDelete);
                });
            }
        }


        /// <summary>
        /// Mirror of AssertDelete: the flag must be false, and cascade children come from
        /// GetEntitiesToUndelete.
        /// </summary>
        public static void AssertUndelete(IORMEntity entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            var entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity);
            if (entity as ILogicalDeleteEntity is ILogicalDeleteEntity logicalDeleteEntity)
            {
                FrameworkUnitTestAssertion.Assert(!logicalDeleteEntity.Deleted, "Entity {0} is deleted", entityId);
            }

            FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(entityId), "Entity must not being deleted anymore");

            if (entity as ICascadeDeleteEntity is ICascadeDeleteEntity cascadeDeleteEntity)
            {
                cascadeDeleteEntity.GetEntitiesToUndelete().ToList().ForEach(entityToUndelete =>
                {
                    if (entityToUndelete != null)
                        AssertUndelete(entityToUndelete);
                });
            }
        }

        public static void AssertExists<T>(string entityId) where T : IORMEntity
        {
            var DbAdapter = new DynamicORM();
            FrameworkUnitTestAssertion.Assert(DbAdapter.Exists(typeof(T), entityId), "Entity exists: {0}/{1}", entityId, typeof(T).FullName);

        }

        public static void AssertDoesNotExist<T>(string entityId, bool includeDeleted = false) where T : IORMEntity
        {
            var DbAdapter = new DynamicORM();
            FrameworkUnitTestAssertion.Assert(!DbAdapter.Exists(typeof(T), entityId, includeDeleted), "Entity does not exist: {0}/{1}", entityId, typeof(T).FullName);
        }

        internal static void AssertDeleteUndelete(BaseORMEntityWithLogicalDelete entityToDelete)
        {
            // Each step is followed by its own check, so a failure shows whether the delete or the
            // undelete went wrong.
            try
            {
                ((BaseORMEntity)entityToDelete).Delete();
                AssertDelete(entityToDelete);
                entityToDelete.Undelete();
                AssertUndelete(entityToDelete);
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways(ex.ToString());
            }
            finally
            {
                // If the round trip stopped after Delete, the entity is undeleted here so later
                // tests do not find it deleted; a null entity compares as not true and is skipped.
                if (entityToDelete?.Deleted == true)
                {
                    entityToDelete?.Undelete();
                }
            }
        }
    }
}
