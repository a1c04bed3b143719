using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// A step can implement this interface to 
    /// receive notification that it was just placed into a flow.
    /// NOTE: This happens at design time on the server.
    /// </summary>
    public interface IAddedToFlow : IFlowAwareStep
    {
        void AddedToFlow();
        /// <summary>
        /// RemovedFromFlow is the matching notice when the step leaves a flow.
        /// </summary>
        void RemovedFromFlow();
    }
}
