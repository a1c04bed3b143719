using TorveNor.ServiceLayer;
using Decisions.Dynamic.Core;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum TransformFlowRunBehavior
    {
        /// <summary>
        /// How the transform flow is run.
        /// </summary>
        Synchronous,       
        ThreadJob,         
        WorkQueue,         
        ThreadJobAsync,    
        AsyncAndWait,
    }
}
