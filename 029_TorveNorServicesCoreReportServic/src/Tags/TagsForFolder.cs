/*
 * Filters TagData reports to tags whose object_id equals a folder picked in the settings editor.
 * SelectedFolderId is a writable property that starts as an empty string. Apply adds an equality
 * condition on the qualified object_id only when that id is non-empty, so an unset filter leaves
 * the report unfiltered. FilterApplies limits the filter to statements whose primary table maps to
 * TagData.
 */
namespace TorveNor.Services.Core.ReportService.Tags
{
    using System;

    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Report.Service.Filters;

    /// <summary>
    /// The filter applied to the TagDataDataSource that gets all tags associated with a selected folder.
    /// </summary>
    [Writable]
    public class TagsForFolder : EntityFilterBase
    {
        /// <summary>
        /// The field starts as empty rather than null, so assigning null for the first time still
        /// counts as a change and raises the event.
        /// </summary>
        private string selectedFolderId = string.Empty;

        protected override string OnField
        {
            get
            {
                return "object_id";
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable != null
                && jSelect.PrimaryTable.TableName
                      == ORMEntityAttribute.GetTableNameFromTypeName(
                          typeof(TorveNor.ServiceLayer.Services.Tagging.TagData).Name);
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            string selectedTable = GetCurrentTableName(statement);
            // Without a current table name there is nothing to qualify the field against, so the
            // statement is left as it is.
            if (selectedTable == null)
            {
                return;
            }

            // An empty or null folder id adds no condition, so every tag stays in the result.
            if (!string.IsNullOrEmpty(this.SelectedFolderId))
            {
                statement.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition(
                        getFullFieldName(statement, OnField), QueryMatchType.Equals, this.SelectedFolderId));
            }
        }

        public override string ToString()
        {
            return "Tags For Folder";
        }

        [PropertyClassification(new[] { "Settings" }, "Select folder", 0)]
        [FolderPickerEditor]
        [WritableValue]
        public string SelectedFolderId
        {
            get
            {
                return this.selectedFolderId;
            }
            set
            {
                // The change event fires only when the value actually differs.
                if (this.selectedFolderId != value)
                {
                    this.selectedFolderId = value;
                    this.OnPropertyChanged("SelectedFolderId");
                }
            }
        }
    }
}
