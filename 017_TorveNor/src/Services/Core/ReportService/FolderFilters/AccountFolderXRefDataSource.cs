/*
 * Reads every row of a fixed folder-permission view and copies it into a DataTable whose columns
 * come from a hard-coded list of 36 report fields. The attributes mark the class as writable and
 * register it as a report element under a display name in the "Common" group. Applies accepts a
 * report definition only when it has no data sources or filters yet, so this source is offered
 * only as a report's standalone starting point. GetData first builds the columns from
 * ReportFields, then runs a plain select on the view and imports the rows of the first result
 * table.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;

using System.Collections.Generic;
using System.Data;

namespace TorveNor.Services.Core.ReportService.FolderFilters
{
    [Writable]
    [AutoRegisterReportElement("Account Folder Access View", new[] { "Common" })]
    public class AccountFolderXRefDataSource : AbstractCustomDataSource
    {
        // Name of the database view. It is used both as the select target in GetData and as the
        // table name of every field in ReportFields, so both must change together.
        private const string USER_FOLDER_ACCESS_VIEW = "vwGetFolderPermsForDataSource";

        // True only for a definition with no data sources or filters yet, so this source cannot be
        // combined with others.
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        // Builds the result in place: column setup first, then row import. The caller's table is
        // returned when one is given, otherwise a new one.
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            // A null table is replaced with an empty one, so the method always returns a non-null
            // table.
            if (table == null)
            {
                table = new DataTable();
            }
            // The columns must exist before ImportRow, because ImportRow copies values only into
            // columns with matching names. View columns missing from ReportFields are dropped. A
            // passed-in table that already has any of these column names will make AddRange throw.
            table.Columns.AddRange(GetColumnsFromReportFields(ReportFields));
            var dynOrm = new DynamicORM();
            // Selects from the view with no where clause, so every permission row the view yields
            // is read.
            var ds = dynOrm.RunQuery(new SimpleSelectStatement(USER_FOLDER_ACCESS_VIEW));
            // If the query returns no tables, the table is returned with its columns but no rows.
            if (ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    table.ImportRow(row);
                }
            }
            return table;
        }

        // Builds a new array on each read, so callers can change the returned objects without
        // affecting later reads. There are 4 string identity columns, one bool inheritance flag,
        // one int nesting level, 10 named bool permissions and 20 numbered bool custom
        // permissions.
        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new List<ReportFieldData>
                {
                    new ReportFieldData( USER_FOLDER_ACCESS_VIEW, "email_address", "Email Address", typeof(string)),
                    new ReportFieldData( USER_FOLDER_ACCESS_VIEW, "entity_name", "Folder Name", typeof(string)),
                    new ReportFieldData( USER_FOLDER_ACCESS_VIEW, "folder_id", "Folder Id", typeof(string)),
                    new ReportFieldData( USER_FOLDER_ACCESS_VIEW, "account_id", "Account Id", typeof(string)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "inherit_permissions", "Inherit Permissions", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "nesting_level", "Nesting Level", typeof(int)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_view", "View", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_edit", "Edit", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_add", "Add", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_delete", "Delete", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_administrate", "Administrate", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_see_hidden", "See Hidden", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_view_browse_page", "View Browse", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_see_archived", "See Archived", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_open", "Open", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_use", "Use", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_1", "Custom 1", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_2", "Custom 2", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_3", "Custom 3", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_4", "Custom 4", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_5", "Custom 5", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_6", "Custom 6", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_7", "Custom 7", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_8", "Custom 8", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_9", "Custom 9", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_10", "Custom 10", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_11", "Custom 11", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_12", "Custom 12", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_13", "Custom 13", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_14", "Custom 14", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_15", "Custom 15", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_16", "Custom 16", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_17", "Custom 17", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_18", "Custom 18", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_19", "Custom 19", typeof(bool)),
                    new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_20", "Custom 20", typeof(bool))
                }.ToArray();
            }
        }
    }
}
