/*
 * Sets up a report data source for total step run counts per flow, read from a database view with
 * no per-day breakdown. Apply installs the view as the primary table and selects its flow name and
 * count columns. ReportFields reports those same two columns with labels and types. FilterApplies
 * admits only a statement that has no primary table yet.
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
    [AutoRegisterReportElement("Step Run Summary by Flow Total", new string[] { "Infrastructure" })]
    public class StepRunSummaryByFlowTotalDataSource : ReportFilterSourceBase
    {
        // The field name matches the per-day sources, but here it holds the totals view, and Apply
        // and ReportFields both key on it.
        public string PRIMARY_FLOW_SC_BY_DATE = "vwStepsByFlowTotal";

        public override void Apply(CompositeSelectStatement statement)
        {            
            CompositeSelectStatement.TableDefinition primaryFlowDefinition = new CompositeSelectStatement.TableDefinition(this.PRIMARY_FLOW_SC_BY_DATE);
            statement.PrimaryTable = primaryFlowDefinition;
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(PRIMARY_FLOW_SC_BY_DATE).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("flow_name", true));            
            fields.Add(new CompositeSelectStatement.FieldDefinition("step_count", true));
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                // A new array is built on each read; it lists the two columns Apply selects, with
                // step_count typed as long.
                return new List<ReportFieldData>()
                       {
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "flow_name", "Flow Name", typeof(string)),
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "step_count", "Step Run Count", typeof(long))                           
                       }.ToArray();
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // Returns false once any primary table is present, including the one this class's
            // Apply sets.
            return jSelect.PrimaryTable == null;
        }
    }
}
