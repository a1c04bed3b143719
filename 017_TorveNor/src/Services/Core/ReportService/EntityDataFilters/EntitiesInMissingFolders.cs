/*
 * Report filter that keeps entities whose entity_folder_id matches no folder that is still
 * undeleted. In other words, it finds entities left in deleted or nonexistent folders.
 */
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntitiesInMissingFolders : EntityFilterBase
    {
        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            if (currentTableName == null)
            {
                return;
            }

            var field = getFullFieldName(statement, OnField);
            // Asks the database driver how false is written for a bool column, so the subquery
            // compares the deleted column in that driver's form.
            var deletedFalse = DatabaseDriver.GetDefaultColumnValueForType(typeof (bool), false);

            // In standard SQL a NULL folder field fails NOT IN, so entities with no folder at all
            // are not returned here.
            var lit = new LiteralWhereCondition($@"( {field} not in (select folder_id from entity_folder where deleted = {deletedFalse}))");

            statement.WhereConditions.WhereConditions.Add(lit);
        }

        public override string ToString()
        {
            return "In Missing Folders";
        }
    }
}
