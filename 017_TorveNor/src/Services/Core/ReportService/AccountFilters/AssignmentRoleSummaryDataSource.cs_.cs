/*
 * Report data source registered as "Assignment Role Summary" under the Common and Assignments
 * categories. It runs the AssignmentRoleSummary stored procedure and copies eight columns of its
 * result into a table named role_sum_src. ReportFields declares those columns, BuildColumns turns
 * them into DataTable columns, and GetData fills them row by row. The source offers itself only
 * for report definitions that have no other data sources or filters.
 */
using TorveNor.Design.Report;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Data;

namespace TorveNor.Services.Core.ReportService.AccountFilters
{
    [AutoRegisterReportElement("Assignment Role Summary", new string[] { "Common", "Assignments" })]
    [Writable]
    class AssignmentRoleSummaryDataSource : AbstractCustomDataSource
    {
        #region Constructors

        public AssignmentRoleSummaryDataSource()
        {
        }

        #endregion

        #region Properties

        // Every field names the source role_sum_src, which matches the table name GetData returns.
        // Each column name must match a name copied in GetData.
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new ReportFieldData[] {
                    new ReportFieldData("role_sum_src","role_name", "Assignment Role Name", typeof(string)),
                    new ReportFieldData("role_sum_src","folder_name", "Folder Name", typeof(string)),
                    new ReportFieldData("role_sum_src","folder_id", "Folder Id", typeof(string)),
                    new ReportFieldData("role_sum_src","assignment_role_id", "Assignment Role Id", typeof(string)),
                    new ReportFieldData("role_sum_src","email_address", "Email Address", typeof(string)),
                    new ReportFieldData("role_sum_src","account_name", "Account Name", typeof(string)),
                    new ReportFieldData("role_sum_src","group_name", "Group Name", typeof(string)),
                    new ReportFieldData("role_sum_src","group_id", "Group Id", typeof(string)),
                };
            }
        }

        #endregion

        #region Methods

        private void BuildColumns(DataTable dt)
        {
            dt.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));
        }
        // True only when the definition has no data sources or filters, so this source is only
        // used on its own.
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        // table, filters, limitCount and pageIndex are not used: each call runs the whole
        // procedure and returns every row.
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            ExecuteStoredProcedureWithReturn sql = new ExecuteStoredProcedureWithReturn("AssignmentRoleSummary");
            DynamicORM store = new DynamicORM();
            DataSet dataSet = store.RunQuery(sql);

            DataTable returnData = new DataTable("role_sum_src");
            BuildColumns(returnData);

            // Only the first result table is read. If a result column is missing, the DataRow name
            // indexer throws.
            foreach (DataRow row in dataSet.Tables[0].Rows)
            {
                DataRow dr = returnData.NewRow();
                dr["role_name"] = row["role_name"];
                dr["folder_name"] = row["folder_name"];
                dr["folder_id"] = row["folder_id"];
                dr["assignment_role_id"] = row["assignment_role_id"];
                dr["email_address"] = row["email_address"];
                dr["account_name"] = row["account_name"];
                dr["group_name"] = row["group_name"];
                dr["group_id"] = row["group_id"];
                returnData.Rows.Add(dr);
            }

            return returnData;
        }
        #endregion
    }
}
