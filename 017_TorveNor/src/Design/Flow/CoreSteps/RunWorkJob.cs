/*
 * Captures what is needed to start a flow later: its registration id, a tracking id, a copy of the
 * start data and an optional work queue name. The fields are marked writable so the job can be
 * stored and rebuilt through the parameterless constructor. Run then looks the flow up by
 * registration id and starts it with the stored values.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Queued job that runs one flow with its start data, under the given tracking id and, when
    /// one is named, in a work queue.
    /// </summary>
    [Writable]
    public class RunWorkJob : IThreadJob
    {
        static Log log = new Log("Work Queue");

        [WritableValue]
        private String registrationId;
        [WritableValue]
        private String flowTrackingId;
        [WritableValue]
        private FlowStateData startData;
        [WritableValue]
        private String workQueueName;

        public RunWorkJob(String registrationId, String flowTrackingId, KeyValueDictionary startData, String workQueueName)
        {
            this.registrationId = registrationId;
            this.flowTrackingId = flowTrackingId;
            // Null start data becomes an empty FlowStateData. Otherwise the values are taken out
            // of the dictionary into a new FlowStateData.
            this.startData = startData == null ? new FlowStateData() : new FlowStateData(startData.GetDataValues());
            this.workQueueName = workQueueName;
        }

        public RunWorkJob()
        {
        }

        public string Id
        {
            // The job reports the flow tracking id as its own Id, so the job and the flow it
            // starts share one id.
            get { return flowTrackingId; }
        }

        public void Run()
        {
            log.Debug("Starting to run flow " + registrationId);
            FlowEngine.Start(FlowEngine.GetFlow(registrationId), startData, false, flowTrackingId, workQueueName);
        }
    }
}
