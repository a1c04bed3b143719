/*
 * Declares an abstract base for ORM entities with no members of its own, extending BaseORMEntity
 * and tagged as data contract, ORM entity, writable and exportable.
 */
using System.Runtime.Serialization;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.DataStructure
{
    [DataContract]
    [ORMEntity]
    [Writable]
    [Exportable]
    public abstract class SimpleDefinedBaseORMEntity : BaseORMEntity
    {
    }
}
