/*
 * Exposes the designer items of one folder as a report data source. GetData builds a fixed set of
 * fourteen columns and adds one row per item returned by the configuration storage service for the
 * current user, FolderId and Filter. ReportFields describes the same columns to the report engine.
 * GetEntities turns a result row back into an entity action by resolving its Type and ID values,
 * and GetKeyFields names ID as the row key. FolderId must be set before GetData runs; otherwise
 * only the empty columns come back.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    using System;
    using System.Data;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Report;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;

    [AutoRegisterReportElement("Designer Folder Data Source", "Infrastructure")]
    public class DesignerFolderDataSource : AbstractCustomDataSource, IReportFilterActionProvider, IReportFilter, IFolderAwareFilter
    {
        /// <summary>
        /// Table name that every ReportFieldData entry below is tied to.
        /// </summary>
        private const string TABLE_NAME = "DesignerFolderDataSource";

        public DesignerFolderDataSource()
        {
            this.Name = "Designer Folder Data Source";
        }

        [PropertyHidden]
        public string FolderId { get; set; }

        public DesignerFolderFilter Filter { get; set; }

        public override DataTable GetData(
            DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null) 
            {
                table = new DataTable();
            }
            // Columns are added only when the table has none, so a table passed in with existing
            // columns is used as is and must already hold the column names written by
            // CreateDesignerItemRow.
            if (table.Columns == null || table.Columns.Count == 0)
            {
                table.Columns.Add(new DataColumn("ID", typeof(string)));
                table.Columns.Add(new DataColumn("Name", typeof(string)));
                table.Columns.Add(new DataColumn("Tags", typeof(string)));
                table.Columns.Add(new DataColumn("Type", typeof(string)));
                table.Columns.Add(new DataColumn("ShortType", typeof(string)));
                table.Columns.Add(new DataColumn("CreateDate", typeof(DateTime)));
                table.Columns.Add(new DataColumn("ModifiedDate", typeof(DateTime)));
                table.Columns.Add(new DataColumn("ModifiedBy", typeof(string)));
                table.Columns.Add(new DataColumn("EntityFolderId", typeof(string)));
                table.Columns.Add(new DataColumn("ElementOrder", typeof(int)));
                table.Columns.Add(new DataColumn("Enabled", typeof(bool)));
                table.Columns.Add(new DataColumn("BeginDate", typeof(DateTime)));
                table.Columns.Add(new DataColumn("EndDate", typeof(DateTime)));
                table.Columns.Add(new DataColumn("ProjectName", typeof(string)));
            }
            // Without a folder id the storage service is never called and the caller gets the
            // column layout with no rows; filters, limitCount and pageIndex are not consulted in
            // this method.
            if (string.IsNullOrEmpty(FolderId))
                return table;
            // Filter is passed through unchanged, so a null Filter reaches the service as null.
            var items = ConfigurationStorageService.Instance.GetFilteredDesignerItems(UserContextHolder.GetCurrent(), FolderId, Filter);
            foreach (var item in items)
            {
                table.Rows.Add(CreateDesignerItemRow(table, item));
            }
            return table;
        }

        /// <summary>
        /// Creates the row from the table's schema but does not add it; GetData adds it. Writing
        /// "Id" reaches the "ID" column because DataTable column lookup falls back to a
        /// case-insensitive match when no exact name exists.
        /// </summary>
        private DataRow CreateDesignerItemRow(DataTable table, DesignerFolderItem item)
        {
            var row = table.NewRow();

            row["Id"] = item.EntityId;
            row["Name"] = item.Name;
            row["Tags"] = item.AllTagsData;
            row["Type"] = item.EntityTypeName;
            row["ShortType"] = item.ShortTypeName;
            row["CreateDate"] = item.CreatedOn;
            row["ModifiedDate"] = item.ModifiedOn;
            row["ModifiedBy"] = item.ModifiedBy;
            row["EntityFolderId"] = item.EntityFolderId;
            row["ElementOrder"] = item.ElementOrder;
            row["Enabled"] = item.Enabled;
            // When an item has no BeginDate or EndDate the cell keeps its DBNull default, which is
            // why ReportFields declares these two fields as DateTime?.
            if (item.BeginDate.HasValue)
            {
                row["BeginDate"] = item.BeginDate;
            }
            if (item.EndDate.HasValue)
            {
                row["EndDate"] = item.EndDate;
            }
            row["ProjectName"] = item.ProjectName;

            return row;
        }

        public override ReportFieldData[] ReportFields => new[]
            {
                new ReportFieldData(TABLE_NAME, "ID", "ID", typeof(string)),
                new ReportFieldData(TABLE_NAME, "Name", "Name", typeof(string)),
                new ReportFieldData(TABLE_NAME, "Type", "Type", typeof(string)),
                new ReportFieldData(TABLE_NAME, "ShortType", "ShortType", typeof(string)),
                new ReportFieldData(TABLE_NAME, "Tags", "Tags", typeof(string)),
                new ReportFieldData(TABLE_NAME, "CreateDate", "CreateDate", typeof(DateTime)),
                new ReportFieldData(TABLE_NAME, "ModifiedDate", "ModifiedDate", typeof(DateTime)),
                new ReportFieldData(TABLE_NAME, "ModifiedBy", "ModifiedBy", typeof(string)),
                new ReportFieldData(TABLE_NAME, "EntityFolderId", "EntityFolderId", typeof(string)),
                new ReportFieldData(TABLE_NAME, "ElementOrder", "ElementOrder", typeof(int)),
                new ReportFieldData(TABLE_NAME, "Enabled", "Enabled", typeof(bool)),
                new ReportFieldData(TABLE_NAME, "BeginDate", "BeginDate", typeof(DateTime?)),
                new ReportFieldData(TABLE_NAME, "EndDate", "EndDate", typeof(DateTime?)),
                new ReportFieldData(TABLE_NAME, "ProjectName", "ProjectName", typeof(string))
            };

        /// <summary>
        /// Offered only for report definitions that have no data sources or filters yet.
        /// </summary>
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        /// <summary>
        /// Reads the full type name from "Type" and the id from "ID"; if either is null, not a
        /// string or empty, no action is returned. Any exception, such as a missing column or a
        /// type lookup failure, is logged as a warning and also yields an empty array, so callers
        /// never see a throw.
        /// </summary>
        public EntityReportAction[] GetEntities(DataRow data)
        {
            try
            {
                var targetTypeName = data["Type"] as string;
                var targetId = data["ID"] as string;

                if (string.IsNullOrEmpty(targetTypeName) || string.IsNullOrEmpty(targetId))
                {
                    return new EntityReportAction[0];
                }

                var targetType = TypeUtilities.FindTypeByFullName(targetTypeName, true);
                return new EntityReportAction[]
                    {
                        new EntityReportAction(targetType, targetId)
                    };
            }
            catch (Exception ex)
            {
                new Log("ReportEngine").Warn(ex, "Could not get entity from data");
                return new EntityReportAction[0];
            }
        }

        /// <summary>
        /// "ID" matches the column GetData creates and GetEntities reads.
        /// </summary>
        public string[] GetKeyFields()
        {
            return new string[] { "ID" };
        }
    }
}
