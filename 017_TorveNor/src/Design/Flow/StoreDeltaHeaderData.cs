/*
 * Captures and restores a flow's step count and queued steps as a delta action. PreSave snapshots
 * them from tracking data, BeforeWrite refreshes the count from the engine just before writing,
 * and ProcessFlowAction copies both back onto the top tracking data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using TorveNor.Utilities.Security.AccessControl;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class StoreDeltaHeaderData : IFlowDeltaAction, IBeforeWrite
    {
        [WritableValue]
        private long stepCount;
        [WritableValue]
        private PendingStepData[] stepsToBeRun;

        [WritableValue]
        public string ActionFlowTrackingId { get; set; }

        public StoreDeltaHeaderData() 
        { 
        }

        public StoreDeltaHeaderData(string trackingDataId)
        {
            this.ActionFlowTrackingId = trackingDataId;
        }

        public void PreSave( PrimaryFlowTrackingData data )
        {
            stepCount = data.GetTopTrackingData().totalStepCount;
            // Copies the queue into an array, so later additions to or removals from the list do
            // not change the snapshot.
            stepsToBeRun = data.allQueuedSteps.ToArray();
        }

        public void ProcessFlowAction( AbstractFlowTrackingData data )
        {
            data.GetTopTrackingData().totalStepCount = stepCount;
            // A null snapshot, as when PreSave never ran, leaves the existing queue untouched,
            // while the count is always overwritten.
            if (stepsToBeRun != null)
            {
                data.GetTopTrackingData().allQueuedSteps.Clear();
                data.GetTopTrackingData().allQueuedSteps.AddRange(stepsToBeRun);
            }
        }

        public void BeforeWrite()
        {
            // Looks up the top tracking data by ActionFlowTrackingId through the engine, so the
            // written count can be newer than the one PreSave took.
            stepCount = FlowEngine.GetTopFlowTrackingData(this.ActionFlowTrackingId).totalStepCount;
        }
    }
}
