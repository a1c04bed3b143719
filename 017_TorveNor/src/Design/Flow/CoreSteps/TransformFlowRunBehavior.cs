/*
 * Run modes for a transform flow, from synchronous to queued and asynchronous.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum TransformFlowRunBehavior
    {
        Synchronous,       
        ThreadJob,         
        WorkQueue,         
        ThreadJobAsync,    
        AsyncAndWait,
    }
}
