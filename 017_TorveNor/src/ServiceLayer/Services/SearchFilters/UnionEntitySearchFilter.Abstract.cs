using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// A base class for unions, when intending to subclass and use in-memory searching, see
    ///  <see cref="UnionEntitySearchFilter"/>.
    /// </summary>
    public abstract class UnionEntitySearchFilter : BaseEntitySearchIterationFilter { 

        private static Log log = new Log("Search Filters");

        /// <summary>
        /// The filters to union with
        /// </summary>
        public BaseEntitySearchIterationFilter[] SubFilters { get; set; }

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
        /// Determines whether this result is available in results by unioning all filters.
        /// <see cref="IEntitySearchOnServerFilter.IsAvailableInResults(AbstractEntity)"/>
        /// </summary>
        /// <param name="entity">The result entity to check for availability</param>
        /// <returns>True if any filter returned true, otherwise false</returns>
        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // Short-circuits on the first match. With no sub-filters the result is false, so an
            // empty union admits nothing in memory.
            bool returnValue = false;
            foreach(BaseEntitySearchIterationFilter filter in this.SubFilters)
            {
                if (filter.IsAvailableInResults(entity))
                {
                    returnValue = true;
                    break;
                }
            }

            return returnValue;
        }
    }
}
