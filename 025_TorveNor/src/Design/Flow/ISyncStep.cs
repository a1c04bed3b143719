using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Synchronous step, where Run returns its ResultData directly rather than completing later.
    /// </summary>
    public interface ISyncStep : IStep, IDataProducer, IFlowEntity
    {
        
        /// <summary>
        /// Called by the flow to execute the step
        /// </summary>
        ResultData Run(StepStartData data);
    }
}
