/*
 * Sets up a report data source for total step run counts per primary flow, taken from a database
 * view. Apply sets that view as the statement's primary table and selects the primary flow name
 * and count columns. ReportFields returns matching metadata for the two columns. FilterApplies
 * allows the source only on a statement with no primary table.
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
    [AutoRegisterReportElement("Step Run Summary by Primary Flow Total", new string[] { "Infrastructure" })]
    public class StepRunSummaryByPrimaryFlowTotalDataSource : ReportFilterSourceBase
    {
        // Holds the totals view name despite the by-date field name; both Apply and ReportFields
        // read it.
        public string PRIMARY_FLOW_SC_BY_DATE = "vwStepsByPrimaryFlowTotal";

        public override void Apply(CompositeSelectStatement statement)
        {           
            CompositeSelectStatement.TableDefinition primaryFlowDefinition = new CompositeSelectStatement.TableDefinition(this.PRIMARY_FLOW_SC_BY_DATE);
            statement.PrimaryTable = primaryFlowDefinition;
            // The lookup uses the same name just set as primary table, so the two columns below
            // are attached to that view.
            CompositeSelectStatement.FieldDefinitionCollection fields = statement.GetTableDefinition(PRIMARY_FLOW_SC_BY_DATE).Fields;
            fields.Add(new CompositeSelectStatement.FieldDefinition("primary_flow_name", true));
            fields.Add(new CompositeSelectStatement.FieldDefinition("step_count", true));
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                // Built anew on each read, listing the same two columns Apply adds, with the count
                // typed as long.
                return new List<ReportFieldData>()
                       {
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "primary_flow_name", "Primary Flow Name", typeof(string)),
                           new ReportFieldData(PRIMARY_FLOW_SC_BY_DATE, "step_count", "Step Run Count", typeof(long))                           
                       }.ToArray();
            }
        }

        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            // False as soon as a primary table exists, so after Apply this source no longer
            // applies to that statement.
            return jSelect.PrimaryTable == null;
        }
    }
}
