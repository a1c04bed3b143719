using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// Check whether any of the sub-filters is satisfied, combine the filters into one where condition, and apply to query
    /// </summary>
    public class UnionEntitySearchFilter : BaseEntitySearchIterationFilter, IEntitySearchFilter
    {
        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // Any on an empty filter list is false, so an unfiltered union rejects every entity in
            // memory even though Apply leaves the query unchanged.
            return SubFilters.Any(sf => sf.IsAvailableInResults(entity));
        }
        public bool IsUnfiltered()
        {
            return SubFilters.Length == 0;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // An OR set with no members is not added, which leaves the query unrestricted when
            // there are no sub-filters.
            if(!IsUnfiltered())
                statement.WhereConditions.WhereConditions.Add(new OrWhereSet(GetConditions(statement)));
        }

        /// <summary>
        /// Has to match Apply, which changes the query only when sub-filters exist.
        /// </summary>
        public override bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return !IsUnfiltered();
        }

        /// <summary>
        /// Create the union where condition.
        /// <see cref="BaseEntitySearchIterationFilter.GetConditions(CompositeSelectStatement)"/>
        /// </summary>
        /// <param name="statement">The statement to create conditions within</param>
        /// <returns>The conditions to union with</returns>
        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            // Empty or null sub-filter conditions are skipped, so the OR set holds only
            // in-database conditions. If no sub-filter adds one, the set is empty, yet a
            // one-element array is still returned.
            OrWhereSet orWhereSet = new OrWhereSet();
            // SubFilters must be set before use; a null array throws here and in
            // IsAvailableInResults.
            foreach (BaseEntitySearchIterationFilter filter in this.SubFilters)
            {
                orWhereSet.WhereConditions.AddRange(filter.GetConditions(statement) ?? new WhereCondition[0]);
            }

            return new WhereCondition[] { orWhereSet };
        }

        /// <summary>
        /// The filters to union with
        /// </summary>
        public BaseEntitySearchIterationFilter[] SubFilters { get; set; }
    }

    /// <summary>
    /// Filters for sync flows and rules
    /// </summary>
    public class SyncFlowOrRuleSearchFilter : UnionEntitySearchFilter, IEntitySearchFilter
    {
        public SyncFlowOrRuleSearchFilter() : base()
        {
            SubFilters = new BaseEntitySearchIterationFilter[] {
                new SyncFlowElementTypeFilter(),
                new RuleElementTypeFilter()
                };
        }
    }

    public class DataMatchRuleBehaviorFilter : IEntitySearchFilter
    {
        public DataMatchRuleBehaviorFilter() : base()
        {
        }
    }
}
