/*
 * Defines test entities and tests for cascade deletes through DynamicORM and ICascadeDeleteEntity.
 * Each parent entity returns the related entities held in its list from GetEntitiesToDelete; the
 * logical parent returns the same list from GetEntitiesToUndelete, while the hard parent returns
 * null there. The related entities assert in BeforeDelete that the parent with the shared
 * PARENT_ID is being deleted, and they throw when built with failBeforeDelete set, which lets a
 * test make a cascade fail partway and then check what was rolled back. Each test stores the
 * related entities first, adds them to the parent, stores the parent, and then deletes it.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    /// <summary>
    /// Logical-delete parent that returns the same list for delete and undelete, so undeleting it
    /// covers exactly the entities a delete cascades to.
    /// </summary>
    [ORMEntity]
    public class LogicalCascadeDeleteEntity : BaseORMEntityWithLogicalDelete, ICascadeDeleteEntity
    {
        [ORMPrimaryKeyField]
        private string id = System.Guid.NewGuid().ToString();

        /// <summary>
        /// The list carries no ORM attribute; the tests fill it on the same instance on which they
        /// later call Delete.
        /// </summary>
        List<ILogicalDeleteEntity> relatedEntities = new List<ILogicalDeleteEntity>();

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public LogicalCascadeDeleteEntity()
        {
        }

        public IORMEntity[] GetEntitiesToDelete()
        {
            // ToArray returns a copy, so callers cannot change the list through the returned
            // array.
            return relatedEntities.ToArray();
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            return relatedEntities.ToArray();
        }

        internal void AddRelated(ILogicalDeleteEntity relatedEntity)
        {
            relatedEntities.Add(relatedEntity);
        }
    }

    [ORMEntity]
    public class RelatedLogicalDeleteEntity : BaseORMEntityWithLogicalDelete
    {
        [ORMPrimaryKeyField]
        private string id = System.Guid.NewGuid().ToString();

        /// <summary>
        /// Marked as an ORM field, so the flag is stored with the entity's data.
        /// </summary>
        [ORMField]
        private bool failBeforeDelete = false;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public RelatedLogicalDeleteEntity()
        {
        }

        /// <summary>
        /// Because a parameterless constructor also exists, C# overload resolution binds new
        /// RelatedLogicalDeleteEntity() to that one. This constructor runs only when an argument is
        /// passed.
        /// </summary>
        public RelatedLogicalDeleteEntity(bool failBeforeDelete = false)
        {
            this.failBeforeDelete = failBeforeDelete;
        }

        public override void BeforeDelete()
        {
            base.BeforeDelete();
            // PARENT_ID is a static on the test class, so this check holds only when the parent
            // being deleted was given that Id.
            FrameworkUnitTestAssertion.Assert(DynamicORM.IsBeingDeleted(ORMCascadeDeleteEntityTests.PARENT_ID), "Parent entity must being deleted now");
            // Throwing here, after the check, is how the tests force a cascade to fail partway
            // through.
            if (failBeforeDelete)
            {
                throw new Exception("UnitTest suppose to throw error at this phase");
            }
        }
    }

    /// <summary>
    /// Hard-delete parent; it returns null from GetEntitiesToUndelete, so it offers no entities to
    /// undelete.
    /// </summary>
    [ORMEntity]
    public class HardCascadeDeleteEntity : BaseORMEntity, ICascadeDeleteEntity
    {
        [ORMPrimaryKeyField]
        private string id = System.Guid.NewGuid().ToString();

        List<IORMEntity> relatedEntities = new List<IORMEntity>();

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public HardCascadeDeleteEntity()
        {
        }

        public IORMEntity[] GetEntitiesToDelete()
        {
            return relatedEntities.ToArray();
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            return null;
        }

        /// <summary>
        /// The parameter is BaseORMEntity, so both hard and logical related entities can be added,
        /// as UndeletesAllHardAndLogicalDeleted does.
        /// </summary>
        internal void AddRelated(BaseORMEntity relatedEntity)
        {
            relatedEntities.Add(relatedEntity);
        }
    }

    [ORMEntity]
    public class RelatedHardDeleteEntity : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id = System.Guid.NewGuid().ToString();

        [ORMField]
        private bool failBeforeDelete = false;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public RelatedHardDeleteEntity()
        {
        }

        public RelatedHardDeleteEntity(bool failBeforeDelete = false)
        {
            this.failBeforeDelete = failBeforeDelete;
        }

        public override void BeforeDelete()
        {
            base.BeforeDelete();
            FrameworkUnitTestAssertion.Assert(DynamicORM.IsBeingDeleted(ORMCascadeDeleteEntityTests.PARENT_ID), "Parent entity must being deleted now");
            if (failBeforeDelete)
            {
                throw new Exception("UnitTest suppose to throw error at this phase");
            }
        }
    }

    public class ORMCascadeDeleteEntityTests : IUnitTest
    {
        /// <summary>
        /// Generated once when the class is initialized, then shared by every test that gives the
        /// parent this Id and by the related entities' BeforeDelete checks.
        /// </summary>
        public static string PARENT_ID = System.Guid.NewGuid().ToString();

        public void DeletesRelatedEntityLogically()
        {
            var relatedEntityA = new RelatedLogicalDeleteEntity();
            relatedEntityA.Store();

            var relatedEntityB = new RelatedLogicalDeleteEntity();
            relatedEntityB.Store();

            LogicalCascadeDeleteEntity parentEntity = new LogicalCascadeDeleteEntity()
            {
                Id = PARENT_ID
            };

            parentEntity.AddRelated(relatedEntityA);
            parentEntity.AddRelated(relatedEntityB);
            parentEntity.Store();
            parentEntity.Delete();
                        
            EntityAssertion.AssertDelete(parentEntity);
        }

        /// <summary>
        /// This parent keeps its own random Id rather than PARENT_ID. Entity B throws in
        /// BeforeDelete, and the empty catch swallows the exception so that the finally block can
        /// check that the parent and its related entities are back in the undeleted state.
        /// </summary>
        public void LogicalDelete_OneFailToDelete_AllUndeleted()
        {
            var relatedEntityA = new RelatedLogicalDeleteEntity(false);
            relatedEntityA.Store();
            var relatedEntityB = new RelatedLogicalDeleteEntity(true);
            relatedEntityB.Store();

            LogicalCascadeDeleteEntity parentEntity = new LogicalCascadeDeleteEntity();            
            parentEntity.AddRelated(relatedEntityA);
            parentEntity.AddRelated(relatedEntityB);
            parentEntity.Store();

            try
            {
                parentEntity.Delete();
            }
            catch
            {
            }
            finally
            {
                EntityAssertion.AssertUndelete(parentEntity);
            }
        }

        public void CascadeUndelete()
        {
            var relatedEntityA = new RelatedLogicalDeleteEntity();
            relatedEntityA.Store();
            var relatedEntityB = new RelatedLogicalDeleteEntity();
            relatedEntityB.Store();

            LogicalCascadeDeleteEntity parentEntity = new LogicalCascadeDeleteEntity()
            {
                Id = PARENT_ID
            };
            parentEntity.AddRelated(relatedEntityA);
            parentEntity.AddRelated(relatedEntityB);
            parentEntity.Store();
            parentEntity.Delete();
            EntityAssertion.AssertDelete(parentEntity);
            parentEntity.Undelete();
            EntityAssertion.AssertUndelete(parentEntity);
        }

        public void DeletesRelatedEntityHard()
        {
            string relatedId = System.Guid.NewGuid().ToString();
            RelatedHardDeleteEntity relatedEntityA = new RelatedHardDeleteEntity()
            {
                Id = relatedId
            };
            relatedEntityA.Store();

            HardCascadeDeleteEntity parentEntity = new HardCascadeDeleteEntity()
            {
                Id = PARENT_ID
            };

            parentEntity.AddRelated(relatedEntityA);
            parentEntity.Store();
            parentEntity.Delete();
            // After a successful Delete, IsBeingDeleted must no longer report the parent.
            FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(PARENT_ID), "Parent entity must not being deleted anymore");
            var dynORM = new DynamicORM();
            EntityAssertion.AssertDoesNotExist<HardCascadeDeleteEntity>(PARENT_ID);
            EntityAssertion.AssertDoesNotExist<RelatedHardDeleteEntity>(relatedId);
        }

        /// <summary>
        /// The related entity throws in BeforeDelete. The assertions sit in the catch, so they run
        /// only when Delete throws, and they check that neither the parent row nor the related row
        /// was removed.
        /// </summary>
        public void DoesNotDeleteHardIfFailed()
        {
            string relatedId = System.Guid.NewGuid().ToString();
            RelatedHardDeleteEntity relatedEntity = new RelatedHardDeleteEntity(true)
            {
                Id = relatedId
            };
            relatedEntity.Store();

            HardCascadeDeleteEntity parentEntity = new HardCascadeDeleteEntity()
            {
                Id = PARENT_ID
            };

            parentEntity.AddRelated(relatedEntity);
            parentEntity.Store();

            var dynORM = new DynamicORM();
            try
            {
                dynORM.Delete(parentEntity);
            }
            catch
            {
                FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(PARENT_ID), "Parent entity must not being deleted anymore");
                EntityAssertion.AssertExists<HardCascadeDeleteEntity>(PARENT_ID);
                EntityAssertion.AssertExists<RelatedHardDeleteEntity>(relatedId);
            }
        }
       
        /// <summary>
        /// A hard parent holds one hard related entity that deletes normally and one logical
        /// related entity that throws. After the failure, the parent and the hard related row must
        /// still exist, the logical entity must not be marked Deleted, and none of the three may
        /// still be reported as being deleted.
        /// </summary>
        public void UndeletesAllHardAndLogicalDeleted()
        {
            string hardRelatedId = System.Guid.NewGuid().ToString(); 
            RelatedHardDeleteEntity hardRelatedEntity = new RelatedHardDeleteEntity()
            {
                Id = hardRelatedId
            };
            hardRelatedEntity.Store();

            string logicalRelatedId = System.Guid.NewGuid().ToString();
            RelatedLogicalDeleteEntity logicalRelatedEntity = new RelatedLogicalDeleteEntity(true)
            {
                Id = logicalRelatedId
            };
            logicalRelatedEntity.Store();

            HardCascadeDeleteEntity parentEntity = new HardCascadeDeleteEntity()
            {
                Id = PARENT_ID
            };

            parentEntity.AddRelated(hardRelatedEntity);
            parentEntity.AddRelated(logicalRelatedEntity);
            parentEntity.Store();

            var dynORM = new DynamicORM();
            try
            {
                dynORM.Delete(parentEntity);
            }
            catch
            {
                FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(PARENT_ID), "Cascade entity must not being deleted anymore");
                FrameworkUnitTestAssertion.Assert(dynORM.Exists(typeof(HardCascadeDeleteEntity), PARENT_ID), "Cascade entity was deleted");

                FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(logicalRelatedId), "Cascade entity must not being deleted anymore");
                // Reads Deleted from the in-memory instance, not from a fresh fetch.
                FrameworkUnitTestAssertion.Assert(!logicalRelatedEntity.Deleted, "Related entity was deleted logically, but has to be rolled back");

                FrameworkUnitTestAssertion.Assert(!DynamicORM.IsBeingDeleted(hardRelatedId), "Cascade entity must not being deleted anymore");
                FrameworkUnitTestAssertion.Assert(dynORM.Exists(typeof(RelatedHardDeleteEntity), hardRelatedId), "Related entity was deleted hard, but has to be rolled back");
            }
        }
    }
}    
