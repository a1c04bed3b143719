/*
 * Declares a data-contract-serializable mapped entity, extending BaseLeasedORMEntity, with a
 * string key and name.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    [DataContract]
    public class TestLeasedEntity : BaseLeasedORMEntity
    {
        /// <summary>
        /// This string, not Name, is marked as the mapper's primary key.
        /// </summary>
        [ORMPrimaryKeyField]
        [DataMember]
        public string Id { get; set; }

        [ORMField]
        [DataMember]
        public string Name { get; set; }
    }
}
