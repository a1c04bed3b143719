/*
 * Report filter that keeps only entities without a folder, by requiring the current table's
 * entity_folder_id to be NULL.
 */
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class NotInFolderFilter : EntityFilterBase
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
            // An IsNull match needs no value, which is why null is passed. With no current table,
            // nothing is added.
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition( field, QueryMatchType.IsNull, null));
        }
    }
}
