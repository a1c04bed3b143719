/*
 * Reads every row of a per-account folder permission view into a DataTable whose columns come from
 * ReportFields. Applies offers this source only to a report definition that has no other data
 * sources or filters. GetData runs one select with no where clause against the view. ReportFields
 * describes the columns for both the table schema and the report designer.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContentItem;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.Services.Core.ReportService.FolderFilters {
	
	[Writable()]
	[AutoRegisterReportElement("Account Folder Access View", new string[] { "Common" })]
	public class AccountFolderXRefDataSource : AbstractCustomDataSource
	{
		// View name used both as the query target in GetData and as the table name on every
		// ReportFieldData, so renaming it changes both.
		const string USER_FOLDER_ACCESS_VIEW = "vwGetFolderPermsForDataSource";

		public override bool Applies(ReportDefinition definition)
		{
			// True only for a definition with no data sources or filters yet, so this source
			// starts a report rather than joining onto one.
			return !definition.HasDataSourcesOrFilters();
		}

		public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
		{
			// A null table gets a fresh one; a caller-supplied table must not already hold these
			// column names, since DataTable rejects a duplicate column name with an exception.
			if (table is null)
				table = new DataTable();
			// The schema comes from ReportFields, so the column names there must match the view's
			// columns for values to arrive.
			table.Columns.AddRange(this.GetColumnsFromReportFields(this.ReportFields));
			
			DynamicORM dynORM = new();

			DataSet dataSet = dynORM.RunQuery(new SimpleSelectStatement(USER_FOLDER_ACCESS_VIEW));

			// If the query yields no result table, the caller gets the columns but no rows.
			if (dataSet.Tables.Count > 0)
			{
				foreach (DataRow eachRow in dataSet.Tables[0].Rows)
				{
					// ImportRow copies the row into this table, matching values to columns by
					// name.
					table.ImportRow(eachRow);
				}
			}

			return table;

		}

		// this method describes the columns returned in GetData
		public override ReportFieldData[] ReportFields
		{
			get
			{
				List<ReportFieldData> fieldData = new();
				
				// Each entry pairs a view column name with a display label and a .NET type; that
				// type becomes the DataTable column type.
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "email_address", "Email Address", typeof(string)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "entity_name", "Folder Name", typeof(string)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "folder_id", "Folder Id", typeof(string)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "account_id", "Account Id", typeof(string)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "inherit_permissions", "Inherit Permissions", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "nesting_level", "Nesting Level", typeof(int)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_view", "View", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_edit", "Edit", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_add", "Add", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_delete", "Delete", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_administrate", "Administrate", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_see_hidden", "See Hidden", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_view_browse_page", "View Browse", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_see_archived", "See Archived", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_open", "Open", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "can_use", "Use", typeof(bool)));
				// Twenty custom permission flags follow, numbered 1 to 20, each a bool column.
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_1", "Custom 1", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_2", "Custom 2", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_3", "Custom 3", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_4", "Custom 4", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_5", "Custom 5", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_6", "Custom 6", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_7", "Custom 7", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_8", "Custom 8", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_9", "Custom 9", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_10", "Custom 10", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_11", "Custom 11", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_12", "Custom 12", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_13", "Custom 13", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_14", "Custom 14", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_15", "Custom 15", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_16", "Custom 16", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_17", "Custom 17", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_18", "Custom 18", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_19", "Custom 19", typeof(bool)));
				fieldData.Add(new ReportFieldData(USER_FOLDER_ACCESS_VIEW, "custom_permission_20", "Custom 20", typeof(bool)));

				// 36 fields in all: four identifying strings, inherit_permissions, nesting_level,
				// ten named flags and twenty custom flags.
				return fieldData.ToArray();
			}
		}
	}
}
