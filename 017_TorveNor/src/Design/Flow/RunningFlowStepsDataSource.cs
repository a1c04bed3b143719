/*
 * Report data source that lists the steps of one flow run as RunningFlowSteps rows. These are
 * executed steps, then current ones, then queued ones. The rows are found through the top-level
 * tracking data for FlowTrackingId. It also exposes "Id" as the key field, so a report row maps
 * back to a RunningFlowSteps entity.
 */
using System.Collections.Generic;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    [AutoRegisterReportElement("Running Flow Steps", new string[] { "Infrastructure" })]
    public class RunningFlowStepsDataSource : ObjectCustomDataSource<RunningFlowSteps>, IReportFilterActionProvider, IReportFilter
    {
        private string flowTrackingId;

        [PropertyClassification("Tracking Data")]
        public string FlowTrackingId
        {
            get
            {
                return flowTrackingId;
            }

            set
            {
                flowTrackingId = value;
            }
        }

        public override object[] GetObjectsForReport()
        {
            List<RunningFlowSteps> steps = new List<RunningFlowSteps>();
            // No tracking ID gives an empty report instead of an error.
            if (string.IsNullOrEmpty(FlowTrackingId))
            {
                return steps.ToArray();
            }

            PrimaryFlowTrackingData topData = null;
            // Any exception while resolving the tracking data or its flow leaves topData null, so
            // the report comes back empty.
            try
            {
                PrimaryFlowTrackingData trackingData = FlowEngine.GetTopFlowTrackingData(FlowTrackingId);

                // Making sure that the flow is properly attached....
                trackingData.GetFlow();
                // Assigned only after GetFlow succeeds, so a half-resolved run is never listed.
                topData = trackingData;
            }
            catch
            {
                // Top flow tracking id doesn't exist anymore..
            }

            if (topData != null)
            {
                // Each step is paired with the tracking data for its own FlowTrackingId, looked up
                // through topData. The boolean is false for executed steps and true for current
                // ones.
                IEnumerable<RunningStepData> allSteps = topData.GetAllExecutedSteps();

                foreach (RunningStepData step in allSteps)
                {
                    steps.Add(new RunningFlowSteps(step, topData.GetFlowTrackingData(step.FlowTrackingId), false));
                }

                IEnumerable<RunningStepData> currentSteps = topData.GetCurrentSteps();

                foreach ( RunningStepData step in currentSteps )
                {
                    steps.Add(new RunningFlowSteps(step, topData.GetFlowTrackingData(step.FlowTrackingId), true));
                }

                IEnumerable<PendingStepData> queuedSteps = topData.GetAllQueuedSteps();

                foreach (PendingStepData step in queuedSteps)
                {
                    steps.Add(new RunningFlowSteps(step, topData.GetFlowTrackingData(step.FlowTrackingId)));
                }
            }

            return steps.ToArray();
        }

        // Related objects stay nested and are not expanded into extra columns.
        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        // Takes the row's "Id" column. A value that is not a string becomes null through the
        // as-cast.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[]{
                new EntityReportAction(typeof(RunningFlowSteps), data["Id"] as string)
            };
        }

        public string[] GetKeyFields()
        {
            return new string[] { "Id" };
        }
    }
}
