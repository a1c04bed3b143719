/*
 * Takes an array of ORM entities and returns the entities to export for them.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Utilities
{
    public interface IExportable
    {
        IORMEntity[] GetExportEntities(IORMEntity[] entities);
    }
}
