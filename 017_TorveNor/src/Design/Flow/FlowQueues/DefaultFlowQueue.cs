/*
 * Spreads submitted jobs across per-worker queues in round-robin order, and keeps one replaceable
 * flow queue that the whole program shares. Each SubmitToWorkQueue call advances a counter under a
 * lock and picks a worker index below NumberOfWorkerThreads. It then passes the job to
 * ThreadJobService with the current time and a "Worker-<n>" name. FlowQueueService holds the
 * active IFlowQueue in a static field, which starts as a DefaultFlowQueue.
 */
using System;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.FlowQueues
{
    public class DefaultFlowQueue : IFlowQueue
    {
        public string[] FlowQueueNames => new string[] { "Default Queue" };
        public string[] FlowQueueWorkerNames => new string[] { "Default Worker" };

        private int lastAssignedQueue;
        private static Log log = new Log("Work Queue");

        public void SubmitToWorkQueue(string flowQueueName, IThreadJob job, string batchId = null, string id = null, string flowId = null, string flowTrackingId = null)
        {
            log.Debug("Submitting to Default [NON ENTERPRISE] Work Queue");
            int queueNo = 0;

            lock (this)
            {
                // With four worker threads the counter starts at 0, so calls yield Worker-1,
                // Worker-2, Worker-3, then Worker-0 once the counter reaches 3 and resets; with
                // one thread every job goes to Worker-0.
                if (lastAssignedQueue >= NumberOfWorkerThreads - 1)
                    lastAssignedQueue = 0;
                else
                {
                    lastAssignedQueue++;
                    queueNo = lastAssignedQueue;
                }
            }

            log.Debug("Queue Number: " + queueNo);

            TorveNor.ThreadJobService.AddToQueue(TorveNor.Utilities.DateUtilities.Now(), job, "Worker-" + queueNo);

        }

        public void SubmitToWorkQueue(string flowQueueName, IThreadJob job, string batchId = null, string id = null, string flowId = null, string flowName = null, string flowTrackingId = null)
        {
            log.Debug("Submitting to Default [NON ENTERPRISE] Work Queue");
            int queueNo = 0;

            lock (this)
            {
                // Both overloads share lastAssignedQueue, so calls to either advance one rotation.
                if (lastAssignedQueue >= NumberOfWorkerThreads - 1)
                    lastAssignedQueue = 0;
                else
                {
                    lastAssignedQueue++;
                    queueNo = lastAssignedQueue;
                }
            }

            log.Debug("Queue Number: " + queueNo);

            TorveNor.ThreadJobService.AddToQueue(TorveNor.Utilities.DateUtilities.Now(), job, "Worker-" + queueNo);

        }

        public int NumberOfWorkerThreads
        {
            get
            {
                return TorveNor.Utilities.ProcessorUtilities.NO_OF_THREADS;
            }
        }

        public TimeSpan GetLeaseTime(string flowQueueName)
        {
            // The lease is 20 minutes whatever queue name is passed.
            return TimeSpan.FromMinutes(20);
        }

        public void RenewLease(string flowTrackingId, DateTime untilWhen)
        {
        }
    }

    public class FlowQueueService
    {
        private static IFlowQueue _currentFlowQueue = new DefaultFlowQueue();

        public static IFlowQueue CurrentFlowQueue
        {
            get => _currentFlowQueue;
            // Setting this replaces the queue for every caller that reads it afterwards.
            set => _currentFlowQueue = value;
        }
    }
}
