/*
 * Test entity keyed by a string primary key, with one mapped name and a many-to-many link to
 * PageTestEntity held in a relationship object rather than in a plain field.
 */
using TorveNor.Data.ORMapper;
using System;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    /// <summary>
    /// The staff test entity has a many-to-many
    /// relationship to PageTestEntity.
    /// </summary>
    [ORMEntity]
    public class StaffTestEntity : BaseORMEntity
    {
        #region Properties

        /// <summary>
        /// Reads and writes pass straight through to the relationship's Items, so the entity keeps
        /// no array field of its own.
        /// </summary>
        public PageTestEntity[] List
        {
            get { return this.page_list.Items; }
            set { this.page_list.Items = value; }
        }

        [ORMPrimaryKeyField]
        private String staffId;

        public String StaffId
        {
            get { return this.staffId; }
            set { this.staffId = value; }
        }
        
        [ORMField]
        private String name;

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion

        #region Relationships

        /// <summary>
        /// Readonly, so the List property always reaches this same relationship object; the three
        /// strings go to its constructor as written.
        /// </summary>
        private readonly ORMManyToManyRelationship<PageTestEntity> page_list = new ORMManyToManyRelationship<PageTestEntity>("pages_join", "page_id", "entity_id");
        #endregion
    }
}
