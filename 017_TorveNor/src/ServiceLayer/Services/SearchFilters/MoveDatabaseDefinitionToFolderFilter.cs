/*
 * Hides database-related folders from results with an in-memory check only; Apply leaves the query
 * unchanged and ModifiesDatabaseQuery reports false, so every decision is made per entity.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class MoveDatabaseDefinitionToFolderFilter : IEntitySearchOnServerFilter, IEntitySearchFilter
    {
        public virtual bool IsAvailableInResults(AbstractEntity entity)
        {
            // Only folders are accepted; any other entity throws a LoggedException instead of
            // being quietly rejected.
            if (entity is not Folder.Folder folder)
            {
                throw new LoggedException("Entity must be Folder");
            }

            if (folder.GetFolderBehavior() is DatabaseFolderBehavior || folder.GetFolderBehavior() is DatabasesFolderBehavior)
            {
                return false;
            }

            return true;
        }

        public virtual void Apply(CompositeSelectStatement statement)
        {
        }

        public virtual bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return false;
        }
    }
}
