/*
 * Test entity that extends ORMDerivedEntity with one ORM-mapped text field, exposed through a
 * plain read/write property.
 */
using System;

using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    [ORMEntity]
    public class ORMInheritedEntity : ORMDerivedEntity
    {
        [ORMField]
        private String name;

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
    }
}
