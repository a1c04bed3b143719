/*
 * Builds a report table with one row per repository module found under the folder held in
 * FolderId, so reports can list projects with their latest revision and creation details.
 * ReportFields defines the columns, and GetData fills them from two places: the designer
 * repository service supplies the revision fields and state, and the module's folder entity
 * supplies the creation fields. Each row's FolderId value is the module's entity id, and
 * GetEntities and GetKeyFields use that column to link a row back to its folder.
 */
using TorveNor.Design.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository.Client;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository
{
    [AutoRegisterReportElement("Module Info Server Data Source", new[] { "Infrastructure", "Designer Repository" })]
    public class ModuleInfoServerDataSource : AbstractCustomDataSource, IReportFilterActionProvider, IFolderAwareFilter
    {
        public override bool Applies(ReportDefinition definition)
        {
            // Offered only while the report has no data sources or filters yet.
            return !definition.HasDataSourcesOrFilters();
        }

        // Table name shared by every field in ReportFields.
        static String TABLE = "ModuleInfo";

        // Makes one service call per module to GetModuleGeneralInfo, so the cost grows with the
        // number of modules under the folder.
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            DataTable returnTable = new DataTable();
            returnTable.Columns.AddRange(GetColumnsFromReportFields(ReportFields));

            SystemUserContext systemUserContext = new SystemUserContext();
            var folder = this.FolderId;

            // With no folder selected, the result is an empty table that still has all its
            // columns.
            if (String.IsNullOrEmpty(folder))
            {
                return returnTable;
            }
            
            // Reads from the in-memory module cache, not the database, and keeps only the modules
            // that FolderParentXref.IsParent places under the selected folder.
            var modules = TorveNor.Data.ORMapper.EntityCache<RepositoryModule>.GetCache().AllEntities.Where(m => FolderParentXref.IsParent(folder, m.EntityId));

            foreach (RepositoryModule module in modules)
            {
                var newRow = returnTable.NewRow();
                ModuleInfo info = BaseDesignerRepositoryService.Instance.GetModuleGeneralInfo(systemUserContext, module.ModuleName, null);
                newRow["ProjectName"] = info.ModuleName;
                newRow["LastRevisionId"] = info.LastRevisionId;
                newRow["LastRevisionDate"] = info.LastRevisionDate;
                newRow["LastRevisionBy"] = info.LastRevisionBy;
                newRow["State"] = info.State;

                // Holds the module's entity id, which GetEntities and GetKeyFields rely on to link
                // the row to its folder.
                newRow["FolderId"] = module.EntityId;
                newRow["ExtensionId"] = module.ExtensionId;

                newRow["CreatedOnDate"] = module.GetEntity().CreatedOnDate;
                newRow["CreatedBy"] = module.GetEntity().CreatedBy;

                returnTable.Rows.Add(newRow);
            }

            return returnTable;
        }

        // Column names here must match the names GetData assigns to. LastRevisionDate is nullable,
        // while CreatedOnDate is not.
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[] { 
                    new ReportFieldData(TABLE, "ProjectName", typeof(string)),
                    new ReportFieldData(TABLE, "LastRevisionId", typeof(string)),
                    new ReportFieldData(TABLE, "LastRevisionBy", typeof(string)),
                    new ReportFieldData(TABLE, "LastRevisionDate", typeof(DateTime?)),
                    new ReportFieldData(TABLE, "CreatedBy", typeof(string)),
                    new ReportFieldData(TABLE, "CreatedOnDate", typeof(DateTime)),
                    new ReportFieldData(TABLE, "FolderId", typeof(string)),
                    new ReportFieldData(TABLE, "ExtensionId", typeof(string)),
                    new ReportFieldData(TABLE, "State", typeof(string))
                };
            }
        }

        public EntityReportAction[] GetEntities(DataRow data)
        {
            // Casts FolderId straight to string, so the row must carry a non-null value in that
            // column.
            return new EntityReportAction[] { new EntityReportAction(typeof(Folder), (string)data["FolderId"]) };
        }

        public string[] GetKeyFields()
        {
            return new string[] { "FolderId" };
        }

        // Folder whose modules GetData lists; when it is null or empty, the table comes back
        // without rows.
        public string FolderId {get;set;}
    }
}
