/*
 * Reports the element permissions view as it stands, and lets report rows be turned into element
 * registration actions. GetData runs an uncapped select on the view and imports every row into a
 * table whose columns come from ReportFields. The class also acts as a report filter and action
 * provider: GetKeyFields names component_registration_id as the row key, and GetEntities reads
 * that column to point an action at an ElementRegistration.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Services.Core.ReportService.ElementRegistrationFilters
{
	[Writable()]
	[AutoRegisterReportElement("Element Registration Permissions Data Source", new string[] { "Common" })]
	public class ElementRegistrationPermissionsDataSource : AbstractCustomDataSource, IReportFilterActionProvider, IReportFilter
	{
		private const string ElementRegistrationPermissionsView = "vwElementPermissions";
		// Shared by ReportFields, GetEntities and GetKeyFields, so the key column name is defined
		// in one place.
		private const string ELEMENT_REGISTRATION_ID = "component_registration_id";

		// Only offered for a report definition that has no data sources or filters yet.
		public override bool Applies(ReportDefinition definition)
		{
			return !definition.HasDataSourcesOrFilters();
		}

		public override DataTable GetData(System.Data.DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
		{
			//This Adds the columns to the DataTable that you created. They are defined based on the Report Fields you have, which are accessible via the ReportFields property
			if (table == null)
			{
				table = new DataTable();
			}
			// These columns decide what survives the import: ImportRow matches columns by name, so
			// view columns missing from ReportFields are dropped, and fields the view lacks stay
			// empty.
			table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));

			DynamicORM dynamicORM = new DynamicORM();
			// Unlike the contact info sources, no Top is set, so every row of the view is read;
			// only the first table of the returned DataSet is used.
			DataSet set = dynamicORM.RunQuery(new SimpleSelectStatement(ElementRegistrationPermissionsView));
			if (set.Tables.Count > 0)
			{
				foreach (DataRow row in set.Tables[0].Rows)
				{
					// ImportRow copies the values into this table's schema instead of attaching
					// the source row, because a DataRow can belong to only one table.
					table.ImportRow(row);
				}
			}

			return table;
		}

		// A fixed list built fresh on every read. It starts with four text columns for the element
		// name, its folder, its registration id and whom the permissions are for, followed by
		// boolean can_ flags for each permission and is_ flags for the element's kinds. Each name
		// must match a view column for ImportRow to fill it.
		public override ReportFieldData[] ReportFields
		{
			get
			{
				return new List<ReportFieldData>
				{
					new ReportFieldData(ElementRegistrationPermissionsView, "element_registration_name", "Element Registration Name", typeof (string)),
					new ReportFieldData(ElementRegistrationPermissionsView, "folder_name", "Folder Name", typeof (string)),
					new ReportFieldData(ElementRegistrationPermissionsView, ELEMENT_REGISTRATION_ID, "Component Registration Id", typeof (string)),
					new ReportFieldData(ElementRegistrationPermissionsView, "permissions_for", "Permissions For", typeof (string)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_add", "Can Add", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_administrate", "Can Administrate", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_delete", "Can Delete", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_edit", "Can Edit", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_open", "Can Open", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_see_archived", "Can See Archived", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_see_hidden", "Can See Hidden", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_use", "Can Use", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_view", "Can View", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "can_view_browse_page", "Can View Browse Page", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_agent_flow", "Is Agent Flow", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_agent_flow_element", "Is Agent Flow Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_agent_flow_element_factory", "Is Agent Flow Element Factory", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_archive", "Is Archive", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_async", "Is Async", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_end_form", "Is End Form", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_end_form_element", "Is End Form Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_flow", "Is Flow", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_flow_element", "Is Flow Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_flow_element_factory", "Is Flow Element Factory", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_folder_aware_report", "Is Folder Aware Report", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_form", "Is Form", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_form_background", "Is Form Background", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_form_background_element", "Is Form Background Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_form_background_factory", "Is Form Background Factory", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_form_element", "Is Form Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_form_element_factory", "Is Form Element Factory", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_input_data", "Is Input Data", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_invalid", "Is Invalid", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_locked", "Is Locked", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_page", "Is Page", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_page_element", "Is Page Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_page_element_factory", "Is Page Element Factory", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_print_page_template_element", "Is Print Page Template Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_report", "Is Report", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_report_element", "Is Report Element", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_report_filter_factory", "Is Report Filter Factory", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_rule", "Is Rule", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_rule_step", "Is Rule Step", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_sync", "Is Sync", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_template", "Is Template", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_text_merge", "Is Text Merge", typeof (bool)),
					new ReportFieldData(ElementRegistrationPermissionsView, "is_truth_table", "Is Truth Table", typeof (bool)),
				}.ToArray();
			}
		}

		// Builds one action for the row, targeting the ElementRegistration whose id is in
		// component_registration_id. The cast requires that column to hold a string; a DBNull
		// value makes it throw.
		public EntityReportAction[] GetEntities(DataRow data)
		{
		   return new EntityReportAction[]
		   {
				new EntityReportAction(typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration), (string)data[ELEMENT_REGISTRATION_ID])
		   };
		}

		// Tells the report which column identifies a row; it is the same column GetEntities reads.
		public string[] GetKeyFields()
		{
			return new string[]{ ELEMENT_REGISTRATION_ID };
		}
	}
}
