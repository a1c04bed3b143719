/*
 * Reads database connection records from the shared entity cache. It can look up one record by id,
 * or project every record that has a resolvable entity into the lightweight ConnectionString
 * contract.
 */
using TorveNor.Data.ORMapper;
using System.Linq;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    public static class ConnectionStringsProvider
    {
        public static DatabaseData GetById(string id)
        {
            // First throws InvalidOperationException when no cached record has this id, so an
            // unknown id raises an exception here rather than returning null.
            return EntityCache<DatabaseData>.GetCache().AllEntities.First(db => db.EntityId == id);
        }

        public static ConnectionString[] GetAll()
        {
            return EntityCache<DatabaseData>.GetCache().AllEntities.Where(item => item.GetEntity() != null)
                .Select(database =>
                {
                    AbstractEntity entity = database.GetEntity();
                    // IsDefault is true only when the entity name exactly equals "LOCAL
                    // CONNECTION". Any other spelling or casing yields false.
                    return new ConnectionString {Id = entity.GetEntityId(), Label = entity.EntityName, IsDefault = entity.EntityName == "LOCAL CONNECTION", DBType = database.DBType};
                })
                .ToArray();
        }
    }
}
