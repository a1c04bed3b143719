/*
 * Lets an object return the ORM entities that are cloned along with it on copy.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface ICloneEntitiesOnCopy
    {
        IORMEntity[] GetEntitiesToCloneOnCopy();
    }
}
