using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    /// <summary>
    /// The generic base for an entity search filter with AND/OR iteration.  Please see the inheritors for a more specific
    ///    use case <see cref="UnionEntitySearchFilter"/>, <see cref="IntersectEntitySearchFilter"/>.  This filter will create
    ///    in-database where clauses such as "IN(SELECT .., UNION(SELECT .. col LIKE ...))" though is suitable as a
    ///    base filter for more complex in-memory filters.
    /// </summary>
    public abstract class BaseEntitySearchIterationFilter : IEntitySearchOnServerFilter, IEntitySearchFilter 
    {
        /// <summary>
        /// A mere wrapper around the sub-filter (see 
        ///       <see cref="IEntitySearchOnServerFilter.IsAvailableInResults(AbstractEntity)"/>)
        /// </summary>
        /// <param name="entity">The entity to check</param>
        /// <returns>True if all subfilters are valid</returns>
        public abstract bool IsAvailableInResults(AbstractEntity entity);

        /// <summary>
        /// Similar to <see cref="IEntitySearchOnServerFilter.Apply(CompositeSelectStatement)"/> though this is
        ///   a helper method that will construct in-database operators UNTIL a non-in-database operator is hit.
        ///   e.g. Intersect&lt;FullTextSearch&gt; will create an in the database where condition where all text searches are turned into
        ///        sub-select where conditions, though if only one filter is specified as a subfilter and it is not
        ///        in-database, no where condition will be applied
        /// </summary>
        /// <param name="statement">The statement to obtain the where conditions from</param>
        /// <returns>Null or empty conditions if no in-database filter is matched, otherwise an array of a single where condition</returns>
        public abstract WhereCondition[] GetConditions(CompositeSelectStatement statement);

        /// <summary>
        /// <see cref="IEntitySearchOnServerFilter.Apply(CompositeSelectStatement)"/> &amp;&amp; <see cref="GetConditions(CompositeSelectStatement)"/>
        /// </summary>
        /// <param name="statement">The statement to apply this filter to</param>
        public virtual void Apply(CompositeSelectStatement statement)
        {
            // GetConditions runs again in ModifiesDatabaseQuery, so it should stay free of side
            // effects on the statement.
            WhereCondition[] conditions = this.GetConditions(statement);
            // Added to the statement's top-level set, so these conditions combine with whatever
            // the set already holds.
            if( !ArrayUtilities.IsEmpty(conditions) )
            {
                statement.WhereConditions.WhereConditions.AddRange(conditions);
            }            
        }

        /// <summary>
        /// <see cref="GetConditions(CompositeSelectStatement)"/> != null
        /// </summary>
        /// <param name="statement">The statement to determine if it modifies it</param>
        /// <returns>True if <see cref="GetConditions(CompositeSelectStatement)"/> is not empty, otherwise false</returns>
        public virtual bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            // The union and intersect bases always return one wrapper set, so for them this is
            // true even when the wrapper is empty.
            return ArrayUtilities.IsNotEmpty(this.GetConditions(statement));
        }
    }
}
