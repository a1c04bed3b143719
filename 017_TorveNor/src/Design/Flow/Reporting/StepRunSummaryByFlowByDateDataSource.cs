/*
 * Sets up a report data source that reads step run counts per flow and per day from a database
 * view. Apply makes the view the statement's primary table and selects three columns from it.
 * ReportFields describes the same three columns with display labels and value types. FilterApplies
 * lets the source attach only to a statement that has no primary table yet.
 */
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Report;
using TorveNor.Design.Properties;


namespace TorveNor.Design.Flow.Reporting
{
    [Writable]
    [AutoRegisterReportElement("Step Run Summary by Flow by Day", new string[] { "Infrastructure" })]
    public class StepRunSummaryByFlowByDateDataSource : ReportFilterSourceBase
    {
        // View name read by both Apply and ReportFields, so the selected table and the field
        // metadata are keyed to the same name.
        public string PRIMARY_FLOW_SC_BY_DATE = "vwStepsByFlowByDate";

        public override void Apply(CompositeSelectStatement statement)
        {            
            CompositeSelectStatement.TableDefinition primaryFlowDefinition = new CompositeSelectStatement.TableDefinition(this.PRIMARY_FLOW_SC_BY_DATE);
            statement.PrimaryTable = primaryFlowDefinition;
            // The field collection is fetched by the name just set as primary table, so the
            // columns are added to that definition.
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(PRIMARY_FLOW_SC_BY_DATE).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("flow_name", true));   
            fields.Add(new CompositeSelectStatement.FieldDefinition("step_count", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("run_day", true));
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                return new List<ReportFieldData>()
                       {
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "flow_name", "Flow Name", typeof(string)),
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "step_count", "Step Run Count", typeof(long)),
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "run_day", "Run Date", typeof(Date))
                       }.ToArray();
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // True only while no primary table is set; once Apply has run on a statement, this
            // returns false for it.
            return jSelect.PrimaryTable == null;
        }
    }
}
