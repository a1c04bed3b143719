/*
 * Filters TagData reports to tags whose object_id equals the current folder's id. The folder id
 * arrives as an argument to UpdateStatementForFolder, which adds the equality condition.
 * FilterApplies keeps the filter to statements whose primary table is the table mapped from the
 * TagData type name.
 */
namespace TorveNor.Services.Core.ReportService.Tags
{
    using System;

    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Report.Service.Filters;

    /// <summary>
    /// The filter applied to the TagDataDataSource that gets all tags associated with the current folder.
    /// </summary>
    [Writable]
    public class TagsForCurrentFolder : FilterAwareFolder
    {
        protected override string OnField
        {
            get
            {
                return "object_id";
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // If the statement has no primary table, the method returns false before the names are
            // compared.
            return jSelect.PrimaryTable != null
                   && jSelect.PrimaryTable.TableName
                   == ORMEntityAttribute.GetTableNameFromTypeName(
                       typeof(TorveNor.ServiceLayer.Services.Tagging.TagData).Name);
        }

        protected override void UpdateStatementForFolder(CompositeSelectStatement statement, string folderId)
        {
            // getFullFieldName qualifies object_id against the statement before the equality
            // condition with folderId is added.
            statement.WhereConditions.WhereConditions.Add(
                new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, folderId));
        }

        public override string ToString()
        {
            return "Tags For Current Folder";
        }
    }
}
