/*
 * Queues one run of a registered flow as a thread job that can be written out and rebuilt later.
 * The constructor keeps the shared queue data object and records its primary key. Save stores that
 * object if it is still new, and Run fetches it back by that key when the job was rebuilt without
 * it. Run then merges the shared data into the start data and starts the flow under the given
 * batch and work queue.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.FlowQueues;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    public class BatchRunWorkJob : IThreadJob, IWritable
    {
        String id = Guid.NewGuid().ToString();

        static Log log = new Log("Work Queue");
        [WritableValue]
        String batchId;
        [WritableValue]
        private String registrationId;
        [WritableValue]
        FlowStateData startData;

        [WritableValue]
        private String _workQueueName;

        [WritableValue]
        private String _sharedDataId;

        /// <summary>
        /// Not marked writable, so only _sharedDataId travels with the job, and Run uses that key
        /// to fetch this object again.
        /// </summary>
        private FlowQueueSharedData sharedData;

        public BatchRunWorkJob(String registrationId, String batchId, FlowStateData startData, String workQueueName, FlowQueueSharedData sharedData)
        {
            log.Debug("Creating run work job");
            this.registrationId = registrationId;
            this.startData = startData;
            this._workQueueName = workQueueName;
            this.batchId = batchId;
            this.sharedData = sharedData;
            if (sharedData != null)
            {
                _sharedDataId = sharedData.GetPrimaryKeyValue();
            }
        }

        public BatchRunWorkJob()
        {

        }

        public string Id
        {
            get { return id; }
        }

        public void Run()
        {
            log.Debug("Starting to run flow " + registrationId);

            if (sharedData == null)
            {
                sharedData = new ORM<FlowQueueSharedData>().Fetch(_sharedDataId);
            }

            if (sharedData != null)
            {
                // Builds new start data from the existing pairs plus the shared queue data, so
                // every job pointing at the same shared record sees the same extra values.
                startData = new FlowStateData(startData.ToDataPairs(), sharedData.Data);
            }
            FlowEngine.Start(
                FlowEngine.GetFlow(registrationId),
                startData, false, batchId, _workQueueName);
        }

        public void Read(ReadStream stream)
        {
        }

        public void Save(WriteStream stream)
        {
            if (sharedData != null && sharedData.IsNew())
            {
                sharedData.Store();
            }
        }
    }
}
