/*
 * Report data source that lists per-table row counts, page counts and space figures. ReportFields
 * declares eight columns under table_info, and BuildColumns turns them into DataTable columns.
 * GetData runs the GetTableAndIndexInformation stored procedure, builds a fresh table with those
 * columns, and copies each returned row field by field. Applies offers this source only to report
 * definitions that have no other data sources or filters.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using System.Collections.Generic;
using System.Data;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    [Design.Report.AutoRegisterReportElement("Table Information", new string[] { "Database Integration" })]
    [Design.ConfigurationStorage.Attributes.Writable]
    class DatabaseTablesDataSource : AbstractCustomDataSource
    {
        public DatabaseTablesDataSource()
        {
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                // Builds a new array on every read. The field names here must match the column
                // names that GetData copies, or the row assignments fail.
                return new ReportFieldData[]
                {
                    new ReportFieldData("table_info", "TableName", "Table Name", typeof(string)),
                    new ReportFieldData("table_info", "RowCounts", "Row Count", typeof(long)),
                    new ReportFieldData("table_info", "TotalPages", "Total Pages", typeof(long)),
                    new ReportFieldData("table_info", "UsedPages", "Used Pages", typeof(long)),
                    new ReportFieldData("table_info", "DataPages", "Data Pages", typeof(long)),
                    new ReportFieldData("table_info", "TotalSpaceMB", "Total Space MB", typeof(long)),
                    new ReportFieldData("table_info", "UsedSpaceMB", "Used Space MB", typeof(long)),
                    new ReportFieldData("table_info", "DataSpaceMB", "Data Space MB", typeof(long))
                };
            }
        }

        private void BuildColumns(DataTable dt)
        {
            dt.Columns.AddRange(GetColumnsFromReportFields(ReportFields));
        }

        public override bool Applies(ReportDefinition definition)
        {
            // Applies only to a bare report definition; any existing data source or filter
            // excludes this one.
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            ExecuteStoredProcedureWithReturn sqlstatement = null;
            DynamicORM ctxCrossPlanning = new DynamicORM();
            sqlstatement = new ExecuteStoredProcedureWithReturn("GetTableAndIndexInformation");
            DataSet ds = ctxCrossPlanning.RunQuery(sqlstatement);
            // The table name equals the "table_info" used by every report field above.
            DataTable dt = new DataTable("table_info");
            BuildColumns(dt);
            // Only the first result set is read. A column missing from the procedure result makes
            // the DataRow indexer throw, and an empty result gives an empty table.
            foreach (DataRow rw in ds.Tables[0].Rows)
            {
                DataRow d = dt.NewRow();
                d["TableName"] = rw["TableName"];
                d["RowCounts"] = rw["RowCounts"];
                d["TotalPages"] = rw["TotalPages"];
                d["UsedPages"] = rw["UsedPages"];
                d["DataPages"] = rw["DataPages"];
                d["TotalSpaceMB"] = rw["TotalSpaceMB"];
                d["UsedSpaceMB"] = rw["UsedSpaceMB"];
                d["DataSpaceMB"] = rw["DataSpaceMB"];

                dt.Rows.Add(d);
            }

            return dt;
        }
    }
}
