using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Applies search filters named by their type's full name (with "|argument" when the filter
    /// takes one, see EntityFilterNaming): to a search statement, and to entities found. An entity
    /// passes when every server side filter accepts it.
    /// </summary>
    public static class EntitySearchHelper
    {
        private static readonly ORM<EntityHeaderData> headerOrm = new ORM<EntityHeaderData>();

        /// <summary>
        /// The server side filters of the given names; names of unknown types are skipped.
        /// </summary>
        public static IEntitySearchOnServerFilter[] GetFilters(string[] filterNames)
        {
            List<IEntitySearchOnServerFilter> filters = new List<IEntitySearchOnServerFilter>();
            if (filterNames == null)
            {
                return filters.ToArray();
            }
            foreach (string filterName in filterNames.Where(n => !string.IsNullOrEmpty(n)))
            {
                Type type = TypeUtilities.FindTypeByFullName(EntityFilterNaming.GetFilterBase(filterName), false);
                if (type == null)
                {
                    continue;
                }
                object filter = EntityFilterNaming.HasArgument(filterName)
                    ? Activator.CreateInstance(type, EntityFilterNaming.GetFilterArgument(filterName))
                    : Activator.CreateInstance(type);
                if (filter is IEntitySearchOnServerFilter serverFilter)
                {
                    filters.Add(serverFilter);
                }
            }
            return filters.ToArray();
        }

        /// <summary>
        /// Adds the conditions of the filters that change the query to the statement.
        /// </summary>
        public static void ApplyFilters(CompositeSelectStatement statement, string[] filterNames)
        {
            foreach (IEntitySearchOnServerFilter filter in GetFilters(filterNames))
            {
                if (filter.ModifiesDatabaseQuery(statement))
                {
                    filter.Apply(statement);
                }
            }
        }

        public static EntityHeaderData[] FilterEntities(EntityHeaderData[] entities, string[] filterNames)
        {
            if (entities == null)
            {
                return new EntityHeaderData[0];
            }
            IEntitySearchOnServerFilter[] filters = GetFilters(filterNames);
            if (filters.Length == 0)
            {
                return entities;
            }
            return entities.Where(e => IsAvailableInResults(e, filters)).ToArray();
        }

        public static bool FilterEntity(EntityHeaderData entity, string[] filterNames)
        {
            if (entity == null)
            {
                return false;
            }
            return IsAvailableInResults(entity, GetFilters(filterNames));
        }

        public static bool FilterEntityById(string entityId, string[] filterNames)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                return false;
            }
            return FilterEntity(headerOrm.Fetch(entityId), filterNames);
        }

        private static bool IsAvailableInResults(EntityHeaderData header, IEntitySearchOnServerFilter[] filters)
        {
            if (filters.Length == 0)
            {
                return true;
            }
            AbstractEntity entity = header.GetEntity();
            return entity != null && filters.All(f => f.IsAvailableInResults(entity));
        }
    }
}
