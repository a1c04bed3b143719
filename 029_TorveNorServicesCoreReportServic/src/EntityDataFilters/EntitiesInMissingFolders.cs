/*
 * Finds report rows whose entity_folder_id matches no entity_folder row marked deleted = 0, that
 * is, rows whose folder is deleted or not present at all.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable()]
    public class EntitiesInMissingFolders : EntityFilterBase
    {
        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (GetCurrentTableName(statement) == null)
                return;

            String folderFullName = this.getFullFieldName(statement, this.OnField);
            // The subquery is raw SQL with the qualified column name spliced in. No setting feeds
            // it, so this filter has no options.
            var lwc = new LiteralWhereCondition("( " + folderFullName + " not in (select folder_id from entity_folder where deleted = 0))");
            statement.WhereConditions.WhereConditions.Add(lwc);
        }

        public override string ToString()
        {
            return "In Missing Folders";
        }
    }
}
