/*
 * Report source over EntityHeaderData that also acts as a custom row filter. For each result row
 * it can expose an action carrying the entity's id and type name. It drops rows whose
 * entity_type_name names a type that TypeUtilities cannot find. Applies tells whether a report
 * qualifies for this filter, and IncludeRow is the test applied to each row.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using System.Data;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntityHeaderDataSource : BaseORMReportSource<EntityHeaderData>, ICustomFilter
    {
        private const string ENTITY_TYPE_NAME = "entity_type_name";
        private const string ENTITY_ID_NAME = "id";

        public EntityHeaderDataSource()
        {
            ExposeActions = true;
        }


        public override EntityReportAction[] GetEntities(DataRow data)
        {
            if (ExposeActions)
            {
                var table = data.Table;
                // A row yields one action only when its table has both the id and the type name
                // columns. Otherwise, or when ExposeActions is off, the result is an empty array,
                // never null.
                if (table.Columns.Contains(ENTITY_TYPE_NAME) && table.Columns.Contains(ENTITY_ID_NAME))
                {
                    // The as casts give null for any non-string value, such as DBNull.
                    var entityTypeName = data[ENTITY_TYPE_NAME] as string;
                    var idField = ENTITY_ID_NAME;
                    return new EntityReportAction[]
                    {
                        new EntityReportAction
                        {
                            EntityID = data[idField] as string,
                            EntityTypeName = entityTypeName
                        }
                    };
                }
            }

            return new EntityReportAction[0];
        }


        public override string[] GetKeyFields()
        {
            return new[] { ENTITY_ID_NAME, ENTITY_TYPE_NAME };
        }


        public bool Applies(ReportDefinition definition)
        {
            // only apply to reports that don't already contain this filter and expose an entity type field.
            if (!definition.Filters.Any(t => t is EntityHeaderDataSource))
            {
                return definition.GetAvailableFields(true).Any(t => t.Name == ENTITY_TYPE_NAME);
            }

            return false;
        }


        public bool IncludeRow(DataRow row)
        {
            // Rows with no type name are kept. Only a named type that cannot be resolved removes a
            // row.
            if ( row.IsNull( ENTITY_TYPE_NAME ) )
                return true;

            var entityTypeName = row[ENTITY_TYPE_NAME];
            if (entityTypeName == null)
            {
                return true;
            }

            return TypeUtilities.FindTypeByFullName(entityTypeName.ToString(), true) != null;
        }
    }
}
