/*
 * Report filter that keeps only entities stored directly in one chosen folder. The folder id comes
 * from the SelectedFolderId setting, which is edited with a folder picker and saved as a writable
 * value. Apply turns it into an equality condition on the entity_folder_id column of the
 * statement's current table.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class EntitiesFromFolder : EntityFilterBase
    {
        private string selectedFolderId = string.Empty;

        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            // With no current table there is nothing to filter on, so the statement is left
            // untouched.
            if (currentTableName == null)
            {
                return;
            }

            // An empty or null id adds no condition, so entities from every folder pass. A set id
            // is compared through KeyFieldConverter.
            if (!string.IsNullOrEmpty(SelectedFolderId))
            {
                statement.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, SelectedFolderId)
                        { FieldConverter = new KeyFieldConverter() });
            }
        }


        [PropertyClassification(new[] { "Settings" }, "Select folder", 0)]
        [FolderPickerEditor]
        [WritableValue]
        public string SelectedFolderId
        {
            get { return selectedFolderId; }
            set
            {
                // A change notification is raised only when the id actually changes.
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                    OnPropertyChanged("SelectedFolderId");
                }
            }
        }


        public override string ToString()
        {
            return "For Folder";
        }

        public override void ResetToDefault()
        {
            SelectedFolderId = string.Empty;
        }
    }
}
