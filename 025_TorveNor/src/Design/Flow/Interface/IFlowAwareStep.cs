using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// A standard flow step interface flavor that supports various affordances for the
    /// flow engine to make life easier for the step (e.g. get access to the currently running
    /// flow object.
    /// </summary>
    public interface IFlowAwareStep : IStep, IDataProducer, IFlowEntity
    {
        /// <summary>
        /// An actual instance of the Flow running the step.
        /// This is used when a flow awareness affordance is enabled.
        /// </summary>
        Flow Flow { get; set;  }
        
        /// <summary>
        /// An actual instance of the FlowStep being run.
        /// This is used when a flow awareness affordance is enabled.
        /// </summary>
        FlowStep FlowStep { get; set; }        
    }
}
