using System;

using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    /// <summary>
    /// Base of ORMInheritedEntity: its key field is mapped with the fields of the entity deriving from it.
    /// </summary>
    [ORMEntity]
    public class ORMDerivedEntity : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private String id;

        public String Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
    }
}
