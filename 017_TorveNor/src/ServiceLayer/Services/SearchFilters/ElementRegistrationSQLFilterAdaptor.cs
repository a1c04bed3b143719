/*
 * Lets a BaseElementRegistrationFilter act as a server-side search filter. Apply adds the
 * conditions from the filter's GetConditions to the select statement, and IsAvailableInResults
 * runs the filter's Search on a one-item list and passes the element only if it comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class ElementRegistrationSQLFilterAdaptor : IEntitySearchOnServerFilter 
    {
        private BaseElementRegistrationFilter sqlFilter;

        public ElementRegistrationSQLFilterAdaptor(BaseElementRegistrationFilter sqlFilter)
        {
            this.sqlFilter = sqlFilter;
        }

        public bool IsAvailableInResults(AbstractEntity entity)
        {
            if (!(entity is ElementRegistration element))
            {
                return false;
            }

            return sqlFilter.Search(new List<ElementRegistration> { element }).Contains(element);
        }

        public virtual void Apply(CompositeSelectStatement statement)
        {
            if (sqlFilter != null)
            {
                IEnumerable<WhereCondition> conditions = sqlFilter.GetConditions(statement);
                statement.WhereConditions.WhereConditions.AddRange(conditions);
            }
        }

        /// <summary>
        /// Reports true for every statement, including when sqlFilter is null and Apply adds
        /// nothing.
        /// </summary>
        public virtual bool ModifiesDatabaseQuery(CompositeSelectStatement statement)
        {
            return true;
        }
    }

}
