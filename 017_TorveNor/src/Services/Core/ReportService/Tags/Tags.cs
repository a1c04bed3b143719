/*
 * Defines a report data source for TagData rows and two filters that narrow a composite select on
 * that table to one folder, by adding an equality condition on the object_id column. TagsForFolder
 * uses the folder picked in its own SelectedFolderId setting. TagsForCurrentFolder receives the
 * folder id from its FilterAwareFolder base through UpdateStatementForFolder. Both filters report
 * themselves applicable only when the statement's primary table is the one named after TagData.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Tagging;
using System;

namespace TorveNor.Services.Core.ReportService.Tags
{
    #region Data Source
    [Writable]
    public class TagDataDataSource : BaseORMReportSource<TagData>
    {
        public TagDataDataSource()
        {
            this.ExposeActions = false;
        }
    }

    #endregion

    #region Filters

    [Writable]
    public class TagsForFolder : EntityFilterBase
    {
        protected override string OnField => "object_id";

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // The table name is derived from the TagData type name, so only statements on that
            // table match; a statement with no primary table is rejected instead of throwing.
            return jSelect.PrimaryTable != null && jSelect.PrimaryTable.TableName == ORMEntityAttribute.GetTableNameFromTypeName(typeof(TagData).Name);
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // Without a resolvable current table the qualified field name cannot be built, so the
            // statement is left untouched.
            if (GetCurrentTableName(statement) == null)
                return;

            // An empty selection, which is the default and what ResetToDefault restores, adds no
            // condition, so every tag row then passes.
            if (!String.IsNullOrEmpty(this.SelectedFolderId))
            {
                
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, this.SelectedFolderId));
            }
        }
        public override string ToString()
        {
            return "Tags For Folder";
        }
        public override void ResetToDefault()
        {
            this.SelectedFolderId = string.Empty;
        }

        #region Properties


        private string selectedFolderId = string.Empty;
        [TorveNor.Design.Properties.PropertyClassification(new string[] { "Settings" }, "Select folder", 0)]
        [FolderPickerEditor()]
        [WritableValue()]
        public string SelectedFolderId
        {
            get
            {
                return this.selectedFolderId;
            }
            set
            {
                // Change notification is raised only on a real change, so assigning the same
                // folder id twice fires one event.
                if (selectedFolderId != value)
                {
                    this.selectedFolderId = value;
                    this.OnPropertyChanged("SelectedFolderId");
                }
            }
        }

        #endregion
    }

    [Writable]
    public class TagsForCurrentFolder : FilterAwareFolder
    {
        protected override string OnField => "object_id";

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            return jSelect.PrimaryTable != null && jSelect.PrimaryTable.TableName == ORMEntityAttribute.GetTableNameFromTypeName(typeof(TagData).Name);
        }

        protected override void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
        {
            statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, folderId));
        }

        public override string ToString()
        {
            return "Tags For Current Folder";
        }
    }

    #endregion
}
