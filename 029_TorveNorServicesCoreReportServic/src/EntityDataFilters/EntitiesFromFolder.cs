/*
 * Restricts report rows to one chosen folder by matching entity_folder_id against
 * SelectedFolderId; since the test is plain equality, subfolders are not included.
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
    public class EntitiesFromFolder : EntityFilterBase
    {
        protected override string OnField
        {
            get { return "entity_folder_id"; }
        }

        /// <summary>
        /// Starts empty, which means no folder is chosen.
        /// </summary>
        private string selectedFolderId = String.Empty;
            [WritableValue()]
            [FolderPickerEditor()]
            [PropertyClassification(new string[] { "Settings" }, "Select folder", 0)]
        public string SelectedFolderId
        {
            get { return selectedFolderId; }
            set 
            {
                // Only an actual change stores the value and raises the change notice.
                if (selectedFolderId != value)
                {
                    selectedFolderId = value;
                    this.OnPropertyChanged("SelectedFolderId");
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (GetCurrentTableName(statement) == null)
                return;

            // An empty or null id adds no condition, so the filter leaves every row in place until
            // a folder is picked. The key converter is attached to the comparison, as with the
            // other folder-key matches here.
            if(!String.IsNullOrEmpty(SelectedFolderId))
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, SelectedFolderId) { FieldConverter = new KeyFieldConverter() });
        }

        public override string ToString()
        {
            return "For Folder";
        }
    }
}
