using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// A base class for intersects, when intending to subclass and use in-memory searching, see
    ///  <see cref="IntersectEntitySearchFilter"/>.
    /// </summary>
    public abstract class IntersectEntitySearchFilter : BaseEntitySearchIterationFilter { 

        private static Log log = new Log("Search Filters");

        /// <summary>
        /// The filters to intersect with
        /// </summary>
        public BaseEntitySearchIterationFilter[] SubFilters { get; set; }

        /// <summary>
        /// Create the intersect where condition.
        /// <see cref="BaseEntitySearchIterationFilter.GetConditions(CompositeSelectStatement)"/>
        /// </summary>
        /// <param name="statement">The statement to create conditions within</param>
        /// <returns>The conditions to intersect with</returns>
        public override WhereCondition[] GetConditions(CompositeSelectStatement statement)
        {
            // The AND set collects only the sub-filters' in-database conditions. If there are
            // none, an empty wrapper is still returned.
            AndWhereSet andWhereSet = new AndWhereSet();
            foreach (BaseEntitySearchIterationFilter filter in this.SubFilters)
            {
                andWhereSet.WhereConditions.AddRange(filter.GetConditions(statement) ?? new WhereCondition[0]);
            }

            return new WhereCondition[] { andWhereSet };
        }

        /// <summary>
        /// Determines whether this result is available in results by intersecting all filters.
        /// <see cref="IEntitySearchOnServerFilter.IsAvailableInResults(AbstractEntity)"/>
        /// </summary>
        /// <param name="entity">The result entity to check for availability</param>
        /// <returns>True if all filters return true, otherwise false</returns>
        public override bool IsAvailableInResults(AbstractEntity entity)
        {
            // Stops at the first rejection. With no sub-filters the result is true, so an empty
            // intersect admits every entity.
            bool returnValue = true;
            foreach(BaseEntitySearchIterationFilter filter in this.SubFilters)
            {
                if (!filter.IsAvailableInResults(entity))
                {
                    returnValue = false;
                    break;
                }
            }

            return returnValue;
        }
    }
}
