/*
 * Supplies the "Running Flows" report. It walks the flow engines and builds one RunningFlows row
 * for each engine whose flow is still registered. It then maps each report row back to a
 * RunningFlows entity through its FlowTrackingId column, which is also the report's key field.
 */
using System.Collections.Generic;
using System.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Extensions;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;

namespace TorveNor.Design.Flow
{
    [AutoRegisterReportElement("Running Flows", new string[] { "Infrastructure" })]
    public class RunningFlowsDataSource : ObjectCustomDataSource<RunningFlows>, IReportFilterActionProvider, IReportFilter
    {
        // This is only used to check whether the tracked flow id still has an element
        // registration.
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        public override object[] GetObjectsForReport()
        {
            List<RunningFlows> returnobjs = new List<RunningFlows>();
            foreach (FlowEngine engine in FlowEngine.GetFlowEngines(true))
            {
                PrimaryFlowTrackingData tracking = engine.GetTopFlowTrackingData();
                // If the flow has since been removed, the tracking will still exist, but it cannot be run any longer
                if (orm.Exists(tracking.FlowId, false, false))
                {
                    // Engines whose flow registration is gone are left out entirely, so they never
                    // reach the report's missing-step flags.
                    returnobjs.Add(new RunningFlows(tracking));
                }
            }
            return returnobjs.ToArray();
        }

        public override bool FlattenRelatedObjects
        {
            get { return false; }
        }

        // this is where entities get mapped
        public EntityReportAction[] GetEntities(DataRow data)
        {
            // The "as string" cast yields a null id when the cell is DBNull or is not a string.
            return new EntityReportAction[] { new EntityReportAction(typeof(RunningFlows), data["FlowTrackingId"] as string)};
        }

        public string[] GetKeyFields()
        {
            return new string[] { "FlowTrackingId" };
        }
    }
}
