/*
 * Lists the repository resources stored under one folder as rows for a report. GetData fetches the
 * resource folders for FolderId and reads each folder's RepositoryResource extension data. Folders
 * with no such data are skipped. Each remaining folder becomes one row, built on the columns that
 * ReportFields declares. Row actions lead back to the folder through the FolderId column, and
 * ExtensionId serves as the row key.
 */
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Data;

namespace Decisions.DesignerRepository
{
    [AutoRegisterReportElement(
            "Repository Facade Data Source",
            new string[] { "Infrastructure", "Designer Repository" }
        )]
    public class RepositoryFacadeDataSource : AbstractCustomDataSource, IFolderAwareFilter, IReportFilterActionProvider, IReportFilter
    {
        // Table name shared by every report field declared in ReportFields.
        private static string TABLE = "RESOURCES";

        // Root folder for the listing; GetResourceFolders reads it on each GetData call.
        public string FolderId { get; set; }

        public override bool Applies(ReportDefinition definition)
        {
            // Offered only for a report definition that has no data sources or filters yet.
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            DataTable dt = new DataTable();

            // Columns come from ReportFields, so every name assigned below must appear there; a
            // name missing from that list would make the row indexer throw.
            dt.Columns.AddRange(GetColumnsFromReportFields(ReportFields));

            foreach (Folder folder in this.GetResourceFolders())
            {
                RepositoryResource resource = folder.GetExtensionData<RepositoryResource>();

                if (resource != null)
                {
                    DataRow row = dt.NewRow();

                    row["EntityName"] = folder.EntityName;
                    row["LastRevisionId"] = resource.LastRevisionId;
                    row["TypeName"] = resource.TypeName;
                    row["ModifiedBy"] = folder.ModifiedBy;
                    row["ModifiedOnDate"] = folder.ModifiedDate;
                    row["Path"] = resource.ResourceFolderPath;
                    row["FolderId"] = folder.FolderID;
                    row["ExtensionId"] = resource.ExtensionId;
                    // Both Deleted and NotCommitted count as deleted, so a NotCommitted resource
                    // yields true.
                    row["ResourceDeleted"] = resource.CurrentResourceState == ResourceState.Deleted || resource.CurrentResourceState == ResourceState.NotCommitted;

                    dt.Rows.Add(row);
                }
            }

            return dt;
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[]
                {
                    new ReportFieldData(TABLE, "EntityName", typeof(string)),
                    new ReportFieldData(TABLE, "LastRevisionId", typeof(string)),
                    new ReportFieldData(TABLE, "TypeName", typeof(string)),
                    new ReportFieldData(TABLE, "ModifiedBy", typeof(string)),
                    new ReportFieldData(TABLE, "ModifiedOnDate", typeof(DateTime)),
                    new ReportFieldData(TABLE, "Path", typeof(string)),
                    new ReportFieldData(TABLE, "FolderId", typeof(string)),
                    new ReportFieldData(TABLE, "ExtensionId", typeof(string)),
                    new ReportFieldData(TABLE, "ResourceDeleted", typeof(bool))
                };
            }
        }

        public EntityReportAction[] GetEntities(DataRow data)
        {
            // Links the row to its folder using the FolderId value that GetData stored, cast back
            // to string.
            return new EntityReportAction[] { new EntityReportAction(typeof(Folder), (string)data["FolderId"]) };
        }

        public string[] GetKeyFields()
        {
            // ExtensionId identifies each row.
            return new string[] { "ExtensionId" };
        }

        private Folder[] GetResourceFolders()
        {
            return RepositoryFolderFacadeBehavior.GetResourceFolders(FolderId, true);
        }
    }
}
