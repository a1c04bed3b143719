/*
 * Reports the full contents of the element permissions view as a standalone data source and lets
 * each row point back to its element registration. GetData runs a plain select over the view and
 * copies every returned row into a table whose columns come from ReportFields. GetEntities and
 * GetKeyFields both use the id column named by ELEMENT_REGISTRATION_ID, which ReportFields also
 * declares. This keeps all three tied to one constant.
 */
using System.Data;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage.Permissions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.ElementRegistrationFilters
{
    [Writable]
    [AutoRegisterReportElement("Element Registration Permissions Data Source", "Common")]
    public class ElementRegistrationPermissionsDataSource : AbstractCustomDataSource, IReportFilterActionProvider
    {
        /// <summary>
        /// This is both the query target and the table name on every declared field.
        /// </summary>
        private const string ElementRegistrationPermissionsView = "vwElementPermissions";
        /// <summary>
        /// This must match the view's id column. Changing it changes the declared field, the key
        /// field and the lookup in GetEntities all at once.
        /// </summary>
        private const string ELEMENT_REGISTRATION_ID = "component_registration_id";

        public override bool Applies(TorveNor.Design.Report.ReportDefinition definition)
        {
            // The source is offered only when the definition has no data sources or filters yet,
            // that is, as its first element.
            return !definition.HasDataSourcesOrFilters();
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null) table = new DataTable();
            // Column names and types come from ReportFields. The passed table must not already
            // hold any of these names, since DataColumnCollection rejects duplicates.
            table.Columns.AddRange(GetColumnsFromReportFields(this.ReportFields));

            DynamicORM orm = new DynamicORM();
            // The statement names only the view, with no conditions or row cap, so the whole view
            // is read in one query.
            DataSet dataSet = orm.RunQuery(new SimpleSelectStatement(ElementRegistrationPermissionsView));
            // An empty DataSet returns the table with its columns but no rows.
            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // ImportRow copies each row's values into the target's columns by name, so
                    // view columns with no matching declared field are left out.
                    table.ImportRow(row);
                }
            }

            return table;
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                List<ReportFieldData> resultLst = new List<ReportFieldData>();
                
                // The first four fields are typed as string; every field after them is declared as
                // bool.
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "element_registration_name", "Element Registration Name", typeof(string)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "folder_name", "Folder Name", typeof(string)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, ELEMENT_REGISTRATION_ID, "Component Registration Id", typeof(string)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "permissions_for", "Permissions For", typeof(string)));
                // Columns built from the bool fields below are boolean, so the view's values for
                // them must convert to bool when rows are imported.
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_add", "Can Add", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_administrate", "Can Administrate", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_delete", "Can Delete", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_edit", "Can Edit", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_open", "Can Open", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_see_archived", "Can See Archived", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_see_hidden", "Can See Hidden", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_use", "Can Use", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_view", "Can View", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "can_view_browse_page", "Can View Browse Page", typeof(bool)));
                // Adding a field to this list also adds a column to the output table, because
                // GetData builds its columns from it. The view needs a column of the same name for
                // that field to be filled.
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_agent_flow", "Is Agent Flow", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_agent_flow_element", "Is Agent Flow Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_agent_flow_element_factory", "Is Agent Flow Element Factory", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_archive", "Is Archive", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_async", "Is Async", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_end_form", "Is End Form", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_end_form_element", "Is End Form Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_flow", "Is Flow", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_flow_element", "Is Flow Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_flow_element_factory", "Is Flow Element Factory", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_folder_aware_report", "Is Folder Aware Report", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_form", "Is Form", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_form_background", "Is Form Background", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_form_background_element", "Is Form Background Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_form_background_factory", "Is Form Background Factory", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_form_element", "Is Form Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_form_element_factory", "Is Form Element Factory", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_input_data", "Is Input Data", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_invalid", "Is Invalid", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_locked", "Is Locked", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_page", "Is Page", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_page_element", "Is Page Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_page_element_factory", "Is Page Element Factory", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_print_page_template_element", "Is Print Page Template Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_report", "Is Report", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_report_element", "Is Report Element", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_report_filter_factory", "Is Report Filter Factory", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_rule", "Is Rule", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_rule_step", "Is Rule Step", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_sync", "Is Sync", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_template", "Is Template", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_text_merge", "Is Text Merge", typeof(bool)));
                resultLst.Add(new ReportFieldData(ElementRegistrationPermissionsView, "is_truth_table", "Is Truth Table", typeof(bool)));

                // A new array is built on every read.
                return resultLst.ToArray();
            }
        }
        
        /// <summary>
        /// Returns one action per row, for the ElementRegistration whose id is in the key column.
        /// The value is cast straight to string, so a DBNull id throws InvalidCastException.
        /// </summary>
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new[]
            {
                new EntityReportAction(
                    typeof(ElementRegistration),
                    (string)data[ELEMENT_REGISTRATION_ID])
            };
        }

        public string[] GetKeyFields()
        {
            // This is the single key column, the same one whose value GetEntities reads.
            return new[] { ELEMENT_REGISTRATION_ID };
        }
    }
}
