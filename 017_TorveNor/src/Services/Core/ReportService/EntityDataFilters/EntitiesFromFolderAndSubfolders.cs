/*
 * Report filter that keeps entities in a chosen folder or in any folder that the
 * folder_parent_xref table lists as its child. Apply writes the whole test as one literal SQL
 * condition with an IN subquery, so each entity row appears at most once.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntitiesFromFolderAndSubfolders : EntityFilterBase
    {
        private string selectedFolderId = string.Empty;

        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            // Without a table or a folder id the filter does nothing, and all rows pass.
            if (currentTableName == null || string.IsNullOrEmpty(SelectedFolderId))
            {
                return;
            }

            var field = getFullFieldName(statement, OnField);
            // Doubling single quotes keeps the id inside the quoted SQL literal; for example, a'b
            // becomes 'a''b'.
            var folderId = SelectedFolderId.Replace("'", "''");
            // Unlike EntitiesFromFolder, the id here is compared as a quoted string, with no
            // KeyFieldConverter.
            var lit = new LiteralWhereCondition($@"( {field} = '{folderId}' or {field} in (select child_folder_id from folder_parent_xref where folder_id = '{folderId}'))");

            statement.WhereConditions.WhereConditions.Add(lit);
        }


        [PropertyClassification(new[] { "Settings" }, "Select folder", 0)]
        [FolderPickerEditor]
        [WritableValue]
        public string SelectedFolderId
        {
            get { return selectedFolderId; }
            set
            {
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                    OnPropertyChanged("SelectedFolderId");
                }
            }
        }


        public override string ToString()
        {
            return "For Folder and Subfolders";
        }

        public override void ResetToDefault()
        {
            SelectedFolderId = string.Empty;
        }
    }
}
