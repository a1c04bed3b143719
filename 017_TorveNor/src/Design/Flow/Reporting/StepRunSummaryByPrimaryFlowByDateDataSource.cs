/*
 * Sets up a report data source for step run counts grouped by primary flow and by day, read from a
 * database view. Apply sets the view as the statement's primary table and adds three columns.
 * ReportFields mirrors those columns, with the day typed as Date and the count as long.
 * FilterApplies accepts a statement only while its primary table is still unset.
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
    [AutoRegisterReportElement("Step Run Summary by Primary Flow by Day", new string[] { "Infrastructure" })]
    public class StepRunSummaryByPrimaryFlowByDateDataSource : ReportFilterSourceBase
    {
        // View name shared by Apply and ReportFields; the column names in both must match columns
        // of this view.
        public string PRIMARY_FLOW_SC_BY_DATE = "vwStepsByPrimaryFlowByDate";

        public override void Apply(CompositeSelectStatement statement)
        {            
            CompositeSelectStatement.TableDefinition primaryFlowDefinition = new CompositeSelectStatement.TableDefinition(this.PRIMARY_FLOW_SC_BY_DATE);
            statement.PrimaryTable = primaryFlowDefinition;
            // Columns are added to the definition looked up by the view name, the same one
            // assigned to PrimaryTable above.
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(PRIMARY_FLOW_SC_BY_DATE).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("primary_flow_name", true));   
            fields.Add(new CompositeSelectStatement.FieldDefinition("step_count", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("run_day", true));
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                // Each get returns a fresh array of three entries in the order Apply adds the
                // columns: name, count, day.
                return new List<ReportFieldData>()
                       {
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "primary_flow_name", "Primary Flow Name", typeof(string)),
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "step_count", "Step Run Count", typeof(long)),
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "run_day", "Run Date", typeof(Date))
                       }.ToArray();
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // A statement that already has a primary table, for example after Apply, is rejected.
            return jSelect.PrimaryTable == null;
        }
    }
}
