/*
 * Filter with no settings that keeps only entity rows whose entity_folder_id is null, that is,
 * entities not placed in a folder.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class NotInFolderFilter : EntityFilterBase
    {
        protected override string OnField
        {
            get => "entity_folder_id";
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // Without a current table the statement is left as is; otherwise the null check is
            // always added.
            if (this.GetCurrentTableName(statement) == null)
                return;
            string fieldFullName = this.getFullFieldName(statement, this.OnField);
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(fieldFullName, QueryMatchType.IsNull, (object)null));
        }
    }
}
