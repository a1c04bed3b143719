/*
 * Offers each database's table relationships as report filters, skipping ones already in the
 * report and renaming those whose names clash.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    class RelationDataFactory : IFilterFactory
    {
        public IReportFilter[] GetFilters(CompositeSelectStatement compositeSelectStatement, IReportFilter[] currentFilters)
        {
            var filterList = new List<IReportFilter>();
            var databasesORM = new ORM<DatabaseData>();

            // A null fetch result is treated as no databases.
            DatabaseData[] databases = databasesORM.Fetch() ?? new DatabaseData[0];
            foreach (DatabaseData database in databases)
            {
                var notUniqueNames = new List<string>();
                var relationships = ServiceLayer.Services.DatabaseIntegration.DefinitionServices.TableRelationshipService.Instance.GetRelationships(UserContextHolder.GetCurrent(), database.EntityId);
                foreach (TableRelationshipDefinition relationship in relationships)
                {
                    var relData = new RelationshipDataSource(relationship, database);
                    // Contains relies on the filters' Equals, so an equivalent relationship source
                    // already in the report is not offered again.
                    if (currentFilters.Contains(relData))
                        continue;
                    // Names are compared against every filter gathered so far, across all
                    // databases, so a second "Orders" relationship records "Orders" as not unique.
                    if (filterList.Any(r => string.Equals(r.Name, relData.Name)))
                        notUniqueNames.Add(relData.Name);
                    filterList.Add(relData);
                }

                // Every filter with a clashing name, the first one included, switches on
                // ExtendNameWithFields and then takes its name from ToString, so both "Orders"
                // sources are renamed.
                foreach (var filter in filterList.Where(r => notUniqueNames.Contains(r.Name)))
                {
                    ((RelationshipDataSource) filter).ExtendNameWithFields = true;
                    ((RelationshipDataSource) filter).Name = filter.ToString();
                }
            }

            return filterList.ToArray();
        }

        public ICustomFilter[] GetCustomFilters(ReportDefinition def, IReportFilter[] currentFilters)
        {
            return null;
        }
    }
}
