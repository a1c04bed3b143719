/*
 * Keeps only local groups, checking entities in memory and also narrowing the database query with
 * a where condition.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Filters results to local groups
    /// </summary>
    public class LocalGroupFilter : IEntitySearchOnServerFilter, IEntitySearchFilter
    {
        public bool IsAvailableInResults(AbstractEntity entity)
        {
            // Any entity that is not a Group is rejected rather than passed through.
            Group group = entity as Group;
            if (group == null)
            {
                return false;
            }

            return group.TypeOfGroup == GroupType.Local;
        }

        public void Apply(CompositeSelectStatement statement)
        {
            // Adds one OR set to the statement, so the database keeps rows whose type_of_group is
            // "local" and also rows where it has no value at all.
            statement.WhereConditions.WhereConditions.Add(new OrWhereSet(new WhereCondition[] 
            {
                new FieldWhereCondition("type_of_group", QueryMatchType.Equals, "local"),
                new FieldWhereCondition("type_of_group", QueryMatchType.IsNull, null)
            }));
        }

        public bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return true;
        }
    }
}
