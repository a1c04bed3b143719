using System;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Threading;

namespace TorveNor.Design.Flow.FlowQueues;

/// <summary>
/// Gives access to the named work queues that run flows on worker threads, and to leases that keep
/// long-running flows from being started again.
/// </summary>
public interface IFlowQueue
{
    string[] FlowQueueNames
    {
        get;
    }

    string[] FlowQueueWorkerNames
    {
        get;
    }

    /// <summary>
    /// Submit a job to a flow queue, optionally specifying the batchId
    /// </summary>
    /// <param name="flowQueueName"></param>
    /// <param name="job"></param>
    /// <param name="batchId"></param>
    void SubmitToWorkQueue(string flowQueueName, IThreadJob job, string batchId = null, string id = null, string flowId = null, string flowName = null, string flowTrackingId = null);
    
    /// <summary>
    /// Gets the number of worker threads at the current time, used internally for diagnostic purposes and for deciding what type of execution was used.
    /// <remarks>This value can be larger than ExtendedProperties.MaxConcurrentFlowWorkerThreads since additional capacity can be added dynamically due to configuration changes</remarks>
    /// </summary>
    int NumberOfWorkerThreads
    {
        get;
    }

    /// <summary>
    /// Returns the time that the work should last for, which generally means how long the flow should exist for extended operations.
    /// </summary>
    /// <returns></returns>
    TimeSpan GetLeaseTime(string flowQueueName);

    /// <summary>
    /// Renews the lease on a running flow, so it doesn't get restarted
    /// </summary>
    /// <param name="untilWhen"></param>
    void RenewLease(string flowTrackingId, DateTime untilWhen);
    
}
